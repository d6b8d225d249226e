/*
 * Mapped enumerator that subtracts the canal minimum from each Y value, then stretches the result
 * so the canal range spans 0 to the view model's MaximoValor.
 */
using System;

namespace Almeto.Wpf.Graph.DynamicDataDisplay.Adapters
{
    public class ScaledMappingGenericCanalToIPointEnumeratorAdapter<TSensorData> : MappingGenericCanalToIPointEnumeratorAdapter<TSensorData>
    {
        GraphViewModel _graphViewModel;
        private double _canalMaximo;
        private double _canalMinimo;
        double _yDesloc;
        double _yScale = 1;

        public ScaledMappingGenericCanalToIPointEnumeratorAdapter(ICanal canal, Func<TSensorData, double> yValueMapping, GraphViewModel graphViewModel, double canalMaximo, double canalMinimo)
            : base(canal, yValueMapping)
        {
            this._graphViewModel = graphViewModel;
            this._canalMaximo = canalMaximo;
            this._canalMinimo = canalMinimo;
            // The scale is fixed for this enumerator's lifetime. With MaximoValor 100, max 50 and
            // min 10, the scale is 100 / 40 = 2.5, so a mapped 30 plots at (30 - 10) * 2.5 = 50.
            // Equal max and min give an infinite or NaN scale.
            this._yScale = decimal.ToDouble(this._graphViewModel.MaximoValor) / (this._canalMaximo - this._canalMinimo);
            this._yDesloc = canalMinimo;
        }

        protected override double GetCurrentYValue()
        {
            return (base.GetCurrentYValue() - this._yDesloc) * this._yScale;
        }
    }
}
