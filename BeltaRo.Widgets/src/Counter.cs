using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using BeltaRo.Core;


namespace BeltaRo.Widgets
{
    /// <summary>
    /// The Counter class implements a simple counter.
    /// </summary>
    [TemplatePart(Name = "PART_ResetButton", Type = typeof(Button))]
    public class Counter : SpinningControlContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Upper limit on Digits, matching the six digit properties Value0..Value5.
        /// </summary>
        private const int MAX_DIGITS = 6;
        private const int DEFAULT_DIGITS = 4;

        /// <summary>
        /// Every change goes through OnValueChanged, which wraps the stored value into 0 ..
        /// 10^Digits - 1.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(Counter), new PropertyMetadata(0, new PropertyChangedCallback(OnValueChanged)));

        /// <summary>
        /// Changing Digits recomputes the wrap limit but does not re-wrap the current value, so
        /// shrinking Digits can leave a Value above the new limit until the next set.
        /// </summary>
        public static readonly DependencyProperty DigitsProperty =
            DependencyProperty.Register("Digits", typeof(int), typeof(Counter), new PropertyMetadata(DEFAULT_DIGITS, new PropertyChangedCallback(OnDigitsChanged)));

        public static readonly DependencyProperty ResetButtonVisibilityProperty =
            DependencyProperty.Register("ResetButtonVisibility", typeof(Visibility), typeof(Counter), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private Button resetButton;
        private int valueLimit;

        private event EventHandler _ValueChanged;
        /// <summary>
        /// Occurs when the <see cref="Value"/> property changes.
        /// </summary>
        [Category("BeltaRo")]
        public event EventHandler ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        /// <summary>
        /// Gets or sets a value that represents the current counter value.
        /// </summary>
        /// <value>An integer value between 0 and 999999.</value>
        /// <remarks>
        /// Values greater than 999999 will wrap around. The default is 0.
        /// </remarks>
        [Category("BeltaRo")]
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that represents the number of digits in the displayed counter.
        /// </summary>
        /// <value>An integer value between 1 and 6, with 4 being the default.</value>
        /// <exception cref="ArgumentOutOfRangeException">The set accessor (setter) was called, but the value is not between 1 and 6.</exception>
        [Category("BeltaRo")]
        public int Digits
        {
            get { return (int)GetValue(DigitsProperty); }
            set
            {
                // The range check lives only in the CLR setter; XAML, bindings and SetValue calls
                // bypass it.
                if (value < 1 || value > MAX_DIGITS) { throw new ArgumentOutOfRangeException("Invalid number of counter digits"); }
                SetValue(DigitsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the Reset button is visible.
        /// </summary>
        /// <value>Values include Collapsed, Hidden and Visible. The default value is Visible.</value>
        [Category("BeltaRo")]
        public Visibility ResetButtonVisibility
        {
            get { return (Visibility)GetValue(ResetButtonVisibilityProperty); }
            set { SetValue(ResetButtonVisibilityProperty, value); }
        }
        
        /// <summary>
        /// No metadata, so the default is false; nothing in this class reads it, so any effect
        /// comes from the template.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyProperty =
            DependencyProperty.Register("ReadOnly", typeof(bool), typeof(Counter), null);

        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Counter"/> class.
        /// </summary>
        public Counter()
        {
            this.DefaultStyleKey = typeof(Counter);

            // Must match DEFAULT_DIGITS, because OnDigitsChanged does not run for a default value;
            // 4 digits give a limit of 10000.
            valueLimit = (int)Math.Pow(10, DEFAULT_DIGITS);
        }

        /// <summary>
        /// Sets the <see cref="Value"/> property to 0.
        /// </summary>
        public void Reset()
        {
            Value = 0;
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The reset button is optional; a template without PART_ResetButton just has no reset.
            resetButton = GetTemplateChild("PART_ResetButton") as Button;
            if (resetButton != null)
            {
                resetButton.Click += new RoutedEventHandler(resetButton_Click);
                // Keeps the button at least as wide as it is tall.
                resetButton.SizeChanged += new SizeChangedEventHandler(Button_SizeChanged);
            }
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="info">The name of the changed property.</param>
        protected virtual void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Raises the ValueChanged event.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            if (_ValueChanged != null)
                _ValueChanged(this, EventArgs.Empty);
        }

        private void Button_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                // Setting Width raises SizeChanged again, but once width equals height the
                // condition fails, so this settles after one pass.
                if (button.ActualWidth < button.ActualHeight)
                    button.Width = button.ActualHeight;
            }
        }

        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        private int GetDigitValue(int digit)
        {
            // Digit n counts from the right: (Value / 10^n) % 10. Example: Value 4721, digit 2
            // gives 47.21 % 10 truncated to 7.
            return (int)((Value / Math.Pow(10, digit)) % 10);
        }

        /// <summary>
        /// Replaces digit n while keeping the others: higher digits via integer division and
        /// multiply, lower digits via the remainder. Example: Value 4721, digit 1 set to 5 gives
        /// 4700 + 1 + 50 = 4751.
        /// </summary>
        private void SetDigitValue(int digit, int value)
        {
            int hiPart = Value / (int)Math.Pow(10, digit + 1) * (int)Math.Pow(10, digit + 1);
            // For digit 0 there are no lower digits, so the lower part is 0.
            int loPart = digit > 0 ? (int)(Value % Math.Pow(10, digit)) : 0;
            // A value outside 0..9 carries into neighbouring digits and the total is then wrapped
            // by OnValueChanged.
            Value = hiPart + loPart + value * (int)Math.Pow(10, digit);
        }

        private Visibility GetVisibility(int digit)
        {
            // Digits at or beyond Digits are collapsed, so Digits 4 shows Value0..Value3 only.
            if (digit >= Digits)
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        private static void OnValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            Counter counter = dependencyObject as Counter;
            // Wraps into range by assigning Value again, which re-enters this callback once with
            // an in-range value; that nested call also raises all notifications, so they fire
            // twice. Example with limit 10000: 12345 becomes 2345, and -1 becomes -1 % 10000 +
            // 10000 = 9999.
            if (counter.Value >= counter.valueLimit)
                counter.Value = counter.Value % counter.valueLimit;
            else if (counter.Value < 0)
                counter.Value = counter.Value % counter.valueLimit + counter.valueLimit;

            // Raised for all six digits regardless of Digits, because any digit may have changed.
            counter.OnPropertyChanged("Value5");
            counter.OnPropertyChanged("Value4");
            counter.OnPropertyChanged("Value3");
            counter.OnPropertyChanged("Value2");
            counter.OnPropertyChanged("Value1");
            counter.OnPropertyChanged("Value0");

            // ValueChanged also fires twice when wrapping occurs, once from the nested call and
            // once here.
            counter.OnValueChanged();
        }

        private static void OnDigitsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            Counter counter = (Counter)dependencyObject;
            // Example: Digits 6 gives a limit of 1000000, so values up to 999999 are kept.
            counter.valueLimit = (int)Math.Pow(10, counter.Digits);

            counter.OnPropertyChanged("Visibility5");
            counter.OnPropertyChanged("Visibility4");
            counter.OnPropertyChanged("Visibility3");
            counter.OnPropertyChanged("Visibility2");
            counter.OnPropertyChanged("Visibility1");
            counter.OnPropertyChanged("Visibility0");
        }

        /// <summary>
        /// Gets or sets the value of the left most digit.
        /// </summary>
        /// <value>An integer value between 0 and 9 (top to bottom).</value>
        public int Value5
        {
            get { return GetDigitValue(5); }
            set { SetDigitValue(5, value); }
        }

        /// <summary>
        /// Gets or sets the value of the second digit from the left.
        /// </summary>
        /// <value>An integer value between 0 and 9 (top to bottom).</value>
        public int Value4
        {
            get { return GetDigitValue(4); }
            set { SetDigitValue(4, value); }
        }

        /// <summary>
        /// Gets or sets the value of the third digit from the left.
        /// </summary>
        /// <value>An integer value between 0 and 9 (top to bottom).</value>
        public int Value3
        {
            get { return GetDigitValue(3); }
            set { SetDigitValue(3, value); }
        }

        /// <summary>
        /// Gets or sets the value of the fourth digit from the left.
        /// </summary>
        /// <value>An integer value between 0 and 9 (top to bottom).</value>
        public int Value2
        {
            get { return GetDigitValue(2); }
            set { SetDigitValue(2, value); }
        }

        /// <summary>
        /// Gets or sets the value of the second digit from the right.
        /// </summary>
        /// <value>An integer value between 0 and 9 (top to bottom).</value>
        public int Value1
        {
            get { return GetDigitValue(1); }
            set { SetDigitValue(1, value); }
        }

        /// <summary>
        /// Gets or sets the value of the right most digit.
        /// </summary>
        /// <value>An integer value between 0 and 9 (top to bottom).</value>
        public int Value0
        {
            get { return GetDigitValue(0); }
            set { SetDigitValue(0, value); }
        }

        /// <summary>
        /// Gets the visibility of the left most digit.
        /// </summary>
        /// <value>Visible if the digit is included in the number of digits to display; otherwise Collapsed.</value>
        public Visibility Visibility5
        {
            get { return GetVisibility(5); }
        }

        /// <summary>
        /// Gets the visibility of the second digit from the left.
        /// </summary>
        /// <value>Visible if the digit is included in the number of digits to display; otherwise Collapsed.</value>
        public Visibility Visibility4
        {
            get { return GetVisibility(4); }
        }

        /// <summary>
        /// Gets the visibility of the third digit from the left.
        /// </summary>
        /// <value>Visible if the digit is included in the number of digits to display; otherwise Collapsed.</value>
        public Visibility Visibility3
        {
            get { return GetVisibility(3); }
        }

        /// <summary>
        /// Gets the visibility of the fourth digit from the left.
        /// </summary>
        /// <value>Visible if the digit is included in the number of digits to display; otherwise Collapsed.</value>
        public Visibility Visibility2
        {
            get { return GetVisibility(2); }
        }

        /// <summary>
        /// Gets the visibility of the second digit from the right.
        /// </summary>
        /// <value>Visible if the digit is included in the number of digits to display; otherwise Collapsed.</value>
        public Visibility Visibility1
        {
            get { return GetVisibility(1); }
        }

        /// <summary>
        /// Gets the visibility of the right most digit.
        /// </summary>
        /// <value>Visible if the digit is included in the number of digits to display; otherwise Collapsed.</value>
        public Visibility Visibility0
        {
            get { return GetVisibility(0); }
        }
    }
}
