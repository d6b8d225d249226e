using System;
using System.Runtime.CompilerServices;
using Almeto.Mvvm;
using Microsoft.Practices.Prism.ViewModel;

namespace ALMETO.Infrastructure.ViewModels
{
    /// <summary>
    /// View model that wraps one model object.
    /// </summary>
    public class ModelViewModel<T> : NotificationObject
    {
        private readonly PropertyNotifier _propertyNotifier;

        public ModelViewModel(T modelObject)
        {
            ModelObject = modelObject;
            _propertyNotifier = new PropertyNotifier(RaisePropertyChanged);
        }

        public T ModelObject { get; private set; }

        /// <summary>
        /// Stores value and raises the change of the calling property only when it differs, then
        /// calls onChanged with the old and the new value.
        /// </summary>
        protected bool SetAndRaiseIfNecessary<TValue>(ref TValue field, TValue value, Action<TValue, TValue> onChanged = null,
            [CallerMemberName] string propertyName = null)
        {
            return _propertyNotifier.SetAndRaiseIfNecessary(ref field, value, onChanged, null, propertyName);
        }
    }
}
