/*
 * Draws a line graph by reading the data source into a reused point list only when the data or
 * FilterLevel has changed, smoothing it when FilterLevel is nonzero. Each UpdateCore then turns
 * just the visible run into screen points and drops points too close to the last kept one.
 * OnRenderCore draws that list as one frozen polyline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using CollectionExtensions;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
	public class QuickLineGraph : LineGraph
	{
		/// <summary>
		/// A view over a backing list whose Count can be smaller than the backing size. Clear only
		/// resets Count, and Add overwrites old slots before it grows the list, so each redraw
		/// reuses the same storage.
		/// </summary>
		private class PointsToDrawList : IList<Point>
		{
			private readonly IList<Point> _mainlist;

			public PointsToDrawList(IList<Point> mainlist)
			{
				_mainlist = mainlist;
			}

			#region Implementation of IEnumerable

			IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public IEnumerator<Point> GetEnumerator()
			{
				for (var i = 0; i < Count; i++)
				{
					yield return _mainlist[i];
				}
			}

			#endregion

			#region Implementation of ICollection<Point>

			public void Add(Point item)
			{
				if (_mainlist.Count <= Count)
				{
					_mainlist.Add(item);
					++Count;
				}
				else
				{
					_mainlist[Count++] = item;
				}
			}

			public void Clear()
			{
				Count = 0;
			}

			public bool Contains(Point item)
			{
				var index = _mainlist.IndexOf(item);

				return 0 <= index && index < Count;
			}

			public void CopyTo(Point[] array, int arrayIndex)
			{
				for (var i = 0; i < Count; i++)
				{
					array[arrayIndex] = _mainlist[i];
					++arrayIndex;
				}
			}

			public bool Remove(Point item)
			{
				throw new NotSupportedException();
			}

			public int Count { get; private set; }

			public bool IsReadOnly
			{
				get { return true; }
			}

			#endregion

			#region Implementation of IList<Point>

			public int IndexOf(Point item)
			{
				var index = _mainlist.IndexOf(item);

				return index >= Count ? -1 : index;
			}

			public void Insert(int index, Point item)
			{
				throw new NotSupportedException();
			}

			public void RemoveAt(int index)
			{
				throw new NotSupportedException();
			}

			public Point this[int index]
			{
				get
				{
					if (index >= Count) throw new IndexOutOfRangeException();

					return _mainlist[index];
				}
				set
				{
					if (index >= Count) throw new IndexOutOfRangeException();

					_mainlist[index] = value;
				}
			}

			#endregion
		}

		/// <summary>
		/// Data-space points from the last read of the data source, smoothed in place when
		/// FilterLevel is nonzero.
		/// </summary>
		private List<Point> _points;
		private int _pointsCount;
		private PointsToDrawList _pointsToDraw;
		/// <summary>
		/// Set when the data or FilterLevel changes, so the next UpdateCore reads the source again.
		/// </summary>
		private bool _pointsDirty;

		// Copies all points from DataSource to _points array and notifies that
		// underlying data has been changed
		// Sets _pointsDirty to false
		void UpdatePoints()
		{
			var ds = DataSource;
			if (ds == null) return;

			if (_points == null)
				_points = new List<Point>(20000);

			var enumerator = ds.GetEnumerator(GetContext());
			var p = new Point();
			var index = 0;

			while (enumerator.MoveNext())
			{
				enumerator.GetCurrent(ref p);

				// _points is reused between updates; the slots a longer earlier series left past
				// the new end are dropped below.
				if (_points.Count == index)
				{
					_points.Add(p);
				}
				else
				{
					_points[index] = p;
				}

				index++;
			}

			_pointsCount = index;
			// Trims the tail left by a longer earlier series, so _pointsCount and _points.Count
			// agree; reading 5 points into a list of 8 removes 3.
			_points.RemoveRange(index, _points.Count - index);

			Filter();

			_pointsDirty = false;
		}

		protected override void UpdateCore()
		{
			if (DataSource == null || Plotter == null || !IsVisible) return;

			if (_points == null || _pointsDirty)
			{
				UpdatePoints();
			}

			if (_pointsToDraw == null)
			{
				_pointsToDraw = new PointsToDrawList(new List<Point>(_pointsCount));
			}
			else
			{
				_pointsToDraw.Clear();
			}

			// With fewer than two points there is no line; the list cleared just above makes
			// OnRenderCore draw nothing.
			if (_points.Count < 2) return;

			var transform = GetTransform();


			var screenRect = (DataRect)Viewport.Visible.ViewportToScreen(transform);
			var dataRect = Viewport.Visible.ViewportToData(transform);

			var dataLeft = dataRect.XMin;

			// Drawing starts at the index IndexOfNearestElement gives for the left edge of the
			// visible data, matched on X.
			var iLeft = _points.IndexOfNearestElement(dataLeft, n => n.X);

			var right = screenRect.XMax;

			var previous = _points[iLeft].DataToScreen(transform);
			_pointsToDraw.Add(previous);

			// The test is on the last kept point, so the first kept point past the right edge is
			// still added and the line reaches the edge.
			while (++iLeft < _pointsCount && previous.X < right)
			{
				var current = _points[iLeft].DataToScreen(transform);

				// This code allows us not to store all lines in collection
				// (because there may be tens of thousands of them
				// and even drawing of single StreamGeometry of few thousands lines
				// lags)

				var delta = current - previous;
				var deltaLength = Math.Abs(delta.LengthSquared);

				const double minPixelsLength = 0.5;

				// deltaLength is a squared length, so a point is kept only if it lies more than
				// about 0.71 pixels from the last kept one; from (10,10), a point at (10.5,10.4)
				// gives 0.41 and is dropped.
				if (deltaLength > minPixelsLength)
				{
					_pointsToDraw.Add(current);
					previous = current;
				}
			}
		}

		protected override void OnRenderCore(DrawingContext dc, RenderState state)
		{
			if (DataSource == null) return;

			if (_pointsToDraw != null)
			{
				if (_pointsToDraw.Count > 0)
				{
					var geometry = new StreamGeometry();

					using (var gc = geometry.Open())
					{
						gc.BeginFigure(_pointsToDraw[0], isFilled: false, isClosed: false);
						gc.PolyLineTo(_pointsToDraw, isStroked: true, isSmoothJoin: SmoothLinesJoin);
					}

					geometry.Freeze();

					dc.DrawGeometry(brush: null, pen: LinePen, geometry: geometry);
				}
			}
		}

		protected override void OnDataChanged()
		{
			_pointsDirty = true;

			base.OnDataChanged();
		}

		#region Filtering

		public static readonly DependencyProperty FilterLevelProperty =
			DependencyProperty.Register("FilterLevel", typeof(int),
			  typeof(QuickLineGraph), new PropertyMetadata(0, OnFilterLevelChanged));

		private static void OnFilterLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var lineGraph = (QuickLineGraph)d;
			// Only marks the points dirty; the new level applies the next time UpdateCore runs.
			lineGraph._pointsDirty = true;
		}

		public int FilterLevel
		{
			get { return (int)GetValue(FilterLevelProperty); }
			set { SetValue(FilterLevelProperty, value); }
		}

		// Simple indexed filtering, just for example
		private void Filter()
		{
			// Replaces each Y with the mean of a window of 2*FilterLevel+1 original Ys centred on
			// it. The first and last FilterLevel points keep their values, and with fewer points
			// than the window nothing changes.
			var level = FilterLevel;

			if (level == 0) return;

			var d = level * 2 + 1;

			if (_pointsCount < d) return;

			var start = level;
			var end = _pointsCount - start;

			var a = start;
			var b = a + 1;

			// Earlier slots are overwritten with smoothed values, so the original Y that leaves
			// the window must come from this copy of the last FilterLevel+1 originals.
			var oldYs = new double[b];

			double sum = 0;

			for (var i = 0; i < d; i++)
			{
				var oldy = _points[i].Y;
				sum += oldy;

				if (i < b)
				{
					oldYs[i] = oldy;
				}
			}

			// Point is a struct, so the list returns a copy that must be written back.
			var p = _points[start];
			p.Y = sum / d;
			_points[start] = p;

			for (var i = start + 1; i < end; i++)
			{
				var p1 = _points[i];
				var p2 = _points[i + a];
				var px = oldYs[0];
				var p0 = _points[i - 1];

				var pj = 0;

				for (; pj < b - 1; pj++)
				{
					oldYs[pj] = oldYs[pj + 1];
				}

				oldYs[pj] = p1.Y;

				// Running mean: the previous smoothed Y plus the entering Y minus the leaving Y,
				// over d. For level 1 and Ys 0,3,0,3: Y1 = (0+3+0)/3 = 1, then Y2 = 1 + (3-0)/3 =
				// 2, the mean of 3,0,3.
				p1.Y = p0.Y + (p2.Y - px) / d;
				_points[i] = p1;
			}
		}

		#endregion
	}
}
