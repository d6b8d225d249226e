/*
 * Holds the inputs of an interpolation as bindable values: four decimals and an optional
 * InterpolationMode. Each setter stores the value and raises PropertyChanged only when it differs
 * from the stored one.
 */
using System.Linq.Expressions;
using Microsoft.Practices.Prism.ViewModel;

namespace ALMETO.Infrastructure.ViewModels
{
    public class InterpolationArgs : NotificationObject
    {
        private decimal _f00;
        private decimal _f0N;
        private decimal _fN0;
        private decimal _fNN;
        /// <summary>
        /// Nullable; a default-constructed instance starts with UnidimensionalHorizontal and all
        /// four decimals at 0.
        /// </summary>
        private InterpolationMode? _mode = InterpolationMode.UnidimensionalHorizontal;

        public InterpolationArgs()
        {
        }

        /// <summary>
        /// Assigns through the property setters, so a value equal to the current field, such as 0
        /// for a decimal, raises no PropertyChanged.
        /// </summary>
        public InterpolationArgs(decimal f00, decimal f0N, decimal fN0, decimal fNN, InterpolationMode mode)
        {
            F00 = f00;
            F0N = f0N;
            FN0 = fN0;
            FNN = fNN;
            Mode = mode;
        }

        public decimal F00
        {
            get { return _f00; }
            set
            {
                // Skips the store and the notification when the value is unchanged; decimal
                // equality ignores scale, so 1.0 replacing 1 counts as no change.
                if (_f00 == value)
                {
                    return;
                }

                _f00 = value;
                RaisePropertyChanged(() => F00);
            }
        }

        public decimal F0N
        {
            get { return _f0N; }
            set
            {
                if (_f0N == value)
                {
                    return;
                }

                _f0N = value;
                RaisePropertyChanged(() => F0N);
            }
        }

        public decimal FN0
        {
            get { return _fN0; }
            set
            {
                if (_fN0 == value)
                {
                    return;
                }

                _fN0 = value;
                RaisePropertyChanged(() => FN0);
            }
        }

        public decimal FNN
        {
            get { return _fNN; }
            set
            {
                if (_fNN == value)
                {
                    return;
                }

                _fNN = value;
                RaisePropertyChanged(() => FNN);
            }
        }

        public InterpolationMode? Mode
        {
            get { return _mode; }
            set
            {
                // Nullable comparison: null against null counts as equal and returns, while null
                // against a set mode counts as a change.
                if (_mode == value)
                {
                    return;
                }

                _mode = value;
                RaisePropertyChanged(() => Mode);
            }
        }
    }
}
