/*
 * Voltage config for signed readings: divides by ten, so 125 gives 12.5 V and -30 gives -3.0 V.
 */
using System;

namespace Almeto.Wpf.Graph
{
    public class TensaoExtendedSensorExternoConfig : GenericExtendedSensorExternoConfigBase<double>
    {
        public TensaoExtendedSensorExternoConfig()
            : base("Tensão", "V")
        { }
        public override double GenericConvertValue(Int16 value)
        {
            return value / 10.0;
        }
    }
}
