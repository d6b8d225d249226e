/*
 * Converts a period reading to a speed labelled km/h by multiplying the base class's converted
 * value by pi and the wheel diameter. Changing the diameter raises InvalidateNeeded so that
 * consumers refresh.
 */
using System;
using MathHelpers;

namespace Almeto.Wpf.Graph
{
    public class PeriodoVelocidadeSensorExternoConfig : PeriodoRotacaoSensorExternoConfig
    {
        /// <summary>
        /// The constructor always overwrites this initial 60.
        /// </summary>
        double _diametroRoda = 60;
        public PeriodoVelocidadeSensorExternoConfig(int numeroDentes, double diametroRoda)
            : base("km/h", numeroDentes)
        {
            DiametroRoda = diametroRoda;
        }
        public double DiametroRoda
        {
            get { return _diametroRoda; }
            set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _diametroRoda, value, OnDiametroRodaChanged);
            }
        }
        protected void OnDiametroRodaChanged(double oldValue, double newValue)
        {
            RaiseInvalidateNeeded();
        }

        public override double ConvertValue(ushort value)
        {
            var hz = base.ConvertValue(value);
            // Circumference times the base value: a diameter of 0.5 with a base value of 10 gives
            // about 15.71.
            return Math.PI * DiametroRoda * hz;
        }
    }
}
