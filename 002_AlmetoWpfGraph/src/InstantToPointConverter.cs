/*
 * Converts a time for WPF bindings into a Point whose X is the number of seconds and whose Y is 0,
 * and back from a Point's X into a TimeSpan. Input of the wrong type yields Binding.DoNothing,
 * which leaves the bound target unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Almeto.Wpf.Graph
{
    public class InstantToPointConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                double seconds;

                if (value is TimeSpan)
                {
                    seconds = ((TimeSpan)value).TotalSeconds;
                }
                else
                {
                    // Anything other than a TimeSpan must be a boxed decimal: unboxing needs the
                    // exact type, so a boxed double or int throws InvalidCastException and ends in
                    // Binding.DoNothing.
                    seconds = (double)((decimal)value);
                }

                return new Point(seconds, 0d);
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
                Point point = (Point)value;

                // Only X is used. An X too large for a TimeSpan throws OverflowException, which is
                // also turned into Binding.DoNothing.
                return TimeSpan.FromSeconds(point.X);
            }
            catch (InvalidCastException)
            {
                return Binding.DoNothing;
            }
            catch (OverflowException)
            {
                return Binding.DoNothing;
            }
        }
    }
}
