/*
 * Builds clipboard data from a grid selection: it reads the SelectedCells property of the copy
 * source by name, turns each cell into text, and writes rows ending in newlines, with fields
 * separated by semicolons for the CSV format and by tabs for plain text. A cell's text comes from
 * the cell or its ModelObject when either implements ICsvValueProvider, and otherwise from its
 * model's Value property.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using ALMETO.Core;
using MVVMHelpers.Behaviors;
using ObjectExtensions;
using CollectionExtensions;

namespace ALMETO.Infrastructure.ViewModels
{
    public class MapaDataObjectFactory : IDataObjectFactory
    {
        #region ICsvValueProvider interface

        public interface ICsvValueProvider
        {
            string GetCsvValue();
        }

        #endregion

        #region IDataObjectFactory members

        public IDataObject CreateIDataObject(object copyData, string defaultFormat)
        {
            if (!copyData.HasProperty("SelectedCells"))
            {
                return null;
            }

            var selectedCells = copyData.GetPropertyValueOrDefault<IEnumerable>("SelectedCells");

            // An empty selection gives no data.
            if (!selectedCells.Cast<object>().Any())
            {
                return null;
            }

            var csvText = string.Empty;

            // Reads the first cell to seed the row.
            var row = selectedCells.ElementAt(0).GetPropertyValueOrDefault<RPM>("Linha");
            RPM currRow = null;

            // A new line starts whenever a cell's Linha differs from the previous cell's, which
            // swaps the trailing semicolon for a newline. Example: cells a and b in one row then c
            // in another give "a;b\nc\n"; a row met again later starts another line.
            foreach (var cell in selectedCells)
            {
                currRow = cell.GetPropertyValueOrDefault<RPM>("Linha");
                if (row != currRow)
                {
                    row = currRow;
                    csvText = csvText.Remove(csvText.Length - 1);
                    csvText += "\n";
                }

                csvText += GetValueAsString(cell);
                csvText += ";";
            }

            csvText = csvText.Remove(csvText.Length - 1);
            csvText += "\n";

            // Tab-separated copy with the same line breaks, set as the plain-text format.
            var plainText = csvText.Replace(";", "\t");

            var data = new DataObject();

            data.SetData(DataFormats.CommaSeparatedValue, csvText);
            data.SetData(DataFormats.Text, plainText);

            return data;
        }

        public bool CanCreateIDataObject(object copyData, string defaultFormat)
        {
            return copyData.HasProperty("SelectedCells");
        }

        #endregion

        #region GetValueAsString function

        private string GetValueAsString(object item)
        {
            var csvValueProvider = item as ICsvValueProvider;

            if (csvValueProvider != null)
            {
                return csvValueProvider.GetCsvValue();
            }

            var modelObject = item.GetPropertyValueOrDefault<object>("ModelObject");

            csvValueProvider = modelObject as ICsvValueProvider;

            if (csvValueProvider != null)
            {
                return csvValueProvider.GetCsvValue();
            }

            // Converted with the invariant culture so decimals use a dot, matching the invariant
            // parsing in MapaDataObjectDataAccess.
            return modelObject.GetPropertyValueOrDefault<System.IConvertible>("Value").ToString(CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
