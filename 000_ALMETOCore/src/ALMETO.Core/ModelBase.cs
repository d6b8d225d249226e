using System;
using System.Collections;
using System.ComponentModel;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.ViewModel;
using ValidationHelpers;

namespace ALMETO.Core
{
    /// <summary>
    /// Base of the models: change notification that subclasses can follow through OnPropertyChanged,
    /// and validation errors kept per property.
    /// </summary>
    [Serializable]
    public abstract class ModelBase : NotificationObject, INotifyDataErrorInfo
    {
        protected ModelBase()
        {
            ErrorsContainer = new ErrorsContainer<ValidationError>(n => OnErrorsChanged(new DataErrorsChangedEventArgs(n)));
        }

        [field: NonSerialized]
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected ErrorsContainer<ValidationError> ErrorsContainer { get; private set; }

        public bool HasErrors
        {
            get { return ErrorsContainer.HasErrors; }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            return ErrorsContainer.GetErrors(propertyName);
        }

        protected override void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>Every change notification of the model passes here.</summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }

        protected virtual void OnErrorsChanged(DataErrorsChangedEventArgs e)
        {
            ErrorsChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Outside the limits gives an error of the given level; above maxValue - warningThreshold
        /// gives a warning; otherwise null.
        /// </summary>
        protected RangeValidationError GetRangeValidationError(decimal value, decimal minValue, decimal maxValue, decimal warningThreshold, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            if (value < minValue || value > maxValue)
                return new RangeValidationError(value, minValue, maxValue, errorLevel);
            if (value > maxValue - warningThreshold)
                return new RangeValidationError(value, minValue, maxValue, ErrorLevel.Warning);
            return null;
        }

        /// <summary>Replaces the property's errors with the range check of value.</summary>
        protected void ValidateRange<T>(Expression<Func<T>> propertyExpression, decimal value, decimal minValue, decimal maxValue, decimal warningThreshold, ErrorLevel errorLevel)
        {
            ErrorsContainer.ClearErrors(propertyExpression);
            var error = GetRangeValidationError(value, minValue, maxValue, warningThreshold, errorLevel);
            if (error != null)
                ErrorsContainer.SetErrors(propertyExpression, new[] { error });
        }
    }
}
