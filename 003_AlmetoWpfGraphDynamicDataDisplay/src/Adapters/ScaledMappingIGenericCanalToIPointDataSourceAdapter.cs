/*
 * Point source that keeps a view model and a canal range next to the mapping and overrides the
 * base factory hook, so each enumerator it hands out is scaled. The scaled enumerator reads
 * MaximoValor in its constructor, so each new enumeration uses the view model's value at that
 * moment.
 */
using System;

namespace Almeto.Wpf.Graph.DynamicDataDisplay.Adapters
{
    public class ScaledMappingIGenericCanalToIPointDataSourceAdapter<TSensorData> : MappingIGenericCanalToIPointDataSourceAdapter<TSensorData>
    {
        GraphViewModel _graphViewModel;
        double _canalMaximo;
        double _canalMinimo;

        public ScaledMappingIGenericCanalToIPointDataSourceAdapter(ICanal canal, Func<TSensorData, double> yValueMapping, GraphViewModel graphViewModel, double canalMaximo, double canalMinimo)
            : base(canal, yValueMapping)
        {
            this._graphViewModel = graphViewModel;
            this._canalMaximo = canalMaximo;
            this._canalMinimo = canalMinimo;
        }

        /// <summary>
        /// Replaces the plain mapped enumerator of the base class. The mapping passed in is the one
        /// the base constructor stored.
        /// </summary>
        protected override IPointEnumeratorAdapter CreateMappingIPointEnumerator(ICanal canal, Func<TSensorData, double> yValueMapping)
        {
            return this.CreateScaledMappingIPointEnumerator(canal, yValueMapping, this._graphViewModel, this._canalMaximo, this._canalMinimo);
        }

        /// <summary>
        /// A further virtual hook that lets subclasses change the scaled enumerator while receiving
        /// the same stored values.
        /// </summary>
        protected virtual IPointEnumeratorAdapter CreateScaledMappingIPointEnumerator(ICanal canal, Func<TSensorData, double> yValueMapping, GraphViewModel graphViewModel, double canalMaximo, double canalMinimo)
        {
            return new ScaledMappingGenericCanalToIPointEnumeratorAdapter<TSensorData>(canal, yValueMapping, graphViewModel, canalMaximo, canalMinimo);
        }
    }
}
