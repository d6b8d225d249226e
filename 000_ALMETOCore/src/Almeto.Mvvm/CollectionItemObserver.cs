using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Almeto.Mvvm
{
    /// <summary>
    /// Keeps one observer, made by ObserverFactory, for each item in the collection: for the items
    /// present when the factory is set and for each one added; an item's observer is disposed when
    /// the item leaves.
    /// </summary>
    public class CollectionItemObserver<TCollection, TItem>
        where TCollection : INotifyCollectionChanged, IEnumerable<TItem>
    {
        private readonly TCollection _collection;
        private readonly DelegateCollectionObserver _collectionObserver;
        private readonly List<KeyValuePair<TItem, IDisposable>> _observers = new List<KeyValuePair<TItem, IDisposable>>();
        private Func<TItem, IDisposable> _observerFactory;

        public CollectionItemObserver(TCollection collection)
        {
            _collection = collection;
            _collectionObserver = new DelegateCollectionObserver(collection)
            {
                OnAddAction = (items, index) => Observe(items.Cast<TItem>()),
                OnRemoveAction = (items, index) => Drop(items.Cast<TItem>()),
                OnReplaceAction = (oldItems, newItems, index) =>
                {
                    Drop(oldItems.Cast<TItem>());
                    Observe(newItems.Cast<TItem>());
                },
                OnResetAction = ObserveAll
            };
        }

        /// <summary>Setting it replaces the observers of all current items.</summary>
        public Func<TItem, IDisposable> ObserverFactory
        {
            get { return _observerFactory; }
            set
            {
                _observerFactory = value;
                ObserveAll();
            }
        }

        private void ObserveAll()
        {
            Drop(_observers.Select(n => n.Key).ToList());
            Observe(_collection);
        }

        private void Observe(IEnumerable<TItem> items)
        {
            foreach (var item in items)
                _observers.Add(new KeyValuePair<TItem, IDisposable>(item, _observerFactory(item)));
        }

        private void Drop(IEnumerable<TItem> items)
        {
            foreach (var item in items)
            {
                var index = _observers.FindIndex(n => EqualityComparer<TItem>.Default.Equals(n.Key, item));
                _observers[index].Value.Dispose();
                _observers.RemoveAt(index);
            }
        }
    }
}
