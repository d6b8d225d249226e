/*
 * Reads the raw count as tenths of a percent: 523 becomes 52.3 %.
 */
namespace Almeto.Wpf.Graph
{
    public class PorcentagemSensorExternoConfig : SensorExternoConfigBase
    {
        public PorcentagemSensorExternoConfig()
            : base("%")
        {

        }

        public override double ConvertValue(ushort value)
        {
            return value / 10d;
        }
    }
}
