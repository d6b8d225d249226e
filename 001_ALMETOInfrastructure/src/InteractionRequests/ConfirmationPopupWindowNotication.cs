/*
 * Wraps a popup notification with Ok and Cancel commands and records which one closed it in
 * Result, which starts as None. Ok and Cancel each ask their Can method, run the overridable OnOk
 * or OnCancel hook to set Result, then close the host window with a flag raised. When the host
 * window closes, OnHostWindowClose reads those flags, so any other close, such as Escape or the
 * title bar, is also reported as a cancel. ShouldInitialize lets a popup action skip a
 * notification that already has an answer.
 */
using System;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.ViewModel;


namespace ALMETO.Infrastructure.InteractionRequests
{
  public class ConfirmationPopupWindowNotication : PopupWindowNotification, IPopupInitializationAware
  {
    /// <summary>
    /// Set only while Ok or Cancel is inside CloseWindow, so that a Closed event raised during that
    /// call is known to come from a command.
    /// </summary>
    private bool _isClosingOnOk;
    private bool _isClosingOnCancel;

    public enum ResultOptions
    {
      None = 0,
      Ok,
      Cancel
    }

    public ConfirmationPopupWindowNotication() 
      : base ()
    {
      this.OkCommand = new DelegateCommand( this.Ok, this.CanOk );
      this.CancelCommand = new DelegateCommand( this.Cancel, this.CanCancel );
      this.Result = ResultOptions.None;
    }

    #region Result property

    /// <summary>
    /// Holds None until the popup is answered. Subclasses may set it through OnOk and OnCancel.
    /// </summary>
    public ResultOptions Result { get; protected set; }

    #endregion // Result property

    #region OkCommand Property

    public DelegateCommand OkCommand { get; private set; }

    protected virtual bool CanOk()
    {
      return true;
    }

    /// <summary>
    /// OnOk runs before the window closes, so Result is already Ok when closing handlers and
    /// callbacks read it.
    /// </summary>
    protected void Ok()
    {
      if ( this.CanOk() )
      {
        this.OnOk();
        _isClosingOnOk = true;
        this.CloseWindow();
        // The flag is reset after the call returns, so a later close of the same window is again
        // treated as a plain close.
        _isClosingOnOk = false;
      }
    }

    protected virtual void OnOk()
    {
      this.Result = ResultOptions.Ok;
    }

    /// <summary>
    /// Call this when a subclass's CanOk result changes, so bound buttons query the command again.
    /// </summary>
    protected void RaiseCanOkChanged()
    {
      this.OkCommand.RaiseCanExecuteChanged();
    }

    #endregion // OkCommand Property

    #region CancelCommand Property

    public DelegateCommand CancelCommand { get; private set; }

    protected virtual bool CanCancel()
    {
      return true;
    }

    protected void Cancel()
    {
      if ( this.CanCancel() )
      {
        this.OnCancel();
        _isClosingOnCancel = true;
        // With the flag raised, OnHostWindowClose does not run OnCancel a second time for this
        // close.
        this.CloseWindow();
        _isClosingOnCancel = false;
      }
    }

    protected virtual void OnCancel()
    {
      this.Result = ResultOptions.Cancel;
    }

    protected void RaiseCanCancelChanged()
    {
      this.CancelCommand.RaiseCanExecuteChanged();
    }

    #endregion // CancelCommand Property

    #region HostWindow event handling

    /// <summary>
    /// Subscribes only when a window is present. The handler removes itself on close, so each host
    /// window is watched once.
    /// </summary>
    protected override void OnHostWindowSet()
    {
      base.OnHostWindowSet();

      if ( this.HostWindow != null )
      {
        this.HostWindow.Closed += OnHostWindowClose;
      }
    }

    protected override bool CanCloseWindow()
    {
      // The window can be closed by other means only when cancelling is currently allowed, because
      // such a close is turned into a cancel.
      return base.CanCloseWindow() && this.CanCancel();
    }

    private void OnHostWindowClose( object sender, EventArgs e )
    {
      this.HostWindow.Closed -= OnHostWindowClose;

      // A close that came from neither command, for example Escape in PopupWindowAction, is
      // treated as Cancel.
      if ( !_isClosingOnOk && !_isClosingOnCancel )
      {
        this.OnCancel();
      }
    }

    #endregion // HostWindow event handling

    #region IPopupInitializationAware implementation

    public virtual bool ShouldInitialize( bool isModal )
    {
      // True only while Result is None. After an Ok or Cancel, reusing the same object makes
      // PopupWindowAction return without opening a window.
      return this.Result == ResultOptions.None;
    }

    public virtual void OnInitialized()
    {
    }

    public virtual void OnFinished()
    {
    }

    #endregion // IPopupInitializationAware implementation

  }
}
