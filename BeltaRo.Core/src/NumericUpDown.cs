using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace BeltaRo.Core
{
    /// <summary>
    /// Provides a numeric up-down control with values based on range and step.
    /// </summary>
    public class NumericUpDown : UpDownBase
    {
        /// <summary>
        /// Defines the default value of <see cref="MinimumProperty"/>.
        /// </summary>
        private static readonly decimal DEFAULT_MIN = 0M;

        /// <summary>
        /// Defines the default value of <see cref="MaximumProperty"/>.
        /// </summary>
        private static readonly decimal DEFAULT_MAX = 9M;
        
        /// <summary>
        /// Defines the default value of <see cref="ValueProperty"/>.
        /// </summary>
        private static readonly decimal DEFAULT_VALUE = 0M;

        /// <summary>
        /// Defines the default value of <see cref="DecimalPlaces"/>.
        /// </summary>
        private const int DEFAULT_DECIMAL_PLACES = 0;

        /// <summary>
        /// Defines the default value of <see cref="Increment"/>.
        /// </summary>
        private const int DEFAULT_INCREMENT = 1;

        /// <summary>
        /// Defines the default value of <see cref="ShowZeroAsBlank"/>.
        /// </summary>
        private const bool DEFAULT_SHOW_ZERO_AS_BLANK = false;

        /// <summary>
        /// Identifies the <c>Minimum</c> CLR dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum",
            typeof(decimal),
            typeof(NumericUpDown),
            new PropertyMetadata(DEFAULT_MIN, OnPropertyChanged)
            );

        /// <summary>
        /// Identifies the <c>Maximum</c> CLR dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum",
            typeof(decimal),
            typeof(NumericUpDown),
            new PropertyMetadata(DEFAULT_MAX, OnPropertyChanged)
            );

        /// <summary>
        /// Identifies the <c>Value</c> CLR dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(decimal),
            typeof(NumericUpDown),
            new PropertyMetadata(DEFAULT_VALUE, OnValueChanged)
            );

        /// <summary>
        /// Identifies the <c>ShowZeroAsBlank</c> CLR dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowZeroAsBlankProperty = DependencyProperty.Register(
            "ShowZeroAsBlank",
            typeof(bool),
            typeof(NumericUpDown),
            new PropertyMetadata(DEFAULT_SHOW_ZERO_AS_BLANK, OnPropertyChanged)
            );
        
        /// <summary>
        /// Holds the number of decimal places that are shown.
        /// </summary>
        private int decimalPlaces = NumericUpDown.DEFAULT_DECIMAL_PLACES;

        /// <summary>
        /// Holds the step between two adjacent values.
        /// </summary>
        private decimal increment = NumericUpDown.DEFAULT_INCREMENT;

        
        /// <summary>
        /// Raised when the value of the Value property has changed.
        /// </summary>
        [Category("BeltaRo")]
        public event EventHandler ValueChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericUpDown"/> class.
        /// </summary>
        public NumericUpDown()
        {
            // The items are built before the binding is set up, so that the first index has an
            // item to point to.
            FillItems();

            Binding b = new Binding("Value");
            b.Source = this;
            b.Mode = BindingMode.TwoWay;
            b.Converter = new ValueToSelectedIndexConverter();
            // The converter reads Minimum and the increment from the control itself.
            b.ConverterParameter = this;

            // Because the binding is two-way, choosing an item updates Value and setting Value
            // moves the selection.
            SetBinding(UpDownBase.SelectedIndexProperty, b);
        }

        /// <summary>
        /// Gets or sets the minimum value. This is a dependency property.
        /// </summary>
        [Category("BeltaRo")]
        [TypeConverter(typeof(CustomDecimalConverter))]
        public decimal Minimum
        {
            get { return (decimal)GetValue(MinimumProperty); }
            set
            {
                // The new minimum is stored first, so when Maximum's setter runs it sees the new
                // Minimum and does not call back into this setter. For example, setting Minimum to
                // 5 while Maximum is 3 raises Maximum to 5 and stops there.
                SetValue(MinimumProperty, value);
                if (value > Maximum)
                    Maximum = value;

                // Value is pulled up to the new minimum rather than raising an exception as the
                // Value setter would.
                if (Value < value)
                    SetCurrentDependencyPropertyValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum value. This is a dependency property.
        /// </summary>
        [TypeConverter(typeof(CustomDecimalConverter))]
        [Category("BeltaRo")]
        public decimal Maximum
        {
            get { return (decimal)GetValue(MaximumProperty); }
            set
            {
                // The new maximum is stored first, for the same reason as in the Minimum setter.
                SetValue(MaximumProperty, value);
                if (value < Minimum)
                    Minimum = value;

                // Value is pulled down to the new maximum rather than raising an exception.
                if (Value > value)
                    SetCurrentDependencyPropertyValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the number of decimal places to display.
        /// </summary>
        [Category("BeltaRo")]
        public int DecimalPlaces
        {
            get { return this.decimalPlaces; }
            set
            {
                // This matches the 0 to 99 precision that the "N" format specifier accepts.
                if (value < 0 || value > 99)
                    throw new ArgumentOutOfRangeException("Invalid value for decimal places!");
                this.decimalPlaces = value;
                // DecimalPlaces is a plain field with no change callback, so the items must be
                // rebuilt here.
                FillItems();
            }
        }

        /// <summary>
        /// Gets or sets the step between two adjacent values.
        /// </summary>
        [TypeConverter(typeof(CustomDecimalConverter))]
        [Category("BeltaRo")]
        public decimal Increment
        {
            get { return this.increment; }
            set
            {
                // A zero or negative step would keep FillItems from ending and would make the
                // index conversion divide by zero.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("Invalid value for increment!");
                this.increment = value; 
                // Increment is a plain field as well, so the items must be rebuilt here too.
                FillItems();
            }
        }

        /// <summary>
        /// Gets or sets the current value. This is a dependency property.
        /// </summary>
        [Category("BeltaRo")]
        [TypeConverter(typeof(CustomDecimalConverter))]
        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set
            {
                // Direct assignments outside the range raise an exception, whereas changing
                // Minimum or Maximum moves Value instead.
                if (value < Minimum)
                    throw new ArgumentOutOfRangeException("The assigned value is less than the Minimum property value.");
                if (value > Maximum)
                    throw new ArgumentOutOfRangeException("The assigned value is greater than the Maximum property value.");
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether zero should be displayed as blank in the numeric up-down
        /// control. This is a dependency property.
        /// </summary>
        [Category("BeltaRo")]
        public bool ShowZeroAsBlank
        {
            get { return (bool)GetValue(ShowZeroAsBlankProperty); }
            set 
            { 
                SetValue(ShowZeroAsBlankProperty, value);
                FillItems();
            }
        }

        /// <summary>
        /// Raises the <see cref="ValueChanged"/> public event.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Provides a conversion between digit keys and item indices. If a key cannot
        /// be converted to an index within the range, this method returns -1.
        /// </summary>
        /// <param name="key">The key to determine the corresponding index for.</param>
        protected override int DetermineIndexFromKey(Key key)
        {
            // Digit keys map straight to items only when the items are the whole numbers of a
            // range that lies within 0 to 9, stepping by 1. In every other case no key selects an
            // item.
            if (this.decimalPlaces != 0 ||
                this.increment != 1 ||
                Minimum < 0 ||
                decimal.Round(Minimum) != Minimum ||
                Maximum > 9)
                return -1;

            int index = -1;
            switch (key)
            {
                case Key.D1:
                    index = 1;
                    break;
                case Key.D2:
                    index = 2;
                    break;
                case Key.D3:
                    index = 3;
                    break;
                case Key.D4:
                    index = 4;
                    break;
                case Key.D5:
                    index = 5;
                    break;
                case Key.D6:
                    index = 6;
                    break;
                case Key.D7:
                    index = 7;
                    break;
                case Key.D8:
                    index = 8;
                    break;
                case Key.D9:
                    index = 9;
                    break;
                case Key.D0:
                    index = 0;
                    break;
                case Key.Back:
                case Key.Space:
                case Key.Delete:
                    // These keys pick the zero item only when it is shown as blank, so that
                    // clearing the field selects the blank entry.
                    if (ShowZeroAsBlank)
                        index = 0;
                    break;
            }
            // The digit has to lie inside the range. Subtracting Minimum turns it into an item
            // index; for example, Minimum 3 and key D5 give index 2.
            if (index >= 0 && index >= Minimum && index <= Maximum)
                return index - (int)Minimum;
            return -1;
        }

        /// <summary>
        /// Fills the items in the decimal up-down control using the minimum, maximum,
        /// increment, decimal places and zero as blank values.
        /// </summary>
        private void FillItems()
        {
            Items.Clear();
            // This loop ends only because Increment is always positive. Maximum is not listed
            // unless it lies a whole number of steps from Minimum; for example, 0 to 1 by 0.3
            // gives 0, 0.3, 0.6 and 0.9.
            for (decimal i = Minimum; i <= Maximum; i = i + Increment)
            {
                string item;
                if (i == 0 && ShowZeroAsBlank)
                    item = " ";  // whitespace (one blank space)
                else
                {
                    // en-US formatting with no group separator keeps the text the same under any
                    // user culture. With 2 decimal places, 1234.5 becomes "1234.50".
                    NumberFormatInfo nfo = new CultureInfo("en-US").NumberFormat;
                    nfo.NumberGroupSeparator = "";
                    item = i.ToString("N" + this.decimalPlaces, nfo);
                }
                Items.Add(item);
            }

            // The index of Value depends on Minimum and Increment, so the selection is worked out
            // again for the new items.
            BindingExpression selection = BindingOperations.GetBindingExpression(this, SelectedIndexProperty);
            if (selection != null)
                selection.UpdateTarget();
        }
                
        /// <summary>
        /// Fills the items in the numeric up-down control again after a property change.
        /// </summary>
        /// <param name="dependencyObject">The control's dependency object.</param>
        /// <param name="e">The occurred event.</param>
        private static void OnPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            // This runs for every change to Minimum, Maximum or ShowZeroAsBlank, including changes
            // made from XAML or a binding that skip the CLR setters.
            ((NumericUpDown)dependencyObject).FillItems();
        }

        
        /// <summary>
        /// Raises the <see cref="ValueChanged"/> event when the value has changed.
        /// </summary>
        /// <param name="dependencyObject">The control's dependency object.</param>
        /// <param name="e">The occurred event.</param>
        private static void OnValueChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            // This fires for every change to Value, including changes made by clamping and by item
            // selection through the binding.
            ((NumericUpDown)dependencyObject).OnValueChanged();
        }


        /// <summary>
        /// Provides a type converter to convert string objects to and from 
        /// floating-point number objects.
        /// </summary>
        public class CustomDecimalConverter : TypeConverter
        {
            /// <summary>
            /// Converts the given value object to a floating-point number object.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string)
                {
                    // Parsing as en-US means a value such as "0.5" in XAML reads the same under
                    // any culture.
                    return decimal.Parse((string)value, new CultureInfo("en-US"));
                }
                // Only strings can be converted; any other input type raises an exception.
                throw new InvalidCastException("Invalid value type");
            }

            /// <summary>
            /// Returns whether this converter can convert an object of the given type to 
            /// the type of this converter.
            /// </summary>
            public override bool CanConvertFrom(ITypeDescriptorContext context,
                Type sourceType)
            {
                if (sourceType == typeof(string))
                    return true;
                return false;
            }
        }

        
        /// <summary>
        /// Provides a value converter to convert floating point number object to 
        /// integer object.
        /// </summary>
        private class ValueToSelectedIndexConverter : IValueConverter
        {
            /// <summary>
            /// Converts the given floating-point number to an integer object.  
            /// </summary>
            public object Convert(object value,
                Type targetType, object parameter,
                CultureInfo culture)
            {
                NumericUpDown ctl = (NumericUpDown)parameter;
                // The index is the number of steps from Minimum, truncated toward zero. For
                // example, Minimum 0.5, Increment 0.25 and Value 1.0 give (1.0 - 0.5) / 0.25 = 2,
                // so the third item is selected.
                return (int)(((decimal)value - ctl.Minimum) / ctl.increment);
            }

            /// <summary>
            /// Converts the given integer object to a floating-point number object.
            /// </summary>
            public object ConvertBack(object value,
                Type targetType,
                object parameter,
                CultureInfo culture)
            {
                NumericUpDown ctl = (NumericUpDown)parameter;
                int selectedIndexValue = (int)value;

                // An index of -1 means nothing is selected, and it maps back to Minimum rather
                // than to a value below the range.
                if (selectedIndexValue == -1)
                    return ctl.Minimum;
                else
                    return ctl.Minimum + selectedIndexValue * ctl.increment;
            }
        }
    }
}
