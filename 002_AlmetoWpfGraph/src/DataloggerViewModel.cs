/*
 * Presents an IDatalogger to the view as a collection of CanalViewModel items. Name reads and
 * writes through to the wrapped logger, and AllVisible shows or hides every channel view model at
 * once. Change notifications use the collection's own PropertyChanged event.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

using Almeto.Mvvm;


namespace Almeto.Wpf.Graph
{
    public class DataloggerViewModel : ObservableCollection<CanalViewModel>
    {
        protected PropertyNotifier PropertyNotifier;


        public DataloggerViewModel(IDatalogger datalogger)
        {
            // Routes notifications raised by PropertyNotifier into the collection's
            // OnPropertyChanged.
            PropertyNotifier = new PropertyNotifier(OnPropertyChanged);
            this.Datalogger = datalogger;
        }

        #region Nome

        public string Name
        {
            // With no logger the name reads as an empty string, and a set has nothing to write to.
            get { return this.Datalogger == null ? string.Empty : this.Datalogger.Name; }
            set
            {
                if (Datalogger != null)
                {
                    Datalogger.Name = value;
                }
                // Raised on every set, even when there is no logger or the name is unchanged.
                OnPropertyChanged(new PropertyChangedEventArgs("Name"));
            }
        }

        #endregion

        public IDatalogger Datalogger { get; private set; }

        /// <summary>
        /// Matches on the underlying channel's Target, not on anything held by the view model.
        /// </summary>
        public IEnumerable<CanalViewModel> this[SensorTarget target]
        {
            get
            {
                return this.Where(n => n.CanalModel.Target == target);
            }
        }

        #region AllVisible

        public bool AllVisible
        {
            get
            {
                // True for an empty collection, since All has no element to reject.
                return this.All(n => n.IsVisibleInGraph);
            }
            set
            {
                foreach (var channel in this)
                {
                    channel.IsVisibleInGraph = value;
                }
                // Each channel raises its own change inside the loop; AllVisible itself is
                // announced once, after all channels are updated.
                this.OnPropertyChanged(new PropertyChangedEventArgs("AllVisible"));
            }
        }

        #endregion
    }
}
