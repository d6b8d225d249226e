/*
 * Defines attached Stroke and StrokeThickness properties for LineGraph, so that style setters,
 * triggers and bindings can drive them. The factory's default line style uses them in this way.
 * Each property's change callback copies the new value onto the LineGraph's own property. The
 * registered defaults (Black, 1.0) do not fire the callbacks, so a graph keeps its own stroke
 * until one of these properties is set.
 */
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
  public class LineGraphStyleManager : DependencyObject
  {
    public static readonly DependencyProperty AttachedStrokeProperty =
        DependencyProperty.RegisterAttached("AttachedStroke", typeof(Brush), typeof(LineGraphStyleManager), new FrameworkPropertyMetadata(Brushes.Black, OnAttachedStrokeChanged));

    /// <summary>
    /// The callback expects a LineGraph target, and it writes the new value to LineGraph.Stroke
    /// even when that value is null.
    /// </summary>
    static void OnAttachedStrokeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LineGraph lineGraph = d as LineGraph;
      lineGraph.Stroke = e.NewValue as Brush;
    }

    public static Brush GetAttachedStrokeProperty(LineGraph target)
    {
      return target.GetValue(AttachedStrokeProperty) as Brush;
    }

    public static void SetAttachedStrokeProperty(LineGraph target, Brush value)
    {
      target.SetValue(AttachedStrokeProperty, value);
    }
    
    public static readonly DependencyProperty AttachedStrokeThicknessProperty =
            DependencyProperty.RegisterAttached("AttachedStrokeThickness", typeof(double), typeof(LineGraphStyleManager), new FrameworkPropertyMetadata(1.0, OnAttachedStrokeThicknessChanged));

    /// <summary>
    /// Unboxes the new value as a double, so the thickness a style or binding supplies must resolve
    /// to a double. The factory's SeriesThicknessConverter converts its result to the target type
    /// for this reason.
    /// </summary>
    static void OnAttachedStrokeThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LineGraph lineGraph = d as LineGraph;
      lineGraph.StrokeThickness = (double)e.NewValue;
    }

    public static double GetAttachedStrokeThickness(LineGraph target)
    {
      return (double)target.GetValue(AttachedStrokeThicknessProperty);
    }

    public static void SetAttachedStrokeThickness(LineGraph target, double value)
    {
      target.SetValue(AttachedStrokeThicknessProperty, value);
    }
  }
}
