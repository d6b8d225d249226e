/*
 * One cell of the map: an editable view model over a TData value that also keeps the row (TLinha)
 * and column (TCarga) it belongs to, plus bindable display state: a usage percentage, selection,
 * enabled and changeable flags, and a background colour with its opacity.
 */
using System.Windows.Media;
using ALMETO.Core;

namespace ALMETO.Infrastructure.ViewModels
{
    /// <summary>
    /// TCarga and TLinha carry no constraint here, unlike in MapaLinhaViewModel, so any types can
    /// be stored in Linha and Carga.
    /// </summary>
    public class MapaItemViewModel<TData, TCarga, TLinha> : EditableModelViewModel<TData>, ISelectable
        where TData : ModelBase, new()
    {
        private decimal _porcentagemUso;
        private bool _isSelected;
        private bool _isEnabled = true;
        private bool _canChangeValue = true;
        private Color _background = Colors.Transparent;
        private double _backgroundOpacity = 1;

        /// <summary>
        /// The argument order is data, row, column; Linha and Carga are fixed after construction.
        /// </summary>
        public MapaItemViewModel(TData data, TLinha linha, TCarga carga) : base(data)
        {
            Linha = linha;
            Carga = carga;
        }

        public TLinha Linha { get; private set; }

        public TCarga Carga { get; private set; }

        public decimal PorcentagemUso
        {
            get { return _porcentagemUso; }
            set { this.SetAndRaiseIfNecessary(ref _porcentagemUso, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { this.SetAndRaiseIfNecessary(ref _isSelected, value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { this.SetAndRaiseIfNecessary(ref _isEnabled, value); }
        }

        public bool CanChangeValue
        {
            get { return _canChangeValue; }
            set { this.SetAndRaiseIfNecessary(ref _canChangeValue, value); }
        }

        public Color Background
        {
            get { return _background; }
            set { this.SetAndRaiseIfNecessary(ref _background, value); }
        }

        public double BackgroundOpacity
        {
            get { return _backgroundOpacity; }
            set { this.SetAndRaiseIfNecessary(ref _backgroundOpacity, value); }
        }
    }
}
