using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Estruturas;
using Almeto.Wpf.Player;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// Represents a <see cref="EstatisticaViewModel&lt;TData,TValue&gt;"/> container that calculates the maximum element of a <see cref="GenericCanal&lt;T&gt;"/>.
    /// </summary>
    /// <typeparam name="T">The type of the elements contained in the collection that will be monitored.</typeparam>
    /// <seealso cref="GenericCanal&lt;T&gt;"/>
    public class MaxEstatisticaViewModel<T> : EstatisticaViewModel<T, decimal>
        where T : IConvertible
    {
        protected override void OnDataAdded(IList added, int index)
        {
            // Max throws when no item is IGenericSensorData of T, so an add must carry at least
            // one.
            decimal novoMax = added.OfType<IGenericSensorData<T>>().Max(n =>
                                n.Valor.ToDecimal(CultureInfo.CurrentCulture));

            if (novoMax > Value)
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
            // Only removing an item equal to the current maximum can lower it, which forces a full
            // recalculation.
            if (removed.OfType<IGenericSensorData<T>>().Any(n => n.Valor.ToDecimal(CultureInfo.CurrentCulture) == Value))
            {
                Value = CalculateGeneric();
            }
        }

        /// <summary>
        /// A larger new value wins directly; otherwise a full recalculation runs only if a replaced
        /// item held the maximum.
        /// </summary>
        protected override void OnDataReplaced(IList oldItems, IList newItems, int startIndex)
        {
            decimal novoMax = newItems.OfType<IGenericSensorData<T>>().Max(n =>
                                n.Valor.ToDecimal(CultureInfo.CurrentCulture));

            if (novoMax > Value)
            {
                Value = novoMax;
            }
            else if (oldItems.OfType<IGenericSensorData<T>>().Any(n => n.Valor.ToDecimal(CultureInfo.CurrentCulture) == Value))
            {
                Value = CalculateGeneric();
            }
        }

        protected override decimal CalculateGeneric()
        {
            // An empty channel yields decimal.MinValue, not an exception, so the first added
            // reading raises it.
            if (!Canal.OfType<IGenericSensorData<T>>().Any())
            {
                return decimal.MinValue;
            }
            return Canal.OfType<IGenericSensorData<T>>().Max(n => n.Valor.ToDecimal(CultureInfo.CurrentCulture));
        }
    }
}
