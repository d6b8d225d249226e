/*
 * Holds how one channel is shown in the graph: visibility in graph and legend, color, line
 * thickness, X and Y offsets, order, filter level, scale and a stepped highlight level, plus the
 * statistics attached to it. Commands drive visibility and highlight. Highlight is tied to
 * visibility: it can change only while the channel is visible, and it is reset to None whenever
 * visibility changes. Reaching High turns ShowScale on and returning to None turns it off; levels
 * in between leave ShowScale as it was.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Almeto.Wpf.Graph
{
    public class CanalViewModel : NotificationObject
    {
        #region Fields

        /// <summary>
        /// A new channel is visible in both graph and legend and drawn in black until the
        /// constructor sets its color.
        /// </summary>
        private bool _isVisibleInGraph = true;
        private bool _isVisibleInLegend = true;
        private Color _seriesColor = Colors.Black;
        private double _yOffset;
        private double _xOffset;
        private int _orderIndex;
        private double _seriesThickness;
        /// <summary>
        /// Kept private so statistics are added only through AddEstatistica, which binds each one
        /// to this channel; Estatisticas is the read-only view of it.
        /// </summary>
        private readonly ObservableCollection<EstatisticaViewModel> _estatisticas;
        private HighlightLevel _highlight;
        private bool _showScale;
        private int _filterLevel;
        #endregion

        #region Constructors

        /// <summary>
        /// The model is fixed here; visibility, color and thickness go through their setters, so
        /// they obey the same checks as later changes.
        /// </summary>
        public CanalViewModel(ICanal canal, bool isVisibleInGraph, Color seriesColor, double seriesThickness)
        {
            CanalModel = canal;

            IsVisibleInGraph = isVisibleInGraph;
            SeriesColor = seriesColor;
            SeriesThickness = seriesThickness;

            _estatisticas = new ObservableCollection<EstatisticaViewModel>();
            Estatisticas = new ReadOnlyObservableCollection<EstatisticaViewModel>(_estatisticas);

            SetIsVisibleCommand = new DelegateCommand<bool?>(SetIsVisible);
            ToggleIsVisibleCommand = new DelegateCommand(ToggleIsVisible);

            IncreaseHighlightLevelCommand = new DelegateCommand(IncreaseHighlightLevel, CanIncreaseHighlighLevel);
            DecreaseHighlightLevelCommand = new DelegateCommand(DecreaseHighlightLevel, CanDecreaseHighlighLevel);
            IncreaseOrDecreaseHighlightLevelCommand = new DelegateCommand(IncreaseOrDecreaseHighlightLevel);
            SetHighlightLevelCommand = new DelegateCommand<HighlightLevel?>(SetHighlightLevel);
        }
        #endregion

        #region Public properties

        public ICanal CanalModel { get; private set; }

        public double YOffset
        {
            get
            {
                return _yOffset;
            }
            set
            {
                // Changes smaller than 0.0001 count as no change and raise nothing.
                if (Math.Abs(_yOffset - value) < 0.0001)
                    return;

                _yOffset = value;
                RaisePropertyChanged(() => YOffset);
            }
        }

        public double XOffset
        {
            get
            {
                return _xOffset;
            }
            set
            {
                if (Math.Abs(_xOffset - value) < 0.0001)
                    return;

                _xOffset = value;
                RaisePropertyChanged(() => XOffset);
            }
        }

        public bool IsVisibleInGraph
        {
            get
            {
                return _isVisibleInGraph;
            }
            set
            {
                if (_isVisibleInGraph == value)
                    return;

                // The reset comes before the flag flips because the Highlight setter ignores
                // changes while hidden; when hiding, the channel is still visible at this point,
                // so the reset takes effect, and a hidden channel comes back visible with no
                // highlight.
                Highlight = HighlightLevel.None;
                _isVisibleInGraph = value;
                RaisePropertyChanged(() => IsVisibleInGraph);
            }
        }

        public bool IsVisibleInLegend
        {
            get
            {
                return _isVisibleInLegend;
            }
            set
            {
                if (_isVisibleInLegend == value)
                    return;

                _isVisibleInLegend = value;
                RaisePropertyChanged(() => IsVisibleInLegend);
            }
        }

        public int OrderIndex
        {
            get
            {
                return _orderIndex;
            }
            set
            {
                if (_orderIndex == value)
                    return;

                _orderIndex = value;
                RaisePropertyChanged(() => OrderIndex);
            }
        }

        public DelegateCommand<bool?> SetIsVisibleCommand { get; private set; }
        private void SetIsVisible(bool? isVisible)
        {
            // A null argument hides the channel.
            IsVisibleInGraph = isVisible ?? false;
        }

        public DelegateCommand ToggleIsVisibleCommand { get; private set; }
        private void ToggleIsVisible()
        {
            IsVisibleInGraph = !IsVisibleInGraph;
        }

        public Color SeriesColor
        {
            get
            {
                return _seriesColor;
            }
            set
            {
                if (_seriesColor == value)
                    return;

                _seriesColor = value;
                RaisePropertyChanged(() => SeriesColor);
            }
        }

        public double SeriesThickness
        {
            get
            {
                return _seriesThickness;
            }
            set
            {
                // Uses a coarser tolerance than the offsets: changes under 0.01 are ignored.
                if (Math.Abs(_seriesThickness - value) < 0.01)
                    return;

                _seriesThickness = value;
                RaisePropertyChanged(() => SeriesThickness);
            }
        }

        public ReadOnlyObservableCollection<EstatisticaViewModel> Estatisticas { get; private set; }
        public void AddEstatistica(EstatisticaViewModel estatistica)
        {
            // The statistic is pointed at this channel's model before it appears in the
            // collection.
            estatistica.Canal = CanalModel;
            _estatisticas.Add(estatistica);
        }

        public void ClearEstatisticas()
        {
            _estatisticas.Clear();
        }

        public HighlightLevel Highlight
        {
            get
            {
                return _highlight;
            }
            set
            {
                // Ignored while hidden, so a hidden channel keeps its level, which is None after
                // the visibility change.
                if (_highlight == value || IsVisibleInGraph == false)
                    return;

                _highlight = value;

                if (_highlight == HighlightLevel.High)
                    ShowScale = true;
                else if(_highlight == HighlightLevel.None)
                    ShowScale = false;

                RaisePropertyChanged(() => Highlight);
                // Whether these two commands can run depends on the level, so anything bound to
                // them is told to query CanExecute again.
                IncreaseHighlightLevelCommand.RaiseCanExecuteChanged();
                DecreaseHighlightLevelCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand<HighlightLevel?> SetHighlightLevelCommand { get; private set; }
        private void SetHighlightLevel(HighlightLevel? highlight)
        {
            // A null argument clears the highlight.
            Highlight = highlight ?? HighlightLevel.None;
        }
        
        public DelegateCommand IncreaseHighlightLevelCommand { get; private set; }
        private bool CanIncreaseHighlighLevel()
        {
            // Increasing is allowed from any level except High.
            return Highlight != HighlightLevel.High;
        }
        
        private void IncreaseHighlightLevel()
        {
            // Steps to the next enum value up; the guard stops it from passing High when called
            // directly rather than through the command.
            if (CanIncreaseHighlighLevel())
                Highlight = Highlight + 1;
        }
        
        public DelegateCommand DecreaseHighlightLevelCommand { get; private set; }
        private bool CanDecreaseHighlighLevel()
        {
            return Highlight != HighlightLevel.None;
        }

        private void DecreaseHighlightLevel()
        {
            if (CanDecreaseHighlighLevel())
                Highlight = Highlight - 1;
        }
        
        public DelegateCommand IncreaseOrDecreaseHighlightLevelCommand { get; private set; }

        /// <summary>
        /// Climbs one level per call until High, then steps down once; the next call finds it below
        /// High and climbs back, so repeated calls at the top alternate between High and the level
        /// under it.
        /// </summary>
        private void IncreaseOrDecreaseHighlightLevel()
        {
            if (CanIncreaseHighlighLevel())
                IncreaseHighlightLevel();
            else
                DecreaseHighlightLevel();
        }

        /// <summary>
        /// Can also be set directly; Highlight only forces it at High and None.
        /// </summary>
        public bool ShowScale
        {
            get { return _showScale; }
            set
            {
                if (_showScale == value)
                    return;
                
                _showScale = value;
                RaisePropertyChanged(() => ShowScale);
            }
        }

        public int FilterLevel
        {
            get { return _filterLevel; }
            set
            {
                if (_filterLevel == value)
                    return;
                
                _filterLevel = value;
                RaisePropertyChanged(() => FilterLevel);
            }
        }

        #endregion
    }
}
