using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace ALMETO.Infrastructure.InteractionRequests
{
    /// <summary>
    /// Opens a Window for each Prism interaction request, using the request context as content and
    /// DataContext, and runs the request callback when the window closes.
    /// </summary>
    public class CustomPopupWindowAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(CustomPopupWindowAction), new PropertyMetadata(null));
        public static readonly DependencyProperty IsModalProperty = DependencyProperty.Register("IsModal", typeof(bool), typeof(CustomPopupWindowAction), new PropertyMetadata(false));
        public static readonly DependencyProperty CancelOnEscProperty = DependencyProperty.Register("CancelOnEsc", typeof(bool), typeof(CustomPopupWindowAction), new PropertyMetadata(true));
        public static readonly DependencyProperty CenterOverAssociatedObjectProperty = DependencyProperty.Register("CenterOverAssociatedObject", typeof(bool), typeof(CustomPopupWindowAction), new PropertyMetadata(false));
        public static readonly DependencyProperty WindowStyleProperty = DependencyProperty.Register("WindowStyle", typeof(Style), typeof(CustomPopupWindowAction));

        /// <summary>
        /// Gets or sets the data template to use for the popup window
        /// content.
        /// </summary>
        /// <value>A data template for the non-chrome content of the popup window.
        /// </value>
        /// <remarks>
        /// The value in the <see cref="InteractionRequestedEventArgs.Context"/> 
        /// property is used as the content and the <see cref="FrameworkElement.DataContext"/>
        /// of the popup window.
        /// </remarks>
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether to display the window modally.
        /// </summary>
        /// <value>A boolean indicating whether to display the window modally.</value>
        public bool IsModal
        {
            get { return (bool)GetValue(IsModalProperty); }
            set { SetValue(IsModalProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether to cancel the window when the escape key is
        /// pressed.
        /// </summary>
        /// <value>A boolean indicating whether to cancel the window on ESC.</value>
        public bool CancelOnEsc
        {
            get { return (bool)GetValue(CancelOnEscProperty); }
            set { SetValue(CancelOnEscProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether to center over the associated object or not. If this is
        /// false the Window is centered over it's parent Window.
        /// </summary>
        /// <value>A boolean indicating whether to center the popup over the position
        /// of the associated object.
        /// </value>
        public bool CenterOverAssociatedObject
        {
            get { return (bool)GetValue(CenterOverAssociatedObjectProperty); }
            set { SetValue(CenterOverAssociatedObjectProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style the underlaying wrapper window should use.
        /// </summary>
        /// <value>A style whose TargetType is set to type <see cref="Window"/>.</value>
        public Style WindowStyle
        {
            get { return (Style)GetValue(WindowStyleProperty); }
            set { SetValue(WindowStyleProperty, value); }
        }

		/// <summary>
        /// Displays a window when the action is invoked.
        /// </summary>
        /// <param name="parameter">The parameter to the action. If the action does not require a parameter, the parameter may be set to a null reference.</param>
        protected override void Invoke(object parameter)
        {
            // Any parameter that is not an interaction request is ignored.
            var args = parameter as InteractionRequestedEventArgs;
            if (args == null)
            {
                return;
            }

            var initalizationAware = args.Context as IPopupInitializationAware;
            if (initalizationAware != null)
            {
                // The context can stop the popup from opening, in which case the callback is never
                // invoked.
                if (!initalizationAware.ShouldInitialize(this.IsModal))
                {
                    return;
                }
            }

            Window wrapperWindow = this.GetWindow(args.Context);

            Action callback = args.Callback;

            if (CancelOnEsc)
            {
                // The handler is declared first and then assigned, so the lambda can unsubscribe
                // itself.
                KeyEventHandler keyDownHandler = null;
                keyDownHandler = (s, e) =>
                {
                    if (e.Key == Key.Escape)
                    {
                        var w = ((Window)s);
                        w.KeyDown -= keyDownHandler;
                        // Closing with Escape goes through the same Closed path, so the callback
                        // still runs.
                        w.Close();
                    }
                };
                wrapperWindow.KeyDown += keyDownHandler;
            }

            EventHandler closedHandler = null;
            closedHandler = (o, e) =>
            {
                // The handler detaches itself and clears Content, so the closed window no longer
                // holds the notification.
                wrapperWindow.Closed -= closedHandler;
                wrapperWindow.Content = null;

                if (initalizationAware != null)
                {
                    initalizationAware.OnFinished();
                }

                // Runs on every close, whatever the outcome, and after OnFinished.
                callback();
            };
            wrapperWindow.Closed += closedHandler;


            System.ComponentModel.CancelEventHandler closingHandler = null;
            closingHandler = (o, e) =>
                                 {
                                     wrapperWindow.Closing -= closingHandler;
                                     // A non-modal popup drops its owner before closing.
                                     if (!this.IsModal)
                                     {
                                         wrapperWindow.Owner = null;
                                     }
                                 };
            wrapperWindow.Closing += closingHandler;

            if (this.CenterOverAssociatedObject)
            {
                // Centering happens on size changes, because the window's ActualWidth and
                // ActualHeight are known only after layout; until then, CenterScreen decides the
                // first position.
                SizeChangedEventHandler sizeChangedHandler = (o, e) =>
                                                                 {
                                                                     var parentWindow =
                                                                         Window.GetWindow(
                                                                             this.AssociatedObject);
                                                                     if (parentWindow != null)
                                                                     {
                                                                         // Top-left of the parent window in screen
                                                                         // coordinates. With a parent 800 wide at X 100 and a
                                                                         // popup 200 wide, Left becomes 100 + 300 = 400.
                                                                         Point parentRelativeToScreen =
                                                                             parentWindow.PointToScreen(new Point(0,
                                                                                                                  0));

                                                                         wrapperWindow.Top =
                                                                             parentRelativeToScreen.Y +
                                                                             (parentWindow.ActualHeight -
                                                                              wrapperWindow.ActualHeight)/2;
                                                                         wrapperWindow.Left =
                                                                             parentRelativeToScreen.X +
                                                                             (parentWindow.ActualWidth -
                                                                              wrapperWindow.ActualWidth)/2;
                                                                     }
                                                                 };
                wrapperWindow.SizeChanged += sizeChangedHandler;
                wrapperWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // OnInitialized runs after all handlers are attached, just before the window is shown.
            if (initalizationAware != null)
            {
                initalizationAware.OnInitialized();
            }

            if (this.IsModal)
            {
                // ShowDialog blocks until the window closes; Show returns at once.
                wrapperWindow.ShowDialog();
            }
            else
            {
                wrapperWindow.Show();
            }
        }

        private Window GetWindow(Notification notification)
        {
            Window wrapperWindow = new Window
            {
                DataContext = notification,
                ContentTemplate = this.ContentTemplate,
                Content = notification
            };

            if (this.WindowStyle != null)
            {
                wrapperWindow.Style = this.WindowStyle;
            }

            // Lets the context close its own host window.
            var windowActionAware = notification as IPopupWindowActionAware;
            if (windowActionAware != null)
            {
                windowActionAware.HostWindow = wrapperWindow;
                windowActionAware.HostNotification = notification;
            }

            Window parentWindow = this.FindParentWindow();

            // The owner may be null when the associated object has no Window among its visual
            // ancestors; the window is then shown without an owner.
            wrapperWindow.Owner = parentWindow;

            return wrapperWindow;
        }

        private Window FindParentWindow()
        {
            return FindParentWindow(this.AssociatedObject);
        }

        /// <summary>
        /// Walks visual parents starting with d itself and returns the first Window found, or null.
        /// </summary>
        private static Window FindParentWindow(DependencyObject d)
        {
            DependencyObject parent = d;

            while (parent != null)
            {
                Window parentWindow = parent as Window;
                if (parentWindow != null)
                {
                    return parentWindow;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }
    }
}
