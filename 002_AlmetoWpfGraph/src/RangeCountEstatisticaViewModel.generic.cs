using System.Linq;
using System.Collections.ObjectModel;
using System;
using System.Globalization;
using Almeto.Mvvm;
using Estruturas;

namespace Almeto.Wpf.Graph
{
    public class RangeCountEstatisticaViewModel<T> : EstatisticaViewModel<T, ValueRange> where T : IConvertible
    {
        /// <summary>
        /// Routes threshold edits in Ranges to this view model's add, move, remove, reset and
        /// replace handlers.
        /// </summary>
        private readonly DelegateCollectionObserver _collectionObserver;

        public RangeCountEstatisticaViewModel(params double[] ranges) : this((System.Collections.Generic.IEnumerable<double>)ranges)
        {
        }

        public RangeCountEstatisticaViewModel(System.Collections.Generic.IEnumerable<double> ranges)
        {
            // Copies the given thresholds into a new collection; passing null yields an empty
            // collection.
            Ranges = ranges != null ? new ObservableCollection<double>(ranges) : new ObservableCollection<double>();
            _collectionObserver = new DelegateCollectionObserver(Ranges)
            {
                OnAddAction = OnDataAdded,
                OnMoveAction = OnDataMoved,
                OnRemoveAction = OnDataRemoved,
                OnResetAction = OnDataReset,
                OnReplaceAction = OnDataReplaced
            };
        }

        /// <summary>
        /// Only the collection's contents can change from outside; the instance stays the one the
        /// observer watches.
        /// </summary>
        public ObservableCollection<double> Ranges { get; private set; }

        protected override ValueRange CalculateGeneric()
        {
            // The counts array has one slot more than the thresholds: slot i holds values up to
            // Ranges[i], and the last slot holds everything above.
            var intervalos = Ranges.Count;
            var counts = new int[intervalos + 1];
            var index = 0;
            foreach (var valor in Canal.OfType<IGenericSensorData<T>>().Select(n => n.Valor)
                .Select(s => s.ToDouble(CultureInfo.CurrentCulture)))
            {
                // Thresholds are assumed ascending. A value exactly on a threshold is counted in
                // the bin below it.
                while (index < intervalos && valor > Ranges[index])
                {
                    index++;
                }

                counts[index]++;
                // The bin search starts again from zero for the next value.
                index = 0;
            }

            var maxCount = 0;
            var maxRange = 0;
            // Only a strictly larger count takes over, so the earliest fullest bin wins. With no
            // readings this stays at bin 0.
            for (index = 0; index < counts.Length; index++)
            {
                if (counts[index] > maxCount)
                {
                    maxCount = counts[index];
                    maxRange = index;
                }
            }

            ValueRange result;

            // For example, Ranges {0, 50} with values 60, 70, 10 give counts [0, 1, 2]. Bin 2 is
            // past the last threshold, so the result is (50, +infinity).
            if (maxRange > 0)
            {
                if (maxRange < intervalos)
                {
                    result = new ValueRange(Ranges[maxRange - 1], Ranges[maxRange]);
                }
                else
                {
                    result = new ValueRange(Ranges[maxRange - 1], double.PositiveInfinity);
                }
            }
            else
            {
                result = new ValueRange(double.NegativeInfinity, Ranges[maxRange]);
            }

            return result;
        }
    }
}
