/*
 * Converts unsigned readings to volts by dividing by ten, so 137 becomes 13.7.
 */
namespace Almeto.Wpf.Graph
{
    public class TensaoSensorExternoConfig : SensorExternoConfigBase
    {
        public TensaoSensorExternoConfig()
            : base("V")
        { }

        public override double ConvertValue(ushort value)
        {
            return value / 10.0;
        }
    }
}
