using System.Collections.ObjectModel;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// The marked points a graph shows.
    /// </summary>
    public class PontoMarcadoViewModelCollection : ObservableCollection<PontoMarcado>
    {
    }
}
