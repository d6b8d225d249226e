/*
 * Places a trace reading on a grid of visible rows and columns and spreads a usage share over the
 * one to four cells around it. ApplyTraceData maps the record to a row value and a column value
 * through the abstract members, then finds the visible rows and columns below and above those
 * values. It sets PorcentagemUso on the chosen cells and keeps them in four fields, so the next
 * call can clear them first. SelectCurrentTraceData then selects every cell with a positive share.
 */
using System;
using ALMETO.Core;
using MathHelpers;
using Microsoft.Practices.Prism.Commands;
using System.Linq;
using System.Windows.Input;
using CollectionExtensions;

namespace ALMETO.Infrastructure.ViewModels
{
  public abstract class TraceableMapaViewModel<TData, TCarga, TLinha, TTraceData> : OperableMapaViewModel<TData, TCarga, TLinha>, ISelectableTraceViewModel<TTraceData>
    where TData : ModelBase, IOperable, IEquatable<TData>, new()
    where TCarga : ModelBase, IOperable, IEquatable<TCarga>, new()
    where TLinha : ModelBase, IOperable, IEquatable<TLinha>, new()
  {
    /// <summary>
    /// Cells weighted by the last trace: the first digit is the lower (0) or upper (1) row, the
    /// second the lower or upper column; null means no cell.
    /// </summary>
    private MapaItemViewModel<TData, TCarga, TLinha> _item00, _item01, _item10, _item11;

    /// <summary>
    /// Derived classes map a trace record to its row and column model, and each model to its number
    /// on the axis; these numbers drive both the bracketing and the interpolation.
    /// </summary>
    protected abstract TLinha GetLinhaFromTraceData(TTraceData traceData);
    protected abstract decimal GetValorFromLinha(TLinha linha);

    protected abstract TCarga GetCargaFromTraceData(TTraceData traceData);
    protected abstract decimal GetValorFromCarga(TCarga carga);

    protected TraceableMapaViewModel(IMapa<TData, TCarga, TLinha> mapa)
      : base(mapa)
    {
      ApplyTraceDataCommand = new DelegateCommand<TTraceData>(ApplyTraceData);
      SelectCurrentTraceDataCommand = new DelegateCommand(SelectCurrentTraceData);
    }


    #region ITraceableViewModel Members

    public ICommand ApplyTraceDataCommand { get; private set; }
    
    public void ApplyTraceData(TTraceData data)
    {
      // Clears the previous trace's cells first, so stale shares neither stay on screen nor get
      // picked up by SelectCurrentTraceData.
      if (_item00 != null)
        _item00.PorcentagemUso = 0;
      if (_item01 != null)
        _item01.PorcentagemUso = 0;
      if (_item10 != null)
        _item10.PorcentagemUso = 0;
      if (_item11 != null)
        _item11.PorcentagemUso = 0;

      var linha = GetLinhaFromTraceData(data);
      var carga = GetCargaFromTraceData(data);

      var linhaValor = GetValorFromLinha(linha);
      var cargaValor = GetValorFromCarga(carga);

      // Hidden rows and columns are skipped, so a reading is bracketed by its nearest visible
      // neighbours; at least one visible row and one visible column are assumed.
      var linhasVisiveis = Linhas.Where(n => n.IsVisible).ToList();
      var colunasVisiveis = Colunas.Where(n => n.IsVisible).ToList();

      var menorIdxLinha = linhasVisiveis.IndexOfNearestElement(linhaValor, n => GetValorFromLinha(n.Linha.ModelObject));
      // The nearest row may lie above the reading; the one below it is then the lower neighbour.
      if (menorIdxLinha > 0 && linhaValor < GetValorFromLinha(linhasVisiveis[menorIdxLinha].Linha.ModelObject))
        menorIdxLinha--;
      var maiorIdxLinha = menorIdxLinha + 1;
      var menorIdxColuna = colunasVisiveis.IndexOfNearestElement(cargaValor, n => GetValorFromCarga(n.ModelObject));
      if (menorIdxColuna > 0 && cargaValor < GetValorFromCarga(colunasVisiveis[menorIdxColuna].ModelObject))
        menorIdxColuna--;
      var maiorIdxColuna = menorIdxColuna + 1;

      var menorLinha = linhasVisiveis[menorIdxLinha];
      // If the lower row or column is the last visible one, it has no upper neighbour, and the
      // null chooses one of the branches below.
      var maiorLinha = maiorIdxLinha != linhasVisiveis.Count ? linhasVisiveis[maiorIdxLinha] : null;
      var menorColuna = colunasVisiveis[menorIdxColuna];
      var maiorColuna = maiorIdxColuna != colunasVisiveis.Count ? colunasVisiveis[maiorIdxColuna] : null;


      _item00 = menorLinha[menorColuna];
      var valorLinha00 = GetValorFromLinha(menorLinha.Linha.ModelObject);
      var valorColuna00 = GetValorFromCarga(menorColuna.ModelObject);

      if (maiorLinha != null && maiorColuna != null)
      {
        _item01 = menorLinha[maiorColuna];
        _item10 = maiorLinha[menorColuna];
        _item11 = maiorLinha[maiorColuna];

        var valorLinha11 = GetValorFromLinha(maiorLinha.Linha.ModelObject);
        var valorColuna11 = GetValorFromCarga(maiorColuna.ModelObject);        

        // The four calls differ only in which corner argument is 1, so each result is that corner
        // cell's share of the reading.
        var mod00 = Interpolator.BiLinear(valorColuna00, valorLinha00, valorColuna11, valorLinha11, 1, 0, 0, 0, cargaValor, linhaValor);
        var mod01 = Interpolator.BiLinear(valorColuna00, valorLinha00, valorColuna11, valorLinha11, 0, 0, 1, 0, cargaValor, linhaValor);
        var mod10 = Interpolator.BiLinear(valorColuna00, valorLinha00, valorColuna11, valorLinha11, 0, 1, 0, 0, cargaValor, linhaValor);
        var mod11 = Interpolator.BiLinear(valorColuna00, valorLinha00, valorColuna11, valorLinha11, 0, 0, 0, 1, cargaValor, linhaValor);


        _item00.PorcentagemUso = mod00;
        _item01.PorcentagemUso = mod01;
        _item10.PorcentagemUso = mod10;
        _item11.PorcentagemUso = mod11;
      }
      else if (maiorLinha != null)
      {
        _item01 = null;
        _item10 = maiorLinha[menorColuna];
        _item11 = null;

        var valorLinha11 = GetValorFromLinha(maiorLinha.Linha.ModelObject);

        // Only rows bracket the reading. With rows at 10 and 20 and a reading of 12, straight-line
        // interpolation gives the lower cell 0.8 and the upper cell 0.2.
        var mod00 = Interpolator.Linear(valorLinha00, 1, valorLinha11, 0, linhaValor);
        var mod10 = Interpolator.Linear(valorLinha00, 0, valorLinha11, 1, linhaValor);

        _item00.PorcentagemUso = mod00;
        _item10.PorcentagemUso = mod10;
      }
      else if (maiorColuna != null)
      {
        _item01 = menorLinha[maiorColuna];
        _item10 = null;
        _item11 = null;

        var valorColuna11 = GetValorFromCarga(maiorColuna.ModelObject);

        var mod00 = Interpolator.Linear(valorColuna00, 1, valorColuna11, 0, cargaValor);
        var mod01 = Interpolator.Linear(valorColuna00, 0, valorColuna11, 1, cargaValor);

        _item00.PorcentagemUso = mod00;
        _item01.PorcentagemUso = mod01;
      }
      else
      {
        _item01 = null;
        _item10 = null;
        _item11 = null;

        // With no neighbour on either axis, the single cell takes the whole share.
        _item00.PorcentagemUso = 1;
      }
    }

    #endregion

    #region ISelectableTraceViewModel Members

    public ICommand SelectCurrentTraceDataCommand { get; private set; }

    private void SelectCurrentTraceData()
    {
      foreach (var linha in Linhas)
      {
        foreach (var col in Colunas)
        {
          var item = linha[col];
          // Covers hidden rows and columns too, and deselects cells with no share; a reading
          // exactly on a grid value leaves its neighbours at 0, so they are not selected.
          item.IsSelected = item.PorcentagemUso > 0;
        }
      }
    }

    #endregion
  }
}
