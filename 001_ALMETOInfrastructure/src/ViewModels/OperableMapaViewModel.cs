/*
 * Edits a grid of numeric cells and colours each cell by its value. Commands act on the selected
 * cells: set a value, paste a block, step up or down, jump to the bounds, add a percentage, copy
 * along a row or column, interpolate, and restore from a snapshot. Each edit runs between
 * StartBatchEdit and FinishBatchEdit, so per-cell change handling is skipped while the batch is
 * open. When the outermost batch closes, the four tracked extremes (overall and enabled-only
 * maximum and minimum) are found again and every visible cell background is recomputed. The
 * snapshot used by both restore commands is taken after each map assignment.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using ALMETO.Core;
using ALMETO.Infrastructure.InteractionRequests;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Windows.Media.Animation;
using CollectionExtensions;
using ALMETO.Infrastructure.Resources.Strings;
using MathHelpers;
using ValidationHelpers;

namespace ALMETO.Infrastructure.ViewModels {
    /// <summary>
    /// Each type parameter must be a ModelBase with IOperable, so cells, columns (TCarga) and rows
    /// (TLinha) all expose a Value. The constructor has to be parameterless because
    /// MarkRestorePoint creates fresh TData copies.
    /// </summary>
    public class OperableMapaViewModel<TData, TCarga, TLinha> : MapaViewModel<TData, TCarga, TLinha>
        where TData : ModelBase, IOperable, IEquatable<TData>, new()
        where TCarga : ModelBase, IOperable, IEquatable<TCarga>, new()
        where TLinha : ModelBase, IOperable, IEquatable<TLinha>, new() {

        /// <summary>
        /// These defaults are applied by Construct. With them, the coldest enabled cell renders
        /// green and the hottest red.
        /// </summary>
        public static readonly Color DefaultHotColor = Colors.Red;
        public static readonly Color DefaultCoolColor = Colors.Green;
        private Color _hotColorValue;
        private Color _coolColorValue;
        /// <summary>
        /// This holds Hot minus Cool. It is kept up to date by both colour setters, so
        /// CalculateHeatColor only needs one multiply and one add per cell.
        /// </summary>
        private Color _difColorValue;
        /// <summary>
        /// This is the snapshot read by Restore and RestoreSelectedCells. MarkRestorePoint replaces
        /// it with new TData objects that hold only copied values, so later edits to the live cells
        /// do not reach it.
        /// </summary>
        private IMapa<TData, TCarga, TLinha> _mapaCache;
        /// <summary>
        /// This is the depth of nested batch edits. A value above zero suppresses the per-change
        /// extreme tracking and recolouring in the change handlers.
        /// </summary>
        private int _batchEditCount;
        /// <summary>
        /// These four fields refer to live model objects, not copies. A null field means no cell
        /// has qualified yet.
        /// </summary>
        private TData _maximumSettedValue;
        private TData _minimumSettedValue;
        private TData _maximumEnabledSettedValue;
        private TData _minimumEnabledSettedValue;

        public OperableMapaViewModel() {
            Construct();
        }

        public OperableMapaViewModel(IMapa<TData, TCarga, TLinha> mapa)
            : base(mapa) {
            Construct();
        }

        /// <summary>
        /// Shared by both constructors. It runs after the base constructor, so the base may raise
        /// item events before any command exists.
        /// </summary>
        private void Construct() {
            // Cool is set first, while Hot still holds its default. The Hot assignment then
            // recomputes DifColorValue from both final colours.
            CoolColorValue = DefaultCoolColor;
            HotColorValue = DefaultHotColor;

            // Most commands can execute only while something is selected.
            // OnMapaItemPropertyChanged re-queries them whenever a cell's IsSelected changes.
            SetValueCommand = new DelegateCommand<SetValueCommandParameter>(SetValue, n => CanOperate());
            SetMultiValueCommand = new DelegateCommand<Decimal[,]>(SetMultiValue, n => CanOperate());
            IncrementCommand = new DelegateCommand<Decimal?>(Increment, n => CanOperate());
            DecrementCommand = new DelegateCommand<Decimal?>(Decrement, n => CanOperate());
            MaximizeCommand = new DelegateCommand(Maximize, CanOperate);
            MinimizeCommand = new DelegateCommand(Minimize, CanOperate);
            AddPercentageCommand = new DelegateCommand<Decimal?>(AddPercentage, CanAddPercentage);
            FillColumnCommand = new DelegateCommand(FillColumn, CanFillColumn);
            FillLineCommand = new DelegateCommand(FillLine, CanFillLine);
            InterpolateCommand = new DelegateCommand<InterpolationArgs>(Interpolate, CanInterpolate);
            // Restore has no CanExecute predicate, so it stays enabled with an empty selection and
            // replaces every cell.
            RestoreCommand = new DelegateCommand(Restore);
            RestoreSelectedCellsCommand = new DelegateCommand(RestoreSelectedCells, CanOperate);

            // The view answers these popup requests. Each result callback reapplies the entered
            // number to the selection.
            EnterNumber = new InteractionRequest<NumberInputViewModel>();
            AddPercentageInteractionRequest = new InteractionRequest<NumberInputViewModel>();
            InterpolateInteractionRequest = new InteractionRequest<ModelConfirmationPopupWindowNotification<InterpolationArgs>>();

            SetValuePopupTitle = OperableMapaStrings.NovoValorLabel;
            AddPercentagePopupTitle = OperableMapaStrings.PorcentagemLabel;
            InterpolatePopupTitle = OperableMapaStrings.InterpolarLabel;
        }

        public Color HotColorValue {
            get { return _hotColorValue; }
            set {
                if (_hotColorValue == value)
                    return;
                _hotColorValue = value;
                // Recomputing the difference here changes DifColorValue. Its setter then recolours
                // every visible cell before this property's change notification is raised.
                DifColorValue = HotColorValue - CoolColorValue;
                RaisePropertyChanged("HotColorValue");
            }
        }

        public Color CoolColorValue {
            get { return _coolColorValue; }
            set {
                if (_coolColorValue == value)
                    return;
                _coolColorValue = value;
                DifColorValue = HotColorValue - CoolColorValue;
                RaisePropertyChanged("CoolColorValue");
            }
        }

        public Color DifColorValue {
            get { return _difColorValue; }
            private set {
                if (_difColorValue == value)
                    return;
                _difColorValue = value;
                // Every visible cell is recoloured, because every heat colour depends on the
                // difference.
                RefreshAllCellsBackground();
                RaisePropertyChanged("DifColorValue");
            }
        }

        public string SetValuePopupTitle {
            get;
            set;
        }

        public DelegateCommand<SetValueCommandParameter> SetValueCommand {
            get;
            private set;
        }

        /// <summary>
        /// With a value and OpenDialog false, the value is applied directly to each selected cell
        /// inside one batch. Otherwise a number popup opens, pre-filled with parameter.Value.
        /// </summary>
        protected virtual void SetValue(SetValueCommandParameter parameter) {
            // A missing parameter is replaced by one built with true. Value stays unset on it, so
            // the popup branch is taken.
            if (parameter == null)
                parameter = new SetValueCommandParameter(true);

            if (parameter.Value.HasValue && !parameter.OpenDialog) {
                StartBatchEdit();
                SelectedCells.ForEach(n => OnSetValue(n, parameter.Value.GetValueOrDefault()));
                FinishBatchEdit();
            }
            else {
                EnterNumber.Raise(new NumberInputViewModel {Title = SetValuePopupTitle, Value = parameter.Value},
                    OnEnterNumberResult);
            }
        }

        protected void OnSetValue(MapaItemViewModel<TData, TCarga, TLinha> cell, decimal value) {
            OnSetValue(cell.ModelObject, value);
        }

        /// <summary>
        /// Values are clamped into [Minimo, Maximo]. Example: with Minimo 0 and Maximo 100, 120
        /// stores 100, -5 stores 0 and 40 stores 40. Most edit commands route through here, but
        /// Maximize, Minimize, FillLine, FillColumn and Restore write Value directly.
        /// </summary>
        protected virtual void OnSetValue(TData item, decimal value) {
            if (value <= item.Maximo && value >= item.Minimo) {
                item.Value = value;
                return;
            }

            if (value > item.Maximo) {
                item.Value = item.Maximo;
                return;
            }
            item.Value = item.Minimo;
        }

        public InteractionRequest<NumberInputViewModel> EnterNumber {
            get;
            private set;
        }

        /// <summary>
        /// A cancelled or empty popup leaves Value null, and then nothing changes.
        /// </summary>
        protected virtual void OnEnterNumberResult(NumberInputViewModel vm) {
            if (vm.Value.HasValue) {
                StartBatchEdit();
                SelectedCells.ForEach(n => OnSetValue(n, vm.Value.GetValueOrDefault()));
                FinishBatchEdit();
            }
        }

        public DelegateCommand<decimal[,]> SetMultiValueCommand {
            get;
            private set;
        }

        /// <summary>
        /// Pastes a block with its top-left corner at the first selected cell. Rows and columns
        /// past the visible edge are dropped, and each pasted cell becomes selected.
        /// </summary>
        protected virtual void SetMultiValue(decimal[,] values) {
            // The anchor cell is taken before the null check, so the selection must not be empty.
            var firstCell = SelectedCells.First();
            TCarga coluna = firstCell.Carga;
            TLinha linha = firstCell.Linha;

            if (values == null)
                return;

            var valueRows = values.GetLength(0);
            var valueColumns = values.GetLength(1);

            if (valueRows == 0 || valueColumns == 0)
                return;

            // These start positions are indexes into the full Linhas and Colunas lists, not counts
            // of visible entries.
            var mapaFirstRow = Linhas.IndexOf(Linhas.First(n => n.Linha.ModelObject == linha));
            var mapaFirstColumn = Colunas.IndexOf(Colunas.First(n => n.ModelObject == coluna));

            var mapaRows = Linhas.Count(t => t.IsVisible);
            var mapaColumns = Colunas.Count(t => t.IsVisible);

            // Example: anchor row 2, a 2x2 block and 4 visible rows give lastRow = min(4, 4) = 4.
            // With anchor column 3 and 4 visible columns, lastColumn = min(5, 4) = 4, so only
            // block column 0 is written.
            var lastRow = Math.Min(mapaFirstRow + valueRows, mapaRows);
            var lastColumn = Math.Min(mapaFirstColumn + valueColumns, mapaColumns);

            StartBatchEdit();

            // r and c walk the source block while i and j walk the grid. c resets and r advances
            // at the end of each grid row, so the block's top-left always lands on the anchor.
            int r = 0;
            int c = 0;
            for (int i = mapaFirstRow; i < lastRow; i++) {
                for (int j = mapaFirstColumn; j < lastColumn; j++) {
                    var cell = Linhas[i][Colunas[j]];
                    OnSetValue(cell, values[r, c++]);
                    // Marking each pasted cell as selected lets a follow-up command act on the
                    // whole pasted area.
                    cell.IsSelected = true;
                }
                r++;
                c = 0;
            }


            FinishBatchEdit();
        }

        public DelegateCommand<decimal?> IncrementCommand {
            get;
            private set;
        }

        /// <summary>
        /// Negative codes pick the model's own step sizes: -1 means Step, -2 MediumStep and -3
        /// HighStep. A positive number is added as given.
        /// </summary>
        protected virtual void Increment(decimal? inc) {
            StartBatchEdit();
            // A null argument acts as -1, so the command with no parameter steps by Step.
            decimal increment = inc ?? -1;
            if (increment == -1) {
                SelectedCells.ForEach(n => OnIncrementSetValue(n, n.ModelObject.Value + n.ModelObject.Step));
            }
            else if (increment == -2) {
                SelectedCells.ForEach(n => OnIncrementSetValue(n, n.ModelObject.Value + n.ModelObject.MediumStep));
            }
            else if (increment == -3) {
                SelectedCells.ForEach(n => OnIncrementSetValue(n, n.ModelObject.Value + n.ModelObject.HighStep));
            }
            else if (increment > 0) {
                SelectedCells.ForEach(n => OnIncrementSetValue(n, n.ModelObject.Value + increment));
            }
            FinishBatchEdit();
        }

        protected virtual void OnIncrementSetValue(MapaItemViewModel<TData, TCarga, TLinha> item, decimal value) {
            OnSetValue(item, value);
        }

        public DelegateCommand<decimal?> DecrementCommand {
            get;
            private set;
        }

        protected virtual void Decrement(decimal? dec) {
            StartBatchEdit();
            // This uses the same codes as Increment, and a null argument again means Step. The
            // step is subtracted, and the result is clamped through OnDecrementSetValue.
            decimal decrement = dec ?? -1;
            if (decrement == -1) {
                SelectedCells.ForEach(n => OnDecrementSetValue(n, n.ModelObject.Value - n.ModelObject.Step));
            }
            else if (decrement == -2) {
                SelectedCells.ForEach(n => OnDecrementSetValue(n, n.ModelObject.Value - n.ModelObject.MediumStep));
            }
            else if (decrement == -3) {
                SelectedCells.ForEach(n => OnDecrementSetValue(n, n.ModelObject.Value - n.ModelObject.HighStep));
            }
            else if (decrement > 0) {
                SelectedCells.ForEach(n => OnDecrementSetValue(n, n.ModelObject.Value - decrement));
            }
            FinishBatchEdit();
        }

        protected virtual void OnDecrementSetValue(MapaItemViewModel<TData, TCarga, TLinha> item, decimal valor) {
            OnSetValue(item, valor);
        }

        public DelegateCommand MaximizeCommand {
            get;
            private set;
        }

        /// <summary>
        /// The bound is assigned directly rather than through OnSetValue, so subclass overrides of
        /// OnSetValue are not involved.
        /// </summary>
        protected virtual void Maximize() {
            StartBatchEdit();
            SelectedCells.ForEach(n => n.ModelObject.Value = n.ModelObject.Maximo);
            FinishBatchEdit();
        }

        public DelegateCommand MinimizeCommand {
            get;
            private set;
        }

        protected virtual void Minimize() {
            StartBatchEdit();
            SelectedCells.ForEach(n => n.ModelObject.Value = n.ModelObject.Minimo);
            FinishBatchEdit();
        }

        public string AddPercentagePopupTitle {
            get;
            set;
        }

        public DelegateCommand<Decimal?> AddPercentageCommand {
            get;
            private set;
        }

        private bool CanAddPercentage(decimal? percentage) {
            return CanOperate();
        }

        /// <summary>
        /// A null percentage opens a popup. Its result calls back here with a value, which takes
        /// the direct branch.
        /// </summary>
        private void AddPercentage(decimal? percentage) {
            if (percentage.HasValue) {
                StartBatchEdit();
                SelectedCells.ForEach(n => OnAddPercentageSetValue(n, n.ModelObject.Value, percentage));
                FinishBatchEdit();
            }
            else {
                AddPercentageInteractionRequest.Raise(new NumberInputViewModel {
                    Title = AddPercentagePopupTitle
                }
                    , OnAddPercentageInteractionRequestResult);
            }
        }

        protected virtual void OnAddPercentageSetValue(MapaItemViewModel<TData, TCarga, TLinha> item, decimal value, decimal? percentage) {
            // The new value is value × (1 + p/100). Example: 200 with p = 10 gives 220, and with p
            // = -50 gives 100. The result is then clamped by OnSetValue.
            OnSetValue(item, value*(1 + (percentage.Value/100)));
        }

        public InteractionRequest<NumberInputViewModel> AddPercentageInteractionRequest {
            get;
            private set;
        }

        /// <summary>
        /// The entered number is reused as the percentage, so the popup and the direct command
        /// behave alike.
        /// </summary>
        protected virtual void OnAddPercentageInteractionRequestResult(NumberInputViewModel vm) {
            if (vm.Value.HasValue) {
                AddPercentage(vm.Value);
            }
        }

        public DelegateCommand FillLineCommand {
            get;
            private set;
        }

        /// <summary>
        /// This is true only when every selected cell shares one column (Carga). FillLine then
        /// copies each selected value across its own row.
        /// </summary>
        protected virtual bool CanFillLine() {
            if (!HasSelectedValues) {
                return false;
            }
            var carga = SelectedCells.First().Carga;
            return SelectedCells.All(n => n.Carga == carga);
        }

        /// <summary>
        /// Each selected cell overwrites every visible cell of its row with its own value. When
        /// several cells are selected, each one fills its own row.
        /// </summary>
        private void FillLine() {
            StartBatchEdit();
            foreach (var item in SelectedCells) {
                var line = Linhas.First(n => n.Linha.ModelObject == item.Linha);
                foreach (var column in Colunas.Where(n => n.IsVisible)) {
                    line[column].ModelObject.Value = item.ModelObject.Value;
                }
            }
            FinishBatchEdit();
        }

        public DelegateCommand FillColumnCommand {
            get;
            private set;
        }

        /// <summary>
        /// This is true only when every selected cell shares one row (Linha). FillColumn then
        /// copies each selected value down its own column.
        /// </summary>
        protected virtual bool CanFillColumn() {
            if (!HasSelectedValues) {
                return false;
            }
            var linha = SelectedCells.First().Linha;
            return SelectedCells.All(n => n.Linha == linha);
        }

        /// <summary>
        /// Each selected cell overwrites every visible cell of its column with its own value,
        /// without clamping.
        /// </summary>
        private void FillColumn() {
            StartBatchEdit();
            foreach (var item in SelectedCells) {
                var column = Colunas.First(n => n.ModelObject == item.Carga);
                foreach (var line in Linhas.Where(n => n.IsVisible)) {
                    line[column].ModelObject.Value = item.ModelObject.Value;
                }
            }
            FinishBatchEdit();
        }

        public string InterpolatePopupTitle {
            get;
            set;
        }

        public DelegateCommand<InterpolationArgs> InterpolateCommand {
            get;
            private set;
        }

        /// <summary>
        /// At least two selected cells are needed to have two endpoints.
        /// </summary>
        protected virtual bool CanInterpolate(InterpolationArgs args) {
            return SelectedCells.Count() > 1;
        }

        /// <summary>
        /// With args, the interpolation runs at once. Without args, the corner values are read from
        /// the selection, a confirmation popup opens, and the popup result calls back here with
        /// filled args.
        /// </summary>
        private void Interpolate(InterpolationArgs args) {
            if (args != null) {
                // A missing mode is inferred from the current selection's shape.
                if (!args.Mode.HasValue)
                    args.Mode = GetInterpolationMode();

                StartBatchEdit();
                // InterpolationMode.None matches no case, so only the batch open and close happen.
                switch (args.Mode) {
                    case InterpolationMode.Bidimensional:
                        InterpolateBidimensional(args);
                        break;
                    case InterpolationMode.UnidimensionalHorizontal:
                        InterpolateUnidimensionalHorizontal(args);
                        break;
                    case InterpolationMode.UnidimensionalVertical:
                        InterpolateUnidimensionalVertical(args);
                        break;
                }
                FinishBatchEdit();
            }
            else {
                InterpolationArgs interpolationArgs = new InterpolationArgs {
                    Mode = GetInterpolationMode()
                };

                // Rows are grouped in SelectedCells enumeration order. The corners below come from
                // positions in that order, not from sorted coordinates.
                var rowGroups = SelectedCells.GroupBy(n => n.Linha).ToList();
                var firstRowGroup = rowGroups.First();
                var lastRowGroup = rowGroups.Last();

                // F00 is the first cell of the first row group. F0N is the last cell of the first
                // row group, FN0 is the first cell of the last row group, and FNN is the last cell
                // of the last row group.
                interpolationArgs.F00 = CoerceValueToInterpolationMode(firstRowGroup.First());
                switch (interpolationArgs.Mode) {
                    case InterpolationMode.Bidimensional:
                        interpolationArgs.F0N = CoerceValueToInterpolationMode(firstRowGroup.Last());
                        interpolationArgs.FN0 = CoerceValueToInterpolationMode(lastRowGroup.First());
                        interpolationArgs.FNN = CoerceValueToInterpolationMode(lastRowGroup.Last());
                        break;
                    case InterpolationMode.UnidimensionalHorizontal:
                        interpolationArgs.F0N = CoerceValueToInterpolationMode(firstRowGroup.Last());
                        break;
                    case InterpolationMode.UnidimensionalVertical:
                        interpolationArgs.FN0 = CoerceValueToInterpolationMode(lastRowGroup.First());
                        break;
                }
                // The first selected cell provides the step and bounds the popup uses to constrain
                // its inputs.
                var mdl = SelectedCells.First().ModelObject;
                var vm = new InterpolationInputViewModel(interpolationArgs, mdl.Step, mdl.Maximo, mdl.Minimo) {
                    Title = InterpolatePopupTitle
                };

                InterpolateInteractionRequest.Raise(vm, OnInterpolateInteractionRequestResult);
            }
        }

        /// <summary>
        /// All selected cells are expected to share one row. The x positions are the Value of each
        /// cell's column object, passed in selection order.
        /// </summary>
        private void InterpolateUnidimensionalHorizontal(InterpolationArgs args) {
            var row = SelectedCells.First().Linha;
            var columns = SelectedCells.Select(n => n.Carga).ToList();

            var values = columns.Select(n => n.Value).ToArray();

            // The output array is read by the same index as columns, so the result for columns[k]
            // is written to that column's cell.
            var outValues = Interpolator.VetorInterpolado(args.F00, args.F0N, values);

            var index = 0;
            foreach (var column in columns) {
                OnSetValue(Mapa[row, column], outValues[index++]);
            }
        }

        /// <summary>
        /// This mirrors the horizontal case. The positions are the Value of each selected cell's
        /// row object, and the endpoints are F00 and FN0.
        /// </summary>
        private void InterpolateUnidimensionalVertical(InterpolationArgs args) {
            var rows = SelectedCells.Select(n => n.Linha).ToList();
            var column = SelectedCells.First().Carga;

            var values = rows.Select(n => n.Value).ToArray();

            var outValues = Interpolator.VetorInterpolado(args.F00, args.FN0, values);

            var index = 0;
            foreach (var row in rows) {
                OnSetValue(Mapa[row, column], outValues[index++]);
            }
        }

        /// <summary>
        /// Every combination of the distinct selected rows and distinct selected columns is
        /// written, including combinations that were not selected themselves.
        /// </summary>
        private void InterpolateBidimensional(InterpolationArgs args) {
            var rowGroup = SelectedCells.GroupBy(n => n.Linha).ToList();
            var columnGroup = SelectedCells.GroupBy(n => n.Carga).ToList();

            var rows = rowGroup.Select(n => n.Key).ToList();
            var columns = columnGroup.Select(n => n.Key).ToList();

            var rowsValues = rows.Select(n => n.Value).ToArray();
            var columnsValues = columns.Select(n => n.Value).ToArray();


            // The row and column object Values serve as the axis positions. The result is indexed
            // [row, column] in the order the groups were formed.
            var outValues = Interpolator.MatrizInterpolada(args.F00, args.F0N, args.FN0, args.FNN, rowsValues, columnsValues);

            int i = 0;
            int j = 0;
            // i follows rows and j follows columns, with j reset at each row, matching the [i, j]
            // layout of outValues.
            foreach (var row in rows) {
                foreach (var column in columns) {
                    OnSetValue(Mapa[row, column], outValues[i, j++]);
                }
                i++;
                j = 0;
            }
        }

        /// <summary>
        /// Example: cells spanning two rows and two columns fail both checks and give
        /// Bidimensional. Cells in one row only give UnidimensionalHorizontal. Cells in one column,
        /// or a single cell, give UnidimensionalVertical.
        /// </summary>
        private InterpolationMode GetInterpolationMode() {
            if (HasSelectedValues) {
                if (!CanFillLine() && !CanFillColumn()) {
                    return InterpolationMode.Bidimensional;
                }
                if (!CanFillLine()) {
                    return InterpolationMode.UnidimensionalHorizontal;
                }
                return InterpolationMode.UnidimensionalVertical;
            }
            // With no selection, Interpolate applies nothing.
            return InterpolationMode.None;
        }

        public InteractionRequest<ModelConfirmationPopupWindowNotification<InterpolationArgs>> InterpolateInteractionRequest {
            get;
            private set;
        }

        /// <summary>
        /// A null ModelObject means the popup produced no arguments, and then nothing is applied.
        /// </summary>
        protected virtual void OnInterpolateInteractionRequestResult(ModelConfirmationPopupWindowNotification<InterpolationArgs> vm) {
            if (vm.ModelObject != null) {
                Interpolate(vm.ModelObject);
            }
        }

        /// <summary>
        /// This is a hook for the corner values shown in the popup. The base returns the stored
        /// value unchanged.
        /// </summary>
        protected virtual decimal CoerceValueToInterpolationMode(MapaItemViewModel<TData, TCarga, TLinha> item) {
            return item.ModelObject.Value;
        }

        public DelegateCommand RestoreSelectedCellsCommand {
            get;
            private set;
        }

        /// <summary>
        /// Each selected cell's value is looked up in the snapshot by its row and column keys. It
        /// is then written through OnSetValue, so it is clamped to the current bounds.
        /// </summary>
        private void RestoreSelectedCells() {
            StartBatchEdit();
            SelectedCells.ForEach(n => OnSetValue(n, _mapaCache[n.Linha][n.Carga].Value));
            FinishBatchEdit();
        }

        public DelegateCommand RestoreCommand {
            get;
            private set;
        }

        /// <summary>
        /// The snapshot is copied onto the grid by enumeration position. The i-th snapshot row and
        /// j-th entry go to Linhas[i] and Colunas[j], regardless of visibility.
        /// </summary>
        private void Restore() {
            StartBatchEdit();
            int i = 0;
            int j = 0;
            foreach (var l in _mapaCache.AsGenericEnumerable()) {
                foreach (var c in l.AsGenericEnumerable()) {
                    Linhas[i][Colunas[j++]].ModelObject.Value = c.Data.Value;
                }
                i++;
                j = 0;
            }
            FinishBatchEdit();
        }

        /// <summary>
        /// A batch is opened before the new map is applied, so the cell events raised while the
        /// grid is rebuilt do not trigger per-cell analysis.
        /// </summary>
        protected override void PreMapaSet(IMapa<TData, TCarga, TLinha> value) {
            base.PreMapaSet(value);
            StartBatchEdit();
        }

        /// <summary>
        /// Closing the batch first runs the full analysis and recolour. The restore point is then
        /// taken from the newly applied map.
        /// </summary>
        protected override void PostMapaSet() {
            base.PostMapaSet();
            FinishBatchEdit();
            MarkRestorePoint();
        }

        /// <summary>
        /// A selection change can alter what every command accepts, so all of them are re-queried
        /// and HasSelectedValues is re-announced.
        /// </summary>
        protected override void OnMapaItemPropertyChanged(MapaItemViewModel<TData, TCarga, TLinha> item, PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
                case "IsSelected":
                    // The null-conditional calls cover events raised before Construct has created
                    // the commands.
                    SetValueCommand?.RaiseCanExecuteChanged();
                    SetMultiValueCommand?.RaiseCanExecuteChanged();
                    IncrementCommand?.RaiseCanExecuteChanged();
                    DecrementCommand?.RaiseCanExecuteChanged();
                    MaximizeCommand?.RaiseCanExecuteChanged();
                    MinimizeCommand?.RaiseCanExecuteChanged();
                    AddPercentageCommand?.RaiseCanExecuteChanged();
                    FillColumnCommand?.RaiseCanExecuteChanged();
                    FillLineCommand?.RaiseCanExecuteChanged();
                    InterpolateCommand?.RaiseCanExecuteChanged();
                    RestoreSelectedCellsCommand?.RaiseCanExecuteChanged();
                    RaisePropertyChanged("HasSelectedValues");
                    break;
                // A nonzero PorcentagemUso overrides the heat colour, so a change to it needs a
                // recolour.
                case "PorcentagemUso":
                    RefreshAllCellsBackground();
                    break;
            }
        }

        /// <summary>
        /// Outside a batch, a changed value updates the extremes incrementally and then recolours.
        /// Inside a batch, FinishBatchEdit does this once at the end.
        /// </summary>
        protected override void OnMapaItemModelObjectPropertyChanged(TData modelObject, PropertyChangedEventArgs e) {
            base.OnMapaItemModelObjectPropertyChanged(modelObject, e);
            if (e.PropertyName == "Value") {
                if (!IsInBatchEdit) {
                    // If the changed cell is currently an extreme, its new value may have moved
                    // inward. Only a full rescan can find the replacement.
                    if (modelObject == MaximumSettedValue || modelObject == MinimumSettedValue || modelObject == MaximumEnabledSettedValue || modelObject == MinimumEnabledSettedValue) {
                        AnalyzeAllValues();
                    }
                    else {
                        // Otherwise the cell can only replace an extreme, never take one away, so
                        // a comparison is enough. Only an enabled cell can be an enabled extreme.
                        if (VerifyBigger(modelObject, MaximumSettedValue))
                            MaximumSettedValue = modelObject;
                        if (VerifySmaller(modelObject, MinimumSettedValue))
                            MinimumSettedValue = modelObject;

                        // This scans the whole grid to find whether the changed model object sits
                        // in an enabled cell, so each edit outside a batch costs rows × columns.
                        var isEnabled = Linhas.Any(l => Colunas.Any(c => l[c].ModelObject == modelObject && l[c].IsEnabled));
                        if (isEnabled && VerifyBigger(modelObject, MaximumEnabledSettedValue))
                            MaximumEnabledSettedValue = modelObject;
                        if (isEnabled && VerifySmaller(modelObject, MinimumEnabledSettedValue))
                            MinimumEnabledSettedValue = modelObject;
                    }
                    RefreshAllCellsBackground();
                }
            }
        }

        /// <summary>
        /// Removing rows may remove a held extreme, so a full rescan is needed. Added rows are only
        /// checked against the current extremes.
        /// </summary>
        protected override void OnLinhasCollectionChanged(NotifyCollectionChangedEventArgs e) {
            base.OnLinhasCollectionChanged(e);
            if (!IsInBatchEdit) {
                if (e.OldItems != null) {
                    AnalyzeAllValues();
                }
                else if (e.NewItems != null) {
                    foreach (MapaLinhaViewModel<TData, TCarga, TLinha> item in e.NewItems) {
                        AnalyzeValuesRow(item);
                    }
                }
                RefreshAllCellsBackground();
            }
        }

        /// <summary>
        /// This mirrors the row handler: removals force a full rescan, while each added column is
        /// checked against the current extremes.
        /// </summary>
        protected override void OnColunasCollectionChanged(NotifyCollectionChangedEventArgs e) {
            base.OnColunasCollectionChanged(e);
            if (!IsInBatchEdit) {
                if (e.OldItems != null) {
                    AnalyzeAllValues();
                }
                else if (e.NewItems != null) {
                    foreach (MapaColunaViewModel<TCarga> item in e.NewItems) {
                        AnalyzeValuesColumn(item);
                    }
                }
                RefreshAllCellsBackground();
            }
        }

        /// <summary>
        /// The base is disposed first, then the popup requests are dropped so the view can no
        /// longer raise them.
        /// </summary>
        public override void Dispose() {
            base.Dispose();

            EnterNumber = null;
            AddPercentageInteractionRequest = null;
            InterpolateInteractionRequest = null;
        }

        /// <summary>
        /// Calls nest. Each StartBatchEdit must be paired with a FinishBatchEdit, and analysis
        /// waits until the outermost pair closes.
        /// </summary>
        public int StartBatchEdit() {
            Interlocked.Increment(ref _batchEditCount);
            OnStartBatchEdit(_batchEditCount);
            return _batchEditCount;
        }

        protected virtual void OnStartBatchEdit(int batchEditCount) {
        }

        /// <summary>
        /// Example: two starts and two finishes leave the counter at 1 after the first finish, so
        /// only the second finish triggers AnalyzeAllValues.
        /// </summary>
        public int FinishBatchEdit() {
            Interlocked.Decrement(ref _batchEditCount);
            // An unmatched finish is clamped to zero, so the next start still opens a batch.
            if (_batchEditCount < 0) {
                _batchEditCount = 0;
            }
            OnFinishBatchEdit(_batchEditCount);
            return _batchEditCount;
        }

        /// <summary>
        /// This runs on every finish, but the full analysis and recolour happen only when the
        /// outermost batch closes.
        /// </summary>
        protected virtual void OnFinishBatchEdit(int batchEditCount) {
            if (batchEditCount == 0) {
                AnalyzeAllValues();
                RefreshAllCellsBackground();
            }
        }

        public bool IsInBatchEdit {
            get {
                return _batchEditCount > 0;
            }
        }

        /// <summary>
        /// Any previous snapshot is replaced. A null Mapa leaves an empty snapshot.
        /// </summary>
        public void MarkRestorePoint() {
            _mapaCache = new Mapa<TData, TCarga, TLinha>();

            if (Mapa != null) {
                foreach (var linha in Mapa.AsGenericEnumerable()) {
                    foreach (var item in linha.AsGenericEnumerable()) {
                        // Only Value is copied into each new TData. Other model members, such as
                        // the bounds and steps, keep their defaults.
                        var data = new TData {
                            Value = item.Data.Value
                        };
                        _mapaCache[item.Linha, item.Carga] = data;
                    }
                }
            }
        }

        /// <summary>
        /// This refers to the cell object itself, so reading Value gives the live current value and
        /// not the value at the time of selection.
        /// </summary>
        public TData MaximumSettedValue {
            get { return _maximumSettedValue; }
            private set {
                if (_maximumSettedValue == value)
                    return;
                _maximumSettedValue = value;
                RaisePropertyChanged("MaximumSettedValue");
            }
        }

        public TData MinimumSettedValue {
            get { return _minimumSettedValue; }
            private set {
                if (_minimumSettedValue == value)
                    return;
                _minimumSettedValue = value;
                RaisePropertyChanged("MinimumSettedValue");
            }
        }

        public TData MaximumEnabledSettedValue {
            get { return _maximumEnabledSettedValue; }
            private set {
                if (_maximumEnabledSettedValue == value)
                    return;
                _maximumEnabledSettedValue = value;
                RaisePropertyChanged("MaximumEnabledSettedValue");
            }
        }

        public TData MinimumEnabledSettedValue {
            get { return _minimumEnabledSettedValue; }
            private set {
                if (_minimumEnabledSettedValue == value)
                    return;
                _minimumEnabledSettedValue = value;
                RaisePropertyChanged("MinimumEnabledSettedValue");
            }
        }

        /// <summary>
        /// This is the shared CanExecute for most commands. Subclasses may narrow it.
        /// </summary>
        protected virtual bool CanOperate() {
            return HasSelectedValues;
        }

        /// <summary>
        /// Only cells that are in both a visible row and a visible column count. A disabled cell
        /// can set the overall extremes but not the enabled ones. With nothing visible, all four
        /// extremes become null.
        /// </summary>
        protected void AnalyzeAllValues() {
            TData minVal = default(TData);
            TData maxVal = default(TData);
            TData minEnabledVal = default(TData);
            TData maxEnabledVal = default(TData);
            foreach (var linha in Linhas.Where(n => n.IsVisible)) {
                foreach (var coluna in Colunas.Where(n => n.IsVisible)) {
                    var mapaItem = linha[coluna];
                    if (mapaItem.IsEnabled) {
                        if (VerifyBigger(mapaItem.ModelObject, maxEnabledVal))
                            maxEnabledVal = mapaItem.ModelObject;
                        if (VerifySmaller(mapaItem.ModelObject, minEnabledVal))
                            minEnabledVal = mapaItem.ModelObject;
                    }
                    if (VerifyBigger(mapaItem.ModelObject, maxVal))
                        maxVal = mapaItem.ModelObject;
                    if (VerifySmaller(mapaItem.ModelObject, minVal))
                        minVal = mapaItem.ModelObject;

                }
            }
            MaximumSettedValue = maxVal;
            MinimumSettedValue = minVal;
            MaximumEnabledSettedValue = maxEnabledVal;
            MinimumEnabledSettedValue = minEnabledVal;
        }

        /// <summary>
        /// This starts from the current extremes and checks only the given row against visible
        /// columns. It can widen the range but never narrow it.
        /// </summary>
        protected void AnalyzeValuesRow(MapaLinhaViewModel<TData, TCarga, TLinha> linha) {
            TData minVal = MinimumSettedValue;
            TData maxVal = MaximumSettedValue;
            TData minEnabledVal = MinimumEnabledSettedValue;
            TData maxEnabledVal = MaximumEnabledSettedValue;
            foreach (var coluna in Colunas.Where(n => n.IsVisible)) {
                var mapaItem = linha[coluna];
                if (mapaItem.IsEnabled && VerifyBigger(mapaItem.ModelObject, maxEnabledVal))
                    maxEnabledVal = mapaItem.ModelObject;
                if (mapaItem.IsEnabled && VerifySmaller(mapaItem.ModelObject, minEnabledVal))
                    minEnabledVal = mapaItem.ModelObject;
                if (VerifyBigger(mapaItem.ModelObject, maxVal))
                    maxVal = mapaItem.ModelObject;
                if (VerifySmaller(mapaItem.ModelObject, minVal))
                    minVal = mapaItem.ModelObject;
            }
            MaximumSettedValue = maxVal;
            MinimumSettedValue = minVal;
            MaximumEnabledSettedValue = maxEnabledVal;
            MinimumEnabledSettedValue = minEnabledVal;
        }

        /// <summary>
        /// This starts from the current extremes and checks only the given column against visible
        /// rows. Like the row version, it can widen the range but never narrow it.
        /// </summary>
        protected void AnalyzeValuesColumn(MapaColunaViewModel<TCarga> coluna) {
            TData minVal = MinimumSettedValue;
            TData maxVal = MaximumSettedValue;
            TData minEnabledVal = MinimumEnabledSettedValue;
            TData maxEnabledVal = MaximumEnabledSettedValue;
            foreach (var linha in Linhas.Where(n => n.IsVisible)) {
                var mapaItem = linha[coluna];
                if (mapaItem.IsEnabled && VerifyBigger(mapaItem.ModelObject, maxEnabledVal))
                    maxEnabledVal = mapaItem.ModelObject;
                if (mapaItem.IsEnabled && VerifySmaller(mapaItem.ModelObject, minEnabledVal))
                    minEnabledVal = mapaItem.ModelObject;
                if (VerifyBigger(mapaItem.ModelObject, maxVal))
                    maxVal = mapaItem.ModelObject;
                if (VerifySmaller(mapaItem.ModelObject, minVal))
                    minVal = mapaItem.ModelObject;
            }
            MaximumSettedValue = maxVal;
            MinimumSettedValue = minVal;
            MaximumEnabledSettedValue = maxEnabledVal;
            MinimumEnabledSettedValue = minEnabledVal;
        }

        /// <summary>
        /// A null extreme means none has been found yet, so any candidate wins. The comparison is
        /// strict, so on a tie the cell found first is kept.
        /// </summary>
        private bool VerifySmaller(TData candidate, TData extreme) {
            return extreme == null || candidate.Value < extreme.Value;
        }

        private bool VerifyBigger(TData candidate, TData extreme) {
            return extreme == null || candidate.Value > extreme.Value;
        }

        /// <summary>
        /// Only cells in visible rows and visible columns are recoloured. Hidden cells keep their
        /// last background.
        /// </summary>
        private void RefreshAllCellsBackground() {
            foreach (var linha in Linhas) {
                if (linha.IsVisible) {
                    foreach (var coluna in Colunas) {
                        if (coluna.IsVisible) {
                            var item = linha[coluna];
                            // A nonzero PorcentagemUso paints the cell solid red at full opacity,
                            // whatever its value.
                            if (item.PorcentagemUso > 0) {
                                item.Background = Colors.Red;
                                item.BackgroundOpacity = 1;
                            }
                            else {
                                // Colour is scaled between the enabled extremes. When no enabled
                                // extreme exists, the cell shows CoolColorValue. Heat colours are
                                // drawn at half opacity.
                                item.Background = item?.ModelObject != null && MinimumEnabledSettedValue != null && MaximumEnabledSettedValue != null
                                    ? CalculateHeatColor(item.ModelObject.Value, MinimumEnabledSettedValue.Value, MaximumEnabledSettedValue.Value)
                                    : CoolColorValue;
                                item.BackgroundOpacity = 0.5;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cool + Dif × (value − min) / (max − min), computed per channel. Example: min 10, max 20
        /// and value 15 give a factor of 0.1 × 5 = 0.5, the midpoint between cool and hot. A
        /// disabled cell outside the enabled range gets a factor below 0 or above 1.
        /// </summary>
        public Color CalculateHeatColor(decimal value, decimal min, decimal max) {
            var dif = max - min;
            // With equal extremes the divisor becomes 1, so a cell at that value gets factor 0 and
            // shows the cool colour.
            if (dif == 0)
                dif = 1;
            return DifColorValue * (float)(1 / dif) * (float)(value - min) + CoolColorValue;
        }
    }
}
