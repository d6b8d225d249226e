/*
 * Two-stage converter: the inherited step turns a raw reading into volts by dividing by 100, then
 * ConvertionTable maps those volts to the final value. Any row added, moved, removed, replaced or
 * reset, and any edit of a row's Tensao or Valor, raises InvalidateNeeded so channels using this
 * config convert again.
 */
using System;
using Almeto.Mvvm;

namespace Almeto.Wpf.Graph
{
    public class TableAnalogicoAlmetoExtendedSensorExternoConfig : AnalogicoAlmetoExtendedSensorExternoConfig
    {
        #region Fields

        private DelegateCollectionObserver _convertionTableObserver;
        private CollectionItemObserver<ChannelConvertionTable, ChannelConvertionTableItem> _convertionTableItemsObserver;

        #endregion

        #region Constructors

        public TableAnalogicoAlmetoExtendedSensorExternoConfig()
        {
            // Starts as identity: rows (0, 0) and (5, 5) map 2.5 V to 2.5.
            ConvertionTable = new ChannelConvertionTable
                {
                    new ChannelConvertionTableItem { Tensao = 0, Valor = 0 },
                    new ChannelConvertionTableItem { Tensao = 5, Valor = 5 },
                };

            _convertionTableObserver = new DelegateCollectionObserver(ConvertionTable)
                {
                    OnAddAction = (c, i) => RaiseInvalidateNeeded(),
                    OnMoveAction = (c, o, n) => RaiseInvalidateNeeded(),
                    OnRemoveAction = (c, i) => RaiseInvalidateNeeded(),
                    OnReplaceAction = (o, n, i) => RaiseInvalidateNeeded(),
                    OnResetAction = RaiseInvalidateNeeded,
                };

            // Attaches a property observer to each row, so edits inside rows, which raise no
            // collection change, also invalidate.
            _convertionTableItemsObserver = new CollectionItemObserver<ChannelConvertionTable, ChannelConvertionTableItem>(ConvertionTable)
                {
                    ObserverFactory = n => new PropertyObserver<ChannelConvertionTableItem>(n)
                                                .RegisterHandler(m => m.Valor, m => RaiseInvalidateNeeded())
                                                .RegisterHandler(m => m.Tensao, m => RaiseInvalidateNeeded())
                };

            // Replaces the name the base constructor set.
            Name = "Tabela Configurável";
        }

        #endregion

        #region Public properties

        public ChannelConvertionTable ConvertionTable { get; private set; }

        #endregion

        public override double GenericConvertValue(short value)
        {
            var valorMedido = base.GenericConvertValue(value);

            if (ConvertionTable == null)
                return valorMedido;

            // With no rows the volts pass through, with one row its Valor is returned for any
            // input, and with two the line through both rows is used.
            return ConvertionTable.Convert(valorMedido);
        }
    }
}
