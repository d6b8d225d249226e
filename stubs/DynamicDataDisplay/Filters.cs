// Stand-in for the DynamicDataDisplay chart library: only the members this project calls, with plain bodies.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Filters
{
	/// <summary>Filters the screen points of a graph.</summary>
	public interface IPointsFilter
	{
		event EventHandler Changed;

		List<Point> Filter(List<Point> points);

		void SetScreenRect(Rect screenRect);
	}
}
