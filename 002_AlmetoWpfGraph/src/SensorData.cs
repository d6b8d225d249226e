/*
 * A mutable sample pairing an instant with an untyped value. Both properties raise change
 * notifications through the inherited PropertyNotifier, so views bound to a sample update when it
 * is edited.
 */
using Almeto.Mvvm;

namespace Almeto.Wpf.Graph
{
    public class SensorData : PropertyNotificationObject, ISensorData
    {
        /// <summary>
        /// Leaves Instante at 0 and Valor null.
        /// </summary>
        public SensorData()
        {

        }

        /// <summary>
        /// Assigns through the properties, so the same change logic runs as for later edits.
        /// </summary>
        public SensorData(double instante, object valor)
        {
            this.Instante = instante;
            this.Valor = valor;
        }

        #region Valor

        private object _valor;

        public object Valor
        {
            get
            {
                return this._valor;
            }
            set
            {
                this.PropertyNotifier.SetAndRaiseIfNecessary(ref _valor, value);
            }
        }


        #endregion



        #region Instante

        private double _instante;

        /// <summary>
        /// Gets or sets the instante.
        /// </summary>
        /// <value>The instante.</value>
        public double Instante
        {
            get
            {
                return this._instante;
            }
            set
            {
                this.PropertyNotifier.SetAndRaiseIfNecessary(ref _instante, value);
            }
        }

        #endregion

    }
}
