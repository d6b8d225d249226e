// Stand-in for the DynamicDataDisplay chart library: only the members this project calls, with plain bodies.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Navigation;
using Microsoft.Research.DynamicDataDisplay.Navigation;

namespace Microsoft.Research.DynamicDataDisplay
{
	/// <summary>Something that lives on a plotter, added through its Children.</summary>
	public interface IPlotterElement
	{
		Plotter Plotter { get; }

		void OnPlotterAttached(Plotter plotter);

		void OnPlotterDetaching(Plotter plotter);
	}

	/// <summary>The plotter's elements; adding attaches an element, removing detaches it.</summary>
	public sealed class PlotterChildrenCollection : Collection<IPlotterElement>
	{
		private readonly Plotter _owner;

		internal PlotterChildrenCollection(Plotter owner)
		{
			_owner = owner;
		}

		public void RemoveAll<T>()
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				if (this[i] is T)
					RemoveItem(i);
			}
		}

		protected override void InsertItem(int index, IPlotterElement item)
		{
			base.InsertItem(index, item);
			_owner.Attach(item);
		}

		protected override void RemoveItem(int index)
		{
			_owner.Detach(this[index]);
			base.RemoveItem(index);
		}

		protected override void SetItem(int index, IPlotterElement item)
		{
			RemoveItem(index);
			InsertItem(index, item);
		}

		protected override void ClearItems()
		{
			while (Count > 0)
				RemoveItem(Count - 1);
		}
	}

	/// <summary>A control holding plotter elements; UI elements are shown in its central grid.</summary>
	[ContentProperty("Children")]
	public abstract class Plotter : ContentControl
	{
		internal readonly Grid CentralGrid = new Grid { Background = Brushes.Transparent, ClipToBounds = true };

		protected Plotter()
		{
			Children = new PlotterChildrenCollection(this);
			Content = CentralGrid;
		}

		public PlotterChildrenCollection Children { get; }

		internal void Attach(IPlotterElement element)
		{
			var uiElement = element as UIElement;
			if (uiElement != null)
				CentralGrid.Children.Add(uiElement);
			element.OnPlotterAttached(this);
		}

		internal void Detach(IPlotterElement element)
		{
			element.OnPlotterDetaching(this);
			var uiElement = element as UIElement;
			if (uiElement != null)
				CentralGrid.Children.Remove(uiElement);
		}
	}

	/// <summary>A plotter with a two-dimensional viewport over its central grid.</summary>
	public abstract class Plotter2D : Plotter
	{
		protected Plotter2D()
		{
			Viewport = new Viewport2D();
			CentralGrid.SizeChanged += (s, e) => Viewport.Output = new Rect(e.NewSize);
		}

		public Viewport2D Viewport { get; }

		public CoordinateTransform Transform { get { return Viewport.Transform; } }
	}

	/// <summary>A plotter with axes, an axis grid, a context menu and default navigation.</summary>
	public class ChartPlotter : Plotter2D
	{
		public ChartPlotter()
		{
			MainHorizontalAxis = new NumericAxis();
			MainVerticalAxis = new NumericAxis();
			AxisGrid = new ContentControl { Content = new Canvas { Children = { new Path() } } };
			DefaultContextMenu = new DefaultContextMenu();
			ContextMenu = new ContextMenu { ItemsSource = DefaultContextMenu.StaticMenuItems };

			var layout = new Grid();
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			layout.ColumnDefinitions.Add(new ColumnDefinition());
			layout.RowDefinitions.Add(new RowDefinition());
			layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			Content = layout;
			Grid.SetColumn(AxisGrid, 1);
			Grid.SetColumn(CentralGrid, 1);
			Grid.SetColumn(MainHorizontalAxis, 1);
			Grid.SetRow(MainHorizontalAxis, 1);
			layout.Children.Add(AxisGrid);
			layout.Children.Add(CentralGrid);
			layout.Children.Add(MainHorizontalAxis);
			layout.Children.Add(MainVerticalAxis);

			Children.Add(new AxisNavigation());
			Children.Add(new KeyboardNavigation());
		}

		public Control MainHorizontalAxis { get; }

		public Control MainVerticalAxis { get; }

		public Visibility MainHorizontalAxisVisibility
		{
			get { return MainHorizontalAxis.Visibility; }
			set { MainHorizontalAxis.Visibility = value; }
		}

		/// <summary>Its content is a Canvas whose first child is the Path of the grid lines.</summary>
		public ContentControl AxisGrid { get; }

		public DefaultContextMenu DefaultContextMenu { get; }
	}

	public class ExtendedPropertyChangedEventArgs : PropertyChangedEventArgs
	{
		public ExtendedPropertyChangedEventArgs(string propertyName, object newValue)
			: base(propertyName)
		{
			NewValue = newValue;
		}

		public object NewValue { get; }
	}

	/// <summary>The visible data rectangle and the screen rectangle it is drawn into.</summary>
	public sealed class Viewport2D
	{
		private static readonly DependencyProperty UsesApproximateContentBoundsComparisonProperty =
			DependencyProperty.RegisterAttached("UsesApproximateContentBoundsComparison", typeof(bool), typeof(Viewport2D), new PropertyMetadata(true));

		private DataRect _visible = new DataRect(0, 0, 1, 1);
		private Rect _output;

		internal Viewport2D()
		{
		}

		public event EventHandler<ExtendedPropertyChangedEventArgs> PropertyChanged;

		public DataRect Visible
		{
			get { return _visible; }
			// The value is stored as given, with no coercion, whereas DynamicDataDisplay's
			// Viewport2D passes a new visible rectangle through its restrictions before storing
			// it.
			set
			{
				if (_visible.Equals(value))
					return;
				_visible = value;
				RaisePropertyChanged("Visible", value);
			}
		}

		public Rect Output
		{
			get { return _output; }
			internal set
			{
				if (_output == value)
					return;
				_output = value;
				RaisePropertyChanged("Output", value);
			}
		}

		public CoordinateTransform Transform
		{
			get { return new CoordinateTransform(_visible, _output, null); }
		}

		public static void SetUsesApproximateContentBoundsComparison(DependencyObject target, bool value)
		{
			target.SetValue(UsesApproximateContentBoundsComparisonProperty, value);
		}

		private void RaisePropertyChanged(string propertyName, object newValue)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new ExtendedPropertyChangedEventArgs(propertyName, newValue));
		}
	}
}
