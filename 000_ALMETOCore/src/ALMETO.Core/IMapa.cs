using System.Collections.Generic;

namespace ALMETO.Core
{
    /// <summary>
    /// A calibration map: one TData for each row (TLinha) and column (TCarga).
    /// </summary>
    public interface IMapa<TData, TCarga, TLinha>
    {
        /// <summary>Setting a cell creates its row and cell when they are missing.</summary>
        TData this[TLinha linha, TCarga carga] { get; set; }

        IMapaLinhaItem<TData, TCarga, TLinha> this[TLinha linha] { get; }

        /// <summary>The rows in insertion order.</summary>
        IEnumerable<IMapaLinhaItem<TData, TCarga, TLinha>> AsGenericEnumerable();
    }

    /// <summary>
    /// One row of a map.
    /// </summary>
    public interface IMapaLinhaItem<TData, TCarga, TLinha>
    {
        TLinha Linha { get; }

        TData this[TCarga carga] { get; }

        /// <summary>The row's cells in insertion order.</summary>
        IEnumerable<MapaItem<TData, TCarga, TLinha>> AsGenericEnumerable();
    }

    /// <summary>
    /// One cell of a map with its row and column.
    /// </summary>
    public class MapaItem<TData, TCarga, TLinha>
    {
        public MapaItem(TData data, TLinha linha, TCarga carga)
        {
            Data = data;
            Linha = linha;
            Carga = carga;
        }

        public TData Data { get; set; }

        public TLinha Linha { get; private set; }

        public TCarga Carga { get; private set; }
    }
}
