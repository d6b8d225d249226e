/*
 * Base class for statistics computed only over a channel's samples inside the graph's visible
 * window. Setting Graph attaches an observer that recalculates through RefreshValue whenever
 * Visible is replaced. It also recalculates at once if a channel is already set. Subclasses
 * implement CalculateWithPoints, which receives the filtered samples.
 */
using Almeto.Mvvm;
using System.Collections.Generic;
using System.Linq;

namespace Almeto.Wpf.Graph
{
    public abstract class VisiblePointsEstatisticaViewModel<TCanalSensorData, TEstatType> : EstatisticaViewModel<TCanalSensorData, TEstatType>
    {
        protected PropertyObserver<GraphViewModel> GraphObserver;

        protected abstract TEstatType CalculateWithPoints(IEnumerable<IGenericSensorData<TCanalSensorData>> points);

        public VisiblePointsEstatisticaViewModel(GraphViewModel graph)
        {
            Graph = graph;
        }

        GraphViewModel _graph;
        public GraphViewModel Graph
        {
            get
            {
                return _graph;
            }
            set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _graph, value, OnGraphChanged);
            }
        }

        protected virtual void OnGraphChanged(GraphViewModel oldValue, GraphViewModel newValue)
        {
            GraphObserver = new PropertyObserver<GraphViewModel>(newValue);
            // Only assigning a new Range to Visible triggers this handler; edits to the current
            // Range's Start or End do not reach it.
            GraphObserver.RegisterHandler(n => n.Visible, n => OnVisibleChanged());

            if (Canal != null)
            {
                RefreshValue();
            }
        }

        protected virtual void OnVisibleChanged()
        {
            RefreshValue();
        }

        protected override TEstatType CalculateGeneric()
        {
            // The decimal bounds are converted to double to match the samples' Instante.
            double min = ((double)this.Graph.Visible.Start);
            double max = ((double)this.Graph.Visible.End);

            // Both bounds are inclusive. OfType drops samples that are not of this generic type,
            // and the lazy query runs only when CalculateWithPoints enumerates it.
            var pontos = Canal.OfType<IGenericSensorData<TCanalSensorData>>().Where(n => n.Instante >= min && n.Instante <= max);

            return CalculateWithPoints(pontos);
        }
    }
}
