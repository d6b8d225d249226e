/*
 * Logger recording settings: Off is zero, and each other member carries its frequency in a
 * FreqGravacaoLogger attribute.
 */
namespace Almeto.Wpf.Graph
{
    public enum GravacaoLogger : byte
    {
        Off = 0,

        [FreqGravacaoLogger(100)]
        Freq100H = 1,
        [FreqGravacaoLogger(50)]
        Freq50H = 2,
        [FreqGravacaoLogger(20)]
        Freq20H = 3,
        [FreqGravacaoLogger(10)]
        Freq10H = 4,
        [FreqGravacaoLogger(1)]
        Freq1H = 5,

    }
}
