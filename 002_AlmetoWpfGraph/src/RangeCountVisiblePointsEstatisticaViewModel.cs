/*
 * Builds a histogram of the visible points' values and reports the busiest bin as a ValueRange.
 * Ranges holds ascending upper bounds, and one extra bin above the last bound catches everything
 * larger. Edits to Ranges are routed into the same data handlers the base class uses for channel
 * changes, so the result is recalculated when the bins change.
 */
using Almeto.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Almeto.Wpf.Graph
{
    public class RangeCountVisiblePointsEstatisticaViewModel<T> : VisiblePointsEstatisticaViewModel<T, ValueRange> where T : IConvertible
    {
        /// <summary>
        /// Watches the Ranges collection itself, in addition to whatever the base class observes on
        /// the channel.
        /// </summary>
        private DelegateCollectionObserver _collectionObserver;

        #region Controle

        /// <summary>
        /// Forwards to the IEnumerable overload, so both constructors behave the same.
        /// </summary>
        public RangeCountVisiblePointsEstatisticaViewModel(GraphViewModel graph, params double[] ranges) :
            this(graph, (IEnumerable<double>)ranges)
        {

        }


        public RangeCountVisiblePointsEstatisticaViewModel(GraphViewModel graph, IEnumerable<double> ranges) :
            base(graph)
        {
            // A null ranges argument gives an empty collection.
            if (ranges != null)
            {
                this.Ranges = new ObservableCollection<double>(ranges);
            }
            else
            {
                this.Ranges = new ObservableCollection<double>();
            }

            this._collectionObserver = new DelegateCollectionObserver(Ranges)
            {
                OnAddAction = OnDataAdded,
                OnMoveAction = OnDataMoved,
                OnRemoveAction = OnDataRemoved,
                OnResetAction = OnDataReset,
                OnReplaceAction = OnDataReplaced
            };
        }

        #endregion


        /// <summary>
        /// Gets or sets the ranges used to assess the valores histogram.
        /// </summary>
        public ObservableCollection<double> Ranges { get; set; }

        protected override ValueRange CalculateWithPoints(IEnumerable<IGenericSensorData<T>> points)
        {
            var rangesCount = Ranges.Count;
            // One more bin than there are bounds; the last bin holds values above every bound.
            var counts = new int[rangesCount + 1];

            int currentRangeIndex = 0;
            int maxIndex = 0;//index em ranges que corresponde ao count mais alto
            int maxCount = 0;

            foreach (var item in points.Select(n => n.Valor.ToDouble(CultureInfo.CurrentCulture)))
            {

                // Walks up from the lowest bound to the first bound not below the value, so bounds
                // are inclusive at the top. With Ranges [10, 20]: 5 and 10 go to bin 0, 15 to bin
                // 1, 25 to bin 2.
                for (; currentRangeIndex < rangesCount && item > Ranges[currentRangeIndex]; currentRangeIndex++)
                {
                }

                counts[currentRangeIndex]++;
                // Reset for every point, since the points need not arrive sorted by value.
                currentRangeIndex = 0;
            }

            for (int i = 0; i < counts.Length; i++)
            {
                // The strict comparison makes ties go to the lowest bin, and with no points
                // maxIndex stays 0.
                if (counts[i] > maxCount)
                {
                    maxCount = counts[i];
                    maxIndex = i;
                }
            }
            ValueRange range;
            // Bin i covers (Ranges[i−1], Ranges[i]], bin 0 is open below and the last bin is open
            // above. With Ranges [10, 20] and most points in bin 2, the result is (20, +∞).
            if (maxIndex > 0)
            {
                if (maxIndex < rangesCount)
                {
                    range = new ValueRange(Ranges[maxIndex - 1], Ranges[maxIndex]);
                }
                else
                {
                    range = new ValueRange(Ranges[maxIndex - 1], double.PositiveInfinity);
                }
            }
            else
            {
                range = new ValueRange(double.NegativeInfinity, Ranges[maxIndex]);
            }

            return range;
        }
    }
}
