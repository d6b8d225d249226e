// Stand-in for the DynamicDataDisplay chart library: only the members this project calls, with plain bodies.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
	/// <summary>
	/// A graph of the points of a DataSource. It calls UpdateCore when attached, when the data,
	/// transform, visibility or viewport change, then renders through OnRenderCore.
	/// </summary>
	public abstract class PointsGraphBase : FrameworkElement, IPlotterElement, INotifyPropertyChanged
	{
		public static readonly DependencyProperty DataSourceProperty =
			DependencyProperty.Register("DataSource", typeof(IPointDataSource), typeof(PointsGraphBase),
				new FrameworkPropertyMetadata(null, OnDataSourceChanged));

		private DataTransform _dataTransform;

		protected PointsGraphBase()
		{
			IsVisibleChanged += (s, e) => Update();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public IPointDataSource DataSource
		{
			get { return (IPointDataSource)GetValue(DataSourceProperty); }
			set { SetValue(DataSourceProperty, value); }
		}

		/// <summary>Applied to the points before the viewport transform; null means none.</summary>
		public DataTransform DataTransform
		{
			get { return _dataTransform; }
			set
			{
				_dataTransform = value;
				Update();
			}
		}

		public Plotter2D Plotter { get; private set; }

		Plotter IPlotterElement.Plotter { get { return Plotter; } }

		protected Viewport2D Viewport { get { return Plotter == null ? null : Plotter.Viewport; } }

		public void Update()
		{
			if (Plotter == null)
				return;
			UpdateCore();
			InvalidateVisual();
		}

		protected virtual void UpdateCore()
		{
		}

		protected virtual void OnRenderCore(DrawingContext dc, RenderState state)
		{
		}

		protected virtual void OnDataChanged()
		{
			Update();
		}

		protected CoordinateTransform GetTransform()
		{
			return Viewport.Transform.WithDataTransform(DataTransform);
		}

		protected DependencyObject GetContext()
		{
			return this;
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			OnRenderCore(drawingContext, new RenderState());
		}

		void IPlotterElement.OnPlotterAttached(Plotter plotter)
		{
			Plotter = (Plotter2D)plotter;
			Plotter.Viewport.PropertyChanged += OnViewportPropertyChanged;
			Update();
		}

		void IPlotterElement.OnPlotterDetaching(Plotter plotter)
		{
			Plotter.Viewport.PropertyChanged -= OnViewportPropertyChanged;
			Plotter = null;
		}

		private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
		{
			Update();
		}

		private void OnDataSourceDataChanged(object sender, EventArgs e)
		{
			OnDataChanged();
		}

		private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var graph = (PointsGraphBase)d;
			var oldSource = e.OldValue as IPointDataSource;
			if (oldSource != null)
				oldSource.DataChanged -= graph.OnDataSourceDataChanged;
			var newSource = e.NewValue as IPointDataSource;
			if (newSource != null)
				newSource.DataChanged += graph.OnDataSourceDataChanged;
			graph.OnDataChanged();
		}
	}

	/// <summary>A points graph drawn with a pen; the drawing itself is left to subclasses.</summary>
	public class LineGraph : PointsGraphBase
	{
		public static readonly DependencyProperty StrokeProperty =
			DependencyProperty.Register("Stroke", typeof(Brush), typeof(LineGraph),
				new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty StrokeThicknessProperty =
			DependencyProperty.Register("StrokeThickness", typeof(double), typeof(LineGraph),
				new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

		public Brush Stroke
		{
			get { return (Brush)GetValue(StrokeProperty); }
			set { SetValue(StrokeProperty, value); }
		}

		public double StrokeThickness
		{
			get { return (double)GetValue(StrokeThicknessProperty); }
			set { SetValue(StrokeThicknessProperty, value); }
		}

		public PenDescription Description { get; set; }

		protected Pen LinePen { get { return new Pen(Stroke, StrokeThickness); } }

		protected bool SmoothLinesJoin { get; set; }
	}

	/// <summary>The legend text of a line graph.</summary>
	public class PenDescription
	{
		private readonly string _description;

		public PenDescription(string description)
		{
			_description = description;
		}
	}

	/// <summary>Passed to OnRenderCore; carries nothing here.</summary>
	public sealed class RenderState
	{
		internal RenderState()
		{
		}
	}
}

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
	// No point marker is used by this project; this only makes the namespace exist for its using directives.
	internal static class NamespaceAnchor
	{
	}
}
