/*
 * Makes a TPS value editable through the IOperable interface by exposing Porcentagem as Value with
 * a fixed 0 to 100 range and steps of 0.1, 1 and 10. A change to Porcentagem also raises a change
 * for Value, so controls bound to Value stay current. Equality compares only Porcentagem.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;


using ALMETO.Core;


namespace ALMETO.Infrastructure.Models
{
  [Serializable]
  public class OperableTPS : TPS, IOperable, IEquatable<OperableTPS>
  {
    public OperableTPS()
    {
    }

    public OperableTPS( decimal porcentagem )
      : base( porcentagem )
    {
    }

    #region IOperable members

    public decimal Value 
    { 
      get
      {
        return this.Porcentagem;
      }

      set 
      {
        this.Porcentagem = value;
      }
    }

    public decimal Step
    {
      get
      {
        return 0.1M;
      }
    }

    public decimal MediumStep
    {
      get
      {
        return 1M;
      }
    }

    public decimal HighStep
    {
      get
      {
        return 10M;
      }
    }

    public decimal Maximo
    {
      get
      {
        return 100M;
      }
    }

    public decimal Minimo
    {
      get
      {
        return 0.0M;
      }
    }

    #endregion //IOperable members

    protected override void OnPropertyChanged( string propertyName )
    {
      base.OnPropertyChanged( propertyName );
      // Without this second notification, controls bound to Value would not see changes made
      // through Porcentagem.
      if ( propertyName == PropertySupport.ExtractPropertyName( () => Porcentagem ) )
      {
        RaisePropertyChanged( () => Value );
      }
    }

    #region IEquatable interface implementation

    public bool Equals( OperableTPS other )
    {
      // A null other yields a null decimal, which never equals this Porcentagem, so the result is
      // false.
      return other?.Porcentagem == this.Porcentagem;
    }

    #endregion //IEquatable interface implementation

  }
}
