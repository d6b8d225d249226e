/*
 * Turns a raw ushort sensor reading into the reciprocal of that reading times a tooth count, under
 * the unit "RPM" unless a subclass picks another. Changing the tooth count goes through
 * PropertyNotifier to raise PropertyChanged and calls RaiseInvalidateNeeded on the base.
 */
using System.ComponentModel.Design;
using Almeto.Mvvm;
using System.ComponentModel;

namespace Almeto.Wpf.Graph
{
    public class PeriodoRotacaoSensorExternoConfig : SensorExternoConfigBase, INotifyPropertyChanged
    {

        protected PropertyNotifier PropertyNotifier;

        private int _numeroDentes = 10;

        public PeriodoRotacaoSensorExternoConfig(int numeroDentes = 10) : base("RPM")
        {
            // The notifier must be created before NumeroDentes is assigned, because the setter
            // goes through it.
            PropertyNotifier = new PropertyNotifier(RaisePropertyChanged);
            NumeroDentes = numeroDentes;
        }

        /// <summary>
        /// Lets derived types supply their own unit string instead of "RPM".
        /// </summary>
        protected PeriodoRotacaoSensorExternoConfig(string unidade, int numeroDentes) : base(unidade)
        {
            PropertyNotifier = new PropertyNotifier(RaisePropertyChanged);
            NumeroDentes = numeroDentes;
        }


        public int NumeroDentes
        {
            get { return _numeroDentes; }
            set { PropertyNotifier.SetAndRaiseIfNecessary(ref _numeroDentes, value, OnNumeroDentesChanged, null, "NumeroDentes"); }
        }

        protected void OnNumeroDentesChanged(int oldValue, int newValue)
        {
            RaiseInvalidateNeeded();
        }

        public override double ConvertValue(ushort value)
        {
            // A zero reading returns 0 rather than dividing by zero. For example, a reading of 50
            // with 10 teeth gives 1/500 = 0.002.
            return value == 0 ? 0 : (double)1/(value*NumeroDentes);
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, args);
        }

    }
}
