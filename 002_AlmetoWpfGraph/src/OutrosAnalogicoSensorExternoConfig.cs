/*
 * Converts an analog reading in two steps. The base class first turns the raw count into a
 * voltage, then a straight line through (TensaoMinima, ValorMinimo) and (TensaoMaxima,
 * ValorMaximo) maps that voltage to the sensor's value. The defaults of 0–5 V onto 0–5 leave the
 * voltage unchanged. Each of the four setters raises InvalidateNeeded after a real change, so
 * anything that depends on the conversion can recompute.
 */
using Almeto.Mvvm;
using MathHelpers;

namespace Almeto.Wpf.Graph
{
    public class OutrosAnalogicoSensorExternoConfig : AnalogicoSensorExternoConfig
    {
        #region tensaoMinima

        private double _tensaoMinima;
        #endregion

        #region tensaoMaxima


        private double _tensaoMaxima = 5d;
        #endregion

        #region valorMinimo

        private double _valorMinimo;
        #endregion

        #region valorMaximo

        private double _valorMaximo = 5d;
        #endregion

        /// <summary>
        /// Uses an 8-bit resolution when none is given.
        /// </summary>
        public OutrosAnalogicoSensorExternoConfig(string unidade)
            : base(unidade, 8)
        {

        }


        public OutrosAnalogicoSensorExternoConfig(string unidade, int resolucaoBits)
            : base(unidade, resolucaoBits)
        {

        }

        /// <summary>
        /// Assigns through the properties, so each value that differs from its default also raises
        /// its change and InvalidateNeeded.
        /// </summary>
        public OutrosAnalogicoSensorExternoConfig(string unidade, int resolucaoBits, double tensaoMinima, double tensaoMaxima, double valorMinimo, double valorMaximo) :
            base(unidade, resolucaoBits)
        {
            this.TensaoMinima = tensaoMinima;
            this.TensaoMaxima = tensaoMaxima;
            this.ValorMinimo = valorMinimo;
            this.ValorMaximo = valorMaximo;
        }

        public double TensaoMinima
        {
            get
            {
                return this._tensaoMinima;
            }
            set
            {
                // The callback runs only when the value actually changes, so setting the same
                // voltage again raises no InvalidateNeeded.
                this.PropertyNotifier.SetAndRaiseIfNecessary<double>(ref _tensaoMinima, value, (o, n) => RaiseInvalidateNeeded());
            }
        }

        public double TensaoMaxima
        {
            get
            {
                return this._tensaoMaxima;
            }
            set
            {
                this.PropertyNotifier.SetAndRaiseIfNecessary<double>(ref _tensaoMaxima, value, (o, n) => RaiseInvalidateNeeded());
            }
        }

        public double ValorMinimo
        {
            get
            {
                return this._valorMinimo;
            }
            set
            {
                this.PropertyNotifier.SetAndRaiseIfNecessary<double>(ref _valorMinimo, value, (o, n) => RaiseInvalidateNeeded());
            }
        }

        public double ValorMaximo
        {
            get
            {
                return this._valorMaximo;
            }
            set
            {
                this.PropertyNotifier.SetAndRaiseIfNecessary<double>(ref _valorMaximo, value, (o, n) => RaiseInvalidateNeeded());
            }
        }

        public override double ConvertValue(ushort value)
        {
            var volts = base.ConvertValue(value);
            // With 0.5–4.5 V mapped to 0–100, a reading of 2.5 V gives 50 and 4.5 V gives 100.
            return Interpolator.Linear(TensaoMinima, ValorMinimo, TensaoMaxima, ValorMaximo, volts);
        }
    }
}
