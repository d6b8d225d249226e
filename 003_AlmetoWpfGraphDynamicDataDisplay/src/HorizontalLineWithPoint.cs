/*
 * Viewport shape that draws a horizontal line across the visible x range at the height of Point,
 * plus an ellipse centred on Point. The line and ellipse live in one geometry group that is
 * returned as the defining geometry, so they are updated in place. Changing Point recomputes their
 * screen positions, while the ellipse radii follow the radius properties through bindings.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace Almeto.Wpf.Graph.DynamicDataDisplay {
	public class HorizontalLineWithPoint : ViewportShape {
		public static readonly DependencyProperty PointProperty =
			DependencyProperty.Register("Point", typeof(Point), typeof(HorizontalLineWithPoint),
										new PropertyMetadata(new PropertyChangedCallback(OnPointChanged)));
		/// <summary>
		/// This is registered without metadata, so the radius defaults to 0 and the marker has zero
		/// size until a radius is set.
		/// </summary>
		public static readonly DependencyProperty PointRadiusXProperty =
			DependencyProperty.Register("PointRadiusX", typeof(double), typeof(HorizontalLineWithPoint));
		public static readonly DependencyProperty PointRadiusYProperty =
			DependencyProperty.Register("PointRadiusY", typeof(double), typeof(HorizontalLineWithPoint));

		private readonly GeometryGroup _geometryGroup;
		private readonly LineGeometry _line;
		private readonly EllipseGeometry _ellipse;

		public HorizontalLineWithPoint() {
			_geometryGroup = new GeometryGroup();
			_line = new LineGeometry();
			_ellipse = new EllipseGeometry();

			// Radius changes reach the ellipse through these bindings rather than through property
			// callbacks, so setting PointRadiusX or PointRadiusY needs no update call.
			BindingOperations.SetBinding(_ellipse, EllipseGeometry.RadiusXProperty,
										 new Binding {
											 Path = new PropertyPath(PointRadiusXProperty),
											 Source = this
										 });
			BindingOperations.SetBinding(_ellipse, EllipseGeometry.RadiusYProperty,
										 new Binding {
											 Path = new PropertyPath(PointRadiusYProperty),
											 Source = this
										 });

			_geometryGroup.Children.Add(_line);
			_geometryGroup.Children.Add(_ellipse);
		}

		private static void OnPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((HorizontalLineWithPoint)d).UpdateUIRepresentationCore();
		}

		public Point Point {
			get { return (Point)GetValue(PointProperty); }
			set { SetValue(PointProperty, value); }
		}

		public double PointRadiusX {
			get { return (double)GetValue(PointRadiusXProperty); }
			set { SetValue(PointRadiusXProperty, value); }
		}

		public double PointRadiusY {
			get { return (double)GetValue(PointRadiusYProperty); }
			set { SetValue(PointRadiusYProperty, value); }
		}

		protected override Geometry DefiningGeometry {
			get { return _geometryGroup; }
		}

		protected override void UpdateUIRepresentationCore() {
			// Without a plotter, viewport or transform, the geometry keeps its last positions. A
			// Point set before the shape has a plotter is placed only when this runs again.
			if (Plotter != null && Plotter.Viewport != null && Plotter.Viewport.Transform != null) {
				double y = Point.Y;

				CoordinateTransform transform = Plotter.Viewport.Transform;

				// The line spans from the left to the right edge of Viewport.Visible at Point.Y;
				// e.g. with visible X from 0 to 10 and Point (4, 2), it runs from (0, 2) to (10,
				// 2) before conversion to screen space.
				Point leftViewPoint = new Point(Plotter.Viewport.Visible.XMin, y).DataToScreen(transform);
				Point rightViewPoint = new Point(Plotter.Viewport.Visible.XMax, y).DataToScreen(transform);

				_ellipse.Center = Point.DataToScreen(transform);
				_line.StartPoint = leftViewPoint;
				_line.EndPoint = rightViewPoint;
			}
		}
	}
}
