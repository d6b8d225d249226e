/*
 * Holds the first and last instants of a player's range. Each one raises a change notification
 * only when it is set to a different value. The two are set independently, so the caller decides
 * their order.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;

namespace Almeto.Wpf.Player
{
    /// <summary>
    /// The time span a recording player can move through.
    /// </summary>
    public class PlayerViewModel : NotificationObject
    {
        private TimeSpan _minimumInstant;
        private TimeSpan _maximumInstant;

        public TimeSpan MinimumInstant
        {
            get { return _minimumInstant; }
            set
            {
                // Equal values return early, so bindings are not told about a change that did not
                // happen.
                if (_minimumInstant == value)
                    return;
                _minimumInstant = value;
                RaisePropertyChanged(() => MinimumInstant);
            }
        }

        public TimeSpan MaximumInstant
        {
            get { return _maximumInstant; }
            set
            {
                if (_maximumInstant == value)
                    return;
                _maximumInstant = value;
                RaisePropertyChanged(() => MaximumInstant);
            }
        }
    }
}
