using System.Windows;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace ALMETO.Infrastructure.InteractionRequests
{
    /// <summary>
    /// A notification that is told which window the pop-up action opened for it.
    /// </summary>
    public interface IPopupWindowActionAware
    {
        Window HostWindow { get; set; }

        Notification HostNotification { get; set; }
    }
}
