/*
 * Holds a throttle position in percent that raises a change notification when set to a new value.
 */
using System;

namespace ALMETO.Core
{
    /// <summary>
    /// Throttle position, in percent.
    /// </summary>
    [Serializable]
    public class TPS : ModelBase
    {
        private decimal _porcentagem;

        public TPS()
        {
        }

        /// <summary>
        /// This constructor sets the field directly, so building with a value raises no
        /// notification.
        /// </summary>
        public TPS(decimal porcentagem)
        {
            _porcentagem = porcentagem;
        }

        public decimal Porcentagem
        {
            get { return _porcentagem; }
            set
            {
                if (_porcentagem == value)
                    return;
                _porcentagem = value;
                RaisePropertyChanged(() => Porcentagem);
            }
        }
    }
}
