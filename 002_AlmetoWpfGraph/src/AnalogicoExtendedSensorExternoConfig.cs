/*
 * Converts raw readings to a voltage between 0 and 5 V by scaling linearly over the full count
 * range of an adjustable bit resolution. Setting ResolucaoBits recomputes the top count and raises
 * InvalidateNeeded, so users of this config can convert their samples again.
 */
using System;
using MathHelpers;

namespace Almeto.Wpf.Graph
{
    public class AnalogicoExtendedSensorExternoConfig : GenericExtendedSensorExternoConfigBase<double>
    {
        #region Fields

        private int _resolucaoBits = 8;
        /// <summary>
        /// 255 is 2^8 - 1, the top count for the default of 8 bits held in _resolucaoBits.
        /// </summary>
        private double _resolucao = 255;

        #endregion

        #region Constructors

        public AnalogicoExtendedSensorExternoConfig(int resolucaoBits = 8)
            : base("Tensão", "V")
        {
            // The notifier must exist before ResolucaoBits is assigned, because its setter goes
            // through it.
            PropertyNotifier = new Mvvm.PropertyNotifier(RaisePropertyChanged);
            ResolucaoBits = resolucaoBits;
        }

        protected AnalogicoExtendedSensorExternoConfig(string name, string unidade, int resolucaoBits)
            : base(name, unidade)
        {
            PropertyNotifier = new Mvvm.PropertyNotifier(RaisePropertyChanged);
            ResolucaoBits = resolucaoBits;
        }

        #endregion

        #region Public properties

        public int ResolucaoBits
        {
            get
            {
                return _resolucaoBits;
            }
            set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _resolucaoBits, value, OnResolucaoBitsChanged);
            }
        }

        #endregion

        #region Change handlers

        protected void OnResolucaoBitsChanged(int oldValue, int newValue)
        {
            // For 10 bits this gives 1023.
            _resolucao = Math.Pow(2, _resolucaoBits) - 1;
            RaiseInvalidateNeeded();
        }

        #endregion

        public override double GenericConvertValue(short value)
        {
            // Maps count 0 to 0 V and the top count to 5 V; with 8 bits, a reading of 51 gives 51
            // / 255 * 5 = 1.0 V.
            return Interpolator.Linear(0, 0, _resolucao, 5, value);
        }
    }
}
