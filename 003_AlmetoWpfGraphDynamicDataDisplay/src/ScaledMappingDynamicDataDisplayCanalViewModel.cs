/*
 * A channel view model that differs from its mapping base only in the adapter it builds. The
 * override hands the channel and Y mapping to a scaled adapter, together with the graph view model
 * and the channel maximum and minimum held here.
 */
using System;
using Almeto.Wpf.Graph.DynamicDataDisplay.Adapters;
using System.Windows.Media;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
	public class ScaledMappingDynamicDataDisplayCanalViewModel<TSensorData> : MappingDynamicDataDisplayCanalViewModel<TSensorData>
	{
		private GraphViewModel _graphViewModel;
		private double _canalMaximo;
		private double _canalMinimo;

		public ScaledMappingDynamicDataDisplayCanalViewModel(ICanal canal, bool isVisible, Color seriesColor, double seriesThickness, Func<TSensorData, double> yValueMapping, GraphViewModel graphViewModel,
			double canalMaximo, double canalMinimo) :
			base(canal, isVisible, seriesColor, seriesThickness, yValueMapping)
		{
			_graphViewModel = graphViewModel;
			_canalMaximo = canalMaximo;
			_canalMinimo = canalMinimo;
		}

		protected override MappingIGenericCanalToIPointDataSourceAdapter<TSensorData> CreateMappingAdaptedCanal(ICanal canal, Func<TSensorData, double> mapping)
		{
			return new ScaledMappingIGenericCanalToIPointDataSourceAdapter<TSensorData>(canal, mapping, _graphViewModel, _canalMaximo, _canalMinimo);
		}

		/// <summary>
		/// The doubles are passed by value when an adapter is made, so changing these properties
		/// reaches only adapters created afterwards.
		/// </summary>
		public double CanalMaximo
		{
			get { return _canalMaximo; }
			set { this._canalMaximo = value; }
		}
		public double CanalMinimo
		{
			get { return _canalMinimo; }
			set { this._canalMinimo = value; }
		}

		public GraphViewModel GraphVM
		{
			get { return this._graphViewModel; }
			set { this._graphViewModel = value; }
		}

	}
}
