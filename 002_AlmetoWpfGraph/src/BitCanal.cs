/*
 * Exposes one bit of each 16-bit raw sample as a boolean channel; the bit number is fixed at
 * construction.
 */
using System.Collections.Generic;

namespace Almeto.Wpf.Graph
{
    public class BitCanal : ConvertGenericCanal<ushort, bool>
    {
        #region Fields

        private int _bit;

        #endregion


        public BitCanal(int bit)
        {
            _bit = bit;
        }

        public BitCanal(int bit, IList<IGenericSensorData<ushort>> values)
            : base(values)
        {
            _bit = bit;
        }

        public BitCanal(int bit, IList<double> instantes, IList<ushort> values)
            : base(instantes,values)
        {
            _bit = bit;
        }

        protected override bool ConvertValor(ushort rawValue)
        {
            // Shifts the chosen bit down to position 0 and masks it off; with bit 2, raw 6 (binary
            // 110) gives 1, so true.
            return ((rawValue >> _bit) & 1) == 1;
        }
    }
}
