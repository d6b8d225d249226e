// Stand-in for the DynamicDataDisplay chart library: only the members this project calls, with plain bodies.
// Signed with WindowsBase types only, so the channel adapters load without the WPF UI assemblies.
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
	/// <summary>A source of chart points; DataChanged tells the chart to read it again.</summary>
	public interface IPointDataSource
	{
		event EventHandler DataChanged;

		IPointEnumerator GetEnumerator(DependencyObject context);
	}

	/// <summary>Walks the points of a source.</summary>
	public interface IPointEnumerator
	{
		bool MoveNext();

		void GetCurrent(ref Point p);

		void ApplyMappings(DependencyObject target);
	}
}
