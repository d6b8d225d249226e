/*
 * Gives subclasses a PropertyNotifier wired to this object's PropertyChanged event, so a setter
 * can store a value and notify in one call.
 */
using System.ComponentModel;

namespace Almeto.Mvvm
{
    /// <summary>INotifyPropertyChanged base whose subclasses set properties through PropertyNotifier.</summary>
    public abstract class PropertyNotificationObject : INotifyPropertyChanged
    {
        protected PropertyNotificationObject()
        {
            PropertyNotifier = new PropertyNotifier(RaisePropertyChanged);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected PropertyNotifier PropertyNotifier { get; private set; }

        private void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is copied first, so an unsubscribe between the check and the call cannot
            // make it null.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
