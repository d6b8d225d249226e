/*
 * Channel of unsigned 16-bit raw samples converted to doubles as (raw - sum) / div. The three
 * constructors differ only in how the initial samples reach the base class.
 */
using System;
using System.Collections.Generic;

namespace Almeto.Wpf.Graph
{
    public class SumDivCanal: InterpolableConvertGenericCanal<ushort, double>
    {
        readonly double _sum;
        readonly double _div;

        public SumDivCanal(double sum, double div)
        {
            _sum = sum;
            _div = div;
        }
        
        public SumDivCanal(double sum, double div, IList<IGenericSensorData<ushort>> values)
            : base(values)
        {
            _sum = sum;
            _div = div;
        }
        
        public SumDivCanal(double sum, double div, IList<Double> instantes, IList<ushort> values)
            : base(instantes, values)
        {
            _sum = sum;
            _div = div;
        }

        protected override double ConvertValor(ushort rawValue)
        {
            // With sum 100 and div 4, raw 500 gives 100.0. A div of zero gives infinity, or NaN
            // when raw equals sum.
            return (rawValue - _sum) / _div;
        }
    }
}
