/*
 * Reads semicolon-separated, newline-ended text from the clipboard's CSV format into a rectangular
 * decimal block. CanGetData walks the same rows and columns with TryParse instead of Parse and
 * answers false where GetData would return null or fail to parse.
 */
using System;
using System.Globalization;
using MVVMHelpers.Behaviors;

namespace ALMETO.Infrastructure.ViewModels
{
    public class MapaDataObjectDataAccess : IDataObjectDataAccess
    {
        public object GetData(System.Windows.IDataObject dObj, string defaultDataFormat)
        {
            var csvData = (string) dObj.GetData(System.Windows.DataFormats.CommaSeparatedValue);

            if (csvData == null)
            {
                return null;
            }

            // Row count is the number of newline pieces minus one, dropping the piece after the
            // last newline; column count comes from the first row. Example: "1.5;2\n3;4\n" splits
            // into three pieces, giving a 2 by 2 block of 1.5, 2, 3 and 4.
            var resultLines = csvData.Split('\n');
            var resultColumns = resultLines[0].Split(';');

            var linhaCount = resultLines.Length - 1;
            var colunaCount = resultColumns.Length;

            var result = new decimal[linhaCount, colunaCount];

            for (int linha = 0; linha < linhaCount; linha++)
            {
                resultColumns = resultLines[linha].Split(';');

                // A row shorter than the first gives no block.
                if (resultColumns.Length < colunaCount)
                {
                    return null;
                }

                // Only the first colunaCount fields of each row are read, so longer rows are cut
                // to the first row's width; a field that does not parse as a decimal in the
                // invariant culture makes Parse throw.
                for (int coluna = 0; coluna < colunaCount; coluna++)
                {
                    result[linha, coluna] = decimal.Parse(resultColumns[coluna], CultureInfo.InvariantCulture);
                }
            }

            return result;
        }

        public bool CanGetData(System.Windows.IDataObject dObj, string defaultDataFormat)
        {
            var csvData = (string) dObj.GetData(System.Windows.DataFormats.CommaSeparatedValue);

            if (csvData == null)
            {
                return false;
            }

            var resultLines = csvData.Split('\n');
            var resultColumns = resultLines[0].Split(';');

            var linhaCount = resultLines.Length - 1;
            var colunaCount = resultColumns.Length;

            decimal value;

            // Text with no newline gives zero rows, so the loop is skipped and true is returned.
            for (int linha = 0; linha < linhaCount; linha++)
            {
                resultColumns = resultLines[linha].Split(';');

                if (resultColumns.Length < colunaCount)
                {
                    return false;
                }

                for (int coluna = 0; coluna < colunaCount; coluna++)
                {
                    if (!decimal.TryParse(resultColumns[coluna], NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
