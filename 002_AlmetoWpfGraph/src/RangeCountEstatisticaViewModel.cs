/*
 * Counts channel values into bins split by the Ranges thresholds and returns the fullest bin as a
 * ValueRange. Values that are not IConvertible are skipped. Changes to Ranges are routed to the
 * same change handlers as data changes.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System;
using Almeto.Mvvm;
using Estruturas;


namespace Almeto.Wpf.Graph
{
    public class RangeCountEstatisticaViewModel : EstatisticaViewModel
    {
        /// <summary>
        /// Subscribes this view model's change handlers to Ranges, so editing thresholds takes the
        /// same paths as data changes.
        /// </summary>
        private readonly DelegateCollectionObserver _collectionObserver;

        public RangeCountEstatisticaViewModel(params double[] ranges)
            : this((System.Collections.Generic.IEnumerable<double>)ranges)
        {
        }

        public RangeCountEstatisticaViewModel(System.Collections.Generic.IEnumerable<double> ranges)
        {
            // The thresholds are copied into a new collection, and a null argument gives an empty
            // one.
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

        public ObservableCollection<double> Ranges { get; set; }

        protected override object Calculate()
        {
            // With n thresholds there are n + 1 bins: bin 0 for values up to the first threshold,
            // and bin n for values above the last.
            var intervalos = Ranges.Count;
            var counts = new int[intervalos + 1];
            var index = 0;
            foreach (var valor in Canal.Select(n => n.Valor).OfType<IConvertible>().Select(n => n.ToDouble(System.Globalization.CultureInfo.CurrentCulture)))
            {
                // Linear search that assumes ascending thresholds. A value equal to a threshold
                // lands in the lower bin.
                while (index < intervalos && valor > Ranges[index])
                {
                    index++;
                }

                counts[index]++;
                // The search restarts at the first threshold for every value.
                index = 0;
            }

            var maxCount = 0;
            var maxRange = 0;
            // Strict comparison, so on a tie the lower bin wins. An empty channel leaves bin 0
            // chosen.
            for (index = 0; index < counts.Length; index++)
            {
                if (counts[index] > maxCount)
                {
                    maxCount = counts[index];
                    maxRange = index;
                }
            }

            ValueRange result;

            // For example, Ranges {10, 20} with values 5, 15, 12, 25 count [1, 2, 1]. Bin 1 wins
            // and gives (10, 20). The outer bins use infinities for their open ends.
            if(maxRange > 0)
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
