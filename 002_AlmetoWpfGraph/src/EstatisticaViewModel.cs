using Almeto.Mvvm;
using System.Collections;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// Base class for a statistic that recomputes its Value whenever the observed channel's data
    /// changes in any way.
    /// </summary>
    public abstract class EstatisticaViewModel : PropertyNotificationObject
    {
        private DelegateCollectionObserver _collectionObserver;

        protected abstract object Calculate();

        #region IsFixed

        private bool _isFixed;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is fixed.
        /// Default: false
        /// </summary>
        /// <value><c>true</c> if this instance is fixed; otherwise, <c>false</c>.</value>
        public bool IsFixed
        {
            get
            {
                return this._isFixed;
            }
            set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _isFixed, value);
            }
        }
        #endregion

        #region IsVisible

        private bool _isVisible = true;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible
        {
            get
            {
                return this._isVisible;
            }
            set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _isVisible, value);
            }
        }
        #endregion

        #region Canal

        private ICanal _canal;

        public ICanal Canal
        {
            get
            {
                return this._canal;
            }
            set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _canal, value, OnCanalChanged);
            }
        }

        /// <summary>
        /// Replaces the observer with one on the new channel, then recomputes right away so Value
        /// matches the new data. The old channel is no longer observed.
        /// </summary>
        protected virtual void OnCanalChanged(ICanal oldCanal, ICanal newCanal)
        {
            this._collectionObserver?.Dispose();

            this._collectionObserver = new DelegateCollectionObserver(newCanal)
            {
                OnAddAction = OnDataAdded,
                OnMoveAction = OnDataMoved,
                OnRemoveAction = OnDataRemoved,
                OnReplaceAction = OnDataReplaced,
                OnResetAction = OnDataReset
            };

            this.RefreshValue();

        }
        #endregion


        #region OnDataEvents

        /// <summary>
        /// Any change, including a single appended point, triggers a full recalculation.
        /// </summary>
        protected virtual void OnDataAdded(IList added, int index)
        {

            this.RefreshValue();
        }




        protected virtual void OnDataRemoved(IList removed, int index)
        {
            RefreshValue();
        }


        protected virtual void OnDataMoved(IList added, int oldStartIndex, int newStartIndex)
        {
            this.RefreshValue();
        }


        protected virtual void OnDataReplaced(IList oldItems, IList newItems, int startIndex)
        {
            this.RefreshValue();
        }


        protected virtual void OnDataReset()
        {
            this.RefreshValue();
        }
        #endregion

        #region Value

        private object _value;

        public object Value
        {
            get
            {
                return this._value;
            }
            protected set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _value, value);
            }
        }

        protected void RefreshValue()
        {
            Value = Calculate();
        }


        #endregion


    }
}
