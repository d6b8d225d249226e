/*
 * Builds the view model that presents a given datalogger.
 */
namespace Almeto.Wpf.Graph
{
    public interface IDataloggerViewModelFactory
    {
        DataloggerViewModel CreateDataloggerViewModel(IDatalogger datalogger);
    }
}
