/*
 * Converts between an instant and a cursor position in screen coordinates on a Plotter2D, with the
 * plotter passed as the converter parameter. Convert first turns the instant into a data-space
 * Point through InstantToPointConverter, then maps that point through the plotter's Transform.
 * ConvertBack undoes the same two steps in reverse order.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Microsoft.Research.DynamicDataDisplay;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
  public class InstantToCursorPositionConverter : IValueConverter
  {
    private static readonly IValueConverter _baseConverter = new InstantToPointConverter();

    #region Implementation of IValueConverter

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      try
      {
        Plotter2D plotter = (Plotter2D)parameter;

        return ((Point)_baseConverter.Convert(value, targetType, parameter, culture)).DataToScreen(plotter.Transform);
      }
      catch (InvalidCastException)
      {
        // A parameter that is not a Plotter2D, or a base result that is not a Point, leaves the
        // bound target unchanged.
        return Binding.DoNothing;
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      try
      {
        Plotter2D plotter = (Plotter2D)parameter;

        Point dataPoint = ((Point)value).ScreenToData(plotter.Transform);

        return _baseConverter.ConvertBack(dataPoint, targetType, parameter, culture);
      }
      catch (InvalidCastException)
      {
        return Binding.DoNothing;
      }
    }

    #endregion
  }
}
