/*
 * Declares a public class with no members, so it adds no behavior or state of its own.
 */
using System.Windows;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.Navigation;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

namespace Almeto.Wpf.Graph.DynamicDataDisplay.Controls
{
    public class DraggableCursorCoordinateGraph
    {
    }
}
