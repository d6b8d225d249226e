/*
 * Presents an injection time (Tempo) through IOperable in one of three view modes: Time, DutyCycle
 * and Window. DutyCycle and Window are used only while RotationForDutyCicle has a value. Value
 * reads and writes Tempo directly or converts through the base class's percentage and window
 * helpers, and Maximo follows the mode. Changes to the mode, the rotation, Tempo, DeadTime,
 * PorcentagemCorrecaoMax or Pulsos revalidate Tempo and raise Value changes where the shown value
 * can differ. Errors on Tempo are copied to Value, so a control bound to Value shows them.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Practices.Prism.ViewModel;
using MVVMHelpers;
using ValidationHelpers;
using ErrorLevel = ValidationHelpers.ErrorLevel;

using ALMETO.Core;


namespace ALMETO.Infrastructure.Models
{
  [Serializable]
  public class OperableTempoInjecao : TempoInjecao, IOperable, IEquatable<OperableTempoInjecao>
  {
    /// <summary>
    /// Selects how Value is shown and parsed. It has no effect on Value while RotationForDutyCicle
    /// is null.
    /// </summary>
    private TempoInjecaoViewModeOptions _viewMode;
    /// <summary>
    /// Null means no rotation is known. Value then always equals Tempo, whatever the view mode.
    /// </summary>
    private ushort? _rotationForDutyCicle;
    /// <summary>
    /// Defaults to true. When false, the duty-cycle percentage is not checked in ValidateTempo.
    /// </summary>
    private bool _validatePorcentagem = true;

    public OperableTempoInjecao( decimal tempoInjecao )
      : base( tempoInjecao )
    {
    }

    public OperableTempoInjecao()
    {
    }

    #region Operable properties

    [DerivedField]
    public TempoInjecaoViewModeOptions ViewMode
    {
      get
      {
        return _viewMode;
      }

      set
      {
        if ( _viewMode == value )
        {
          return;
        }

        _viewMode = value;
        RaisePropertyChanged( () => ViewMode );
        // Switching mode changes what Value means, so Value is raised even though Tempo is
        // unchanged.
        RaisePropertyChanged( () => Value );
      }
    }

    [DerivedField]
    public ushort? RotationForDutyCicle
    {
      get
      {
        return _rotationForDutyCicle;
      }

      set
      {
        if ( _rotationForDutyCicle == value )
        {
          return;
        }

        _rotationForDutyCicle = value;
        // The percentage check depends on the rotation, so errors are rebuilt before notification.
        ValidateTempo( this.Tempo );

        RaisePropertyChanged( () => RotationForDutyCicle );

        // In Time mode Value equals Tempo, which a rotation change does not touch, so no Value
        // notification is needed.
        if ( this.ViewMode != TempoInjecaoViewModeOptions.Time )
        {
          RaisePropertyChanged( () => Value );
        }
      }
    }

    [DerivedField]
    public bool ValidatePorcentagem
    {
      get
      {
        return _validatePorcentagem;
      }

      set
      {

        if ( _validatePorcentagem == value )
        {
          return;
        }

        _validatePorcentagem = value;
        // Turning the check off removes a percentage error right away, and turning it on can add
        // one.
        ValidateTempo( this.Tempo );
        RaisePropertyChanged( () => ValidatePorcentagem );
      }
    }

    public decimal Value
    {
      get
      {
        return GetOperableValue();
      }

      set
      {
        SetOperableValue( value );
      }
    }

    public decimal Step
    {
      get
      {
        return GetOperableStep();
      }
    }

    public decimal MediumStep
    {
      get
      {
        return GetOperableMediumStep();
      }
    }

    public decimal HighStep
    {
      get
      {
        return GetOperableHighStep();
      }
    }

    public decimal Maximo
    {
      get
      {
        return GetOperableMaximo();
      }
    }

    public decimal Minimo
    {
      get
      {
        return GetOperableMinimo();
      }
    }

    #endregion //Operable properties

    protected override void OnPropertyChanged( string propertyName )
    {
      base.OnPropertyChanged( propertyName );
      if ( propertyName == PropertySupport.ExtractPropertyName( () => Tempo ) )
      {
        RaisePropertyChanged( () => Value );
      }

      // A DeadTime change revalidates Tempo. Outside Time mode it also raises Value, because the
      // displayed value there is derived rather than Tempo itself.
      if ( propertyName == PropertySupport.ExtractPropertyName( () => DeadTime ) )
      {
        this.ValidateTempo( this.Tempo );

        if ( this.ViewMode != TempoInjecaoViewModeOptions.Time )
        {
          RaisePropertyChanged( () => Value );
        }
      }

      if ( propertyName == PropertySupport.ExtractPropertyName( () => PorcentagemCorrecaoMax ) )
      {
        this.ValidateTempo( this.Tempo );

        if ( this.ViewMode != TempoInjecaoViewModeOptions.Time )
        {
          RaisePropertyChanged( () => Value );
        }
      }

      if ( propertyName == PropertySupport.ExtractPropertyName( () => Pulsos ) )
      {
        this.ValidateTempo( this.Tempo );

        if ( this.ViewMode != TempoInjecaoViewModeOptions.Time )
        {
          RaisePropertyChanged( () => Value );
        }
      }
    }

    #region ErrorsContainer support

    protected override void ValidateTempo( decimal newValue )
    {
      ErrorsContainer.ClearErrors( () => Tempo );
      // Example: Tempo 70 fails the 0 to 65 range here, so the percentage is not checked and only
      // this error is stored.
      RangeValidationError rangeError = GetRangeValidationError( newValue, minValue: 0, maxValue: 65, warningThreshold: 1 );

      if ( this.RotationForDutyCicle.HasValue && this.ValidatePorcentagem )
      {
        decimal porcentagem = this.GetPercentageRelativeTo( this.RotationForDutyCicle.Value );
        // Only one error is kept, and a time-range error takes precedence over a percentage error.
        if ( rangeError == null )
        {
          rangeError = GetRangeValidationError( porcentagem, minValue: 0, maxValue: 100, warningThreshold: 10 );
        }
      }

      if ( rangeError != null )
      {
        ErrorsContainer.SetErrors( () => Tempo, new Collection<ValidationError>() { rangeError } );
      }
    }

    protected override void OnErrorsChanged(DataErrorsChangedEventArgs e)
    {
      base.OnErrorsChanged(e);

      // Only Tempo errors are mirrored. The resulting change for Value does not match this test,
      // so it does not recurse.
      if (e.PropertyName == PropertySupport.ExtractPropertyName(() => Tempo))
      {
        var errors = ErrorsContainer.GetErrors(e.PropertyName);
        ErrorsContainer.SetErrors(() => Value, errors);
      }
    }

    #endregion //ErrorsContainer support

    protected virtual decimal GetOperableValue()
    {
      // Without a rotation there is nothing to convert against, so Tempo is returned even in
      // DutyCycle or Window mode.
      if ( !this.RotationForDutyCicle.HasValue )
      {
        return this.Tempo;
      }

      switch ( this.ViewMode )
      {
        case TempoInjecaoViewModeOptions.DutyCycle:
          return this.GetPercentageRelativeTo( this.RotationForDutyCicle.Value );

        case TempoInjecaoViewModeOptions.Window:
          return this.GetWindowRelativeTo( this.RotationForDutyCicle.Value );

        default:
          return this.Tempo;
      }
    }

    protected virtual void SetOperableValue( decimal value )
    {
      if ( !this.RotationForDutyCicle.HasValue )
      {
        // Without a rotation the input is taken as Tempo in every mode.
        this.Tempo = value;
        return;
      }

      switch ( this.ViewMode )
      {
        case TempoInjecaoViewModeOptions.Time:
          this.Tempo = value;
          return;

        case TempoInjecaoViewModeOptions.DutyCycle:
          SetTempoFromPorcentageRelativeTo( value, this.RotationForDutyCicle.Value );
          return;

        case TempoInjecaoViewModeOptions.Window:
          SetTempoFromWindowRelativeTo( value, this.RotationForDutyCicle.Value );
          return;

        // An unknown mode with a rotation set ignores the write.
        default:
          return;
      }
    }

    protected virtual decimal GetOperableMaximo()
    {
      switch ( this.ViewMode )
      {
        // Time 65 matches the upper bound in ValidateTempo, and DutyCycle 100 matches the
        // percentage bound. Window has no matching validation.
        case TempoInjecaoViewModeOptions.Time:
          return 65M;

        case TempoInjecaoViewModeOptions.DutyCycle:
          return 100M;

        case TempoInjecaoViewModeOptions.Window:
          return 360M;

        default:
          return 65M;
      }
    }

    protected virtual decimal GetOperableMinimo()
    {
      // Minimum and the three step sizes are the same in every view mode. Only the default branch
      // exists.
      switch ( this.ViewMode )
      {
        default:
          return 0.0M;
      }
    }

    protected virtual decimal GetOperableStep()
    {
      switch ( this.ViewMode )
      {
        default:
          return 0.01M;
      }
    }

    protected virtual decimal GetOperableMediumStep()
    {
      switch ( this.ViewMode )
      {
        default:
          return 0.001M;
      }
    }

    protected virtual decimal GetOperableHighStep()
    {
      switch ( this.ViewMode )
      {
        default:
          return 0.1M;
      }
    }

    #region IEquatable interface implementation

    public bool Equals( OperableTempoInjecao other )
    {
      // Only Tempo is compared. View mode, rotation and validation settings are ignored.
      return other?.Tempo == this.Tempo;
    }

    #endregion //IEquatable interface implementation

  }
}
