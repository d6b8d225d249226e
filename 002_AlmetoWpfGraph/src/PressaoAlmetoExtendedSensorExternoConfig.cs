/*
 * Reads a signed raw value as hundredths of a bar, so readings below zero stay negative: −150
 * becomes −1.5 bar.
 */
namespace Almeto.Wpf.Graph
{
    public class PressaoAlmetoExtendedSensorExternoConfig :GenericExtendedSensorExternoConfigBase<double>
    {
        public PressaoAlmetoExtendedSensorExternoConfig():
            base("Pressão ALMETO","bar")
        {
        }

        public override double GenericConvertValue(short value)
        {
            return value / 100d;
        }

    
    }
}
