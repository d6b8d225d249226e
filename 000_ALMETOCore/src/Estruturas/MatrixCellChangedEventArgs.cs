/*
 * Carries a changed cell's row, column, old value and new value as objects, all set once in the
 * constructor, so one event type serves matrices of any row, column and value types.
 */
using System;

namespace Estruturas
{
    /// <summary>The cell at (Row, Column) changed from OldValue to NewValue.</summary>
    public class MatrixCellChangedEventArgs : EventArgs
    {
        public MatrixCellChangedEventArgs(object row, object column, object oldValue, object newValue)
        {
            Row = row;
            Column = column;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object Row { get; private set; }

        public object Column { get; private set; }

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }
    }
}
