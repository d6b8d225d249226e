/*
 * Subscribes to a collection's CollectionChanged in the constructor and passes each change, with
 * its items and indexes, to the action set for that kind of change. Actions left null are skipped,
 * so a caller sets only the ones it needs. Dispose removes the subscription, and a null collection
 * gives an observer that never fires.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Almeto.Mvvm
{
    /// <summary>Dispatches a collection's changes to one action per kind of change; the collection may be null.</summary>
    public class DelegateCollectionObserver : IDisposable
    {
        /// <summary>
        /// Kept so that Dispose unsubscribes from the same object the constructor subscribed to.
        /// </summary>
        private readonly INotifyCollectionChanged _collection;

        public DelegateCollectionObserver(INotifyCollectionChanged collection)
        {
            _collection = collection;
            if (_collection != null)
                _collection.CollectionChanged += OnCollectionChanged;
        }

        /// <summary>(newItems, newStartingIndex)</summary>
        public Action<IList, int> OnAddAction { get; set; }

        /// <summary>(movedItems, oldStartingIndex, newStartingIndex)</summary>
        public Action<IList, int, int> OnMoveAction { get; set; }

        /// <summary>(oldItems, oldStartingIndex)</summary>
        public Action<IList, int> OnRemoveAction { get; set; }

        /// <summary>(oldItems, newItems, startingIndex)</summary>
        public Action<IList, IList, int> OnReplaceAction { get; set; }

        public Action OnResetAction { get; set; }

        /// <summary>The observed collection, or null.</summary>
        public INotifyCollectionChanged GetCollectionOrDefault()
        {
            return _collection;
        }

        /// <summary>Stops observing the collection.</summary>
        public void Dispose()
        {
            if (_collection != null)
                _collection.CollectionChanged -= OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (OnAddAction != null)
                        OnAddAction(e.NewItems, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    if (OnMoveAction != null)
                        OnMoveAction(e.NewItems, e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (OnRemoveAction != null)
                        OnRemoveAction(e.OldItems, e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Only NewStartingIndex is passed. For a replace, it is the position of the
                    // items being replaced.
                    if (OnReplaceAction != null)
                        OnReplaceAction(e.OldItems, e.NewItems, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    if (OnResetAction != null)
                        OnResetAction();
                    break;
            }
        }
    }
}
