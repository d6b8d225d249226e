/*
 * A pressure configuration that fixes the unit to "bar" and takes its whole conversion from the
 * base class.
 */
namespace Almeto.Wpf.Graph
{
    public class PressaoOutrosSensorExternoConfig : OutrosSensorExternoConfigBase
    {
        public PressaoOutrosSensorExternoConfig()
            : base("bar")
        {

        }
    }
}
