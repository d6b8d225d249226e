/*
 * A single reading of one value at one instant that raises property-change notifications only when
 * Valor or Instante actually changes.
 */
using Microsoft.Practices.Prism.ViewModel;
using Estruturas;

namespace Almeto.Wpf.Graph
{
    public class GenericSensorData<T> : NotificationObject, IGenericSensorData<T>
    {
        private T _valor;
        private double _instante;

        public GenericSensorData(double instante, T valor)
        {
            Instante = instante;
            Valor = valor;
        }

        public T Valor
        {
            get { return _valor; }
            set
            {
                // ReSharper disable once CompareNonConstrainedGenericWithNull
                if (_valor != null && _valor.Equals(value))
                {
                    return;
                }

                _valor = value;
                RaisePropertyChanged(() => Valor);
            }
        }

        /// <summary>
        /// The non-generic ISensorData view returns the typed value boxed as an object.
        /// </summary>
        object ISensorData.Valor
        {
            get { return Valor; }
        }

        public double Instante
        {
            get { return _instante; }
            set
            {
                // Exact double comparison; NaN never equals itself, so assigning NaN always
                // notifies.
                if (_instante == value)
                {
                    return;
                }

                _instante = value;
                RaisePropertyChanged(() => Instante);
            }
        }
    }
}
