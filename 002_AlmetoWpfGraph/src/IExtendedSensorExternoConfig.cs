/*
 * Named external-sensor config that converts and compares signed 16-bit readings and raises
 * InvalidateNeeded.
 */
using System;

namespace Almeto.Wpf.Graph
{
    public interface IExtendedSensorExternoConfig
    {
        event EventHandler InvalidateNeeded;

        Object ConvertValue(Int16 value);

        int Compare(Int16 arg0, Int16 arg1);

        String Name { get; }

        String Unidade { get; }
    }
}
