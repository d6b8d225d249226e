using System.Windows;

namespace MVVMHelpers.Behaviors
{
    /// <summary>Builds clipboard data from the data a copy behaviour hands in.</summary>
    public interface IDataObjectFactory
    {
        IDataObject CreateIDataObject(object copyData, string defaultFormat);

        bool CanCreateIDataObject(object copyData, string defaultFormat);
    }
}
