using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace BeltaRo.Core
{
    public class DomainUpDown : UpDownBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        #region Public Events
        /// <summary>
        /// Event to Signal SelectedItemChange.
        /// </summary>
        [Category("BeltaRo")]
        public event EventHandler SelectedItemChanged;
        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets the SelectedIndex.
        /// </summary>
        [Category("BeltaRo")]
        public int SelectedIndex
        {
            get { return base.SelectedIndex; }
            set { base.SelectedIndex = value; }
        }

        /// <summary>
        /// Gets or sets the SelectedItem.
        /// </summary>
        [Category("BeltaRo")]
        public object SelectedItem
        {
            get 
            {
                // With no items there is no valid index, so null is returned.
                if (Items.Count == 0)
                    return null;
                return Items[SelectedIndex]; }
            set 
            {
                // Null is ignored and the selection stays as it was.
                if (value != null)
                {
                    if (Items.Contains(value))
                    {
                        SelectedIndex = Items.IndexOf(value);
                    }
                    else
                    {
                        // A value not yet in the list is appended and selected, so this setter can
                        // grow Items.
                        Items.Add(value);
                        SelectedIndex = Items.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Property Holds the items.
        /// </summary>
        [Category("BeltaRo")]
        public new IList Items
        {
            get { return base.Items; }
        }

        #endregion
        #region c-tor
        /// <summary>
        /// Constructor.
        /// </summary>
        public DomainUpDown()
        {
            // The base routed event is relayed as the plain event and as change notifications for
            // both properties.
            base.SelectedItemChanged += new RoutedEventHandler(DomainUpDown_SelectedItemChanged);
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Invokes property changed event when property is set.
        /// </summary>
        /// <param name="info"></param>
        protected virtual void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        protected virtual void OnSelectedItemChanged()
        {
            if (SelectedItemChanged != null)
                SelectedItemChanged(this, EventArgs.Empty);
        }
        #endregion
        #region DetermineIndexFromKey
        /// <summary>
        /// Returns the index of the first item starting with the pressed key.
        /// </summary>
        /// <param name="key">The Key that was pressed.</param>
        /// <returns>The index of the item starting with that key, or -1.</returns>
        protected override int DetermineIndexFromKey(Key key)
        {
            String keyString = key.ToString();
            if (key == Key.Space) keyString = " ";

            // Digit keys are named D0 to D9, so the leading "D" is dropped, e.g. Key.D7 becomes
            // "7"; the letter key D has length 1 and is left alone.
            if (keyString.Length == 2 && keyString.Substring(0, 1).Equals("D"))
                keyString = keyString.Remove(0, 1);

            // Only single-character names (letters, digits, space) can match; keys such as Enter
            // return -1.
            if (keyString.Length != 1)
                return -1;

            foreach (Object obj in Items)
            {
                // Matching is case-sensitive, so a letter key finds only items whose text begins
                // with the upper-case letter; an item with empty text matches no key.
                if (obj.ToString().StartsWith(keyString.ToUpper(), StringComparison.Ordinal))
                    return Items.IndexOf(obj);
            }
            return -1;
        }
        #endregion DetermineIndexFromKey
        #region EventHandlers
        private void DomainUpDown_SelectedItemChanged(object sender, RoutedEventArgs e)
        {
            OnSelectedItemChanged();
            OnPropertyChanged("SelectedIndex");
            OnPropertyChanged("SelectedItem");
        }
        #endregion
    }
}
