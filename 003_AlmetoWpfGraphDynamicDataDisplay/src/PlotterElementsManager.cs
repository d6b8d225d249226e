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
		/// Maps each observed collection, or the view made from it, to its chart so collection
		/// change events can find the chart from the sender alone.
		/// </summary>
		private static readonly IDictionary<object, ChartPlotter> CollectionToChartMapper
			= new Dictionary<object, ChartPlotter>();
		/// <summary>
		/// Per chart, maps each source item to the element made for it; an item the factory
		/// returned null for has no entry.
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
				var oldCollection = e.OldValue as INotifyCollectionChanged;

				if (oldCollection != null)
				{
					oldCollection.CollectionChanged -= OnPlotterElementsSourceCollectionChanged;
				}

				// Must be removed before the old items are torn down, otherwise a later Add of the
				// same collection to another chart would throw on the duplicate key.
				CollectionToChartMapper.Remove(e.OldValue);

				PlotterElementsSourceCollectionChangedHelper(chart, null, (System.Collections.IEnumerable)e.OldValue);
			}

			if (e.NewValue != null)
			{
				// A source that can make a view is observed through the view, so the view, not the
				// source, becomes the key in CollectionToChartMapper.
				var cvf = e.NewValue as ICollectionViewFactory;

				if (cvf != null)
				{
					var view = cvf.CreateView();
					view.CollectionChanged += OnPlotterElementsSourceCollectionChanged;

					CollectionToChartMapper.Add(view, chart);

					PlotterElementsSourceCollectionChangedHelper(chart, view, null);
				}
				else
				{
					var newCollection = e.NewValue as INotifyCollectionChanged;

					if (newCollection != null)
					{
						newCollection.CollectionChanged += OnPlotterElementsSourceCollectionChanged;
					}

					CollectionToChartMapper.Add(e.NewValue, chart);

					PlotterElementsSourceCollectionChangedHelper(chart, (System.Collections.IEnumerable)e.NewValue, null);
				}
			}
		}

		private static void OnPlotterElementsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				// Reset carries no old items, so every element recorded for this chart is dropped
				// and the whole sender is enumerated again as new items.
				var plotter = CollectionToChartMapper[sender];
				var dictionary = ObjectToPlotterElementMapper[plotter];

				foreach (var item in dictionary.ToList())
				{
					// Entries whose element is no longer among the chart's children stay in the
					// dictionary, and a later Add of the same item would throw on the duplicate
					// key.
					if (plotter.Children.Contains(item.Value))
					{
						RemovePlotterElement(plotter, item.Value);
						dictionary.Remove(item.Key);
					}
				}

				PlotterElementsSourceCollectionChangedHelper(CollectionToChartMapper[sender], sender as System.Collections.IEnumerable, null);
				return;
			}

			PlotterElementsSourceCollectionChangedHelper(CollectionToChartMapper[sender], e.NewItems, e.OldItems);
		}

		private static void PlotterElementsSourceCollectionChangedHelper(ChartPlotter chart, System.Collections.IEnumerable newItems, System.Collections.IEnumerable oldItems)
		{
			IDictionary<object, IPlotterElement> plotterElementsToObject;

			if (!ObjectToPlotterElementMapper.TryGetValue(chart, out plotterElementsToObject))
			{
				plotterElementsToObject = new Dictionary<object, IPlotterElement>();

				ObjectToPlotterElementMapper.Add(chart, plotterElementsToObject);
			}

			if (oldItems != null)
			{
				foreach (var item in oldItems)
				{
					// Throws KeyNotFoundException for an item that never got an element, for
					// example when the factory was null or returned null.
					var element = plotterElementsToObject[item];
					RemovePlotterElement(chart, element);
					plotterElementsToObject.Remove(item);
				}
			}

			if (newItems != null)
			{
				foreach (var item in newItems)
				{
					// The factory is read per item, so a factory set after the source has no
					// effect until items are added again.
					var elementFactory = GetPlotterElementFactory(chart);
					
					if (elementFactory != null)
					{
						var element = elementFactory.CreatePlotterElement(chart, item);

						if (element != null)
						{
							element.AddToPlotter(chart);
							// Duplicate items in the source throw here, since the item is the
							// dictionary key.
							plotterElementsToObject.Add(item, element);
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
