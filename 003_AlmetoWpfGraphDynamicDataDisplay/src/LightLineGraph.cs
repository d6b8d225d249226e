/*
 * Line graph that keeps only points inside the visible time range, thins them in screen space and
 * removes collinear ones before drawing. UpdateCore fills two reused lists. One holds the visible
 * data points and is exposed as DataVisiblePoints; the other holds screen points that OnRenderCore
 * strokes as one open polyline. Both lists are overwritten in place and trimmed rather than
 * reallocated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using System.Windows.Media.Effects;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Almeto.Wpf.Graph.DynamicDataDisplay {
	public class LightLineGraph : LineGraph {
		public ReadOnlyCollection<Point> DataVisiblePoints { get; set; }


		private List<Point> _pointsToDraw;
		private List<Point> _visiblePoints;
		protected override void UpdateCore() {
			if (DataSource == null) return;
			if (Plotter == null) return;
			if (!IsVisible) return;
			CoordinateTransform transform = GetTransform();
			DataRect bounds = Viewport.Visible.ViewportToData(transform);
			// The padding is in data units, so points up to 0.1 outside the visible time range are
			// still kept.
			double pad = 0.1;
			double xmin = bounds.XMin - pad;
			double xmax = bounds.XMax + pad;
			if (_visiblePoints == null) {
				_visiblePoints = new List<Point>();
			}
			if (_pointsToDraw == null) {
				_pointsToDraw = new List<Point>();
			}

			IPointEnumerator enumerator = DataSource.GetEnumerator(GetContext());

			Point point = new Point();

			int count = 0;
			while (enumerator.MoveNext()) {
				enumerator.GetCurrent(ref point);

				// A point above or below the view still joins its neighbours; drawing clips it.
				if (point.X >= xmin && point.X <= xmax) {
					if (_visiblePoints.Count == count) {
						_visiblePoints.Add(point);
					} else {
						_visiblePoints[count] = point;
					}
					count++;
				}
			}

			if (count < _visiblePoints.Count) {
				_visiblePoints.RemoveRange(count, _visiblePoints.Count - count);
			}

			// This thins with a 2-pixel threshold. The returned count is the number of screen
			// points written, and entries past it are removed below.
			count = Filter(_visiblePoints, _pointsToDraw, transform, count, 2);

			while (count < _pointsToDraw.Count) {
				_pointsToDraw.RemoveAt(count);
			}

			while (RemoveCollinearPoints(_pointsToDraw)) ;

			// AsReadOnly wraps the same list that later updates overwrite, so a held
			// DataVisiblePoints shows the newest update, not a snapshot.
			DataVisiblePoints = _visiblePoints.AsReadOnly();
			RaisePropertyChanged("DataVisiblePoints");
		}

		/// <summary>
		/// Keeps the first point, then each point that moves more than threshold pixels on X or Y
		/// from the last kept one. With threshold 2, screen points (0,0), (1,1), (3,0) keep (0,0)
		/// and (3,0). With count 0, nothing is written and 0 is returned.
		/// </summary>
		private static int Filter(List<Point> points, List<Point> filtered, CoordinateTransform transform, int count, double threshold) {
			if (count == 0)
				return 0;

			Point prevPoint = points[0].DataToScreen(transform);

			int index = 0;

			if (filtered.Count == index) {
				filtered.Add(prevPoint);
			} else {
				filtered[index] = prevPoint;
			}
			Point curPoint;
			Vector diff;

			int destIndex = 1;

			for (index = 1; index < count; index++) {
				curPoint = points[index].DataToScreen(transform);

				diff = curPoint - prevPoint;
				if (Math.Abs(diff.X) > threshold || Math.Abs(diff.Y) > threshold) {
					if (filtered.Count == destIndex) {
						filtered.Add(curPoint);
					} else {
						filtered[destIndex] = curPoint;
					}
					prevPoint = curPoint;
					destIndex++;
				}
			}

			return destIndex;
		}

		/// <summary>
		/// Removes a middle point when the determinant of it and its neighbours is exactly zero.
		/// Returns whether anything was removed, so the caller repeats passes until one removes
		/// nothing.
		/// </summary>
		private static bool RemoveCollinearPoints(List<Point> points) {
			int countBefore = points.Count;
			if (countBefore < 3) {
				return false;
			}
			int count = countBefore;
			int i1 = 0;
			int i2 = 1;
			for (int i3 = 2; i3 < countBefore; i3++) {
				if (det(points[i1], points[i2], points[i3]) == 0) {
					points.RemoveAt(i2);
					countBefore--;
				}
				i1++;
				i2++;
			}
			return countBefore != count;
		}

		/// <summary>
		/// This is twice the signed triangle area, equal to (p1 - p0) cross (p2 - p0); e.g. (0,0),
		/// (1,1), (2,2) gives 0.
		/// </summary>
		private static double det(Point p0, Point p1, Point p2) {
			return p0.X * p1.Y + p0.Y * p2.X + p1.X * p2.Y - p1.Y * p2.X - p0.Y * p1.X - p0.X * p2.Y;
		}

		protected override void OnRenderCore(DrawingContext dc, RenderState state) {
			if (DataSource == null) return;

			if (_pointsToDraw != null && _pointsToDraw.Count > 0) {
				StreamGeometry geometry = new StreamGeometry();

				using (StreamGeometryContext gc = geometry.Open()) {
					// The figure is open and unfilled, and DrawGeometry gets a null brush, so only
					// the line is stroked.
					gc.BeginFigure(_pointsToDraw[0], false, false);
					gc.PolyLineTo(_pointsToDraw, true, SmoothLinesJoin);
				}

				geometry.Freeze();

				dc.DrawGeometry(null, LinePen, geometry);
			}
		}
	}
}
