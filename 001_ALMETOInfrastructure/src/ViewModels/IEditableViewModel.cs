using System.Windows.Input;

namespace ALMETO.Infrastructure.ViewModels
{
    /// <summary>
    /// A view model edited through commands: begin, cancel back to the snapshot, or commit.
    /// </summary>
    public interface IEditableViewModel
    {
        ICommand BeginEditCommand { get; }

        ICommand CancelEditCommand { get; }

        ICommand EndEditCommand { get; }

        bool IsInEditMode { get; }
    }
}
