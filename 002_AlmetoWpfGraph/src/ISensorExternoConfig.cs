/*
 * Converts unsigned 16-bit external-sensor readings to doubles in its Unidade.
 */
using System;

namespace Almeto.Wpf.Graph
{
    public interface ISensorExternoConfig
    {
        event EventHandler InvalidateNeeded;

        Double ConvertValue(UInt16 value);

        String Unidade { get; }
    }
}
