/*
 * Contracts for objects that take in a trace record, directly or through a command, with an
 * optional command that selects the current trace's data.
 */
using System.Windows.Input;

namespace ALMETO.Infrastructure.ViewModels
{
  public interface ITraceable<TTraceData>
  {
    void ApplyTraceData(TTraceData data);
  }

  public interface ITraceableViewModel<TTraceData> : ITraceable<TTraceData>
  {
    ICommand ApplyTraceDataCommand { get; }
  }

  public interface ISelectableTraceViewModel<TTraceData> : ITraceableViewModel<TTraceData>
  {
    ICommand SelectCurrentTraceDataCommand { get; } 
  }
}
