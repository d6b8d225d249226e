using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Almeto.Mvvm
{
    /// <summary>Reapplies a value to a target property whenever the source changes one of the given properties.</summary>
    public class PropertyBridge
    {
        private readonly ICollection<string> _sourceProperties;
        private readonly Action _apply;

        internal PropertyBridge(INotifyPropertyChanged source, ICollection<string> sourceProperties, Action apply)
        {
            _sourceProperties = sourceProperties;
            _apply = apply;
            source.PropertyChanged += OnSourcePropertyChanged;
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null or empty name means every property changed.
            if (string.IsNullOrEmpty(e.PropertyName) || _sourceProperties.Contains(e.PropertyName))
                _apply();
        }
    }
}
