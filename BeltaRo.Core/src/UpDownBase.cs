using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BeltaRo.Core.InputControl;

namespace BeltaRo.Core
{
    /// <summary>
    /// Provides the base of the spinners: shows the item at <see cref="SelectedIndex"/> and steps
    /// it with the up and down buttons, the arrow keys, the mouse wheel and a bound jog dial.
    /// </summary>
    [TemplatePart(Name = "PART_Item", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_UpButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_DownButton", Type = typeof(ButtonBase))]
    public abstract class UpDownBase : ItemsControl
    {
        /// <summary>
        /// The turn of a bound drag control, in degrees, that moves the selection one step.
        /// </summary>
        private const double DEGREES_PER_STEP = 30;

        /// <summary>
        /// Identifies the <c>SelectedIndex</c> CLR dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
            "SelectedIndex",
            typeof(int),
            typeof(UpDownBase),
            new PropertyMetadata(0, OnSelectedIndexChanged)
            );

        /// <summary>
        /// Identifies the <c>SelectedItemChanged</c> routed event.
        /// </summary>
        public static readonly RoutedEvent SelectedItemChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedItemChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(UpDownBase)
            );

        /// <summary>
        /// Shows the item at the selected index.
        /// </summary>
        private ContentPresenter itemPresenter;

        /// <summary>
        /// The drag control that steps the selection, or null.
        /// </summary>
        private IDragControl dragControl;

        /// <summary>
        /// The angle of the drag control from which the next step is counted.
        /// </summary>
        private double dragStartAngle;

        /// <summary>
        /// Raised when the value of the SelectedIndex property has changed.
        /// </summary>
        [Category("BeltaRo")]
        public event RoutedEventHandler SelectedItemChanged
        {
            add { AddHandler(SelectedItemChangedEvent, value); }
            remove { RemoveHandler(SelectedItemChangedEvent, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpDownBase"/> class.
        /// </summary>
        protected UpDownBase()
        {
            // Both spinners share the style keyed by this class.
            this.DefaultStyleKey = typeof(UpDownBase);
        }

        /// <summary>
        /// Gets or sets the index of the item shown. This is a dependency property.
        /// </summary>
        [Category("BeltaRo")]
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Steps the selection by the turn of the given drag control from now on, in place of any
        /// drag control bound before.
        /// </summary>
        /// <param name="dragControl">The drag control to follow.</param>
        public void BindToDragControl(IDragControl dragControl)
        {
            UnbindDragControl();
            this.dragControl = dragControl;
            this.dragStartAngle = dragControl.SpinAngle;
            dragControl.SpinAngleChanged += new EventHandler(dragControl_SpinAngleChanged);
            dragControl.DraggingChanged += new EventHandler(dragControl_DraggingChanged);
        }

        /// <summary>
        /// Stops following the bound drag control, if any.
        /// </summary>
        public void UnbindDragControl()
        {
            if (this.dragControl == null)
                return;
            this.dragControl.SpinAngleChanged -= new EventHandler(dragControl_SpinAngleChanged);
            this.dragControl.DraggingChanged -= new EventHandler(dragControl_DraggingChanged);
            this.dragControl = null;
        }

        /// <summary>
        /// Invoked when the visual tree of a control has been applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            itemPresenter = GetTemplateChild("PART_Item") as ContentPresenter;
            ButtonBase upButton = GetTemplateChild("PART_UpButton") as ButtonBase;
            ButtonBase downButton = GetTemplateChild("PART_DownButton") as ButtonBase;
            if (upButton != null)
                upButton.Click += new RoutedEventHandler(upButton_Click);
            if (downButton != null)
                downButton.Click += new RoutedEventHandler(downButton_Click);
            ShowSelectedItem();
        }

        /// <summary>
        /// Provides a conversion between keys and item indices; -1 when the key selects no item.
        /// </summary>
        /// <param name="key">The key to determine the corresponding index for.</param>
        protected abstract int DetermineIndexFromKey(Key key);

        /// <summary>
        /// Sets the value of a dependency property without dropping the bindings on it.
        /// </summary>
        /// <param name="property">The property to set.</param>
        /// <param name="value">The new value.</param>
        protected void SetCurrentDependencyPropertyValue(DependencyProperty property, object value)
        {
            SetCurrentValue(property, value);
        }

        /// <summary>
        /// Shows the selected item again when the items change.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            ShowSelectedItem();
        }

        /// <summary>
        /// Steps the selection with the Up and Down keys, or selects the item of another key.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Up)
                Step(1);
            else if (e.Key == Key.Down)
                Step(-1);
            else
            {
                int index = DetermineIndexFromKey(e.Key);
                if (index < 0)
                    return;
                SetCurrentDependencyPropertyValue(SelectedIndexProperty, index);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Steps the selection up when the wheel turns away from the user and down otherwise.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Step(e.Delta > 0 ? 1 : -1);
            e.Handled = true;
        }

        /// <summary>
        /// Takes the keyboard focus on a click anywhere on the control, its buttons included.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            Focus();
        }

        /// <summary>
        /// Moves the selection by the given number of items, turning round at either end.
        /// </summary>
        /// <param name="steps">The number of items, positive upwards.</param>
        private void Step(int steps)
        {
            int count = Items.Count;
            if (count == 0)
                return;
            int index = ((SelectedIndex + steps) % count + count) % count;
            SetCurrentDependencyPropertyValue(SelectedIndexProperty, index);
        }

        /// <summary>
        /// Shows the item at the selected index, or nothing when the index has no item.
        /// </summary>
        private void ShowSelectedItem()
        {
            if (itemPresenter == null)
                return;
            int index = SelectedIndex;
            itemPresenter.Content = index >= 0 && index < Items.Count ? Items[index] : null;
        }

        private void upButton_Click(object sender, RoutedEventArgs e)
        {
            Step(1);
        }

        private void downButton_Click(object sender, RoutedEventArgs e)
        {
            Step(-1);
        }

        private void dragControl_DraggingChanged(object sender, EventArgs e)
        {
            // Each drag counts its steps from where the control stands when it begins.
            this.dragStartAngle = this.dragControl.SpinAngle;
        }

        private void dragControl_SpinAngleChanged(object sender, EventArgs e)
        {
            // Every whole step of the turn so far moves the selection; clockwise is up.
            int steps = (int)((this.dragControl.SpinAngle - this.dragStartAngle) / DEGREES_PER_STEP);
            if (steps == 0)
                return;
            this.dragStartAngle += steps * DEGREES_PER_STEP;
            Step(steps);
        }

        /// <summary>
        /// Shows the new item and raises <see cref="SelectedItemChanged"/>.
        /// </summary>
        private static void OnSelectedIndexChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            UpDownBase ctl = (UpDownBase)dependencyObject;
            ctl.ShowSelectedItem();
            ctl.RaiseEvent(new RoutedEventArgs(SelectedItemChangedEvent, ctl));
        }
    }
}
