/*
 * Stores a map as a list of rows, each a list of cells, in the order they were first written.
 * Writing through the two-key indexer finds or appends the row, then overwrites or appends the
 * cell. Both lookups are linear scans that match by reference.
 */
using System.Collections.Generic;
using System.Linq;

namespace ALMETO.Core
{
    /// <summary>
    /// A map kept in insertion order; rows and columns are found by reference, not by value, so
    /// two rows of equal rpm stay apart.
    /// </summary>
    public class Mapa<TData, TCarga, TLinha> : IMapa<TData, TCarga, TLinha>
    {
        /// <summary>
        /// Rows in the order the two-key setter first created them. AsGenericEnumerable returns
        /// this list itself, so callers see later additions.
        /// </summary>
        private readonly List<MapaLinhaItem> _linhas = new List<MapaLinhaItem>();

        public TData this[TLinha linha, TCarga carga]
        {
            // A missing cell in an existing row yields default(TData). The row must already exist,
            // because the one-key indexer returns null for a row object it does not hold.
            get { return this[linha][carga]; }
            set
            {
                var mapaLinha = Find(linha);
                if (mapaLinha == null)
                {
                    mapaLinha = new MapaLinhaItem(linha);
                    _linhas.Add(mapaLinha);
                }
                mapaLinha.Set(carga, value);
            }
        }

        public IMapaLinhaItem<TData, TCarga, TLinha> this[TLinha linha]
        {
            get { return Find(linha); }
        }

        public IEnumerable<IMapaLinhaItem<TData, TCarga, TLinha>> AsGenericEnumerable()
        {
            return _linhas;
        }

        private MapaLinhaItem Find(TLinha linha)
        {
            // Only the same instance matches: a second RPM instance with an equal Value becomes a
            // separate row, and RPM.Equals is not used here.
            return _linhas.FirstOrDefault(n => ReferenceEquals(n.Linha, linha));
        }

        private class MapaLinhaItem : IMapaLinhaItem<TData, TCarga, TLinha>
        {
            private readonly List<MapaItem<TData, TCarga, TLinha>> _items = new List<MapaItem<TData, TCarga, TLinha>>();

            public MapaLinhaItem(TLinha linha)
            {
                Linha = linha;
            }

            public TLinha Linha { get; private set; }

            public TData this[TCarga carga]
            {
                get
                {
                    var item = Find(carga);
                    return item == null ? default(TData) : item.Data;
                }
            }

            public void Set(TCarga carga, TData data)
            {
                var item = Find(carga);
                // The new cell records this row's Linha, so MapaItem.Linha always names the row
                // that holds it.
                if (item == null)
                    _items.Add(new MapaItem<TData, TCarga, TLinha>(data, Linha, carga));
                else
                    item.Data = data;
            }

            public IEnumerable<MapaItem<TData, TCarga, TLinha>> AsGenericEnumerable()
            {
                return _items;
            }

            private MapaItem<TData, TCarga, TLinha> Find(TCarga carga)
            {
                return _items.FirstOrDefault(n => ReferenceEquals(n.Carga, carga));
            }
        }
    }
}
