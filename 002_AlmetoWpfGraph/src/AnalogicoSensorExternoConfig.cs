/*
 * Converts raw 16-bit readings from an analog external sensor into volts by interpolating between
 * zero and the full-scale count of a configurable bit resolution, mapped onto 0 to 5. Changing the
 * resolution recomputes that count and requests a redraw through the base class.
 */
using Almeto.Mvvm;
using System;
using System.ComponentModel;
using MathHelpers;

namespace Almeto.Wpf.Graph
{
    public class AnalogicoSensorExternoConfig : SensorExternoConfigBase, INotifyPropertyChanged
    {
        protected PropertyNotifier PropertyNotifier;

        public AnalogicoSensorExternoConfig(int resolucaoBits = 8) : base("V")
        {
            PropertyNotifier = new PropertyNotifier(RaisePropertyChanged);
            ResolucaoBits = resolucaoBits;
        }

        protected AnalogicoSensorExternoConfig(string unidade, int resolucaoBits) : base(unidade)
        {
            PropertyNotifier = new PropertyNotifier(RaisePropertyChanged);
            ResolucaoBits = resolucaoBits;
        }

        private int _resolucaoBits = 8;

        public int ResolucaoBits
        {
            get { return _resolucaoBits; }
            set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _resolucaoBits, value, OnResolucaoBitsChanged,
                    null, "ResolucaoBits");
            }
        }

        /// <summary>
        /// Starts at 255, the full-scale count for the default 8 bits.
        /// </summary>
        private double _resolucao = 255;

        protected void OnResolucaoBitsChanged(int oldValue, int newValue)
        {
            // Full-scale count is 2^bits − 1; for example, 10 bits gives 1023.
            _resolucao = Math.Pow(2, _resolucaoBits) - 1;
            RaiseInvalidateNeeded();
        }

        public override double ConvertValue(UInt16 value)
        {
            return Interpolator.Linear(0, 0, _resolucao, 5, value);
        }

        #region INotifyPropertyChanged member

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string property)
        {
            // Copying to a local keeps an unsubscribe between the null check and the call from
            // invoking null.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
