using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Filters;
using Microsoft.Research.DynamicDataDisplay.Common;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
	/// <summary>
	/// Attached properties that create one plotter element per item of a bound collection and add
	/// it to the chart, removing it again when the item leaves the collection.
	/// </summary>
	public class PlotterElementsManager : DependencyObject
	{
		/// <summary>
		/// Maps each observed collection, or the view made from it, to its charts so collection
		/// change events can find the charts from the sender alone. A chart has an entry while it
		/// has a source and is not unloaded.
		/// </summary>
		private static readonly IDictionary<object, List<ChartPlotter>> CollectionToChartMapper
			= new Dictionary<object, List<ChartPlotter>>();
		/// <summary>
		/// Per chart, maps each source item to the element made for it; an item the factory
		/// returned null for has no entry. A chart's entry goes when it lets go of its source.
		/// </summary>
		private static readonly IDictionary<ChartPlotter, IDictionary<object, IPlotterElement>> ObjectToPlotterElementMapper
			= new Dictionary<ChartPlotter, IDictionary<object, IPlotterElement>>();

		#region PlotterElementFactory property

		public static IPlotterElementFactory GetPlotterElementFactory(ChartPlotter target)
		{
			return target.GetValue(PlotterElementFactoryProperty) as IPlotterElementFactory;
		}

		public static void SetPlotterElementFactory(ChartPlotter target, IPlotterElementFactory value)
		{
			target.SetValue(PlotterElementFactoryProperty, value);
		}

		public static readonly DependencyProperty PlotterElementFactoryProperty =
			DependencyProperty.RegisterAttached("PlotterElementFactory", typeof(IPlotterElementFactory), typeof(PlotterElementsManager));

		#endregion PlotterElementFactory property

		#region PlotterElementsSource property

		private static void OnPlotterElementsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = (ChartPlotter)d;

			if (e.OldValue != null)
			{
				// The chart observes the old source itself or the view it made from it, unless it
				// let go of it when it was unloaded.
				var observed = CollectionToChartMapper.FirstOrDefault(n => n.Value.Contains(chart)).Key;

				if (observed != null)
				{
					var charts = CollectionToChartMapper[observed];
					charts.Remove(chart);

					// The last chart on a collection stops observing it.
					if (charts.Count == 0)
					{
						var oldCollection = observed as INotifyCollectionChanged;

						if (oldCollection != null)
						{
							oldCollection.CollectionChanged -= OnPlotterElementsSourceCollectionChanged;
						}

						CollectionToChartMapper.Remove(observed);
					}

					PlotterElementsSourceCollectionChangedHelper(chart, null, (System.Collections.IEnumerable)observed);
				}

				ObjectToPlotterElementMapper.Remove(chart);
			}

			if (e.NewValue != null)
			{
				chart.Unloaded -= OnChartUnloaded;
				chart.Unloaded += OnChartUnloaded;

				// A source that can make a view is observed through the view, so the view, not the
				// source, becomes the key in CollectionToChartMapper.
				var cvf = e.NewValue as ICollectionViewFactory;

				if (cvf != null)
				{
					var view = cvf.CreateView();
					view.CollectionChanged += OnPlotterElementsSourceCollectionChanged;

					CollectionToChartMapper.Add(view, new List<ChartPlotter> { chart });

					PlotterElementsSourceCollectionChangedHelper(chart, view, null);
				}
				else
				{
					var newCollection = e.NewValue as INotifyCollectionChanged;
					List<ChartPlotter> charts;

					// A collection shared by several charts is observed once, for all of them.
					if (!CollectionToChartMapper.TryGetValue(e.NewValue, out charts))
					{
						if (newCollection != null)
						{
							newCollection.CollectionChanged += OnPlotterElementsSourceCollectionChanged;
						}

						CollectionToChartMapper.Add(e.NewValue, charts = new List<ChartPlotter>());
					}

					charts.Add(chart);

					PlotterElementsSourceCollectionChangedHelper(chart, (System.Collections.IEnumerable)e.NewValue, null);
				}
			}
		}

		private static void OnPlotterElementsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (var plotter in CollectionToChartMapper[sender])
			{
				if (e.Action == NotifyCollectionChangedAction.Reset)
				{
					// Reset carries no old items, so every element recorded for this chart is dropped
					// and the whole sender is enumerated again as new items.
					var dictionary = ObjectToPlotterElementMapper[plotter];

					foreach (var item in dictionary.ToList())
					{
						// An element already taken off the chart by other means only loses its entry.
						if (plotter.Children.Contains(item.Value))
						{
							RemovePlotterElement(plotter, item.Value);
						}
						dictionary.Remove(item.Key);
					}

					PlotterElementsSourceCollectionChangedHelper(plotter, sender as System.Collections.IEnumerable, null);
					continue;
				}

				PlotterElementsSourceCollectionChangedHelper(plotter, e.NewItems, e.OldItems);
			}
		}

		/// <summary>
		/// A chart out of the tree lets go of its source, so the maps do not keep a discarded chart;
		/// it observes the source again when it loads.
		/// </summary>
		private static void OnChartUnloaded(object sender, RoutedEventArgs e)
		{
			var chart = (ChartPlotter)sender;
			chart.Unloaded -= OnChartUnloaded;
			chart.Loaded += OnChartLoaded;
			OnPlotterElementsSourceChanged(chart, new DependencyPropertyChangedEventArgs(PlotterElementsSourceProperty, GetPlotterElementsSource(chart), null));
		}

		private static void OnChartLoaded(object sender, RoutedEventArgs e)
		{
			var chart = (ChartPlotter)sender;
			chart.Loaded -= OnChartLoaded;
			// A source set while the chart was unloaded is observed already.
			if (!CollectionToChartMapper.Values.Any(n => n.Contains(chart)))
			{
				OnPlotterElementsSourceChanged(chart, new DependencyPropertyChangedEventArgs(PlotterElementsSourceProperty, null, GetPlotterElementsSource(chart)));
			}
		}

		private static void PlotterElementsSourceCollectionChangedHelper(ChartPlotter chart, System.Collections.IEnumerable newItems, System.Collections.IEnumerable oldItems)
		{
			IDictionary<object, IPlotterElement> objectToPlotterElement;

			if (!ObjectToPlotterElementMapper.TryGetValue(chart, out objectToPlotterElement))
			{
				objectToPlotterElement = new Dictionary<object, IPlotterElement>();

				ObjectToPlotterElementMapper.Add(chart, objectToPlotterElement);
			}

			if (oldItems != null)
			{
				foreach (var item in oldItems)
				{
					// An item that never got an element, for example when the factory was null or
					// returned null, has nothing to remove.
					IPlotterElement element;
					if (!objectToPlotterElement.TryGetValue(item, out element))
					{
						continue;
					}
					RemovePlotterElement(chart, element);
					objectToPlotterElement.Remove(item);
				}
			}

			if (newItems != null)
			{
				foreach (var item in newItems)
				{
					// The factory is read per item, so a factory set after the source has no
					// effect until items are added again. An item already shown, such as one the
					// source holds twice, keeps its one element.
					var elementFactory = GetPlotterElementFactory(chart);
					
					if (elementFactory != null && !objectToPlotterElement.ContainsKey(item))
					{
						var element = elementFactory.CreatePlotterElement(chart, item);

						if (element != null)
						{
							element.AddToPlotter(chart);
							objectToPlotterElement.Add(item, element);
						}
					}
				}
			}
		}

		public static System.Collections.IEnumerable GetPlotterElementsSource(ChartPlotter target)
		{
			return target.GetValue(PlotterElementsSourceProperty) as System.Collections.IEnumerable;
		}

		public static void SetPlotterElementsSource(ChartPlotter target, System.Collections.IEnumerable value)
		{
			target.SetValue(PlotterElementsSourceProperty, value);
		}

		public static readonly DependencyProperty PlotterElementsSourceProperty =
			DependencyProperty.RegisterAttached("PlotterElementsSource", typeof(System.Collections.IEnumerable),
			typeof(PlotterElementsManager), new FrameworkPropertyMetadata(null, OnPlotterElementsSourceChanged));

		#endregion PlotterElementsSource property

		#region Utilities

		/// <summary>
		/// Injected plotters own child elements; the children are removed first, copying the list
		/// because removal changes it.
		/// </summary>
		private static void RemovePlotterElement(ChartPlotter plotter, IPlotterElement element)
		{
			var injectedPlotter = element as InjectedPlotter;

			if (injectedPlotter != null)
			{
				foreach (var child in injectedPlotter.Children.ToList())
				{
					RemovePlotterElement(plotter, child);
				}
			}
			else
			{
				var customInjectedPlotter = element as CustomInjectedPlotter;

				if (customInjectedPlotter != null)
				{
					foreach (var child in customInjectedPlotter.Children.ToList())
					{
						RemovePlotterElement(plotter, child);
					}
				}
			}

			RemoveItemFromPlotter(plotter, element);
			element.RemoveFromPlotter();
		}

		private static void RemoveItemFromPlotter(ChartPlotter plotter, IPlotterElement element)
		{
			// An element still attached detaches itself; otherwise it is only taken out of the
			// children collection.
			if (element.Plotter != null)
				element.RemoveFromPlotter();
			else
			{
				if (plotter.Children.Contains(element))
					plotter.Children.Remove(element);
			}
		}

		#endregion Utilities
	}
}
