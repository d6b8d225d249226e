/*
 * Channel base whose samples are IConvertible values and which also records the CAN peripheral it
 * belongs to, notifying listeners when that peripheral changes.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;

namespace Almeto.Wpf.Graph
{
    public abstract class CanalCanBase<T> : GenericCanal<T>, ICanalCan where T : IConvertible
    {
        #region Fields

        private PerifericoCan _periferico;

        #endregion
        
        protected CanalCanBase()
        {
        }

        #region Public properties

        public PerifericoCan Periferico
        {
            get
            {
                return _periferico;
            }
            set
            {
                // Skips notification when the same peripheral is assigned again.
                if (_periferico == value)
                    return;

                _periferico = value;
                RaisePropertyChanged(() => Periferico);
            }
        }

        #endregion
    }
}
