// Stand-in for the DynamicDataDisplay chart library: only the members this project calls, with plain bodies.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
	/// <summary>A shape placed in data coordinates; its geometry is recomputed whenever the viewport changes.</summary>
	public abstract class ViewportShape : Shape, IPlotterElement
	{
		public Plotter2D Plotter { get; private set; }

		Plotter IPlotterElement.Plotter { get { return Plotter; } }

		protected abstract void UpdateUIRepresentationCore();

		internal void UpdateUIRepresentation()
		{
			UpdateUIRepresentationCore();
			InvalidateMeasure();
			InvalidateVisual();
		}

		void IPlotterElement.OnPlotterAttached(Plotter plotter)
		{
			Plotter = (Plotter2D)plotter;
			Plotter.Viewport.PropertyChanged += OnViewportPropertyChanged;
			UpdateUIRepresentation();
		}

		void IPlotterElement.OnPlotterDetaching(Plotter plotter)
		{
			Plotter.Viewport.PropertyChanged -= OnViewportPropertyChanged;
			Plotter = null;
		}

		private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
		{
			UpdateUIRepresentation();
		}

		internal static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ViewportShape)d).UpdateUIRepresentation();
		}
	}

	/// <summary>A line across the visible X range at Y = Value.</summary>
	public class HorizontalLine : ViewportShape
	{
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(double), typeof(HorizontalLine), new PropertyMetadata(0.0, OnValueChanged));

		private readonly LineGeometry _line = new LineGeometry();

		protected override Geometry DefiningGeometry { get { return _line; } }

		protected override void UpdateUIRepresentationCore()
		{
			if (Plotter == null)
				return;
			var transform = Plotter.Viewport.Transform;
			var visible = Plotter.Viewport.Visible;
			var y = (double)GetValue(ValueProperty);
			_line.StartPoint = new Point(visible.XMin, y).DataToScreen(transform);
			_line.EndPoint = new Point(visible.XMax, y).DataToScreen(transform);
		}
	}

	/// <summary>A line across the visible Y range at X = Value.</summary>
	public class VerticalLine : ViewportShape
	{
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(double), typeof(VerticalLine), new PropertyMetadata(0.0, OnValueChanged));

		private readonly LineGeometry _line = new LineGeometry();

		protected override Geometry DefiningGeometry { get { return _line; } }

		protected override void UpdateUIRepresentationCore()
		{
			if (Plotter == null)
				return;
			var transform = Plotter.Viewport.Transform;
			var visible = Plotter.Viewport.Visible;
			var x = (double)GetValue(ValueProperty);
			_line.StartPoint = new Point(x, visible.YMin).DataToScreen(transform);
			_line.EndPoint = new Point(x, visible.YMax).DataToScreen(transform);
		}
	}

	/// <summary>A filled band between Value1 and Value2.</summary>
	public abstract class RangeHighlight : ViewportShape
	{
		public static readonly DependencyProperty Value1Property =
			DependencyProperty.Register("Value1", typeof(double), typeof(RangeHighlight), new PropertyMetadata(0.0, OnValueChanged));

		public static readonly DependencyProperty Value2Property =
			DependencyProperty.Register("Value2", typeof(double), typeof(RangeHighlight), new PropertyMetadata(0.0, OnValueChanged));
	}

	/// <summary>A band across the visible X range between Y = Value1 and Y = Value2.</summary>
	public class HorizontalRange : RangeHighlight
	{
		private readonly RectangleGeometry _rect = new RectangleGeometry();

		protected override Geometry DefiningGeometry { get { return _rect; } }

		protected override void UpdateUIRepresentationCore()
		{
			if (Plotter == null)
				return;
			var transform = Plotter.Viewport.Transform;
			var visible = Plotter.Viewport.Visible;
			var p1 = new Point(visible.XMin, (double)GetValue(Value1Property)).DataToScreen(transform);
			var p2 = new Point(visible.XMax, (double)GetValue(Value2Property)).DataToScreen(transform);
			_rect.Rect = new Rect(p1, p2);
		}
	}

	/// <summary>A chart axis; it draws nothing here.</summary>
	public class NumericAxis : ContentControl
	{
		internal NumericAxis()
		{
			AxisControl = new AxisControl();
			Content = AxisControl;
		}

		public AxisControl AxisControl { get; }
	}

	public class AxisControl : ContentControl
	{
		internal AxisControl()
		{
			TicksPath = new Path();
			Content = TicksPath;
		}

		public Path TicksPath { get; }
	}
}

namespace Microsoft.Research.DynamicDataDisplay.Charts.Browsable
{
	// Nothing from this namespace is used by this project; this only makes the namespace exist for its using directives.
	internal static class NamespaceAnchor
	{
	}
}
