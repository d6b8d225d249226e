/*
 * Builds a legend as a matrix whose rows are dataloggers and whose columns are LegendColumns, one
 * for each distinct channel name or target. Each row's channels are found through
 * LegendColumn.Compare. Adding a row hooks every channel's PropertyChanged and
 * CanalModel.PropertyChanged, along with a collection observer on the row. Those handlers keep
 * each column's visibility, color and highlight in step with its matching channels, or rebuild
 * every column when targets or membership change. The commands go the other way: they take a
 * column and apply the change to every matching channel in every row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Estruturas;
using Almeto.Mvvm;
using CollectionExtensions;
using Microsoft.Practices.Prism.Commands;

namespace Almeto.Wpf.Graph
{
    public class LegendViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject, IMatrix<DataloggerViewModel, LegendColumn, IEnumerable<CanalViewModel>>
    {
        #region Legend construction

        /// <summary>
        /// Holds one observer per added row, so RemoveLegend can find the row's observer and
        /// dispose it.
        /// </summary>
        private readonly IList<DelegateCollectionObserver> _dataloggerObservers;
        /// <summary>
        /// Only AddLegend and RemoveLegend change this list. Callers see it through the read-only
        /// Rows wrapper.
        /// </summary>
        private readonly ObservableCollection<DataloggerViewModel> _rows;

        public LegendViewModel()
        {
            IncreaseOrDecreaseHighlightLevelCommand = new DelegateCommand<LegendColumn>(IncreaseOrDecreaseHighlightLevel);
            DecreaseHighlightLevelCommand = new DelegateCommand<LegendColumn>(DecreaseHighlightLevel);
            ToggleIsVisibleCommand = new DelegateCommand<LegendColumn>(ToggleIsVisible);

            Columns = new ObservableCollection<LegendColumn>();

            _rows = new ObservableCollection<DataloggerViewModel>();
            Rows = new ReadOnlyObservableCollection<DataloggerViewModel>(_rows);

            _dataloggerObservers = new List<DelegateCollectionObserver>();
        }

        public ObservableCollection<LegendColumn> Columns { get; private set; }

        public ReadOnlyObservableCollection<DataloggerViewModel> Rows { get; private set; }

        #endregion

        #region Legend heaviors

        #region Event handlers

        /// <summary>
        /// Finds the column that matches the changed channel. When there is none, the only change
        /// that matters is the channel becoming visible in the legend, which creates the column.
        /// </summary>
        private void OnCanalPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var canal = (CanalViewModel)sender;
            var column = Columns.FirstOrDefault(n => n.Compare(canal));

            if (column == null)
            {
                if (e.PropertyName == "IsVisibleInLegend" && canal.IsVisibleInLegend)
                {
                    VerifyAndInsert(canal);
                }
                return;
            }

            switch (e.PropertyName)
            {
                case "IsVisibleInLegend":
                    {
                        if (canal.IsVisibleInLegend)
                        {
                            VerifyAndInsert(canal);
                        }
                        else if (!Rows.Any(n => n.Any(m => column.Compare(m) && m.IsVisibleInLegend)))
                        {
                            Columns.RemoveWhere(n => n.Compare(canal));
                        }
                    }
                    break;

                case "IsVisibleInGraph":
                    {
                        // A column counts as shown in the graph if at least one matching channel
                        // in any row is shown.
                        column.IsVisibleInGraph = Rows.Any(n => n.Any(m => column.Compare(m) && m.IsVisibleInGraph));
                    }
                    break;

                case "SeriesColor":
                    {
                        var selectedCanals = from row in Rows
                                             from item in this[row, column]
                                             select item;

                        // The column color is the sum of the matching channels' colors, starting
                        // from black. It is recomputed over all rows, not taken from the sender
                        // alone.
                        column.SeriesColor = selectedCanals.Aggregate(Colors.Black, (current, item) => current + item.SeriesColor);
                    }
                    break;

                case "Highlight":
                    {
                        var selectedCanals = from row in Rows
                                             from item in this[row, column]
                                             select item;

                        // Takes the highest highlight level among matching channels. LegendColumn
                        // ignores the assignment while the column is hidden in the graph.
                        column.Highlight = selectedCanals.Max(n => n.Highlight);
                    }

                    break;
            }
        }

        /// <summary>
        /// A changed Target changes what every column's Compare matches, so the columns are cleared
        /// and inserted again in row order.
        /// </summary>
        private void OnCanalModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Target")
            {
                return;
            }

            Columns.Clear();
            foreach (DataloggerViewModel row in Rows)
            {
                foreach (CanalViewModel item in row)
                {
                    VerifyAndInsert(item);
                }
            }
        }

        /// <summary>
        /// The row's collection observer calls this for newly added channels. Each channel gets a
        /// column if needed and is hooked like the channels in AddLegend.
        /// </summary>
        private void OnCanalAdded(IList canais, int index)
        {
            foreach (CanalViewModel canal in canais)
            {
                VerifyAndInsert(canal);

                canal.PropertyChanged += OnCanalPropertyChanged;
                canal.CanalModel.PropertyChanged += OnCanalModelPropertyChanged;
            }
        }

        /// <summary>
        /// Unhooks the removed channels, then clears and rebuilds the columns from the remaining
        /// rows. A column whose last matching channel was removed disappears.
        /// </summary>
        private void OnCanalRemoved(IList canais, int index)
        {
            foreach (CanalViewModel canal in canais)
            {
                canal.PropertyChanged -= OnCanalPropertyChanged;
            }

            Columns.Clear();
            foreach (DataloggerViewModel row in Rows)
            {
                foreach (var item in row)
                {
                    VerifyAndInsert(item);
                }
            }
        }

        #endregion

        #region Inner heaviors

        /// <summary>
        /// Adds a column for the channel unless one already matches it or the channel is hidden in
        /// the legend. The position comes from the first row that contains the channel's target,
        /// and the column is appended when no row does.
        /// </summary>
        private void VerifyAndInsert(CanalViewModel canal)
        {
            int indiceInsercao = -1;

            // This is the same as Columns.Any(n => n.Compare(canal)), so a duplicate name or
            // target never creates a second column.
            if (!Columns.All(n => !n.Compare(canal)) || !canal.IsVisibleInLegend)
            {
                return;
            }

            // Highlight is assigned after IsVisibleInGraph on purpose, because the Highlight
            // setter ignores values while the column is hidden in the graph.
            var column = new LegendColumn(canal.CanalModel.Target, canal.CanalModel.Nome)
            {
                SeriesColor = canal.SeriesColor,
                IsVisibleInGraph = canal.IsVisibleInGraph,
                IsVisibleInLegend = canal.IsVisibleInLegend,
                Highlight = canal.Highlight
            };

            foreach (var row in Rows)
            {
                // The first row that contains the target decides the position, and the loop stops
                // there.
                indiceInsercao = CalculateIndex(row, canal);

                if (indiceInsercao != -1)
                {
                    if (indiceInsercao < Columns.Count)
                    {
                        Columns.Insert(indiceInsercao, column);
                    }
                    else
                    {
                        Columns.Add(column);
                    }
                    break;
                }
            }
            // This also covers channels of a row that is being added. AddLegend calls this before
            // the row is in Rows, so only earlier rows can place the column.
            if (indiceInsercao == -1)
            {
                Columns.Add(column);
            }
        }

        /// <summary>
        /// Returns the position of the first channel in the row with the same target, less the
        /// number of channels before it that are hidden in the legend but whose target already has
        /// a column. For example, with targets [A, B, C], B hidden and a B column present, C gives
        /// 2 - 1 = 1. The result is -1 when the target is not in the row.
        /// </summary>
        protected virtual int CalculateIndex(DataloggerViewModel row, CanalViewModel canal)
        {
            int deslocamento = 0;

            int i;
            for (i = 0; i < row.Count && row[i].CanalModel.Target != canal.CanalModel.Target; i++)
            {
                if (!row[i].IsVisibleInLegend && Columns.Any(n => n.Target == row[i].CanalModel.Target))
                {
                    deslocamento++;
                }
            }

            if (i == row.Count)
            {
                return -1;
            }

            return i - deslocamento;
        }

        #endregion

        #region Add/Remove legend requests

        /// <summary>
        /// Columns are inserted and handlers hooked before the row joins Rows, so the row's own
        /// channels cannot place their columns, and the handlers already fire for any later change.
        /// </summary>
        public void AddLegend(DataloggerViewModel legend)
        {
            foreach (CanalViewModel canal in legend)
            {
                VerifyAndInsert(canal);

                canal.PropertyChanged += OnCanalPropertyChanged;
                canal.CanalModel.PropertyChanged += OnCanalModelPropertyChanged;
            }

            // The observer reports channels added to or removed from this row through OnCanalAdded
            // and OnCanalRemoved.
            _dataloggerObservers.Add(new DelegateCollectionObserver(legend)
            {
                OnAddAction = OnCanalAdded,
                OnRemoveAction = OnCanalRemoved
            });

            _rows.Add(legend);
        }

        /// <summary>
        /// Throws ArgumentException for a row that is not in Rows.
        /// </summary>
        public void RemoveLegend(DataloggerViewModel legend)
        {
            if (!Rows.Contains(legend))
            {
                throw new ArgumentException("The item \"legend\" is not present in the Rows collection!");
            }

            // The observers are disposed before they are dropped from the list, so later changes
            // to the row no longer reach this legend.
            _dataloggerObservers.Where(n => n.GetCollectionOrDefault() == legend).ForEach(n => n.Dispose());
            _dataloggerObservers.RemoveWhere(n => n.GetCollectionOrDefault() == legend);

            _rows.Remove(legend);

            // Unhooks the row's channels and rebuilds the columns from the rows that remain.
            OnCanalRemoved(legend, 0);
        }

        /// <summary>
        /// An index outside Rows throws from the collection indexer before any removal happens.
        /// </summary>
        public void RemoveLegend(int index)
        {
            RemoveLegend(Rows[index]);
        }

        public void ClearLegends()
        {
            // Copied to a list first, because RemoveLegend changes Rows while the loop runs.
            foreach (DataloggerViewModel row in Rows.ToList())
            {
                RemoveLegend(row);
            }

            // Also empties Columns when there were no rows to remove.
            Columns.Clear();
        }

        #endregion

        #region Highlight commands

        public DelegateCommand<LegendColumn> IncreaseOrDecreaseHighlightLevelCommand { get; private set; }

        /// <summary>
        /// If any matching channel can raise its highlight, all of them raise it; otherwise all of
        /// them lower it. Repeated invocations therefore climb to the top level and then step back
        /// down.
        /// </summary>
        private void IncreaseOrDecreaseHighlightLevel(LegendColumn column)
        {
            List<CanalViewModel> canais = (from linha in Rows
                                           from item in this[linha, column]
                                           select item).ToList();

            if (canais.Any(n => n.IncreaseHighlightLevelCommand.CanExecute()))
            {
                canais.ForEach(n => n.IncreaseHighlightLevelCommand.Execute());
            }
            else
            {
                canais.ForEach(n => n.DecreaseHighlightLevelCommand.Execute());
            }
        }

        public DelegateCommand<LegendColumn> DecreaseHighlightLevelCommand { get; private set; }

        /// <summary>
        /// Lowers the highlight level on every channel that matches the column, in every row.
        /// </summary>
        private void DecreaseHighlightLevel(LegendColumn column)
        {
            (from linha in Rows
             from item in this[linha, column]
             select item).ForEach(n => n.DecreaseHighlightLevelCommand.Execute());
        }

        #endregion

        #region Visibility commands

        public DelegateCommand<LegendColumn> ToggleIsVisibleCommand { get; private set; }

        /// <summary>
        /// If any matching channel is hidden, all of them are shown; otherwise all are hidden. For
        /// example, with two matches and one hidden, both become visible.
        /// </summary>
        private void ToggleIsVisible(LegendColumn column)
        {
            List<CanalViewModel> canais = (from linha in Rows
                                           from item in this[linha, column]
                                           select item).ToList();

            if (canais.Any(n => !n.IsVisibleInGraph))
            {
                canais.ForEach(n => n.IsVisibleInGraph = true);
            }
            else
            {
                canais.ForEach(n => n.IsVisibleInGraph = false);
            }
        }

        /// <summary>
        /// Counts only channels that are visible in the legend. With none, All returns true.
        /// </summary>
        public bool AllVisible
        {
            get
            {
                return (from row in Rows
                        from item in row
                        where item.IsVisibleInLegend
                        select item).All(n => n.IsVisibleInGraph);
            }
            // Sets every legend-visible channel, which in turn updates the columns through
            // OnCanalPropertyChanged, and then raises the change once.
            set
            {
                (from row in Rows
                 from item in row
                 where item.IsVisibleInLegend
                 select item).ForEach(n => n.IsVisibleInGraph = value);

                RaisePropertyChanged(() => AllVisible);
            }
        }

        #endregion

        #endregion

        #region Implementation of IMatrix

        public static readonly string GetValueCastExceptionMessage = string.Format(
            "This class accepts only {0} as rows and {1} as columns!",
            typeof(DataloggerViewModel), typeof(SensorTarget));

        public static readonly string SetValueCastExceptionMessage = string.Format(
            "This class accepts only {0} as rows, {1} as columns and {2} as values!",
            typeof(DataloggerViewModel), typeof(SensorTarget), typeof(IEnumerable<CanalViewModel>));

        /// <summary>
        /// The cell is the row's channels that match the column by name or target. Setting it
        /// always throws NotSupportedException.
        /// </summary>
        public IEnumerable<CanalViewModel> this[DataloggerViewModel row, LegendColumn column]
        {
            get
            {
                return row.Where(column.Compare);
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// This untyped form casts its arguments to the typed indexer's types. A failed cast
        /// becomes ArgumentException with the matching message. Because the typed setter throws,
        /// the set path ends in NotSupportedException whenever the casts succeed.
        /// </summary>
        public object this[object row, object column]
        {
            get
            {
                try
                {
                    var actualRow = (DataloggerViewModel)row;
                    var actualColumn = (LegendColumn)column;

                    return this[actualRow, actualColumn];
                }
                catch (InvalidCastException exception)
                {
                    throw new ArgumentException(GetValueCastExceptionMessage, exception);
                }
            }
            set
            {
                try
                {
                    var actualRow = (DataloggerViewModel)row;
                    var actualColumn = (LegendColumn)column;
                    var actualValue = (IEnumerable<CanalViewModel>)value;

                    this[actualRow, actualColumn] = actualValue;
                }
                catch (InvalidCastException exception)
                {
                    throw new ArgumentException(SetValueCastExceptionMessage, exception);
                }
            }
        }

        public event EventHandler<MatrixCellChangedEventArgs> MatrixCellChanged;

        protected void RaiseMatrixCellChanged(DataloggerViewModel row, SensorTarget column, IEnumerable<CanalViewModel> oldValue, IEnumerable<CanalViewModel> newValue)
        {
            // The null check makes raising the event with no subscribers do nothing.
            if (MatrixCellChanged != null)
            {
                MatrixCellChanged(this, new MatrixCellChangedEventArgs(row, column, oldValue, newValue));
            }
        }

        #endregion
    }
}
