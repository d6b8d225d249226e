/*
 * A canal view model whose y values come from a mapping that the caller supplies for each
 * TSensorData sample. When the base class asks for the adapted canal, it supplies a mapping
 * adapter built with that function. It reports the canal's minimum and maximum by passing the
 * model's Min and Max through the same mapping, so those limits are in the same units as the
 * plotted points.
 */
using System;
using System.Windows.Media;
using Almeto.Extensions;
using Almeto.Wpf.Graph.DynamicDataDisplay.Adapters;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
  public class MappingDynamicDataDisplayCanalViewModel<TSensorData> : DynamicDataDisplayCanalViewModel
  {
    private readonly Func<TSensorData, double> _yValueMapping;
    public MappingDynamicDataDisplayCanalViewModel(ICanal canal, bool isVisible,
                                                   Color seriesColor, double seriesThickness,
                                                   Func<TSensorData, double> yValueMapping)
        : base(canal, isVisible, seriesColor, seriesThickness)
    {
      _yValueMapping = yValueMapping;
    }

    protected override ICanalToIPointDataSourceAdapter CreateAdaptedICanal(ICanal canal)
    {
      return CreateMappingAdaptedCanal(canal, _yValueMapping);
    }

    /// <summary>
    /// Subclasses can override this to return a different mapping adapter, and it still receives
    /// the same mapping function.
    /// </summary>
    protected virtual MappingIGenericCanalToIPointDataSourceAdapter<TSensorData> CreateMappingAdaptedCanal(
      ICanal canal, Func<TSensorData, double> mapping)
    {
      return new MappingIGenericCanalToIPointDataSourceAdapter<TSensorData>(canal, mapping);
    }

    public override double GetCanalMax()
    {
      // Max is cast to TSensorData before it is mapped; with a mapping of x => x * 0.1, a raw
      // maximum of 500 is reported as 50.
      return _yValueMapping.Invoke(CanalModel.Max.CastOrDefault<TSensorData>());
    }

    public override double GetCanalMin()
    {
      return _yValueMapping.Invoke(CanalModel.Min.CastOrDefault<TSensorData>());
    }
  }
}
