/*
 * Shows a map as a grid: one row view model for each map row and one column for each distinct
 * carga, with a cell for each row and column pair. Setting Mapa unhooks the old cells, rebuilds
 * both collections, then brackets the work with the PreMapaSet and PostMapaSet hooks. Cells are
 * built through CreateItem, which records them in _items and subscribes to them. Cell changes,
 * model changes and collection changes are all forwarded to overridable handlers, so subclasses
 * react by overriding rather than subscribing. Dispose removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using ALMETO.Core;
using Microsoft.Practices.Prism.ViewModel;

namespace ALMETO.Infrastructure.ViewModels
{
    /// <summary>
    /// A map as rows (Linhas) and columns (Colunas) of cell view models. Every cell is hooked so that
    /// its changes, and its model's, reach the overridable handlers.
    /// </summary>
    public class MapaViewModel<TData, TCarga, TLinha> : NotificationObject, IDisposable
        where TData : ModelBase, new()
        where TCarga : ModelBase, new()
        where TLinha : ModelBase, new()
    {
        /// <summary>
        /// Every cell made by CreateItem is kept here so UnhookItems can detach both of its
        /// handlers. The list is emptied on each Mapa set and on Dispose.
        /// </summary>
        private readonly List<MapaItemViewModel<TData, TCarga, TLinha>> _items = new List<MapaItemViewModel<TData, TCarga, TLinha>>();
        private IMapa<TData, TCarga, TLinha> _mapa;
        private bool _linhasInvertidas;

        public MapaViewModel()
        {
            Linhas = new ObservableCollection<MapaLinhaViewModel<TData, TCarga, TLinha>>();
            Colunas = new ObservableCollection<MapaColunaViewModel<TCarga>>();
            Linhas.CollectionChanged += HandleLinhasCollectionChanged;
            Colunas.CollectionChanged += HandleColunasCollectionChanged;
        }

        public MapaViewModel(IMapa<TData, TCarga, TLinha> mapa)
            : this()
        {
            Mapa = mapa;
        }

        public ObservableCollection<MapaLinhaViewModel<TData, TCarga, TLinha>> Linhas { get; private set; }

        /// <summary>One column for each carga of the map's rows, in the order first met.</summary>
        public ObservableCollection<MapaColunaViewModel<TCarga>> Colunas { get; private set; }

        public IMapa<TData, TCarga, TLinha> Mapa
        {
            get { return _mapa; }
            set
            {
                // PreMapaSet runs while Mapa still returns the old map, so an override can compare
                // the two maps or release the old one.
                PreMapaSet(value);
                _mapa = value;
                // Old cells are unhooked before the collections are cleared, so cells of the
                // replaced map stop reaching the handlers.
                UnhookItems();
                // Clear raises a Reset through the collection handlers, so the OnLinhas and
                // OnColunas overrides see the clearing as well as each later Add.
                Linhas.Clear();
                Colunas.Clear();
                // A null map leaves both collections empty and still runs PostMapaSet and the
                // change notification.
                if (value != null)
                {
                    // Columns are gathered from every row before any row is built, so a row that
                    // lacks some carga still gets a cell for it. For example, rows holding cargas
                    // A,B and B,C give columns A, B, C for both rows.
                    foreach (var linhaItem in value.AsGenericEnumerable())
                    {
                        foreach (var item in linhaItem.AsGenericEnumerable())
                        {
                            // Cargas are matched by reference, not by Equals, so two equal but
                            // distinct carga objects give two columns.
                            if (!Colunas.Any(n => ReferenceEquals(n.ModelObject, item.Carga)))
                                Colunas.Add(new MapaColunaViewModel<TCarga>(item.Carga));
                        }
                    }
                    foreach (var linhaItem in value.AsGenericEnumerable())
                    {
                        // CreateItem is handed to the row as its cell factory; this is how the
                        // cells the row makes get hooked and recorded in _items.
                        var linha = new MapaLinhaViewModel<TData, TCarga, TLinha>(linhaItem, CreateItem);
                        // Each cell is made now, so that it is hooked before anything edits it.
                        foreach (var coluna in Colunas)
                        {
                            var cell = linha[coluna];
                        }
                        // A row is added only after its cells exist, so a handler for Linhas
                        // additions sees complete rows.
                        Linhas.Add(linha);
                    }
                }
                // PostMapaSet sees the new map with every row and column already in place.
                PostMapaSet();
                RaisePropertyChanged(() => Mapa);
            }
        }

        /// <summary>The selected cells, row by row, then column by column.</summary>
        public IEnumerable<MapaItemViewModel<TData, TCarga, TLinha>> SelectedCells
        {
            get
            {
                // A new list is built on each read by walking every row against every column, so
                // each call costs rows times columns. An empty map yields an empty list.
                return (from linha in Linhas
                        from coluna in Colunas
                        let item = linha[coluna]
                        where item.IsSelected
                        select item).ToList();
            }
        }

        public bool HasSelectedValues
        {
            // This builds the whole SelectedCells list first, rather than stopping at the first
            // selected cell.
            get { return SelectedCells.Any(); }
        }

        public bool LinhasInvertidas
        {
            get { return _linhasInvertidas; }
            set
            {
                // Setting the same value raises nothing, so bindings hear only real changes.
                if (_linhasInvertidas == value)
                    return;
                _linhasInvertidas = value;
                RaisePropertyChanged(() => LinhasInvertidas);
            }
        }

        protected virtual void PreMapaSet(IMapa<TData, TCarga, TLinha> value)
        {
        }

        protected virtual void PostMapaSet()
        {
        }

        protected virtual void OnMapaItemPropertyChanged(MapaItemViewModel<TData, TCarga, TLinha> item, PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnMapaItemModelObjectPropertyChanged(TData modelObject, PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnLinhasCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
        }

        protected virtual void OnColunasCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only subscriptions are removed; Mapa and the current rows and columns stay as they are.
        /// </summary>
        public virtual void Dispose()
        {
            UnhookItems();
            Linhas.CollectionChanged -= HandleLinhasCollectionChanged;
            Colunas.CollectionChanged -= HandleColunasCollectionChanged;
        }

        private MapaItemViewModel<TData, TCarga, TLinha> CreateItem(TData data, TCarga carga, TLinha linha)
        {
            // The static factory makes the cell; this wrapper then subscribes to both the cell and
            // its model object before returning it.
            var item = MapaLinhaViewModel<TData, TCarga, TLinha>.CreateItem(data, carga, linha);
            item.PropertyChanged += HandleItemPropertyChanged;
            item.ModelObject.PropertyChanged += HandleItemModelObjectPropertyChanged;
            _items.Add(item);
            return item;
        }

        private void UnhookItems()
        {
            foreach (var item in _items)
            {
                item.PropertyChanged -= HandleItemPropertyChanged;
                item.ModelObject.PropertyChanged -= HandleItemModelObjectPropertyChanged;
            }
            // Emptying the list keeps a later Mapa set or Dispose from unsubscribing the same
            // cells again.
            _items.Clear();
        }

        private void HandleItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnMapaItemPropertyChanged((MapaItemViewModel<TData, TCarga, TLinha>)sender, e);
        }

        private void HandleItemModelObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is the model object subscribed in CreateItem, so the cast to TData holds
            // for these events.
            OnMapaItemModelObjectPropertyChanged((TData)sender, e);
        }

        private void HandleLinhasCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnLinhasCollectionChanged(e);
        }

        private void HandleColunasCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnColunasCollectionChanged(e);
        }
    }
}
