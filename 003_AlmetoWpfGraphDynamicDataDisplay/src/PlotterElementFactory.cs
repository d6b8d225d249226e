/*
 * Builds DynamicDataDisplay chart elements for the items shown in a ChartPlotter. Canal view
 * models become line graphs, marked points become vertical lines, and min, max and range
 * statistics become horizontal lines or ranges drawn in the owning canal's colour. Every visual
 * property is set through a binding to the item, so each element follows changes in its view
 * model. The shared converters and the two default styles are created once in the static
 * constructor. Statistic values pass through EstatisticaValueConverter, which rescales values from
 * scaled canals into the graph's range.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using Almeto.Extensions;
using MVVMHelpers;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
  public class PlotterElementFactory : IPlotterElementFactory
  {
    /// <summary>
    /// These converters hold no state and are shared by every element the factory creates.
    /// </summary>
    private static readonly IValueConverter BooleanToVisibilityConverter = new BooleanToVisibilityConverter();
    private static readonly IValueConverter ColorToSolidColorBrushConverter = new ColorToSolidColorBrushConverter();
    private static readonly IValueConverter PontoHighlightedConverter = new PontoHighlightedConverter();
    private static readonly IMultiValueConverter OffsetToDataTransformConverter = new OffsetToDataTransformConverter();
    private static readonly IMultiValueConverter EstatisticaValueConverter = new EstatisticaValueConverter();

    public static readonly Style DefaultLineGraphStyle;
    public static readonly Style DefaultVerticalLineStyle;

    static PlotterElementFactory()
    {
      // The base thickness comes from SeriesThickness, and the triggers below raise it by 1 for
      // Medium and by 2 for High; for example 2.0 becomes 3.0 or 4.0.
      DefaultLineGraphStyle = new Style(typeof (LineGraph));

      // The setter targets the attached property, whose change callback then writes
      // LineGraph.StrokeThickness.
      DefaultLineGraphStyle.Setters.Add(new Setter(LineGraphStyleManager.AttachedStrokeThicknessProperty,
                                                   new Binding("SeriesThickness")));
      // Any Highlight value other than Medium or High keeps the plain SeriesThickness setter.
      DataTrigger pontoMedioTrigger = new DataTrigger
                               {
                                 Binding = new Binding("Highlight"),
                                 Value = HighlightLevel.Medium
                               };
      pontoMedioTrigger.Setters.Add(new Setter(LineGraphStyleManager.AttachedStrokeThicknessProperty,
                                               new Binding("SeriesThickness")
                                                 {
                                                   Converter = new SeriesThicknessConverter(),
                                                   ConverterParameter = 1
                                                 }));
      DefaultLineGraphStyle.Triggers.Add(pontoMedioTrigger);

      DataTrigger linhaSelecaoTrigger = new DataTrigger
                                          {
                                            Binding = new Binding("Highlight"),
                                            Value = HighlightLevel.High
                                          };
      linhaSelecaoTrigger.Setters.Add(new Setter(LineGraphStyleManager.AttachedStrokeThicknessProperty,
                                                 new Binding("SeriesThickness")
                                                   {
                                                     Converter = new SeriesThicknessConverter(),
                                                     ConverterParameter = 2
                                                   }));
      DefaultLineGraphStyle.Triggers.Add(linhaSelecaoTrigger);

      // CreatePonto binds StrokeThickness locally, and a local binding outranks this style setter;
      // the stroke brush still comes from the style.
      DefaultVerticalLineStyle = new Style(typeof (VerticalLine));
      DefaultVerticalLineStyle.Setters.Add(new Setter(VerticalLine.StrokeProperty, Brushes.Black));
      DefaultVerticalLineStyle.Setters.Add(new Setter(VerticalLine.StrokeThicknessProperty, 1.5));
    }

    #region IPlotterElementFactory implementation
    /// <summary>
    /// The type checks run in order: canal, marked point, then the statistics. Every Min or Max
    /// variant goes to CreateHorizontalLine and every range variant goes to CreateHorizontalRange,
    /// so the typed checks only choose between these two builders.
    /// </summary>
    public IPlotterElement CreatePlotterElement(ChartPlotter chart, object item)
    {
      var canal = item as CanalViewModel;
      if (canal != null)
      {
        return CreateLineGraph(canal);
      }
      else
      {
        var ponto = item as PontoMarcado;

        if (ponto != null)
        {
          return CreatePonto(ponto);
        }
        else
        {
          var doubleMin = item as MinEstatisticaViewModel<double>;

          if (doubleMin != null)
          {
            return CreateHorizontalLine(chart, doubleMin);
          }

          var ushortMin = item as MinEstatisticaViewModel<ushort>;

          if (ushortMin != null)
          {
            return CreateHorizontalLine(chart, ushortMin);
          }

          var byteMin = item as MinEstatisticaViewModel<byte>;

          if (byteMin != null)
          {
            return CreateHorizontalLine(chart, byteMin);
          }

          var min = item as MinEstatisticaViewModel;

          if (min != null)
          {
            return CreateHorizontalLine(chart, min);
          }

          var doubleMax = item as MaxEstatisticaViewModel<double>;

          if (doubleMax != null)
          {
            return CreateHorizontalLine(chart, doubleMax);
          }

          var ushortMax = item as MaxEstatisticaViewModel<ushort>;

          if (ushortMax != null)
          {
            return CreateHorizontalLine(chart, ushortMax);
          }

          var byteMax = item as MaxEstatisticaViewModel<byte>;

          if (byteMax != null)
          {
            return CreateHorizontalLine(chart, byteMax);
          }

          var max = item as MaxEstatisticaViewModel;

          if (max != null)
          {
            return CreateHorizontalLine(chart, max);
          }

          var doubleRange = item as RangeCountEstatisticaViewModel<double>;

          if (doubleRange != null)
          {
            return CreateHorizontalRange(doubleRange, chart);
          }

          var ushortRange = item as RangeCountEstatisticaViewModel<ushort>;

          if (ushortRange != null)
          {
            return CreateHorizontalRange(ushortRange, chart);
          }

          var range = item as RangeCountEstatisticaViewModel;

          if (range != null)
          {
            return CreateHorizontalRange(range, chart);
          }
        }

      }

      // A null item, or an item of any other type, yields no element.
      return null;
    }
    #endregion IPlotterElementFactory implementation

    #region Private methods

    private LineGraph CreateLineGraph(CanalViewModel canal)
    {
      // DataContext is set first, so all the relative binding paths below resolve against the
      // canal view model.
      LightLineGraph result = new LightLineGraph {DataContext = canal};
      // The legend text is copied from the canal name once and is not bound, so a later rename
      // does not update the legend.
      result.Description = new PenDescription(canal.CanalModel.Nome);
      result.SetBinding(PointsGraphBase.DataSourceProperty, "DataSource");
      result.SetBinding(UIElement.VisibilityProperty, new Binding("IsVisibleInGraph") {Converter = BooleanToVisibilityConverter});
      // Colour is bound locally to the attached stroke, which outranks the style; thickness is
      // left to DefaultLineGraphStyle and its Highlight triggers.
      result.SetBinding(LineGraphStyleManager.AttachedStrokeProperty, new Binding("SeriesColor") { Converter = ColorToSolidColorBrushConverter });
      result.Style = DefaultLineGraphStyle;

      // XOffset and YOffset combine into a DataTransform that shifts every point; an offset of
      // (10, -2) draws the data point (5, 3) at (15, 1).
      MultiBinding offsetPlottedBinding = new MultiBinding();
      offsetPlottedBinding.Bindings.Add(new Binding("XOffset"));
      offsetPlottedBinding.Bindings.Add(new Binding("YOffset"));
      offsetPlottedBinding.Converter = OffsetToDataTransformConverter;
      result.SetBinding(PointsGraphBaseExtensions.DataTransformBindingProperty, offsetPlottedBinding);

      // Makes the viewport compare this graph's content bounds exactly rather than approximately.
      Viewport2D.SetUsesApproximateContentBoundsComparison(result, false);

      return result;
    }

    private IPlotterElement CreatePonto(PontoMarcado ponto)
    {
      var result = new VerticalLine() { DataContext = ponto };
      result.SetBinding(VerticalLine.ValueProperty, "Instante");
      result.SetBinding(VerticalLine.VisibilityProperty, new Binding("IsVisible") { Converter = BooleanToVisibilityConverter });
      // Source is the same point as the DataContext; the line is 3.0 thick when the point is
      // highlighted and 1.5 otherwise.
      result.SetBinding(VerticalLine.StrokeThicknessProperty,
                        new Binding("IsHighlighted") { Source = ponto, Converter = PontoHighlightedConverter });
      result.Style = DefaultVerticalLineStyle;
      return result;
    }

    /// <summary>
    /// This needs the chart's DataContext to be a GraphViewModel; without one, no line is created.
    /// </summary>
    private IPlotterElement CreateHorizontalLine(ChartPlotter chart, EstatisticaViewModel item)
    {
      var vm = chart.DataContext as GraphViewModel;
      if (vm == null)
      {
        return null;
      }

      // SingleOrDefault gives null when no canal owns the statistic and throws
      // InvalidOperationException when more than one does. With a null canal, the value converter
      // passes the value through without scaling.
      var canalVm = vm.Canais.SingleOrDefault(n => n.Estatisticas.Contains(item));

      var result = new HorizontalLine() { DataContext = item };
      result.SetBinding(HorizontalLine.ValueProperty,CreateEstatValueMultiBinding(item, canalVm));
      result.SetBinding(HorizontalLine.StrokeProperty, new Binding("SeriesColor") { Source = canalVm, Converter = ColorToSolidColorBrushConverter });
      return result;
    }

    private IPlotterElement CreateHorizontalRange(EstatisticaViewModel range, ChartPlotter chart)
    {
      var vm = chart.DataContext as GraphViewModel;
      if (vm == null)
      {
        return null;
      }

      var result = new HorizontalRange();

      var canalVm = vm.Canais.SingleOrDefault(n => n.Estatisticas.Contains(range));

      result.DataContext = range;
      // The range's lower and upper bounds are each bound to one side of the statistic's Value and
      // rescaled in the same way as a single line.
      result.SetBinding(RangeHighlight.Value1Property, CreateEstatValueMultiBinding(range, canalVm, "Value.Min"));
      result.SetBinding(RangeHighlight.Value2Property, CreateEstatValueMultiBinding(range, canalVm, "Value.Max"));
      result.SetBinding(RangeHighlight.FillProperty, new Binding("SeriesColor") { Source = canalVm, Converter = ColorToSolidColorBrushConverter });
      return result;
    }

    /// <summary>
    /// The first binding has no path, so it yields the canal view model itself as values[0]; the
    /// statistic value at the given path becomes values[1].
    /// </summary>
    private MultiBinding CreateEstatValueMultiBinding(EstatisticaViewModel est, object canalVm, string valueBindingPath = "Value")
    {
      var result = new MultiBinding();
      var canalBinding = new Binding() { Source = canalVm };
      var valueBinding = new Binding(valueBindingPath) { Source = est };
      result.Bindings.Add(canalBinding);
      result.Bindings.Add(valueBinding);
      result.Converter = EstatisticaValueConverter;
      return result;
    }
    #endregion
  }

  /// <summary>
  /// Adds the numeric ConverterParameter to the bound thickness and converts the sum to the target
  /// type; ConvertBack subtracts it again. For example, SeriesThickness 2.0 with parameter 2 gives
  /// 4.0. A value that is not IConvertible leaves the target unchanged, and a missing parameter
  /// adds 0.
  /// </summary>
  internal class SeriesThicknessConverter : IValueConverter
  {
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      IConvertible doubleValue = value as IConvertible;
      IConvertible parameterValue = parameter as IConvertible;

      if (doubleValue == null)
      {
        return Binding.DoNothing;
      }

      double addParameter = parameterValue != null ? parameterValue.ToDouble(culture) : 0;

      return System.Convert.ChangeType(doubleValue.ToDouble(culture) + addParameter, targetType, culture);
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      IConvertible doubleValue = value as IConvertible;
      IConvertible parameterValue = parameter as IConvertible;

      if (doubleValue == null)
      {
        return Binding.DoNothing;
      }

      double subParameter = parameterValue != null ? parameterValue.ToDouble(culture) : 0;

      return System.Convert.ChangeType(doubleValue.ToDouble(culture) - subParameter, targetType, culture);
    }
  }

  /// <summary>
  /// Builds a DataTransform that shifts points by the bound X and Y offsets. The forward function
  /// adds the offsets and the inverse subtracts them, so a point mapped one way and back returns to
  /// where it started.
  /// </summary>
  public class OffsetToDataTransformConverter : IMultiValueConverter
  {
    #region Implementation of IMultiValueConverter

    public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Both values must be boxed doubles. A boxed int, or DependencyProperty.UnsetValue before
      // the bindings resolve, fails the cast and leaves the target unchanged.
      try
      {
        double xOffset = (double)values[0];
        double yOffset = (double)values[1];

        return new LambdaDataTransform(n => new Point(n.X + xOffset, n.Y + yOffset), n => new Point(n.X - xOffset, n.Y - yOffset));
      }
      catch (System.InvalidCastException)
      {
        return System.Windows.Data.Binding.DoNothing;
      }
    }

    public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      // Conversion works one way only.
      throw new System.NotSupportedException();
    }

    #endregion
  }

  /// <summary>
  /// Rescales a statistic value according to its canal. values[0] is the canal view model and
  /// values[1] is the raw statistic value. Scaled canals over double, ushort or byte are mapped
  /// into the graph's range. Any other canal, including null, gets the raw value converted to the
  /// target type.
  /// </summary>
  internal class EstatisticaValueConverter : IMultiValueConverter
  {
    #region Implementation of IMultiValueConverter

    public object Convert(object[] values, System.Type targetType, object parameter,
                          System.Globalization.CultureInfo culture)
    {
      var doubleCanal = values[0] as ScaledMappingDynamicDataDisplayCanalViewModel<double>;
      if (doubleCanal != null)
      {
        return ConvertValue(doubleCanal, values[1], culture);
      }

      var ushortCanal = values[0] as ScaledMappingDynamicDataDisplayCanalViewModel<ushort>;
      if (ushortCanal != null)
      {
        return ConvertValue(ushortCanal, values[1], culture);
      }

      var byteCanal = values[0] as ScaledMappingDynamicDataDisplayCanalViewModel<byte>;
      if (byteCanal != null)
      {
        return ConvertValue(byteCanal, values[1], culture);
      }

      return System.Convert.ChangeType(values[1], targetType);
    }

    public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter,
                                System.Globalization.CultureInfo culture)
    {
      throw new System.NotSupportedException();
    }

    #endregion

    /// <summary>
    /// Maps the canal's range [canalMin, canalMax] linearly onto [0, MaximoValor]. With a minimum
    /// of 10, a maximum of 60 and MaximoValor 100, the factor is 2, so a value of 35 becomes 50.
    /// When canalMax equals canalMin, the double division gives infinity or NaN.
    /// </summary>
    private double ConvertValue<TSensorData>(ScaledMappingDynamicDataDisplayCanalViewModel<TSensorData> sm, object v, System.Globalization.CultureInfo culture)
    {
      var canalMax = sm.GetCanalMax();
      var canalMin = sm.GetCanalMin();
      var graph = sm.GraphVM;
      // The statistic value must be IConvertible, otherwise this cast throws.
      var value = ((System.IConvertible)v).ToDouble(culture);

      var scaleFactor = decimal.ToDouble(graph.MaximoValor)/(canalMax - canalMin);
      var yOffset = canalMin;

      return (value - yOffset)*scaleFactor;
    }
  }

  /// <summary>
  /// Maps a point's highlighted flag to a line thickness: 3.0 when highlighted and 1.5 otherwise,
  /// matching the default vertical line style. The bound value must be a bool.
  /// </summary>
  public class PontoHighlightedConverter : IValueConverter
  {
    #region Implementation of IValueConverter

    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      bool highlighted = (bool)value;

      return highlighted ? 3.0 : 1.5;
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new System.NotSupportedException();
    }

    #endregion
  }
}
