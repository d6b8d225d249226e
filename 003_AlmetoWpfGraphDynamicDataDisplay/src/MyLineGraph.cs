/*
 * Line graph that collects the data points inside the visible time range on each update and
 * converts them to screen points for drawing. When there are more points than the output is pixels
 * wide, a point is kept only if it moves more than one pixel from the last kept one. The offset
 * given to Deslocar is stored and read back through DeslocamentoAtual.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using System.Linq;

namespace Almeto.Wpf.Graph.DynamicDataDisplay {
	public class MyLineGraph : LineGraph {
		public ReadOnlyCollection<Point> DataVisiblePoints { get; set; }

		private List<Point> pointsToDraw;
		private Point _offset;
		protected override void UpdateCore() {
			if (DataSource == null) return;
			if (Plotter == null) return;
			if (!IsVisible) return;
			CoordinateTransform transform = GetTransform();
			DataRect bounds = Viewport.Visible.ViewportToData(transform);
			double pad = 0.1;
			double xmin = bounds.XMin - pad;
			double xmax = bounds.XMax + pad;
			// A new list is built on each update, so the DataVisiblePoints collection from an
			// earlier update stays unchanged.
			List<Point> points = new List<Point>();
			var enumerator = DataSource.GetEnumerator(GetContext());
			Point point = new Point();
			while (enumerator.MoveNext()) {
				enumerator.GetCurrent(ref point);

				// Only the visible time range is kept; a point above or below the view still joins
				// its neighbours, and drawing clips it.
				if (point.X >= xmin && point.X <= xmax) {
					points.Add(point);
				}
			}
			// With an output 800 pixels wide, 5000 visible points are thinned, while 600 are all
			// converted without thinning.
			if (points.Count > Viewport.Output.Width) {
				pointsToDraw = FiltrarPontos(points, 1);
			} else {
				pointsToDraw = points.DataToScreen(transform).ToList();
			}
			DataVisiblePoints = points.AsReadOnly();
			RaisePropertyChanged("DataVisiblePoints");
		}
		/// <summary>
		/// Keeps the first point, then each point whose screen position differs by more than
		/// threshold on X or Y from the last kept one.
		/// </summary>
		private List<Point> FiltrarPontos(List<Point> pontos, double threshold) {
			var filtered = new List<Point>();

			var transform = GetTransform();

			Point prevPoint = pontos[0].DataToScreen(transform);

			filtered.Add(prevPoint);

			for (int i = 1; i < pontos.Count; i++) {
				Point curPoint = pontos[i].DataToScreen(transform);
				Vector diff = curPoint - prevPoint;
				if (Math.Abs(diff.X) > threshold || Math.Abs(diff.Y) > threshold) {
					filtered.Add(curPoint);
					prevPoint = curPoint;
				}
			}

			return filtered;
		}
		protected override void OnRenderCore(DrawingContext dc, RenderState state) {
			if (DataSource == null) return;

			if (pointsToDraw != null && pointsToDraw.Count > 0) {
				StreamGeometry geometry = new StreamGeometry();

				using (StreamGeometryContext gc = geometry.Open()) {
					// The open figure starts at the first point, and the null brush passed below
					// means only the line is stroked.
					gc.BeginFigure(pointsToDraw[0], false, false);
					gc.PolyLineTo(pointsToDraw, true, SmoothLinesJoin);
				}

				geometry.Freeze();

				dc.DrawGeometry(null, LinePen, geometry);
			}
		}
		public void Deslocar(double offsetX, double offsetY) {
			_offset.X = offsetX;
			_offset.Y = offsetY;
			Update();
		}
		public Point DeslocamentoAtual {
			get { return _offset; }
		}
	}
}
