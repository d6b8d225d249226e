// Stand-in for the DynamicDataDisplay chart library: only the members this project calls, with plain bodies.
namespace Microsoft.Research.DynamicDataDisplay.Common
{
	/// <summary>Adds an element to a plotter or removes it from the plotter it is on.</summary>
	public static class PlotterElementExtensions
	{
		public static void AddToPlotter(this IPlotterElement element, Plotter plotter)
		{
			plotter.Children.Add(element);
		}

		public static void RemoveFromPlotter(this IPlotterElement element)
		{
			if (element.Plotter != null)
				element.Plotter.Children.Remove(element);
		}
	}

	/// <summary>A plotter that is itself an element of another plotter.</summary>
	public class InjectedPlotter : Plotter2D, IPlotterElement
	{
		private Plotter _parent;

		Plotter IPlotterElement.Plotter { get { return _parent; } }

		void IPlotterElement.OnPlotterAttached(Plotter plotter)
		{
			_parent = plotter;
		}

		void IPlotterElement.OnPlotterDetaching(Plotter plotter)
		{
			_parent = null;
		}
	}

	/// <summary>A plotter that is itself an element of another plotter.</summary>
	public class CustomInjectedPlotter : Plotter2D, IPlotterElement
	{
		private Plotter _parent;

		Plotter IPlotterElement.Plotter { get { return _parent; } }

		void IPlotterElement.OnPlotterAttached(Plotter plotter)
		{
			_parent = plotter;
		}

		void IPlotterElement.OnPlotterDetaching(Plotter plotter)
		{
			_parent = null;
		}
	}
}
