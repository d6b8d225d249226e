/*
 * Wraps an injection time so that its operable figures (maximum, minimum, step and value) are
 * doubled when IsAlternado is set and multiplied by Multiplicador outside Simple view mode. Writes
 * undo the same scaling before reaching the base. Tempo validation checks the raw time and, when
 * enabled, the resulting duty-cycle percentage.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using ALMETO.Mvvm;

namespace ALMETO.Infrastructure.Models
{
    public class AlternableTempoInjecao : OperableTempoInjecao
    {
        #region Private Fields
        private bool _isAlternado;
        #endregion

        #region Constructors
        public AlternableTempoInjecao(){}
        public AlternableTempoInjecao(decimal tempoInjecao) : base(tempoInjecao) { }
        #endregion

        #region Public Properties
        /// <summary>
        /// Toggling this changes every figure the overrides below return, so Value is announced as
        /// changed together with the flag.
        /// </summary>
        public bool IsAlternado
        {
            get { return _isAlternado; }
            set
            {
                if (_isAlternado != value)
                {
                    _isAlternado = value;
                    RaisePropertyChanged(() => IsAlternado);
                    RaisePropertyChanged(() => Value);
                }
            }
        }
        #endregion

        #region Protected Methods
        protected override decimal GetOperableMaximo()
        {
            return DuplicateIfAlternado(base.GetOperableMaximo());
        }
        protected override decimal GetOperableMinimo()
        {
            return DuplicateIfAlternado(base.GetOperableMinimo());
        }
        protected override decimal GetOperableStep()
        {
            return DuplicateIfAlternado(base.GetOperableStep());
        }
        protected override decimal GetOperableValue()
        {
            return DuplicateIfAlternado(base.GetOperableValue());
        }
        /// <summary>
        /// Reverses DuplicateIfAlternado. With IsAlternado set in Simple mode, an entered 5.01 is
        /// halved to 2.505 and rounded to 2.50, since Math.Round uses banker's rounding by default.
        /// Outside Simple mode the result is then divided by Multiplicador.
        /// </summary>
        protected override void SetOperableValue(decimal value)
        {
            if (IsAlternado)
            {
                value /= 2;
                value = Math.Round(value, 2);
            }
            if (ViewMode != ViewModeType.Simple) value /= Multiplicador;
            base.SetOperableValue(value);
        }
        protected override void ValidateTempo(decimal newValue)
        {
            ErrorsContainer.ClearErrors(() => Tempo);
            // The time must lie between 0 and 50. The percentage below is only checked when this
            // passes, so at most one error is set.
            var validationError = GetRangeValidationError(newValue, 0, 50, 1, ValidationHelpers.ErrorLevel.Error);
            if (RotationForDutyCicle != null && ValidatePorcentagem) { 
                // DeadTime is added and the sum goes through DuplicateIfAlternado, so the
                // percentage covers both alternated pulses and, outside Simple mode, the
                // Multiplicador scaling.
                var porcentagem = ALMETO.Core.TempoInjecao.GetPercentage(DuplicateIfAlternado(DeadTime + newValue), RotationForDutyCicle.Value);
                if (validationError == null) {
                    validationError = GetRangeValidationError(porcentagem, 0, 100, 10, ValidationHelpers.ErrorLevel.Error);
                }
            }
            if (validationError != null)
                ErrorsContainer.SetErrors(() => Tempo, new Collection<ValidationHelpers.ValidationError>() { validationError });
        }
        #endregion

        #region Virtual Methods
        protected virtual decimal DuplicateIfAlternado(decimal value)
        {
            if (IsAlternado) value *= 2m;
            if (ViewMode != ViewModeType.Simple) value *= Multiplicador;
            return value;
        }
        #endregion
    }
}
