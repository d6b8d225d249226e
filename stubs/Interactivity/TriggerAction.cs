// Stand-in for System.Windows.Interactivity (Blend SDK): only the members this project calls.
using System.Windows;

namespace System.Windows.Interactivity
{
    /// <summary>An action attached to an element, run by the trigger that hosts it.</summary>
    public abstract class TriggerAction<T> : DependencyObject where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
        }

        public void Detach()
        {
            AssociatedObject = null;
        }

        /// <summary>Called by the hosting trigger when it fires, with the trigger's parameter.</summary>
        public void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }
}
