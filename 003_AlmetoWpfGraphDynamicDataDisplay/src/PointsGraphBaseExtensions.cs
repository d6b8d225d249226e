/*
 * Defines an attached DataTransform property that can be bound and forwards each new value to a
 * PointsGraphBase's DataTransform. The factory uses it to bind the offset transform built from a
 * canal's XOffset and YOffset. The null default does not fire the callback, so a graph keeps its
 * own transform until a value arrives.
 */
using System.Windows;
using Microsoft.Research.DynamicDataDisplay;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
  public class PointsGraphBaseExtensions : DependencyObject
  {
    public static readonly DependencyProperty DataTransformBindingProperty =
        DependencyProperty.RegisterAttached("DataTransformBinding", typeof(DataTransform), typeof(PointsGraphBaseExtensions), new FrameworkPropertyMetadata(null, OnDataTransformBindingChanged));
    /// <summary>
    /// The callback casts the target to PointsGraphBase, so it only works on such elements; a null
    /// new value clears the graph's DataTransform.
    /// </summary>
    static void OnDataTransformBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var target = (PointsGraphBase)(d);
      target.DataTransform = (DataTransform)e.NewValue;
    }

    public static DataTransform GetDataTransformBinding(PointsGraphBase target)
    {
      return (DataTransform)target.GetValue(DataTransformBindingProperty);
    }

    public static void SetDataTransformBinding(PointsGraphBase target, DataTransform value)
    {
      target.SetValue(DataTransformBindingProperty, value);
    }
  }
}
