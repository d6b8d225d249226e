/*
 * Divides a raw ushort sensor reading by a cylinder count, which defaults to 4, and reports the
 * unit "RPM". Setting the count raises PropertyChanged through PropertyNotifier and calls
 * OnNumeroDentesChanged, which asks the base to invalidate.
 */
using Almeto.Mvvm;
using System.ComponentModel;

namespace Almeto.Wpf.Graph
{
    public class RotacaoSensorExternoConfig : SensorExternoConfigBase, INotifyPropertyChanged
    {

        protected PropertyNotifier PropertyNotifier;

        private int _numeroCilindros = 4;

        public RotacaoSensorExternoConfig(int numeroCilindros = 4) : base("RPM")
        {
            // The notifier has to exist before NumeroCilindros is set, since the setter uses it.
            PropertyNotifier = new PropertyNotifier(RaisePropertyChanged);
            NumeroCilindros = numeroCilindros;
        }

        public int NumeroCilindros
        {
            get { return _numeroCilindros; }
            set { PropertyNotifier.SetAndRaiseIfNecessary(ref _numeroCilindros, value, OnNumeroDentesChanged, null, "NumeroCilindros"); }
        }


        protected void OnNumeroDentesChanged(int oldValue, int newValue)
        {
            RaiseInvalidateNeeded();
        }

        public override double ConvertValue(ushort value)
        {
            // The cast makes this a floating-point division, so a reading of 10 with 4 cylinders
            // gives 2.5 rather than 2.
            return (double)value/NumeroCilindros;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, args);
        }

    }    
}
