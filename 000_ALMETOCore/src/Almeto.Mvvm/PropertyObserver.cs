using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Almeto.Mvvm
{
    /// <summary>Calls a handler with the source whenever a registered property of it changes.</summary>
    public class PropertyObserver<T> : IDisposable where T : class, INotifyPropertyChanged
    {
        private readonly T _source;
        private readonly Dictionary<string, Action<T>> _handlers = new Dictionary<string, Action<T>>();

        public PropertyObserver(T source)
        {
            _source = source;
            _source.PropertyChanged += OnSourcePropertyChanged;
        }

        /// <summary>Calls handler when the property read by the expression changes; returns this.</summary>
        public PropertyObserver<T> RegisterHandler(Expression<Func<T, object>> property, Action<T> handler)
        {
            var body = property.Body is UnaryExpression ? ((UnaryExpression)property.Body).Operand : property.Body;
            _handlers[((MemberExpression)body).Member.Name] = handler;
            return this;
        }

        /// <summary>Stops observing the source.</summary>
        public void Dispose()
        {
            _source.PropertyChanged -= OnSourcePropertyChanged;
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null or empty name means every property changed.
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                foreach (var handler in new List<Action<T>>(_handlers.Values))
                    handler(_source);
                return;
            }

            Action<T> propertyHandler;
            if (_handlers.TryGetValue(e.PropertyName, out propertyHandler))
                propertyHandler(_source);
        }
    }
}
