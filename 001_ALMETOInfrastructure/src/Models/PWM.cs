/*
 * Holds a PWM duty cycle as a whole percentage from 0 to 100 and exposes it through IOperable as a
 * decimal, with fixed increments of 1, 5 and 10.
 */
using System;
using System.Linq.Expressions;
using ALMETO.Core;

namespace ALMETO.Infrastructure.Models
{
    public class PWM : ModelBase, IOperable
    {
        #region Public Constants
        public const byte MinimoPorcentagem = 0;
        public const byte MaximoPorcentagem = 100;
        public const byte DefaultPorcentagem = 0;
        
        #endregion
        #region Private Fields
        private byte _porcentagem;
        #endregion
        #region Public Properties
        public byte Porcentagem
        {
            get { return _porcentagem; }
            set
            {
                if (_porcentagem != value)
                {
                    _porcentagem = value;
                    // The new byte is stored before validation runs. Both Porcentagem and Value
                    // are announced because Value reads straight from it.
                    ValidateRange(() => Porcentagem, Porcentagem, MinimoPorcentagem, MaximoPorcentagem, DefaultPorcentagem, ValidationHelpers.ErrorLevel.Error);
                    RaisePropertyChanged("Porcentagem");
                    RaisePropertyChanged("Value");
                }
            }
        }
        public decimal Value
        {
            get { return Porcentagem; }
            // Math.Round defaults to banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4. A
            // decimal outside 0 to 255, such as 300, makes the byte cast throw OverflowException.
            set { Porcentagem = (byte) Math.Round(value); }
        }
        public decimal Step { get { return 1; }}
        public decimal MediumStep { get { return 5; } }
        public decimal HighStep { get { return 10; } }
        public decimal Maximo { get { return MaximoPorcentagem; }}
        public decimal Minimo { get { return MinimoPorcentagem; }}
        #endregion
    }
}
