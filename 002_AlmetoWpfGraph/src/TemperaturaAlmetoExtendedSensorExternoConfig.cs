/*
 * Config with unit ºC that passes signed readings through unchanged as doubles, so 250 reads as
 * 250.
 */
using System;

namespace Almeto.Wpf.Graph
{
    public class TemperaturaAlmetoExtendedSensorExternoConfig : GenericExtendedSensorExternoConfigBase<double>
    {
        public TemperaturaAlmetoExtendedSensorExternoConfig()
            : base("Temperatura ALMETO", "ºC")
        { }
        public override double GenericConvertValue(Int16 value)
        {
            return value;
        }
    }
}
