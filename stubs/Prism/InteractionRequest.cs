// Stand-in for Prism 4 (Microsoft.Practices.Prism.Interactivity.InteractionRequest): only the members this project calls.
using System;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    /// <summary>What an interaction request shows: a title and a content.</summary>
    public class Notification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(Notification context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        public Notification Context { get; private set; }

        /// <summary>Called by whoever handled the request once the interaction ends.</summary>
        public Action Callback { get; private set; }
    }

    /// <summary>Lets a view model ask the view for an interaction; the view handles Raised.</summary>
    public class InteractionRequest<T> where T : Notification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context, Action<T> callback)
        {
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback(context)));
        }
    }
}
