/*
 * Wraps a Color in a new SolidColorBrush for a binding, and reads the brush's Color back.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace MVVMHelpers
{
    /// <summary>Color to SolidColorBrush, and back.</summary>
    public class ColorToSolidColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a Color. Any other type, null included, throws on the unboxing
            // cast.
            return new SolidColorBrush((Color)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((SolidColorBrush)value).Color;
        }
    }
}
