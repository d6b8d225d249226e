/*
 * Converts a reading to bar by passing the base analog value through Interpolator.Linear, with
 * points (1, 4) and (0, 12). The default resolution is 10 bits.
 */
using MathHelpers;

namespace Almeto.Wpf.Graph
{
    public class Spi17SensorExternoConfig : AnalogicoSensorExternoConfig
    {
        public Spi17SensorExternoConfig(int resolucaoBits = 10)
            : base("bar", resolucaoBits)
        { }
        public override double ConvertValue(ushort value)
        {
            var v = base.ConvertValue(value);
            return Interpolator.Linear(Xa: 1.0, Xb: 0.0, Ya: 4.0, Yb: 12.0, x: v);
        }
    }
}
