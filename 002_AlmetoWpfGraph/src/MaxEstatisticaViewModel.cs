/*
 * Keeps Value at the largest reading in a channel, converted to decimal, or null when there is
 * none. Adds and replacements update it by comparison alone. A full Calculate runs only when a
 * removed or replaced reading equals the current maximum. GetConvertedValue lets the comparisons
 * treat a missing maximum as the lowest possible decimal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Almeto.Wpf.Player;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// Represents a <see cref="EstatisticaViewModel"/> container that calculates the maximum element of a <see cref="Canal"/>.
    /// </summary>
    /// <seealso cref="Canal"/>
    public class MaxEstatisticaViewModel : EstatisticaViewModel
    {
        #region Overrides of EstatisticaViewModel

        protected override void OnDataAdded(IList added, int index)
        {
            decimal? novoMax = GetIConvertibleValues(added).Max(n => (decimal?)n.ToDecimal(CultureInfo.CurrentCulture));

            // A null or non-convertible Value counts as decimal.MinValue, so the first data added
            // always becomes the maximum. An add with no convertible reading changes nothing.
            if (novoMax > GetConvertedValue())
            {
                Value = novoMax;
            }
        }

        protected override void OnDataMoved(IList added, int oldStartIndex, int newStartIndex)
        {
            // Does nothing
        }

        protected override void OnDataRemoved(IList removed, int index)
        {
            // Only losing the current maximum forces a recount. Removing a smaller reading leaves
            // Value unchanged.
            if (GetIConvertibleValues(removed).Any(n => n.ToDecimal(CultureInfo.CurrentCulture) == GetConvertedValue()))
            {
                Value = Calculate();
            }
        }

        protected override void OnDataReplaced(IList oldItems, IList newItems, int startIndex)
        {
            // If the maximum is 10 and a 10 is replaced by a 4, newMax 4 is not above 10, but the
            // old items hold 10, so the whole channel is recalculated.
            decimal? newMax = GetIConvertibleValues(newItems).Max(n => (decimal?)n.ToDecimal(CultureInfo.CurrentCulture));

            if (newMax > GetConvertedValue())
            {
                Value = newMax;
            }
            else if (GetIConvertibleValues(oldItems).Any(n => n.ToDecimal(CultureInfo.CurrentCulture) == GetConvertedValue()))
            {
                Value = Calculate();
            }
        }

        /// <summary>
        /// Returns decimal.MinValue when Value is null or not IConvertible, so any real reading
        /// compares higher.
        /// </summary>
        private decimal GetConvertedValue()
        {
            var converted = Value as IConvertible;

            if (converted == null)
            {
                return decimal.MinValue;
            }

            return converted.ToDecimal(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Skips items that are not ISensorData and readings that are not IConvertible.
        /// </summary>
        private static IEnumerable<IConvertible> GetIConvertibleValues(IEnumerable enumerable)
        {
            return enumerable.OfType<ISensorData>().Select(n => n.Valor).OfType<IConvertible>();
        }

        /// <summary>
        /// Returns null for an empty channel. Any exception while computing also yields null,
        /// including the one Max throws when the channel holds no convertible readings and a failed
        /// decimal conversion.
        /// </summary>
        protected override object Calculate()
        {
            if (!Canal.Any())
            {
                return null;
            }

            try
            {
                return GetIConvertibleValues(Canal)
                    .Max(n => n.ToDecimal(CultureInfo.CurrentCulture));
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}
