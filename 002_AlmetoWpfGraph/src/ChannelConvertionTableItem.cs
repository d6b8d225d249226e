/*
 * One row of a voltage-to-value conversion table: Tensao is the input voltage and Valor the value
 * it maps to. Both setters go through the property notifier, so edits to either can be observed,
 * as the table-based config does to trigger conversion again.
 */
using Almeto.Mvvm;

namespace Almeto.Wpf.Graph
{
    public class ChannelConvertionTableItem : PropertyNotificationObject
    {
        #region Fields

        private double _tensao;
        private double _valor;

        #endregion

        #region Public properties

        public double Tensao
        {
            get
            {
                return _tensao;
            }
            set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _tensao, value);
            }
        }

        public double Valor
        {
            get
            {
                return _valor;
            }
            set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _valor, value);
            }
        }

        #endregion
    }
}
