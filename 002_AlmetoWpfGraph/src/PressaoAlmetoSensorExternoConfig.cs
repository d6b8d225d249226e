/*
 * Reads an unsigned raw count as tenths of a bar: 1234 becomes 123.4 bar.
 */
namespace Almeto.Wpf.Graph
{
    public class PressaoAlmetoSensorExternoConfig : SensorExternoConfigBase
    {
        public PressaoAlmetoSensorExternoConfig()
            : base("bar")
        {

        }

        public override double ConvertValue(ushort value)
        {
            return value / 10d;
        }
    }
}
