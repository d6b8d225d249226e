/*
 * Turns a raw signed reading into volts by dividing it by 100, so a reading of 250 becomes 2.5 V.
 */
namespace Almeto.Wpf.Graph
{
    public class AnalogicoAlmetoExtendedSensorExternoConfig : GenericExtendedSensorExternoConfigBase<double>
    {
        #region Constructors

        public AnalogicoAlmetoExtendedSensorExternoConfig()
            : base("Analógico", "V")
        {
        }

        #endregion

        public override double GenericConvertValue(short value)
        {
            return value / 100.0;
        }
    }
}
