/*
 * CAN peripherals with explicit int codes, where None is zero.
 */
namespace Almeto.Wpf.Graph
{
    public enum PerifericoCan : int
    {
        None = 0,
        Wb = 87,
        Egt4 = 80,
        Wb4 = 66,
        EgtMeter = 69
    }
}
