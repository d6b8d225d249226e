/*
 * Enumerator whose Y value is a caller-supplied function applied to the current sample's Valor.
 */
using System;

namespace Almeto.Wpf.Graph.DynamicDataDisplay.Adapters
{
    #region class MappingGenericCanalToIPointEnumeratorAdapter<TSensorData>
    
    public class MappingGenericCanalToIPointEnumeratorAdapter<TSensorData> : IPointEnumeratorAdapter
    {
        private Func<TSensorData, double> _yValueMapping;

        public MappingGenericCanalToIPointEnumeratorAdapter(ICanal canal, Func<TSensorData, double> yValueMapping)
            : base(canal)
        {
            this._yValueMapping = yValueMapping;
        }

        protected override double GetCurrentYValue()
        {
            // Valor goes through object before the cast, so a boxed value type must match
            // TSensorData exactly. A boxed int with TSensorData double throws
            // InvalidCastException.
            return this._yValueMapping.Invoke((TSensorData)(object)base.BaseEnumerator.Current.Valor);
        }
    }

    #endregion
}
