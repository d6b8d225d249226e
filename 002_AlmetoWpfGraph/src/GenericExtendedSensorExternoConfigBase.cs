/*
 * Base for sensor configs that turn a signed raw reading into a T. Subclasses supply
 * GenericConvertValue, and both the untyped ConvertValue and Compare go through it. Subclasses
 * raise InvalidateNeeded when their conversion changes, and raise PropertyChanged through the
 * shared PropertyNotifier.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Almeto.Mvvm;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// Base of the extended configs: converts a signed raw reading to a T, and orders readings by
    /// their converted values.
    /// </summary>
    public abstract class GenericExtendedSensorExternoConfigBase<T> : IExtendedSensorExternoConfig, INotifyPropertyChanged
    {
        protected PropertyNotifier PropertyNotifier;

        private string _name;

        protected GenericExtendedSensorExternoConfigBase(string name, string unidade)
        {
            this.PropertyNotifier = new PropertyNotifier(this.RaisePropertyChanged);
            // The constructor writes the field directly, so no PropertyChanged is raised for the
            // initial name.
            this._name = name;
            this.Unidade = unidade;
        }

        public string Name
        {
            get { return this._name; }
            protected set { this.PropertyNotifier.SetAndRaiseIfNecessary(ref this._name, value); }
        }

        public string Unidade { get; private set; }

        public event EventHandler InvalidateNeeded;

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract T GenericConvertValue(short value);

        public object ConvertValue(short value)
        {
            return GenericConvertValue(value);
        }

        public int Compare(short arg0, short arg1)
        {
            // Readings are ordered by their converted values, not their raw values. With a falling
            // conversion, raw 10 sorts after raw 20.
            return Comparer<T>.Default.Compare(GenericConvertValue(arg0), GenericConvertValue(arg1));
        }

        protected void RaiseInvalidateNeeded()
        {
            this.InvalidateNeeded?.Invoke(this, EventArgs.Empty);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
