using System;
using ValidationHelpers;

namespace ALMETO.Core
{
    /// <summary>
    /// An injection time in milliseconds, with what turns it into a share of the 720 degree engine
    /// cycle or into a crank window: the dead time, the maximum correction and the pulses per cycle.
    /// </summary>
    [Serializable]
    public class TempoInjecao : ModelBase
    {
        private decimal _tempo;
        private decimal _deadTime;
        private decimal _porcentagemCorrecaoMax;
        private int _pulsos = 1;

        public TempoInjecao()
        {
        }

        public TempoInjecao(decimal tempo)
        {
            Tempo = tempo;
        }

        /// <summary>Milliseconds; checked by ValidateTempo each time it is stored.</summary>
        public decimal Tempo
        {
            get { return _tempo; }
            set
            {
                if (_tempo == value)
                    return;
                _tempo = value;
                ValidateTempo(value);
                RaisePropertyChanged(() => Tempo);
            }
        }

        /// <summary>Milliseconds the injector needs to open, added to Tempo.</summary>
        public decimal DeadTime
        {
            get { return _deadTime; }
            set
            {
                if (_deadTime == value)
                    return;
                _deadTime = value;
                RaisePropertyChanged(() => DeadTime);
            }
        }

        /// <summary>The largest correction, in percent, that may lengthen the injection.</summary>
        public decimal PorcentagemCorrecaoMax
        {
            get { return _porcentagemCorrecaoMax; }
            set
            {
                if (_porcentagemCorrecaoMax == value)
                    return;
                _porcentagemCorrecaoMax = value;
                RaisePropertyChanged(() => PorcentagemCorrecaoMax);
            }
        }

        /// <summary>Injections per engine cycle.</summary>
        public int Pulsos
        {
            get { return _pulsos; }
            set
            {
                if (_pulsos == value)
                    return;
                _pulsos = value;
                RaisePropertyChanged(() => Pulsos);
            }
        }

        protected virtual void ValidateTempo(decimal newValue)
        {
            ValidateRange(() => Tempo, newValue, 0, 65, 1, ErrorLevel.Error);
        }

        /// <summary>Share of the engine cycle, in percent: 10 ms at 6000 rpm is 50 %.</summary>
        public decimal GetPercentageRelativeTo(ushort rpm)
        {
            return GetTempoTotal() * rpm * Pulsos / 1200;
        }

        /// <summary>Crank degrees: 10 ms at 6000 rpm is 360 degrees.</summary>
        public decimal GetWindowRelativeTo(ushort rpm)
        {
            return GetTempoTotal() * rpm * 0.006M;
        }

        public void SetTempoFromPorcentageRelativeTo(decimal porcentagem, ushort rpm)
        {
            if (rpm == 0)
                return;
            SetTempoFromTempoTotal(porcentagem * 1200 / (rpm * Pulsos));
        }

        public void SetTempoFromWindowRelativeTo(decimal window, ushort rpm)
        {
            if (rpm == 0)
                return;
            SetTempoFromTempoTotal(window / (rpm * 0.006M));
        }

        /// <summary>Tempo with the dead time and the maximum correction.</summary>
        private decimal GetTempoTotal()
        {
            return (Tempo + DeadTime) * (1 + PorcentagemCorrecaoMax / 100);
        }

        private void SetTempoFromTempoTotal(decimal tempoTotal)
        {
            Tempo = tempoTotal / (1 + PorcentagemCorrecaoMax / 100) - DeadTime;
        }
    }
}
