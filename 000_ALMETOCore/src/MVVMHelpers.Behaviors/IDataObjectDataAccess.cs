using System.Windows;

namespace MVVMHelpers.Behaviors
{
    /// <summary>Reads pasted clipboard data for a paste behaviour.</summary>
    public interface IDataObjectDataAccess
    {
        object GetData(IDataObject dObj, string defaultDataFormat);

        bool CanGetData(IDataObject dObj, string defaultDataFormat);
    }
}
