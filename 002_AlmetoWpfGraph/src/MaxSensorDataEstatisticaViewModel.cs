/*
 * Keeps Value as the ISensorData reading with the largest Valor and updates it incrementally from
 * collection changes. When that is not enough, it rescans the whole channel through Calculate.
 * Additions are only compared against the current maximum. Removals and replacements rescan when
 * an outgoing item is the current maximum by reference. Valor is compared after converting it to
 * decimal with the current culture, and a rescan that throws yields null.
 */
using System;
using System.Collections;
using System.Linq;
using Estruturas;

namespace Almeto.Wpf.Graph
{
    public class MaxSensorDataEstatisticaViewModel : EstatisticaViewModel
    {
        protected override void OnDataAdded(IList added, int index)
        {
            // Scanning starts from the current maximum, so only the added items are examined. An
            // equal value keeps the existing reading, because the comparison is strict.
            Value = CalculateMax(added, GetConvertedValue());
        }

        protected override void OnDataMoved(IList added, int oldStartIndex, int newStartIndex)
        {
            //Do nothing
        }

        protected override void OnDataRemoved(IList removed, int index)
        {
            // The check uses reference equality: removing a different reading with the same value
            // does not rescan.
            if (removed.OfType<ISensorData>().Any(n => n == GetConvertedValue()))
            {
                Value = Calculate();
            }
        }

        protected override void OnDataReplaced(IList oldItems, IList newItems, int startIndex)
        {
            // Starts from null, so this is the largest of the new items alone.
            var newMax = CalculateMax(newItems);
            // If a new item beats the current maximum it wins outright, whatever was replaced.
            if (IsGreaterThan(GetConvertedValue(), newMax))
            {
                Value = newMax;
                return;
            }

            // Otherwise a full rescan is needed only if the replaced items held the current
            // maximum.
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
        /// True when candidate should replace currentMax as the maximum. A null reading or a Valor
        /// that is not IConvertible always loses, so a null current maximum is replaced by anything
        /// comparable.
        /// </summary>
        public static bool IsGreaterThan(ISensorData currentMax, ISensorData candidate)
        {
            if (currentMax == null && candidate == null)
            {
                return false;
            }

            if (currentMax != null && candidate == null)
            {
                return false;
            }

            if (currentMax == null)
            {
                return true;
            }

            var left = currentMax.Valor as IConvertible;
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

            // ToDecimal can throw for values outside the decimal range, such as infinity. The
            // exception reaches the caller, and only Calculate catches it.
            var leftValue = left.ToDecimal(System.Globalization.CultureInfo.CurrentCulture);

            return right.ToDecimal(System.Globalization.CultureInfo.CurrentCulture) > leftValue;
            // ReSharper restore PossibleNullReferenceException
        }

        /// <summary>
        /// Keeps the first of equal maxima. For example, Valor 3, 7, 7 from a null start gives 3,
        /// then the first 7; the second 7 is not strictly greater.
        /// </summary>
        public static ISensorData CalculateMax(IEnumerable items, ISensorData currentMax = null)
        {
            foreach (var sensorData in items.OfType<ISensorData>())
            {
                if (IsGreaterThan(currentMax, sensorData))
                {
                    currentMax = sensorData;
                }
            }

            return currentMax;
        }

        protected override object Calculate()
        {
            try
            {
                // Any exception during the scan, including a conversion failure, makes the result
                // null.
                return CalculateMax(Canal);
            }
            catch (Exception)
            {
                // O max nao vai fazer nada alem de retornar NULL caso haja um problema
            }

            return null;
        }
    }
}
