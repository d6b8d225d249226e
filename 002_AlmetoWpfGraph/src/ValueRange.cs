/*
 * Mutable pair of double bounds; the RangeCount statistics use infinities for open ends.
 */
namespace Almeto.Wpf.Graph
{
    public struct ValueRange
    {
        public double Min { get; set; }

        public double Max { get; set; }

        public ValueRange(double min, double max)
            : this()
        {
            Min = min;
            Max = max;
        }
    }
}
