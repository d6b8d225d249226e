/*
 * Holds the state of a time-series graph: the full time span (MinimoInstante to MaximoInstante),
 * the value bounds, the visible window with its allowed width (MinVisibleArea to MaxVisibleArea, 1
 * to 180 by default), and the channels, marked points and annotations shown on it. The zoom-in,
 * zoom-out, zoom-fit and slide commands each build a new Range and assign it to Visible. The
 * Visible setter clamps the width and then makes every zoom command re-query CanExecute. Two
 * property bridges created in the constructor link the player's minimum and maximum instants to
 * the time bounds, read as seconds.
 */
using System;
using System.Collections.ObjectModel;
using Almeto.Mvvm;
using Microsoft.Practices.Prism.Commands;
using System.Runtime.CompilerServices;
using Estruturas;
using System.Collections.Generic;
using MathHelpers;
using Almeto.Wpf.Player;

namespace Almeto.Wpf.Graph
{
    public class GraphViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        public GraphViewModel(PlayerViewModel player)
        {
            // CoerceVisible enforces these limits on every window assigned to Visible.
            _minVisibleArea = 1.0M;
            _maxVisibleArea = 180M;

            Canais = new ObservableCollection<CanalViewModel>();
            PontosMarcados = new PontoMarcadoViewModelCollection();
            Annotations = new ObservableCollection<object>();

            ZoomInCommand = new DelegateCommand(ZoomIn, CanZoomIn);
            ZoomOutCommand = new DelegateCommand(ZoomOut, CanZoomOut);
            ZoomFitCommand = new DelegateCommand(ZoomFit, CanZoomFit);
            AddAnnotationCommand = new DelegateCommand<object>(AddAnnotation);
            RemoveAnnotationCommand = new DelegateCommand<object>(RemoveAnnotation);
            SlideCommand = new DelegateCommand<decimal?>(Slide, CanSlide);

            Player = player;
            // The time bounds are decimals read as seconds here, so a MinimoInstante of 2.5
            // becomes a TimeSpan of 2.5 s.
            _playerMinimumBridge = PropertyBridgeFactory.CreatePropertyBridge(this, () => Player.MinimumInstant,
                                                                ()=>TimeSpan.FromSeconds((double)MinimoInstante), true);
            _playerMaximumBridge = PropertyBridgeFactory.CreatePropertyBridge(this, () => Player.MaximumInstant,
                                                                ()=>TimeSpan.FromSeconds((double)MaximoInstante), true);
        }

        PropertyBridge _playerMinimumBridge;
        PropertyBridge _playerMaximumBridge;
        

        /// <summary>
        /// Creates a new PlayerViewModel for the graph to use.
        /// </summary>
        public GraphViewModel()
            : this(new PlayerViewModel())
        {
        }

        decimal _minimoInstante;
        public decimal MinimoInstante
        {
            get
            {
                return _minimoInstante;
            }
            set
            {
                if (_minimoInstante == value)
                {
                    return;
                }

                _minimoInstante = value;
                RaisePropertyChanged(() => MinimoInstante);
                // Runs only when the value actually changed, after the notification. The zoom
                // commands are not re-queried here, even though CanZoomOut and CanZoomFit read
                // this bound. Their state updates on the next Visible assignment.
                OnMinimoInstanteChanged();
            }
        }

        protected virtual void OnMinimoInstanteChanged()
        {
        }

        decimal _maximoInstante;
        public decimal MaximoInstante
        {
            get
            {
                return _maximoInstante;
            }
            set
            {
                if (_maximoInstante == value)
                {
                    return;
                }

                _maximoInstante = value;
                RaisePropertyChanged(() => MaximoInstante);
                OnMaximoInstanteChanged();
            }
        }

        protected virtual void OnMaximoInstanteChanged()
        {
        }

        decimal _minimoValor;
        public decimal MinimoValor
        {
            get
            {
                return _minimoValor;
            }
            set
            {
                if (_minimoValor == value)
                {
                    return;
                }

                _minimoValor = value;
                RaisePropertyChanged(() => MinimoValor);
            }
        }

        protected virtual void OnMinimoValorChanged()
        {
        }

        decimal _maximoValor;
        public decimal MaximoValor
        {
            get
            {
                return _maximoValor;
            }
            set
            {
                if (_maximoValor == value)
                {
                    return;
                }

                _maximoValor = value;
                RaisePropertyChanged(() => MaximoValor);
            }
        }

        protected virtual void OnMaximoValorChanged()
        {
        }

        decimal _minVisibleArea;
        public decimal MinVisibleArea
        {
            get
            {
                return _minVisibleArea;
            }
            set
            {
                if (_minVisibleArea == value)
                {
                    return;
                }

                _minVisibleArea = value;
                // The hook runs before the notification, so ZoomIn's CanExecute is updated first.
                OnMinVisibleAreaChanged();
                RaisePropertyChanged(() => MinVisibleArea);
            }
        }

        protected virtual void OnMinVisibleAreaChanged()
        {
            ZoomInCommand.RaiseCanExecuteChanged();
        }

        decimal _maxVisibleArea;
        public decimal MaxVisibleArea
        {
            get
            {
                return _maxVisibleArea;
            }
            set
            {
                if (_maxVisibleArea == value)
                {
                    return;
                }

                _maxVisibleArea = value;
                OnMaxVisibleAreaChanged();
                RaisePropertyChanged(() => MaxVisibleArea);
            }
        }

        protected virtual void OnMaxVisibleAreaChanged()
        {
            ZoomOutCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Starts as the default Range, 0 to 1.
        /// </summary>
        Range _visible = new Range();
        public Range Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                {
                    return;
                }
                // Coercion changes the incoming Range in place before it is stored, so the
                // caller's object is altered too.
                CoerceVisible(value);
                _visible = value;
                RaisePropertyChanged(() => Visible);
                // All three zoom commands are re-queried because each one reads the window.
                ZoomInCommand.RaiseCanExecuteChanged();
                ZoomOutCommand.RaiseCanExecuteChanged();
                ZoomFitCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Keeps Start fixed and moves End so the width falls within MinVisibleArea to
        /// MaxVisibleArea. With limits 1 to 180, a window of 10 to 300 becomes 10 to 190, and 10 to
        /// 10.5 becomes 10 to 11. A reversed range has a negative width, so it is set to Start plus
        /// MinVisibleArea.
        /// </summary>
        protected virtual void CoerceVisible(Range visible)
        {
            var visibleArea = visible.End - visible.Start;
            if (visibleArea > MaxVisibleArea)
            {
                visible.End = visible.Start + MaxVisibleArea;
            }
            else if (visibleArea < MinVisibleArea)
            {
                visible.End = visible.Start + MinVisibleArea;
            }
        }



        public DelegateCommand ZoomInCommand
        {
            get;
            private set;
        }

        bool CanZoomIn()
        {
            // Zooming in is enabled only while the window is strictly wider than MinVisibleArea.
            return CanZoomInTo(this.Visible.Start, this.Visible.End) > 0;
        }

        /// <summary>
        /// A positive result is how much wider than MinVisibleArea the span from minimo to maximo
        /// is. A negative result means the span is narrower.
        /// </summary>
        decimal CanZoomInTo(decimal minimo, decimal maximo)
        {
            return maximo - minimo - MinVisibleArea;
        }

        void ZoomIn()
        {
            var min = Visible.Start;
            var max = Visible.End;

            // Trims a tenth of the width from each side, leaving 80%: 0 to 100 becomes 10 to 90.
            var diff = (max - min) / 10M;
            var finalRight = max - diff;
            var finalLeft = min + diff;
            var finalCanZoom = CanZoomInTo(finalLeft, finalRight);

            // If that goes below the minimum width, both ends move back out by half the shortfall,
            // centring the window at exactly MinVisibleArea. For example, 0 to 1.2 first becomes
            // 0.12 to 1.08, which is 0.04 short, and ends at 0.1 to 1.1.
            if (finalCanZoom < 0)
            {
                finalCanZoom = -finalCanZoom / 2M;
                finalLeft -= finalCanZoom;
                finalRight += finalCanZoom;
            }

            Visible = new Range(finalLeft, finalRight);
        }

        public DelegateCommand ZoomOutCommand
        {
            get;
            private set;
        }

        bool CanZoomOut()
        {
            // Zooming out is enabled only while the window is narrower than the allowed maximum
            // width.
            return CanZoomOutTo(Visible.Start, Visible.End) > 0;
        }

        decimal CanZoomOutTo(decimal minimo, decimal maximo)
        {
            // The allowed width is the full time span capped at MaxVisibleArea: a span of 0 to 500
            // gives 180, and a span of 0 to 60 gives 60. The result is the remaining room,
            // negative when the window is too wide.
            var range = MaximoInstante - MinimoInstante > MaxVisibleArea?MaxVisibleArea:MaximoInstante - MinimoInstante;
            return -(maximo - minimo - range);
        }

        void ZoomOut()
        {

            var min = Visible.Start;
            var max = Visible.End;

            // Adds a tenth of the width on each side: 10 to 20 becomes 9 to 21.
            var diff = (max - min) / 10.0M;
            var finalRight = max + diff;
            var finalLeft = min - diff;

            var finalCanZoom = CanZoomOutTo(finalLeft, finalRight);
            // Any overshoot is trimmed evenly from both ends, keeping the centre. With a span of 0
            // to 60, the window 2 to 56 first grows to -3.4 to 61.4 and is then trimmed to -1 to
            // 59. The window is not shifted back inside the time span.
            if (finalCanZoom < 0)
            {
                finalCanZoom = -finalCanZoom / 2M;
                finalRight -= finalCanZoom;
                finalLeft += finalCanZoom;
            }
            Visible = new Range(finalLeft, finalRight);
        }

        public DelegateCommand ZoomFitCommand
        {
            get;
            private set;
        }

        bool CanZoomFit()
        {
            // Enabled while either end of the window differs from the full time span.
            return Visible.Start != MinimoInstante || Visible.End != MaximoInstante;
        }

        void ZoomFit()
        {
            var visibleStart = Visible.Start;
            var visibleEnd = Visible.End;
            // Grows each side by half the room left to the allowed width. It then shifts the
            // window back inside the time span without changing its width. With a span of 0 to 60,
            // the window 50 to 56 grows to 23 to 83 and shifts to 0 to 60. When the span exceeds
            // MaxVisibleArea, the result is MaxVisibleArea wide, so CanZoomFit can stay true.
            var canZoomOut = CanZoomOutTo(visibleStart, visibleEnd) / 2.0M;
            var newStart = visibleStart - canZoomOut;
            var newEnd = visibleEnd + canZoomOut;
            // Only one edge is corrected: the start takes precedence over the end.
            if (newStart < MinimoInstante)
            {
                newEnd += MinimoInstante - newStart;
                newStart = MinimoInstante;
            }
            else if (newEnd > MaximoInstante)
            {
                newStart -= newEnd - MaximoInstante;
                newEnd = MaximoInstante;
            }
            Visible = new Range(newStart, newEnd);
        }

        public ObservableCollection<CanalViewModel> Canais
        {
            get;
            private set;
        }

        public PontoMarcadoViewModelCollection PontosMarcados
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds arbitrary objects added and removed through the two annotation commands. Removing
        /// an object that is not present leaves the collection unchanged.
        /// </summary>
        public ObservableCollection<object> Annotations
        {
            get;
            private set;
        }

        public DelegateCommand<object> AddAnnotationCommand
        {
            get;
            private set;
        }

        void AddAnnotation(object annotation)
        {
            Annotations.Add(annotation);
        }

        public DelegateCommand<object> RemoveAnnotationCommand
        {
            get;
            private set;
        }

        void RemoveAnnotation(object annotation)
        {
            Annotations.Remove(annotation);
        }

        public PlayerViewModel Player
        {
            get;
            private set;
        }

        public DelegateCommand<decimal?> SlideCommand { get; private set; }

        bool CanSlide(decimal? arg)
        {
            return true;
        }

        void Slide(decimal? arg)
        {
            // A null command parameter slides the window by one unit.
            this.Slide(arg ?? 1.0M);
        }

        public void Slide(decimal amount)
        {
            // TranslatedCopy subtracts the amount, so a positive amount moves the window toward
            // earlier instants: 10 to 20 slid by 1 becomes 9 to 19. The copy still passes through
            // Visible's coercion.
            this.Visible = this.Visible.TranslatedCopy(amount);
        }

        /// <summary>
        /// The bottom axis is shown by default, and the cursor instant is hidden.
        /// </summary>
        bool _showBottomAxis = true;
        public bool ShowBottomAxis
        {
            get
            {
                return _showBottomAxis;
            }
            set
            {
                if (_showBottomAxis == value)
                {
                    return;
                }

                _showBottomAxis = value;
                RaisePropertyChanged(() => ShowBottomAxis);
            }
        }

        bool _showCursorInstant = false;
        public bool ShowCursorInstant
        {
            get
            {
                return _showCursorInstant;
            }
            set
            {
                if (_showCursorInstant == value)
                {
                    return;
                }

                _showCursorInstant = value;
                RaisePropertyChanged(() => ShowCursorInstant);
            }
        }
    }
}
