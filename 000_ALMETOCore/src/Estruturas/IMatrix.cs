using System;

namespace Estruturas
{
    /// <summary>A matrix addressed by row and column objects.</summary>
    public interface IMatrix<TRow, TColumn, TValue>
    {
        TValue this[TRow row, TColumn column] { get; set; }

        /// <summary>Untyped access to the same cells.</summary>
        object this[object row, object column] { get; set; }

        event EventHandler<MatrixCellChangedEventArgs> MatrixCellChanged;
    }
}
