/*
 * Trigger action that shows an interaction request's notification in a new WPF Window built from
 * the configured template and style. Invoke gates on IPopupInitializationAware.ShouldInitialize
 * and builds the window through GetWindow. It then wires self-removing handlers for Escape,
 * Closing, Closed and, optionally, centering, calls OnInitialized, and shows the window modally or
 * modelessly. On close it clears the content, calls OnFinished and then the request's callback.
 * Owner lookup walks the visual tree up from the associated element.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;


namespace ALMETO.Infrastructure.InteractionRequests
{
  public class PopupWindowAction : TriggerAction<FrameworkElement>
  {

    #region Public Properties

    public DataTemplate ContentTemplate
    {
      get { return (DataTemplate)GetValue( ContentTemplateProperty ); }
      set { SetValue( ContentTemplateProperty, value ); }
    }

    public bool IsModal
    {
      get { return (bool)GetValue( IsModalProperty ); }
      set { SetValue( IsModalProperty, value ); }
    }

    /// <summary>
    /// Defaults to true. When set, the popup's owner is the nearest Window above the associated
    /// element.
    /// </summary>
    public bool SetOwner
    {
      get { return (bool)GetValue( SetOwnerProperty ); }
      set { SetValue( SetOwnerProperty, value ); }
    }

    /// <summary>
    /// Defaults to true. Escape closes the window, so a confirmation notification records it as
    /// Cancel.
    /// </summary>
    public bool CancelOnEsc
    {
      get { return (bool)GetValue( CancelOnEscProperty ); }
      set { SetValue( CancelOnEscProperty, value ); }
    }

    /// <summary>
    /// Defaults to false. When set, the popup is re-centered over the associated element's window
    /// each time its size changes.
    /// </summary>
    public bool CenterOverAssociatedObject
    {
      get { return (bool)GetValue( CenterOverAssociatedObjectProperty ); }
      set { SetValue( CenterOverAssociatedObjectProperty, value ); }
    }

    public Style WindowStyle
    {
      get { return (Style)GetValue( WindowStyleProperty ); }
      set { SetValue( WindowStyleProperty, value ); }
    }

    #endregion

    #region Overrides

    protected override void Invoke( object parameter )
    {
      InteractionRequestedEventArgs args = parameter as InteractionRequestedEventArgs;

      if ( args == null )
      {
        return;
      }

      IPopupInitializationAware initializationAware = args.Context as IPopupInitializationAware;
      // A notification that says it needs no initialization gets no window, and its callback is
      // not invoked either.
      if ( initializationAware != null && !initializationAware.ShouldInitialize( IsModal ) )
      {
        return;
      }

      Window wrapperWindow = GetWindow( args.Context );

      // The callback is captured once here, so the Closed handler uses it even after the window
      // content is cleared.
      Action callback = args.Callback;

      if ( CancelOnEsc )
      {
        // Assigned null first so the lambda can refer to itself and unsubscribe.
        KeyEventHandler keyDownHandler = null;
        keyDownHandler = ( s, e ) =>
        {
          if ( e.Key == System.Windows.Input.Key.Escape )
          {
            Window window = (Window)s;
            window.KeyDown -= keyDownHandler;
            window.Close();
          }
        };

        wrapperWindow.KeyDown += keyDownHandler;
      }

      EventHandler closedHandler = null;
      closedHandler = ( o, e ) =>
      {
        try
        {
          // Detaching and clearing the content is best effort. Any exception is swallowed so
          // OnFinished and the callback still run.
          wrapperWindow.Closed -= closedHandler;
          wrapperWindow.Content = null;
        }
        catch ( Exception )
        {
        }

        if ( initializationAware != null )
        {
          initializationAware.OnFinished();
        }

        // With IsModal the callback runs before ShowDialog returns. Otherwise it runs later,
        // whenever the window closes.
        callback();
      };

      wrapperWindow.Closed += closedHandler;

      System.ComponentModel.CancelEventHandler closingHandler = null;
      closingHandler = ( o, e ) =>
      {
        wrapperWindow.Closing -= closingHandler;
        if ( !IsModal )
        {
          // For a modeless popup the owner link is dropped while closing. For a modal one it is
          // kept.
          wrapperWindow.Owner = null;
        }
      };
      wrapperWindow.Closing += closingHandler;

      if ( CenterOverAssociatedObject )
      {
        SizeChangedEventHandler sizeChangedHandler = ( o, e ) =>
        {
          // Get the current window, which is associated with the AssociatedObject.
          FrameworkElement currentWindow = Window.GetWindow( this.AssociatedObject );
          // Make sure that it's not null, because the callback might be called after the window was closed.
          if ( currentWindow != null )
          {
            // Example: owner at screen point (100,50), sized 800x600, with a 200x100 popup. Top =
            // 50 + (600-100)/2 = 300 and Left = 100 + (800-200)/2 = 400.
            Point location = currentWindow.PointToScreen( new Point( 0, 0 ) );
            wrapperWindow.Top = location.Y + ( currentWindow.ActualHeight - wrapperWindow.ActualHeight ) / 2;
            wrapperWindow.Left = location.X + ( currentWindow.ActualWidth - wrapperWindow.ActualWidth ) / 2;
          }
        };
        wrapperWindow.SizeChanged += sizeChangedHandler;
        // CenterScreen is only the initial placement. The SizeChanged handler moves the window
        // once its actual size is known.
        wrapperWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
      }

      if ( initializationAware != null )
      {
        // Called after all handlers are attached but before the window is shown.
        initializationAware.OnInitialized();
      }

      if ( IsModal )
      {
        // ShowDialog blocks until the window closes, while Show returns at once.
        wrapperWindow.ShowDialog();
      }
      else
      {
        wrapperWindow.Show();
      }
    }

    private Window GetWindow( Notification notification )
    {
      // The notification is both DataContext and Content, so ContentTemplate renders it and
      // bindings inside resolve against it.
      Window wrapperWindow = new Window()
      {
        DataContext = notification,
        ContentTemplate = this.ContentTemplate,
        Content = notification
      };

      // A null WindowStyle leaves the window's default style untouched.
      if ( this.WindowStyle != null )
      {
        wrapperWindow.Style = this.WindowStyle;
      }

      IPopupWindowActionAware windowActionAwareNotification = notification as IPopupWindowActionAware;
      if ( windowActionAwareNotification != null )
      {
        // Gives the notification its host window so it can close that window itself.
        windowActionAwareNotification.HostWindow = wrapperWindow;
        windowActionAwareNotification.HostNotification = notification;
      }

      if ( this.SetOwner )
      {
        Window parentWindow = this.FindParentWindow();
        // May be null when no Window is found, which leaves the popup without an owner.
        wrapperWindow.Owner = parentWindow;
      }

      return wrapperWindow;
    }

    private Window FindParentWindow()
    {
      return FindParentWindow( this.AssociatedObject );
    }

    private static Window FindParentWindow( DependencyObject d )
    {
      // Starts at the element itself, so a Window as associated object is returned directly.
      // Returns null at the top of the visual tree.
      for ( DependencyObject parent = d; parent != null; parent = VisualTreeHelper.GetParent( parent ) )
      {
        Window window = parent as Window;
        if ( window != null )
        {
          return window;
        }
      }

      return null;
    }

    #endregion

    #region Dependency Properties

    public static readonly DependencyProperty ContentTemplateProperty =
        DependencyProperty.Register( "ContentTemplate", typeof( DataTemplate ), typeof( PopupWindowAction ), new PropertyMetadata( null ) );

    public static readonly DependencyProperty IsModalProperty =
        DependencyProperty.Register( "IsModal", typeof( bool ), typeof( PopupWindowAction ), new PropertyMetadata( false ) );

    public static readonly DependencyProperty SetOwnerProperty =
        DependencyProperty.Register( "SetOwner", typeof( bool ), typeof( PopupWindowAction ), new PropertyMetadata( true ) );

    public static readonly DependencyProperty CancelOnEscProperty =
        DependencyProperty.Register( "CancelOnEsc", typeof( bool ), typeof( PopupWindowAction ), new PropertyMetadata( true ) );

    public static readonly DependencyProperty CenterOverAssociatedObjectProperty =
        DependencyProperty.Register( "CenterOverAssociatedObject", typeof( bool ), typeof( PopupWindowAction ), new PropertyMetadata( false ) );

    /// <summary>
    /// Registered without metadata, so the default is null.
    /// </summary>
    public static readonly DependencyProperty WindowStyleProperty =
        DependencyProperty.Register( "WindowStyle", typeof( Style ), typeof( PopupWindowAction ) );

    #endregion

  }
}
