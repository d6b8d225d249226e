/*
 * Adds a model object of type T to the confirmation popup, so a dialog can carry the value being
 * edited or chosen. Assigning the object runs a change hook and raises change notification, but
 * only when the value actually differs. When DefaultOnCancel is true, which is the default in both
 * constructors, any cancel, including a plain window close, resets the object to default(T). The
 * caller therefore sees no model after a cancel.
 */
using System;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.ViewModel;


namespace ALMETO.Infrastructure.InteractionRequests
{
  public class ModelConfirmationPopupWindowNotification<T> : ConfirmationPopupWindowNotication
  {
    private T _modelObject;

    public ModelConfirmationPopupWindowNotification()
      : base()
    {
      this.DefaultOnCancel = true;
    }

    public ModelConfirmationPopupWindowNotification( T modelObject ) 
      : base ()
    {
      this.ModelObject = modelObject;
      this.DefaultOnCancel = true;
    }

    #region ModelObject Property

    public T ModelObject 
    { 
      get
      {
        return _modelObject;
      }

      set 
      {
        // Treats two nulls as equal and otherwise uses T's Equals. Reassigning an equal value
        // raises no notification.
        if ( ( _modelObject == null && value == null ) || ( _modelObject != null && _modelObject.Equals( value ) ) )
        {
          return;
        }

        T oldValue = _modelObject;
        _modelObject = value;
        // The hook runs before PropertyChanged, so subclasses update their state before bindings
        // read ModelObject.
        this.OnModelObjectChanged( oldValue, _modelObject );
        RaisePropertyChanged( () => ModelObject );
      }
    }

    protected virtual void OnModelObjectChanged( T oldValue, T newValue )
    { 
    }

    #endregion // ModelObject Property

    #region DefaultOnCancel Property

    public bool DefaultOnCancel { get; set; }

    protected override void OnCancel()
    {
      // Result becomes Cancel first. Clearing the model then raises its own change notification.
      base.OnCancel();

      if ( this.DefaultOnCancel )
      {
        this.ModelObject = default(T);
      }
    }

    #endregion // DefaultOnCancel Property

  }
}
