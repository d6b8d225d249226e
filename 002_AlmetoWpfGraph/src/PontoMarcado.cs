/*
 * Holds a marked instant and its display flags, raising PropertyChanged for a property only when
 * its value changes. A new point starts visible and not highlighted.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// A point in time marked on the graph.
    /// </summary>
    public class PontoMarcado : NotificationObject
    {
        private double _instante;
        private bool _isVisible = true;
        private bool _isHighlighted;

        public double Instante
        {
            get { return _instante; }
            set
            {
                // Doubles are compared exactly, and NaN never equals itself, so setting NaN raises
                // a change every time.
                if (_instante == value)
                    return;
                _instante = value;
                RaisePropertyChanged(() => Instante);
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value)
                    return;
                _isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set
            {
                if (_isHighlighted == value)
                    return;
                _isHighlighted = value;
                RaisePropertyChanged(() => IsHighlighted);
            }
        }
    }
}
