/*
 * Keeps Value as the ISensorData reading with the smallest Valor and updates it incrementally from
 * collection changes. When that is not enough, it rescans the whole channel through Calculate.
 * Additions are only compared against the current minimum. Removals and replacements rescan when
 * an outgoing item is the current minimum by reference. Valor is compared after converting it to
 * decimal with the current culture, and a rescan that throws yields null.
 */
using System;
using System.Collections;
using System.Linq;
using Estruturas;

namespace Almeto.Wpf.Graph
{
    public class MinSensorDataEstatisticaViewModel : EstatisticaViewModel
    {
        protected override void OnDataAdded(IList added, int index)
        {
            // Scanning starts from the current minimum, so only the added items are examined, and
            // an equal value keeps the existing reading.
            Value = CalculateMin(added, GetConvertedValue());
        }

        protected override void OnDataMoved(IList added, int oldStartIndex, int newStartIndex)
        {
            //Do nothing
        }

        protected override void OnDataRemoved(IList removed, int index)
        {
            // Reference equality: removing another reading that merely has the same value does not
            // rescan.
            if (removed.OfType<ISensorData>().Any(n => n == GetConvertedValue()))
            {
                Value = Calculate();
            }
        }

        protected override void OnDataReplaced(IList oldItems, IList newItems, int startIndex)
        {
            // Starts from null, giving the smallest of the new items alone.
            var newMin = CalculateMin(newItems);
            // A new item below the current minimum replaces it outright, whatever was removed.
            if (IsLessThan(GetConvertedValue(), newMin))
            {
                Value = newMin;
                return;
            }

            // Otherwise a rescan is needed only if a replaced item was the current minimum.
            if (oldItems.OfType<ISensorData>().Any(n => n == GetConvertedValue()))
            {
                Value = Calculate();
            }
        }

        private ISensorData GetConvertedValue()
        {
            return Value as ISensorData;
        }

        /// <summary>
        /// True when candidate should replace currentMin as the minimum. A null reading or a
        /// non-IConvertible Valor always loses, so a null current minimum is replaced by anything
        /// comparable.
        /// </summary>
        public static bool IsLessThan(ISensorData currentMin, ISensorData candidate)
        {
            if (currentMin == null && candidate == null)
            {
                return false;
            }

            if (currentMin != null && candidate == null)
            {
                return false;
            }

            if (currentMin == null)
            {
                return true;
            }

            var left = currentMin.Valor as IConvertible;
            var right = candidate.Valor as IConvertible;

            // ReSharper disable PossibleNullReferenceException
            if (left == null && right == null)
            {
                return false;
            }

            if (left != null && right == null)
            {
                return false;
            }

            if (left == null)
            {
                return true;
            }

            // ToDecimal can throw for values outside the decimal range. The exception propagates,
            // and only Calculate catches it.
            var leftValue = left.ToDecimal(System.Globalization.CultureInfo.CurrentCulture);

            return right.ToDecimal(System.Globalization.CultureInfo.CurrentCulture) < leftValue;
            // ReSharper restore PossibleNullReferenceException
        }

        /// <summary>
        /// Keeps the first of equal minima. For example, Valor 5, 2, 2 from a null start gives 5,
        /// then the first 2; the second 2 is not strictly less.
        /// </summary>
        public static ISensorData CalculateMin(IEnumerable items, ISensorData currentMin = null)
        {
            foreach (var sensorData in items.OfType<ISensorData>())
            {
                if (IsLessThan(currentMin, sensorData))
                {
                    currentMin = sensorData;
                }
            }

            return currentMin;
        }

        protected override object Calculate()
        {
            try
            {
                // Any exception during the scan makes the result null.
                return CalculateMin(Canal);
            }
            catch (Exception)
            {
                // O min nao vai fazer nada alem de retornar NULL caso haja um problema
            }

            return null;
        }
    }
}
