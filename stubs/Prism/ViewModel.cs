// Stand-in for Prism 4 (Microsoft.Practices.Prism.ViewModel): only the members this project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Microsoft.Practices.Prism.ViewModel
{
    /// <summary>Base class that raises PropertyChanged by name or by property expression.</summary>
    [Serializable]
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(PropertySupport.ExtractPropertyName(propertyExpression));
        }
    }

    public static class PropertySupport
    {
        /// <summary>The name of the property that a lambda such as () => Prop reads.</summary>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            var body = propertyExpression.Body as MemberExpression;
            // This stub accepts a static property and returns its name. Prism's PropertySupport
            // throws ArgumentException when the property is static.
            if (body == null || !(body.Member is PropertyInfo))
                throw new ArgumentException("The expression does not read a property.", nameof(propertyExpression));
            return body.Member.Name;
        }
    }

    /// <summary>Keeps a list of errors per property and calls back whenever a property's errors change.</summary>
    [Serializable]
    public class ErrorsContainer<T>
    {
        private static readonly T[] NoErrors = new T[0];
        private readonly Action<string> raiseErrorsChanged;
        private readonly Dictionary<string, List<T>> validationResults = new Dictionary<string, List<T>>();

        public ErrorsContainer(Action<string> raiseErrorsChanged)
        {
            if (raiseErrorsChanged == null)
                throw new ArgumentNullException(nameof(raiseErrorsChanged));
            this.raiseErrorsChanged = raiseErrorsChanged;
        }

        public bool HasErrors
        {
            get { return validationResults.Count != 0; }
        }

        public IEnumerable<T> GetErrors(string propertyName)
        {
            List<T> errors;
            return validationResults.TryGetValue(propertyName ?? string.Empty, out errors) ? errors.ToArray() : NoErrors;
        }

        public void ClearErrors<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            ClearErrors(PropertySupport.ExtractPropertyName(propertyExpression));
        }

        public void ClearErrors(string propertyName)
        {
            SetErrors(propertyName, NoErrors);
        }

        public void SetErrors<TProperty>(Expression<Func<TProperty>> propertyExpression, IEnumerable<T> propertyErrors)
        {
            SetErrors(PropertySupport.ExtractPropertyName(propertyExpression), propertyErrors);
        }

        /// <summary>Replaces the property's errors; an empty list removes them. Calls back only on a change.</summary>
        public void SetErrors(string propertyName, IEnumerable<T> newValidationResults)
        {
            var key = propertyName ?? string.Empty;
            var newErrors = newValidationResults == null ? new List<T>() : newValidationResults.ToList();
            var hadErrors = validationResults.ContainsKey(key);
            if (newErrors.Count == 0)
            {
                if (hadErrors)
                {
                    validationResults.Remove(key);
                    raiseErrorsChanged(propertyName);
                }
                return;
            }
            validationResults[key] = newErrors;
            raiseErrorsChanged(propertyName);
        }
    }
}
