using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Estruturas;
using Almeto.Mvvm;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// One legend column, standing for every channel whose name or Target equals its Label.
    /// </summary>
    public class LegendColumn : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        public LegendColumn(SensorTarget target, string name)
        {
            Target = target;
            Name = name;
        }

        public SensorTarget Target { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Analog, pressure, other rotation and temperature channels are told apart by name when
        /// one is given; all other targets share one column per Target.
        /// </summary>
        public object Label
        {
            get
            {
                if ((Target == SensorTarget.Analogico ||
                     Target == SensorTarget.Pressao ||
                     Target == SensorTarget.RotacaoOutros ||
                     Target == SensorTarget.Temperatura) &&
                    !string.IsNullOrWhiteSpace(Name))
                {
                    return Name;
                }

                return Target;
            }
        }

        private bool _isVisibleInGraph = true;
        /// <summary>
        /// Gets or sets a value that represents whether the column is visible in the graph or not.
        /// <remarks>
        /// Observes the <see cref="Microsoft.Practices.Prism.ViewModel.NotificationObject.PropertyChanged">PropertyChanged</see> event.
        /// </remarks>
        /// </summary>
        public bool IsVisibleInGraph
        {
            get
            {
                return _isVisibleInGraph;
            }
            set
            {
                if (_isVisibleInGraph == value)
                {
                    return;
                }

                _isVisibleInGraph = value;
                RaisePropertyChanged(() => IsVisibleInGraph);
            }
        }

        private bool _IsVisibleInLegend = true;
        /// <summary>
        /// Gets or sets a value that represents whether the column is visible in the legend or not.
        /// <remarks>
        /// Observes the <see cref="Microsoft.Practices.Prism.ViewModel.NotificationObject.PropertyChanged">PropertyChanged</see> event.
        /// </remarks>
        /// </summary>
        public bool IsVisibleInLegend
        {
            get
            {
                return _IsVisibleInLegend;
            }
            set
            {
                if (_IsVisibleInLegend == value)
                {
                    return;
                }

                _IsVisibleInLegend = value;
                RaisePropertyChanged(() => IsVisibleInLegend);
            }
        }

        private Color _seriesColor = Colors.Transparent;
        /// <summary>
        /// Gets or sets a <see cref="Color">Color</see> that represents the series color.
        /// <remarks>
        /// Observes the <see cref="Microsoft.Practices.Prism.ViewModel.NotificationObject.PropertyChanged">PropertyChanged</see> event.
        /// </remarks>
        /// </summary>
        public Color SeriesColor
        {
            get
            {
                return _seriesColor;
            }
            set
            {
                if (_seriesColor == value)
                {
                    return;
                }

                _seriesColor = value;
                RaisePropertyChanged(() => SeriesColor);
            }
        }

        private HighlightLevel _highlight;
        /// <summary>
        /// Gets or sets a value that represents the current <see cref="HighlightLevel">HighlightLevel</see> used for the column.
        /// <remarks>
        /// Observes the <see cref="Microsoft.Practices.Prism.ViewModel.NotificationObject.PropertyChanged">PropertyChanged</see> event.
        /// </remarks>
        /// </summary>
        public HighlightLevel Highlight
        {
            get
            {
                return _highlight;
            }
            set
            {
                // A column hidden in the graph ignores highlight changes, so it keeps its previous
                // level until shown again.
                if (_highlight == value || !IsVisibleInGraph)
                {
                    return;
                }

                _highlight = value;
                RaisePropertyChanged(() => Highlight);
            }
        }

        /// <summary>
        /// Label is either the name string or the Target, so only the matching kind of comparison
        /// can succeed.
        /// </summary>
        public bool Compare(CanalViewModel canal)
        {
            return Label.Equals(canal.CanalModel.Nome) || Label.Equals(canal.CanalModel.Target);
        }

        public IEnumerable<CanalViewModel> this[DataloggerViewModel row]
        {
            get
            {
                return row.Where(Compare);
            }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
