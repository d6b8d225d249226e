/*
 * Attribute holding an integer frequency and its period, both fixed when the attribute is
 * constructed.
 */
using System;

namespace Almeto.Wpf.Graph
{
    public class FreqGravacaoLoggerAttribute : Attribute
    {
        public readonly int Freq;
        public readonly double Periodo;

        public FreqGravacaoLoggerAttribute(int freq)
        {
            Freq = freq;
            // Floating division, so a freq of 10 gives 0.1 and a freq of zero gives infinity
            // rather than throwing.
            Periodo = 1.0 / Freq;
        }
    }
}
