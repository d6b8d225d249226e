// Stand-in for the DynamicDataDisplay chart library: only the members this project calls, with plain bodies.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.Navigation
{
	/// <summary>Base of mouse navigations: forwards the plotter's mouse events to the OnPlotterMouse* methods.</summary>
	public abstract class MouseNavigationBase : FrameworkElement, IPlotterElement
	{
		private Plotter2D _plotter;

		Plotter IPlotterElement.Plotter { get { return _plotter; } }

		protected Viewport2D Viewport { get { return _plotter == null ? null : _plotter.Viewport; } }

		protected virtual void OnPlotterAttached(Plotter plotter)
		{
			_plotter = (Plotter2D)plotter;
			plotter.MouseDown += OnMouseDownHandler;
			plotter.MouseUp += OnMouseUpHandler;
			plotter.MouseMove += OnMouseMoveHandler;
			plotter.MouseWheel += OnMouseWheelHandler;
		}

		protected virtual void OnPlotterMouseDown(MouseButtonEventArgs e)
		{
		}

		protected virtual void OnPlotterMouseUp(MouseButtonEventArgs e)
		{
		}

		protected virtual void OnPlotterMouseMove(MouseEventArgs e)
		{
		}

		protected virtual void OnPlotterMouseWheel(MouseWheelEventArgs e)
		{
		}

		void IPlotterElement.OnPlotterAttached(Plotter plotter)
		{
			OnPlotterAttached(plotter);
		}

		void IPlotterElement.OnPlotterDetaching(Plotter plotter)
		{
			plotter.MouseDown -= OnMouseDownHandler;
			plotter.MouseUp -= OnMouseUpHandler;
			plotter.MouseMove -= OnMouseMoveHandler;
			plotter.MouseWheel -= OnMouseWheelHandler;
			_plotter = null;
		}

		private void OnMouseDownHandler(object sender, MouseButtonEventArgs e)
		{
			OnPlotterMouseDown(e);
		}

		private void OnMouseUpHandler(object sender, MouseButtonEventArgs e)
		{
			OnPlotterMouseUp(e);
		}

		private void OnMouseMoveHandler(object sender, MouseEventArgs e)
		{
			OnPlotterMouseMove(e);
		}

		private void OnMouseWheelHandler(object sender, MouseWheelEventArgs e)
		{
			OnPlotterMouseWheel(e);
		}
	}

	/// <summary>Draws the selection rectangle Border, in screen coordinates of the adorned element.</summary>
	public class RectangleSelectionAdorner : Adorner
	{
		public RectangleSelectionAdorner(UIElement element)
			: base(element)
		{
		}

		public Rect? Border { get; set; }

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (Border.HasValue)
				drawingContext.DrawRectangle(null, new Pen(Brushes.Black, 1), Border.Value);
		}
	}

	/// <summary>The chart's context menu; ChartPlotter shows StaticMenuItems as its ContextMenu.</summary>
	public class DefaultContextMenu
	{
		internal DefaultContextMenu()
		{
		}

		public ObservableCollection<object> StaticMenuItems { get; } = new ObservableCollection<object>();
	}
}

namespace Microsoft.Research.DynamicDataDisplay.Charts.Navigation
{
	/// <summary>
	/// A crosshair at Position, in screen coordinates of the plot area; with FollowMouse it moves to
	/// the mouse.
	/// </summary>
	public class CursorCoordinateGraph : FrameworkElement, IPlotterElement
	{
		public static readonly DependencyProperty PositionProperty =
			DependencyProperty.Register("Position", typeof(Point), typeof(CursorCoordinateGraph),
				new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsRender));

		private Plotter _plotter;

		public Point Position
		{
			get { return (Point)GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}

		public bool FollowMouse { get; set; } = true;

		/// <summary>Format of the X value; stored only, as no value label is drawn here.</summary>
		public string CustomXFormat { get; set; }

		Plotter IPlotterElement.Plotter { get { return _plotter; } }

		void IPlotterElement.OnPlotterAttached(Plotter plotter)
		{
			_plotter = plotter;
			plotter.MouseMove += OnPlotterMouseMove;
		}

		void IPlotterElement.OnPlotterDetaching(Plotter plotter)
		{
			plotter.MouseMove -= OnPlotterMouseMove;
			_plotter = null;
		}

		private void OnPlotterMouseMove(object sender, MouseEventArgs e)
		{
			if (FollowMouse)
				SetCurrentValue(PositionProperty, e.GetPosition(this));
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			var pen = new Pen(Brushes.Black, 1);
			var position = Position;
			drawingContext.DrawLine(pen, new Point(position.X, 0), new Point(position.X, ActualHeight));
			drawingContext.DrawLine(pen, new Point(0, position.Y), new Point(ActualWidth, position.Y));
		}
	}

	/// <summary>Axis navigation a ChartPlotter starts with; it does nothing here.</summary>
	public class AxisNavigation : IPlotterElement
	{
		public Plotter Plotter { get; private set; }

		public void OnPlotterAttached(Plotter plotter)
		{
			Plotter = plotter;
		}

		public void OnPlotterDetaching(Plotter plotter)
		{
			Plotter = null;
		}
	}

	/// <summary>Keyboard navigation a ChartPlotter starts with; it does nothing here.</summary>
	public class KeyboardNavigation : IPlotterElement
	{
		public Plotter Plotter { get; private set; }

		public void OnPlotterAttached(Plotter plotter)
		{
			Plotter = plotter;
		}

		public void OnPlotterDetaching(Plotter plotter)
		{
			Plotter = null;
		}
	}
}
