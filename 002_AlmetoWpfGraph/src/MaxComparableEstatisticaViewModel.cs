using System.Collections;
using System.Linq;
using Estruturas;

namespace Almeto.Wpf.Graph
{

public class MaxComparableEstatisticaViewModel<T> : EstatisticaViewModel<T> where T : System.IComparable<T>
{
    protected override void OnDataAdded(IList added, int index)
    {
        var maximo = added.OfType<IGenericSensorData<T>>().Max(n => n.Valor);
        // No value yet means the channel was empty, so the first readings set it.
        if (((EstatisticaViewModel)this).Value == null || maximo.CompareTo(Value) > 0)
        {
            Value = maximo;
        }
    }

    protected override void OnDataMoved(IList added, int oldStartIndex, int newStartIndex)
    { }
    protected override void OnDataRemoved(IList removed, int index)
    {
        // Removing a reading below the current maximum cannot change it, so the channel is
        // rescanned only when a removed value ties the maximum; an emptied channel gives null.
        if (removed.OfType<IGenericSensorData<T>>().Any(n => n.Valor.CompareTo(Value) == 0))
        {
            RefreshValue();
        }
    }

    protected override void OnDataReplaced(IList oldItems, IList newItems, int startIndex)
    {
        var maximo = newItems.OfType<IGenericSensorData<T>>().Max(n => n.Valor);
        if (maximo.CompareTo(Value) > 0)
        {
            Value = maximo;
        }
        else if (oldItems.OfType<IGenericSensorData<T>>().Any(n => n.Valor.CompareTo(Value) == 0))
        {
            Value = CalculateGeneric();
        }
    }

    protected override T CalculateGeneric()
    {
        // For a value-type T, Max throws on an empty channel.
        return Canal.OfType<IGenericSensorData<T>>().Max(n => n.Valor);
    }
}
}
