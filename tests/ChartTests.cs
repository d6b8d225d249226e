/*
 * Checks that the mapping adapter enumerates a channel's readings as chart points, with the
 * instant on X and the mapped value on Y, and that it raises DataChanged when the channel gets a
 * new reading.
 */
using System.Collections.Generic;
using System.Windows;
using Almeto.Wpf.Graph;
using Almeto.Wpf.Graph.DynamicDataDisplay.Adapters;
using Xunit;

namespace ALMETO.Tests
{
    /// <summary>
    /// 003: a channel as chart points.
    /// </summary>
    public class ChartTests
    {
        [Fact]
        public void ChannelIsReadAsMappedPointsAndRefreshedOnChange()
        {
            var canal = new GenericCanal<double>();
            canal.Add(0.5, 1.5);
            canal.Add(1.0, 2.5);
            // The mapping doubles each value, so readings 1.5 and 2.5 become Y values 3 and 5,
            // while the instants 0.5 and 1.0 stay as X.
            var source = new MappingIGenericCanalToIPointDataSourceAdapter<double>(canal, v => v * 2);
            var changes = 0;
            source.DataChanged += (s, e) => changes++;

            var points = new List<Point>();
            // GetCurrent fills the one reused point by ref; Point is a struct, so each Add stores
            // a copy of it.
            var enumerator = source.GetEnumerator(null);
            var point = new Point();
            while (enumerator.MoveNext())
            {
                enumerator.GetCurrent(ref point);
                points.Add(point);
            }
            Assert.Equal(new[] { new Point(0.5, 3), new Point(1.0, 5) }, points);

            canal.Add(1.5, 4);
            Assert.Equal(1, changes);
        }
    }
}
