using ALMETO.Infrastructure.InteractionRequests;

namespace ALMETO.Infrastructure.ViewModels
{
    /// <summary>
    /// Popup content for interpolation, wrapping InterpolationArgs with the step size and the
    /// limits the entered values may take.
    /// </summary>
    public class InterpolationInputViewModel : ModelConfirmationPopupWindowNotification<InterpolationArgs>
    {
        private decimal _maximum;
        private decimal _minimum;
        /// <summary>
        /// Step starts at one so a dialog built without limits still has a nonzero increment;
        /// Maximum and Minimum start at zero.
        /// </summary>
        private decimal _step = decimal.One;

        public InterpolationInputViewModel()
        {
        }

        public InterpolationInputViewModel(InterpolationArgs args)
            : base(args)
        {
        }

        public InterpolationInputViewModel(InterpolationArgs args, decimal step, decimal maximum, decimal minimum)
            : base(args)
        {
            // Limits are assigned without checks, so a caller may pass Minimum greater than
            // Maximum; nothing here reorders them.
            Step = step;
            Maximum = maximum;
            Minimum = minimum;
        }

        #region Step

        /// <summary>
        /// Sets and gets the Step property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public decimal Step
        {
            get { return _step; }

            set
            {
                if (_step == value)
                {
                    return;
                }

                _step = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(() => Step);
            }
        }

        #endregion

        #region Maximum

        /// <summary>
        /// Sets and gets the Maximum property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public decimal Maximum
        {
            get { return _maximum; }

            set
            {
                if (_maximum == value)
                {
                    return;
                }

                _maximum = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(() => Maximum);
            }
        }

        #endregion

        #region Minimum

        /// <summary>
        /// Sets and gets the Minimum property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public decimal Minimum
        {
            get { return _minimum; }

            set
            {
                if (_minimum == value)
                {
                    return;
                }

                _minimum = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(() => Minimum);
            }
        }

        #endregion
    }
}
