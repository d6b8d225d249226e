/*
 * Converts numbers of seconds to TimeSpan and back, and exposes that as a WPF value converter that
 * uses the binding's culture. A value of the wrong kind gives Binding.DoNothing, so the bound
 * target keeps its current value.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Almeto.Wpf.Graph
{
    public class SecondsAndTimeSpanOperations
    {

        public TimeSpan SecondsToTimeSpan(IConvertible value, IFormatProvider format)
        {
            // Any IConvertible works here, including text: the string "1.5" under an English
            // culture is read as 1.5 seconds.
            double timeSpanSeconds = value.ToDouble(format);
            return TimeSpan.FromSeconds(timeSpanSeconds);
        }

        public object TimeSpanToSeconds(TimeSpan value, IFormatProvider format, Type targetType)
        {
            double seconds = value.TotalSeconds;
            // Converts to whatever type the binding asks for, e.g. 90.6 seconds to an int target
            // becomes 91.
            return Convert.ChangeType(seconds, targetType, format);
        }

    }


    public class SecondsToTimeSpanConverter : SecondsAndTimeSpanOperations, System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A value that does not implement IConvertible fails this cast and is answered
                // with Binding.DoNothing.
                var number = (IConvertible)value;
                
                return SecondsToTimeSpan(number, culture);
            }
            catch (InvalidCastException)
            {
                return Binding.DoNothing;
            }
        }

        

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Anything other than a boxed TimeSpan fails this cast, and the source is left
                // unchanged.
                TimeSpan timeSpan = (TimeSpan)value;

                return TimeSpanToSeconds(timeSpan, culture, targetType);
            }
            catch (InvalidCastException)
            {
                return Binding.DoNothing;
            }
        }
    }
}
