/*
 * Keeps, in order, only the points that lie inside the screen rectangle last given to
 * SetScreenRect, and returns them in a new list.
 */
using System.Windows;
using System.Collections.Generic;
using Microsoft.Research.DynamicDataDisplay.Filters;
using System;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
	public class PointsFilter : IPointsFilter
	{
		private Rect _screenRect;

		public event EventHandler Changed;

		protected void RaiseChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		public List<Point> Filter(List<Point> points)
		{
			List<Point> res = new List<Point>();

			foreach (var point in points)
			{
				// Rect.Contains counts points on the edges as inside.
				if (_screenRect.Contains(point))
					res.Add(point);
			}
			return res;
		}

		public void SetScreenRect(Rect screenRect)
		{
			_screenRect = screenRect;
		}
	}
}
