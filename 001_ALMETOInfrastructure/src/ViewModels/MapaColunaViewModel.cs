/*
 * Column of the map: an editable view model over a TCarga model with a bindable IsVisible flag
 * that starts true.
 */
using ALMETO.Core;

namespace ALMETO.Infrastructure.ViewModels
{
    public class MapaColunaViewModel<TCarga> : EditableModelViewModel<TCarga> where TCarga : ModelBase, new()
    {
        private bool _isVisible = true;

        public MapaColunaViewModel(TCarga carga) : base(carga)
        {
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { this.SetAndRaiseIfNecessary(ref _isVisible, value); }
        }
    }
}
