/*
 * One row of the map: wraps an IMapaLinhaItem, exposes its Linha as an editable view model, and
 * hands out cell view models by column through its indexer. Cells are built on first request by a
 * creation callback and cached per column view model, so each later request for that column
 * returns the same instance.
 */
using System;
using System.Collections.Generic;
using ALMETO.Core;
using Microsoft.Practices.Prism.ViewModel;

namespace ALMETO.Infrastructure.ViewModels
{
    public class MapaLinhaViewModel<TData, TCarga, TLinha> : NotificationObject
        where TData : ModelBase, new()
        where TCarga : ModelBase, new()
        where TLinha : ModelBase, new()
    {
        /// <summary>
        /// Factory for cells, called with data, column model and row model; the default is
        /// CreateItem.
        /// </summary>
        private readonly Func<TData, TCarga, TLinha, MapaItemViewModel<TData, TCarga, TLinha>> _itemCreationCallback;
        /// <summary>
        /// Cache of created cells keyed by column view model; entries are only added, never
        /// removed.
        /// </summary>
        private readonly IDictionary<MapaColunaViewModel<TCarga>, MapaItemViewModel<TData, TCarga, TLinha>> _items;
        private bool _isVisible = true;

        public MapaLinhaViewModel(IMapaLinhaItem<TData, TCarga, TLinha> mapaLinhaItem,
            Func<TData, TCarga, TLinha, MapaItemViewModel<TData, TCarga, TLinha>> itemCreationCallback)
        {
            MapaLinhaItem = mapaLinhaItem;
            // Wrapped without entering edit mode, using the single-argument EditableModelViewModel
            // constructor.
            Linha = new EditableModelViewModel<TLinha>(mapaLinhaItem.Linha);

            _items = new Dictionary<MapaColunaViewModel<TCarga>, MapaItemViewModel<TData, TCarga, TLinha>>();
            _itemCreationCallback = itemCreationCallback;
        }

        public MapaLinhaViewModel(IMapaLinhaItem<TData, TCarga, TLinha> mapaLinhaItem)
            : this(mapaLinhaItem, CreateItem)
        {
        }

        public IMapaLinhaItem<TData, TCarga, TLinha> MapaLinhaItem { get; private set; }

        public EditableModelViewModel<TLinha> Linha { get; private set; }

        public MapaItemViewModel<TData, TCarga, TLinha> this[MapaColunaViewModel<TCarga> cargaViewModel]
        {
            get
            {
                MapaItemViewModel<TData, TCarga, TLinha> itemViewModel;

                if (!_items.ContainsKey(cargaViewModel))
                {
                    // The cell's data is looked up in the row item by the column's model object,
                    // then passed with both models to the callback.
                    var cargaObject = cargaViewModel.ModelObject;
                    var dataObject = MapaLinhaItem[cargaObject];
                    itemViewModel = _itemCreationCallback(dataObject, cargaObject, Linha.ModelObject);
                    _items[cargaViewModel] = itemViewModel;
                }
                else
                {
                    itemViewModel = _items[cargaViewModel];
                }


                return itemViewModel;
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value)
                {
                    return;
                }

                _isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        public static MapaItemViewModel<TData, TCarga, TLinha> CreateItem(TData data, TCarga carga, TLinha linha)
        {
            // Reorders the arguments for the MapaItemViewModel constructor, which takes the row
            // before the column.
            return new MapaItemViewModel<TData, TCarga, TLinha>(data, linha, carga);
        }
    }
}
