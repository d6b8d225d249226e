/*
 * Attached properties that let markup drive a DynamicDataDisplay ChartPlotter: its visible data
 * rectangle, its context menu items, its axis and keyboard navigation, and the look of its main
 * axes and grid. Each property's change callback pushes the new value onto the matching part of
 * the chart. Properties that need the chart's parts or children to exist wait for the Loaded
 * event, through a handler that unsubscribes itself after running once. The visible area can sync
 * both ways: VisibleArea writes to the viewport, and when MonitorVisibleArea is true, viewport
 * changes are written back to VisibleArea through a static viewport-to-chart table.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay;
using System.Windows;
using System.Linq;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Navigation;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.Navigation;
using Microsoft.Research.DynamicDataDisplay.Charts.Browsable;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
	public class ChartPlotterExtensions : DependencyObject
	{
		/// <summary>
		/// Defaults to false. While true, the chart's viewport is watched so that panning or
		/// zooming shows up in VisibleArea.
		/// </summary>
		public static readonly DependencyProperty MonitorVisibleAreaProperty =
			DependencyProperty.RegisterAttached("MonitorVisibleArea", typeof(bool), typeof(ChartPlotterExtensions), 
			new FrameworkPropertyMetadata(false, OnMonitorVisibleAreaChanged));
		/// <summary>
		/// Lets the static viewport handler, which only gets the viewport as sender, find its
		/// chart. An entry stays until MonitorVisibleArea is set back to false or the chart is
		/// collected, as the table holds neither the viewport nor its chart alive.
		/// </summary>
		private static readonly ConditionalWeakTable<Viewport2D, ChartPlotter> ViewportToPlotterMap =
			new ConditionalWeakTable<Viewport2D, ChartPlotter>();

		/// <summary>
		/// Runs on each change of MonitorVisibleArea, subscribing to or unsubscribing from the
		/// viewport's PropertyChanged and adding or removing the table entry.
		/// </summary>
		static void OnMonitorVisibleAreaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ChartPlotter chart = (ChartPlotter)d;
			bool isMonitoringVisibleArea = (bool)e.NewValue;
			if (isMonitoringVisibleArea)
			{
				chart.Viewport.PropertyChanged += OnViewportPropertyChanged;
				// ConditionalWeakTable.Add throws if the key is already present, so any old entry
				// is removed first; this also makes the entry point at the current chart.
				ViewportToPlotterMap.Remove(chart.Viewport);
				ViewportToPlotterMap.Add(chart.Viewport, chart);
			}
			else
			{
				chart.Viewport.PropertyChanged -= OnViewportPropertyChanged;
				ViewportToPlotterMap.Remove(chart.Viewport);
			}
		}

		/// <summary>
		/// Only a change to the viewport's "Visible" property is forwarded. SetCurrentValue changes
		/// VisibleArea without replacing a binding or local value set on it. That change then runs
		/// OnVisibleAreaChanged, which assigns the same rectangle back to the viewport.
		/// </summary>
		static void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Visible":
					ChartPlotter chart;
					// The entry exists only while MonitorVisibleArea is true for the chart that
					// owns this viewport.
					ViewportToPlotterMap.TryGetValue(sender as Viewport2D, out chart);
					chart.SetCurrentValue(VisibleAreaProperty, e.NewValue);
					break;
			}
		}

		public static bool GetMonitorVisibleArea(ChartPlotter target)
		{
			return (bool)target.GetValue(MonitorVisibleAreaProperty);
		}

		public static void SetMonitorVisibleArea(ChartPlotter target, bool value)
		{
			target.SetValue(MonitorVisibleAreaProperty, value);
		}

		/// <summary>
		/// Defaults to an empty DataRect. Every change is applied directly to the chart's viewport.
		/// </summary>
		public static readonly DependencyProperty VisibleAreaProperty =
			DependencyProperty.RegisterAttached("VisibleArea", typeof(DataRect), typeof(ChartPlotterExtensions), new FrameworkPropertyMetadata(new DataRect(), OnVisibleAreaChanged));

		static void OnVisibleAreaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ChartPlotter chart = (ChartPlotter)d;
			DataRect visibleArea = (DataRect)e.NewValue;
			chart.Viewport.Visible = visibleArea;
		}

		public static DataRect GetVisibleArea(ChartPlotter target)
		{
			return (DataRect)target.GetValue(VisibleAreaProperty);
		}

		public static void SetVisibleArea(ChartPlotter target, DataRect value)
		{
			target.SetValue(VisibleAreaProperty, value);
		}

		/// <summary>
		/// Holds a menu whose items are moved into the chart's built-in context menu, not shown as
		/// a menu of its own.
		/// </summary>
		public static readonly DependencyProperty ContextMenuProperty =
			DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ChartPlotter), 
			new FrameworkPropertyMetadata(null, OnContextMenuChanged));

		static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = (ChartPlotter)d;
			// The default context menu is filled only once the chart has loaded. Until then, the
			// work waits for a Loaded handler.
			if (!chart.IsLoaded)
			{
				// One handler per chart, however often the menu is set before load.
				chart.Loaded -= OnChartLoaded_ContextMenuProperty;
				chart.Loaded += OnChartLoaded_ContextMenuProperty;
				return;
			}

			AddItems(chart, (ContextMenu)e.NewValue);
		}

		/// <summary>
		/// Reads the property again at load time, so the last menu assigned before loading is the
		/// one used.
		/// </summary>
		static void OnChartLoaded_ContextMenuProperty(object sender, RoutedEventArgs e)
		{
			var chart = (ChartPlotter)sender;
			chart.Loaded -= OnChartLoaded_ContextMenuProperty;
			AddItems(chart, GetContextMenu(chart));
		}

		/// <summary>
		/// Clears the chart's static items and then moves every item of the given menu into them.
		/// Each item must be a MenuItem, or Cast throws. The items are copied to a list first,
		/// because removing entries from menu.Items while enumerating it would break the
		/// enumeration. Each item is removed from its source menu before it is added, so it has
		/// only one parent at a time. After the move the source menu is empty, so applying the same
		/// menu a second time only clears the chart's items.
		/// </summary>
		private static void AddItems(ChartPlotter chart, ContextMenu menu)
		{
			chart.DefaultContextMenu.StaticMenuItems.Clear();

			var items = menu.Items.Cast<MenuItem>().ToList();
			foreach (MenuItem item in items)
			{
				menu.Items.Remove(item);
				chart.DefaultContextMenu.StaticMenuItems.Add(item);
			}
		}

		public static ContextMenu GetContextMenu(ChartPlotter target)
		{
			return (ContextMenu)target.GetValue(ContextMenuProperty);
		}

		public static void SetContextMenu(ChartPlotter target, ContextMenu value)
		{
			target.SetValue(ContextMenuProperty, value);
		}

		/// <summary>
		/// Defaults to true. Setting it to false removes every AxisNavigation child from the chart.
		/// Setting it back to true does not add one again.
		/// </summary>
		public static readonly DependencyProperty EnableAxisNavigationProperty =
			DependencyProperty.RegisterAttached("EnableAxisNavigation", typeof(bool), typeof(ChartPlotterExtensions), new FrameworkPropertyMetadata(true, OnEnableAxisNavigationChanged));

		static void OnEnableAxisNavigationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = (ChartPlotter)d;
			if (chart.IsLoaded)
			{
				if ((bool)e.NewValue == false)
					chart.Children.RemoveAll<AxisNavigation>();
			}
			else
			{
				// A change made before loading only schedules a check at load time.
				chart.Loaded += OnChartLoaded_EnableAxisNavigationProperty;
			}
		}

		/// <summary>
		/// Acts on the value the property has at load time, not on the value that scheduled this
		/// handler.
		/// </summary>
		private static void OnChartLoaded_EnableAxisNavigationProperty(object sender, RoutedEventArgs e)
		{
			var chart = (ChartPlotter)sender;
			chart.Loaded -= OnChartLoaded_EnableAxisNavigationProperty;
			if (!GetEnableAxisNavigation(chart))
			{
				chart.Children.RemoveAll<AxisNavigation>();
			}
		}

		public static bool GetEnableAxisNavigation(ChartPlotter chart)
		{
			return (bool)chart.GetValue(EnableAxisNavigationProperty);
		}

		public static void SetEnableAxisNavigation(ChartPlotter chart, bool value)
		{
			chart.SetValue(EnableAxisNavigationProperty, value);
		}

		/// <summary>
		/// Works the same way as EnableAxisNavigation, but for KeyboardNavigation children.
		/// </summary>
		public static readonly DependencyProperty EnableKeyboardNavigationProperty =
			DependencyProperty.RegisterAttached("EnableKeyboardNavigation", typeof(bool), typeof(ChartPlotterExtensions), new FrameworkPropertyMetadata(true, OnEnableKeyboardNavigationPropertyChanged));

		static void OnEnableKeyboardNavigationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = (ChartPlotter)d;
			if (chart.IsLoaded)
			{
				if ((bool)e.NewValue == false)
					chart.Children.RemoveAll<KeyboardNavigation>();
			}
			else
			{
				chart.Loaded += OnChartLoaded_EnableKeyboardNavigationProperty;
			}
		}

		private static void OnChartLoaded_EnableKeyboardNavigationProperty(object sender, RoutedEventArgs e)
		{
			var chart = (ChartPlotter)sender;
			chart.Loaded -= OnChartLoaded_EnableKeyboardNavigationProperty;
			if (!GetEnableKeyboardNavigation(chart))
			{
				chart.Children.RemoveAll<KeyboardNavigation>();
			}
		}

		public static bool GetEnableKeyboardNavigation(ChartPlotter target)
		{
			return (bool)target.GetValue(EnableKeyboardNavigationProperty);
		}

		public static void SetEnableKeyboardNavigation(ChartPlotter target, bool value)
		{
			target.SetValue(EnableKeyboardNavigationProperty, value);
		}

		public static readonly DependencyProperty MainHorizontalAxisForegroundProperty =
			DependencyProperty.RegisterAttached("MainHorizontalAxisForeground", typeof(Brush), typeof(ChartPlotterExtensions), new FrameworkPropertyMetadata(null, OnMainHorizontalAxisForegroundChanged));

		/// <summary>
		/// Assigns the brush straight to the main horizontal axis. A null value is passed through
		/// unchanged.
		/// </summary>
		static void OnMainHorizontalAxisForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = (ChartPlotter)d;
			chart.MainHorizontalAxis.Foreground = (Brush)e.NewValue;
		}

		public static Brush GetMainHorizontalAxisForeground(ChartPlotter target)
		{
			return (Brush)target.GetValue(MainHorizontalAxisForegroundProperty);
		}

		public static void SetMainHorizontalAxisForeground(ChartPlotter target, Brush value)
		{
			target.SetValue(MainHorizontalAxisForegroundProperty, value);
		}

		public static readonly DependencyProperty MainVerticalAxisForegroundProperty =
			DependencyProperty.RegisterAttached("MainVerticalAxisForeground", typeof(Brush), typeof(ChartPlotterExtensions), new FrameworkPropertyMetadata(null, OnMainVerticalAxisForegroundChanged));

		static void OnMainVerticalAxisForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = (ChartPlotter)d;
			chart.MainVerticalAxis.Foreground = (Brush)e.NewValue;
		}

		public static Brush GetMainVerticalAxisForeground(ChartPlotter target)
		{
			return (Brush)target.GetValue(MainVerticalAxisForegroundProperty);
		}

		public static void SetMainVerticalAxisForeground(ChartPlotter target, Brush value)
		{
			target.SetValue(MainVerticalAxisForegroundProperty, value);
		}

		public static readonly DependencyProperty MainHorizontalAxisStrokeProperty =
			DependencyProperty.RegisterAttached("MainHorizontalAxisStroke", typeof(Brush), typeof(ChartPlotterExtensions), new FrameworkPropertyMetadata(null, OnMainHorizontalAxisStrokeChanged));

		/// <summary>
		/// Only a NumericAxis is handled. For any other axis type the value is ignored. The brush
		/// goes to the path that draws the axis ticks.
		/// </summary>
		static void OnMainHorizontalAxisStrokeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = (ChartPlotter)d;
			var axis = chart.MainHorizontalAxis as NumericAxis;
			if (axis == null)
				return;
			axis.AxisControl.TicksPath.Stroke = (Brush)e.NewValue;
		}

		public static Brush GetMainHorizontalAxisStroke(ChartPlotter target)
		{
			return (Brush)target.GetValue(MainHorizontalAxisStrokeProperty);
		}

		public static void SetMainHorizontalAxisStroke(ChartPlotter target, Brush value)
		{
			target.SetValue(MainHorizontalAxisStrokeProperty, value);
		}

		public static readonly DependencyProperty MainVerticalAxisStrokeProperty =
			DependencyProperty.RegisterAttached("MainVerticalAxisStroke", typeof(Brush), typeof(ChartPlotterExtensions), new FrameworkPropertyMetadata(null, OnMainVerticalAxisStrokeChanged));

		/// <summary>
		/// The same as the horizontal case, applied to the main vertical axis.
		/// </summary>
		static void OnMainVerticalAxisStrokeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = (ChartPlotter)d;
			var axis = chart.MainVerticalAxis as NumericAxis;
			if (axis == null)
				return;
			axis.AxisControl.TicksPath.Stroke = (Brush)e.NewValue;
		}

		public static Brush GetMainVerticalAxisStroke(ChartPlotter target)
		{
			return (Brush)target.GetValue(MainVerticalAxisStrokeProperty);
		}

		public static void SetMainVerticalAxisStroke(ChartPlotter target, Brush value)
		{
			target.SetValue(MainVerticalAxisStrokeProperty, value);
		}

		/// <summary>
		/// Defaults to Visible and is forwarded to the chart's own MainHorizontalAxisVisibility
		/// property.
		/// </summary>
		public static readonly DependencyProperty MainHorizontalAxisVisibilityProperty =
			DependencyProperty.RegisterAttached("MainHorizontalAxisVisibility", typeof(Visibility), typeof(ChartPlotterExtensions), new PropertyMetadata(Visibility.Visible, OnMainHorizontalAxisVisibilityChanged));

		static void OnMainHorizontalAxisVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = (ChartPlotter)d;
			chart.MainHorizontalAxisVisibility = (Visibility)e.NewValue;
		}

		public static void SetMainHorizontalAxisVisibility(ChartPlotter element, Visibility value)
		{
			element.SetValue(MainHorizontalAxisVisibilityProperty, value);
		}
		public static Visibility GetMainHorizontalAxisVisibility(ChartPlotter element)
		{
			return (Visibility)element.GetValue(MainHorizontalAxisVisibilityProperty);
		}

		public static readonly DependencyProperty AxisGridStrokeProperty =
			DependencyProperty.RegisterAttached("AxisGridStroke", typeof(Brush), typeof(ChartPlotterExtensions), new FrameworkPropertyMetadata(null, OnAxisGridStrokeChanged));

		/// <summary>
		/// Expects the axis grid's content to be a Canvas whose first child is the Path that draws
		/// the grid lines, and sets that Path's stroke.
		/// </summary>
		static void OnAxisGridStrokeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = (ChartPlotter)d;
			var grid = chart.AxisGrid;

			var gridCanvas = (Canvas)grid.Content;
			// The canvas children may not exist before it loads, so the assignment waits for the
			// canvas's Loaded event.
			if (!gridCanvas.IsLoaded)
			{
				// The handler is declared before it is assigned, so the lambda can refer to itself
				// and unsubscribe after it runs once.
				RoutedEventHandler handler = null;
				handler = (s, args) =>
				{
					gridCanvas.Loaded -= handler;
					((Path)gridCanvas.Children[0]).Stroke = (Brush)e.NewValue;
				};
				// Each change made before loading adds its own handler, which captures that
				// change's value. Handlers run in the order they were added. For example, setting
				// Red and then Blue before load applies Red and then Blue, so Blue is the stroke
				// that remains.
				gridCanvas.Loaded += handler;
			}
			else
				((Path)gridCanvas.Children[0]).Stroke = (Brush)e.NewValue;
		}

		public static Brush GetAxisGridStroke(ChartPlotter target)
		{
			return (Brush)target.GetValue(AxisGridStrokeProperty);
		}

		public static void SetAxisGridStroke(ChartPlotter target, Brush value)
		{
			target.SetValue(AxisGridStrokeProperty, value);
		}
	}
}
