/*
 * Contract for building, from an arbitrary data item, a plotter element for a given chart plotter.
 */
using System.Windows;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
    public interface IPlotterElementFactory
    {
        IPlotterElement CreatePlotterElement(ChartPlotter plotter, object item);
    }
}
