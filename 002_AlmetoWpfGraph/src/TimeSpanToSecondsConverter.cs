/*
 * WPF value converter between TimeSpan and seconds that uses inherited helpers in both directions.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Almeto.Wpf.Graph
{
    public class TimeSpanToSecondsConverter : SecondsAndTimeSpanOperations, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A boxed value of any other type throws here, and the catch returns
                // Binding.DoNothing, so the binding keeps its current value instead of failing.
                var timeSpan = (TimeSpan)value;
                return TimeSpanToSeconds(timeSpan, culture, targetType);
            }
            catch (InvalidCastException)
            {
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Values that do not implement IConvertible are rejected the same way, through
                // Binding.DoNothing.
                var seconds = (System.IConvertible)value;
                return SecondsToTimeSpan(seconds, culture);
            }
            catch (InvalidCastException)
            {
                return Binding.DoNothing;
            }
        }
    }
}
