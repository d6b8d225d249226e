/*
 * Exposes an injection time (Tempo) for editing through IOperable, with the same view modes,
 * validation and change propagation as OperableTempoInjecao. The only difference is the larger
 * medium and high step sizes. Value is Tempo unless a rotation is set, in which case DutyCycle or
 * Window mode converts through the base class helpers. Changes to inputs that affect the derived
 * value revalidate Tempo, and its errors are mirrored onto Value for controls bound to it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Practices.Prism.ViewModel;
using MVVMHelpers;
using ValidationHelpers;
using ErrorLevel = ValidationHelpers.ErrorLevel;

using ALMETO.Core;
using ObjectExtensions;


namespace ALMETO.Infrastructure.Models
{
  [Serializable]
  public class OperableTempoInjecaoMotor : TempoInjecao, IOperable, IEquatable<OperableTempoInjecaoMotor>
  {
    /// <summary>
    /// Chooses the representation of Value. It only matters once RotationForDutyCicle is not null.
    /// </summary>
    private TempoInjecaoViewModeOptions _viewMode;
    /// <summary>
    /// When null, Value reads and writes Tempo directly in every mode.
    /// </summary>
    private ushort? _rotationForDutyCicle;
    /// <summary>
    /// True by default, which adds the 0 to 100 percentage check to ValidateTempo while a rotation
    /// is set.
    /// </summary>
    private bool _validatePorcentagem = true;

    public OperableTempoInjecaoMotor( decimal tempoInjecao )
      : base( tempoInjecao )
    {
    }

    public OperableTempoInjecaoMotor()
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
        // Value is raised because the same Tempo is shown differently after a mode switch.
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
        // Validation runs before the change notification, so bound controls see the updated
        // errors.
        ValidateTempo( this.Tempo );

        RaisePropertyChanged( () => RotationForDutyCicle );

        // Skipped in Time mode, because Value is then plain Tempo and has not changed.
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
        // Rebuilds errors at once, adding or removing the percentage error.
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

      // DeadTime, PorcentagemCorrecaoMax and Pulsos each trigger revalidation, and outside Time
      // mode a Value notification, since only non-Time modes show a derived value.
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
      // Errors are cleared first, so an earlier error never survives a value that now passes.
      ErrorsContainer.ClearErrors( () => Tempo );
      RangeValidationError rangeError = GetRangeValidationError( newValue, minValue: 0, maxValue: 65, warningThreshold: 1 );

      if ( this.RotationForDutyCicle.HasValue && this.ValidatePorcentagem )
      {
        decimal porcentagem = this.GetPercentageRelativeTo( this.RotationForDutyCicle.Value );
        // The percentage is checked only when Tempo passed its own 0 to 65 range. At most one
        // error is stored.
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

      // Copies Tempo's errors to Value. The follow-up change for Value fails this name test, so
      // nothing loops.
      if (e.PropertyName == PropertySupport.ExtractPropertyName(() => Tempo))
      {
        var errors = ErrorsContainer.GetErrors(e.PropertyName);
        ErrorsContainer.SetErrors(() => Value, errors);
      }
    }

    #endregion //ErrorsContainer support

    protected virtual decimal GetOperableValue()
    {
      // Without a rotation, DutyCycle and Window cannot be computed, so Tempo is returned.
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
      // With no rotation, any input is written straight to Tempo.
      if ( !this.RotationForDutyCicle.HasValue )
      {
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

        // Writes in an unlisted mode are dropped when a rotation is set.
        default:
          return;
      }
    }

    /// <summary>
    /// Upper bounds per mode: Time 65, DutyCycle 100 and Window 360. Any other mode falls back to
    /// 65.
    /// </summary>
    protected virtual decimal GetOperableMaximo()
    {
      switch ( this.ViewMode )
      {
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

    /// <summary>
    /// Medium step 0.1 and high step 1.0 are the only values that differ from OperableTempoInjecao.
    /// </summary>
    protected virtual decimal GetOperableMediumStep()
    {
      switch ( this.ViewMode )
      {
        default:
          return 0.1M;
      }
    }

    protected virtual decimal GetOperableHighStep()
    {
      switch ( this.ViewMode )
      {
        default:
          return 1.0M;
      }
    }

    #region IEquatable interface implementation

    public bool Equals( OperableTempoInjecaoMotor other )
    {
      // Equality looks at Tempo alone. A null other gives false.
      return other?.Tempo == this.Tempo;
    }

    #endregion //IEquatable interface implementation

  }
}
