/*
 * Keeps Value as the smallest channel value, converted to a boxed decimal with the current
 * culture, and updates it from collection changes. While Value is null or not convertible it
 * counts as decimal.MaxValue, so any comparable addition replaces it. Removals and replacements
 * that drop a value equal to the current minimum trigger a full rescan through Calculate.
 * Calculate gives null for an empty channel or on any exception.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using Estruturas;

namespace Almeto.Wpf.Graph
{
    public class MinEstatisticaViewModel : EstatisticaViewModel
    {

        protected override void OnDataAdded(IList added, int index)
        {
            // Readings whose Valor is not IConvertible are skipped; if none remain, newMin is null
            // and nothing changes.
            var newMin = GetIConvertibleValues(added)
                .Min(s => (decimal?)s.ToDecimal(CultureInfo.CurrentCulture));

            // Ties leave Value unchanged because the comparison is strict.
            if (newMin < GetConvertedValue())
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
            // Matching is by value, so removing any one of several equal minima still forces a
            // rescan.
            if (GetIConvertibleValues(removed).Any(n => n.ToDecimal(CultureInfo.CurrentCulture) == GetConvertedValue()))
            {
                Value = Calculate();
            }
        }

        protected override void OnDataReplaced(IList oldItems, IList newItems, int startIndex)
        {
            var newMin = GetIConvertibleValues(newItems)
                .Min(s => (decimal?)s.ToDecimal(CultureInfo.CurrentCulture));

            // A smaller new value is adopted directly, without checking what was replaced.
            if (newMin < GetConvertedValue())
            {
                Value = newMin;
                return;
            }

            // Only if a replaced value equalled the minimum can the true minimum have risen, which
            // requires a rescan.
            if (GetIConvertibleValues(oldItems).Any(n => n.ToDecimal(CultureInfo.CurrentCulture) == GetConvertedValue()))
            {
                Value = Calculate();
            }
        }

        /// <summary>
        /// MaxValue acts as "no minimum yet", so comparisons against it never block a real value.
        /// </summary>
        private decimal GetConvertedValue()
        {
            var convertibleValue = Value as IConvertible;

            if (convertibleValue == null)
            {
                return decimal.MaxValue;
            }

            return convertibleValue.ToDecimal(CultureInfo.CurrentCulture);
        }


        /// <summary>
        /// Drops items that are not ISensorData, then readings whose Valor is not IConvertible.
        /// </summary>
        private static IEnumerable<IConvertible> GetIConvertibleValues(IEnumerable enumerable)
        {
            return enumerable
                .OfType<ISensorData>()
                .Select(n => n.Valor)
                .OfType<IConvertible>();
        }

        protected override object Calculate()
        {
            if (Canal.Any() == false)
            {
                return null;
            }

            try
            {
                // When the channel has readings but none is convertible, Min over non-nullable
                // decimals throws InvalidOperationException, and the catch returns null.
                return GetIConvertibleValues(Canal)
                    .Min(s => s.ToDecimal(CultureInfo.CurrentCulture));
            }
            catch (Exception)
            {
                //O min nao vai fazer nada alem de retornar NULL caso haja um problema
            }

            return null;
        }
    }
}
