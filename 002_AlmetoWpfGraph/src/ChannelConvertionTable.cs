using System.Collections.ObjectModel;
using CollectionExtensions;
using MathHelpers;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// Piecewise-linear lookup from voltage to value. Rows are used in collection order, so they
    /// are expected to be sorted by Tensao.
    /// </summary>
    public class ChannelConvertionTable : ObservableCollection<ChannelConvertionTableItem>
    {
        public double Convert(double tensao)
        {
            // An empty table passes the voltage through, and a single row gives a constant.
            if (Count == 0)
                return tensao;

            if (Count == 1)
                return this[0].Valor;

            if (Count == 2)
                return Interpolator.Linear(this[0].Tensao, this[0].Valor, this[1].Tensao, this[1].Valor, tensao);

            // With three or more rows, the row at or below the input picks the segment. The first
            // and last rows extrapolate from their end segments.
            var index = this.IndexOfNearestElement(tensao, n => n.Tensao);
            if (index > 0 && tensao < this[index].Tensao)
                index--;

            if (index == 0)
                return Interpolator.Linear(this[0].Tensao, this[0].Valor, this[1].Tensao, this[1].Valor, tensao);
            if (index == Count - 1)
                return Interpolator.Linear(this[Count - 2].Tensao, this[Count - 2].Valor, this[Count - 1].Tensao, this[Count - 1].Valor, tensao);

            // Interpolates between that row and the one after it.
            return Interpolator.Linear(this[index].Tensao, this[index].Valor, this[index + 1].Tensao, this[index + 1].Valor, tensao);
        }
    }
}
