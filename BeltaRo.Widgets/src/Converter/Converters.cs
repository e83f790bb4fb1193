using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;


namespace BeltaRo.Widgets.Converter
{
    /// <summary>
    /// The BoolToVisibilityConverter class provides a standard converter for converting a boolean value to/from a visibility value.
    /// </summary>
    public class BoolToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        /// <param name="parameter">Pass the value "Invert" in the converter parameter to enable value inversion.</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws on a null value too, because GetType is called on it; only boxed bool is
            // accepted.
            if (value.GetType() != typeof(bool))
                throw new ArgumentException("value must be bool");
            bool boolValue = (bool)value;
            bool invert = false;
            // Inversion is enabled only by a parameter whose text is exactly "Invert"; case
            // differs or any other text means no inversion.
            if (parameter != null && parameter.ToString().Equals("Invert"))
                invert = true;

            // Equivalent to boolValue XOR invert: true without Invert, or false with Invert, gives
            // Visible; otherwise Collapsed, never Hidden.
            if (boolValue && !invert || !boolValue && invert)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        /// <returns>Throws System.NotImplementedException.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter; a TwoWay binding through it throws on write-back.
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// The FontSizeConverter class provides a standard converter for numeric font size values (double).
    /// </summary>
    /// <remarks>The converter currently supports multiplicative scale factors through the converter parameter.</remarks>
    public class FontSizeConverter : System.Windows.Data.IValueConverter
    {
        /// <param name="parameter">Pass a multiplicative scale factor in the parameter to adjust the converted output.</param>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both the source value and the target type must be double; a null value throws
            // NullReferenceException before the check completes.
            if (value.GetType() != typeof(double) || targetType != typeof(double))
                throw new ArgumentException("Invalid FontSizeConverter arguments");
                        
            // The parameter must be a string in invariant format, for example "0.5" halves 20.0 to
            // 10.0; a null or non-numeric parameter throws from Double.Parse, and a non-string
            // parameter fails the cast.
            return  (Double)value * Double.Parse((string)parameter, CultureInfo.InvariantCulture);
        }

        /// <returns>Throws System.NotImplementedException.</returns>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
