/*
 * Three highlight levels, numbered 0 to 2 from None to High.
 */
namespace Almeto.Wpf.Graph
{
    public enum HighlightLevel
    {
        None,
        Medium,
        High,
    }
}
