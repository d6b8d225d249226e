using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Almeto.Mvvm
{
    /// <summary>Stores a property's new value and raises its change through the owner's callback.</summary>
    public class PropertyNotifier
    {
        private readonly Action<PropertyChangedEventArgs> _raisePropertyChanged;

        public PropertyNotifier(Action<string> raisePropertyChanged)
            : this((PropertyChangedEventArgs e) => raisePropertyChanged(e.PropertyName))
        {
        }

        public PropertyNotifier(Action<PropertyChangedEventArgs> raisePropertyChanged)
        {
            _raisePropertyChanged = raisePropertyChanged;
        }

        /// <summary>
        /// When value differs from field: calls onChanging(old, new), stores it, raises the change,
        /// then calls onChanged(old, new). Returns whether it changed.
        /// </summary>
        public bool SetAndRaiseIfNecessary<T>(ref T field, T value, Action<T, T> onChanged = null,
            Action<T, T> onChanging = null, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            var oldValue = field;
            if (onChanging != null)
                onChanging(oldValue, value);

            field = value;
            _raisePropertyChanged(new PropertyChangedEventArgs(propertyName));

            if (onChanged != null)
                onChanged(oldValue, value);
            return true;
        }
    }
}
