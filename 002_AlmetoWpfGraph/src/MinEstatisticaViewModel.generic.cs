/*
 * Typed counterpart that keeps Value as the decimal minimum over the channel's
 * IGenericSensorData<T> readings. Additions and smaller replacements lower Value directly.
 * Removing or replacing a reading equal to Value recalculates it through CalculateGeneric.
 */
using System;
using System.Collections;
using System.Linq;
using System.Globalization;
using Estruturas;

namespace Almeto.Wpf.Graph
{
    public class MinEstatisticaViewModel<T> : EstatisticaViewModel<T, decimal> where T : IConvertible
    {
        protected override void OnDataAdded(IList added, int index)
        {
            // Min over non-nullable decimals throws InvalidOperationException when added holds no
            // IGenericSensorData<T> items.
            var newMin = added.OfType<IGenericSensorData<T>>()
                .Select(n => n.Valor)
                .Min(s => s.ToDecimal(CultureInfo.CurrentCulture));

            // Strict comparison, so an equal new value leaves Value as it is.
            if (newMin < Value)
            {
                Value = newMin;
            }
        }

        protected override void OnDataMoved(IList added, int oldStartIndex, int newStartIndex)
        {
            //Do nothing
        }

        protected override void OnDataRemoved(IList removed, int index)
        {
            // Matches by converted value, so dropping any copy of the minimum triggers a full
            // recalculation.
            if (removed.OfType<IGenericSensorData<T>>().Any(n => n.Valor.ToDecimal(CultureInfo.CurrentCulture) == Value))
            {
                Value = CalculateGeneric();
            }
        }

        protected override void OnDataReplaced(IList oldItems, IList newItems, int startIndex)
        {
            var newMin = newItems.OfType<IGenericSensorData<T>>()
                .Select(n => n.Valor)
                .Min(s => s.ToDecimal(CultureInfo.CurrentCulture));

            // A smaller incoming value wins immediately; otherwise the old items are checked for
            // the current minimum.
            if (newMin < Value)
            {
                Value = newMin;
                return;
            }

            if (oldItems.OfType<IGenericSensorData<T>>().Any(n => n.Valor.ToDecimal(CultureInfo.CurrentCulture) == Value))
            {
                Value = CalculateGeneric();
            }
        }

        protected override decimal CalculateGeneric()
        {
            if (Canal.OfType<IGenericSensorData<T>>().Any() == false)
            {
                // An empty channel yields decimal.MaxValue, so the first added reading lowers it.
                return decimal.MaxValue;
            }

            // Every T is IConvertible, so each typed reading takes part; other item types in Canal
            // are ignored.
            return Canal.OfType<IGenericSensorData<T>>()
                .Select(n => n.Valor)
                .Min(s => s.ToDecimal(CultureInfo.CurrentCulture));
        }
    }
}
