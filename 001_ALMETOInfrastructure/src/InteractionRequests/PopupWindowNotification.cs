/*
 * Ties a Prism notification to the window shown for it. Setting HostWindow moves a Closing
 * subscription onto the new window, and each attempt to close asks CanCloseWindow whether to go
 * ahead. CloseWindow passes through the same check, so a subclass that returns false keeps the
 * window open however the close starts.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.ViewModel;

namespace ALMETO.Infrastructure.InteractionRequests
{
    /// <summary>
    /// A notification that knows the window hosting it, so it can close it, or keep it open while
    /// CanCloseWindow is false.
    /// </summary>
    public class PopupWindowNotification : Notification, INotifyPropertyChanged, IPopupWindowActionAware
    {
        private Window _hostWindow;

        public event PropertyChangedEventHandler PropertyChanged;

        public Window HostWindow
        {
            get { return _hostWindow; }
            set
            {
                // Returning early on the same window keeps the handler from being attached twice.
                if (_hostWindow == value)
                    return;
                // Detaching from the old window first means a replaced window no longer consults
                // this notification when it closes.
                if (_hostWindow != null)
                    _hostWindow.Closing -= OnHostWindowClosing;
                _hostWindow = value;
                if (_hostWindow != null)
                    _hostWindow.Closing += OnHostWindowClosing;
                // The subclass hook runs after the new window is wired and before listeners hear
                // of the change.
                OnHostWindowSet();
                RaisePropertyChanged(() => HostWindow);
            }
        }

        public Notification HostNotification { get; set; }

        protected virtual void OnHostWindowSet()
        {
        }

        public void CloseWindow()
        {
            // With no host window this does nothing.
            if (HostWindow != null)
                HostWindow.Close();
        }

        protected virtual bool CanCloseWindow()
        {
            return true;
        }

        private void OnHostWindowClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = !CanCloseWindow();
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertySupport.ExtractPropertyName(propertyExpression)));
        }
    }
}
