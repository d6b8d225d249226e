/*
 * Keeps a named, observable list of channels along with time-range bookkeeping: an optional
 * initial instant and minimum and maximum instants. MinInst and MaxInst start at positive and
 * negative infinity, an empty range, so the first values set replace them. Property changes go
 * through PropertyNotifier, which reports them via the collection's own OnPropertyChanged.
 */
namespace Almeto.Wpf.Graph
{
    using Extensions;

    using Mvvm;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;


    public class SimpleDatalogger : ObservableCollection<ICanal>, IDatalogger
    {
        protected PropertyNotifier PropertyNotifier;

        private string _name = string.Empty;

        private double? _instanteInicial;

        private double _minInst = Double.PositiveInfinity;

        private double _maxInst = Double.NegativeInfinity;

        public SimpleDatalogger(string name)
        {
            this.PropertyNotifier = new PropertyNotifier(this.OnPropertyChanged);
            this.Name = name;
        }

        public string Name
        {
            get
            {
                return this._name;
            }

            set
            {
                this.PropertyNotifier.SetAndRaiseIfNecessary(ref this._name, value);
            }
        }

        /// <summary>
        /// Filters lazily: the query runs each time it is enumerated, so channels added later are
        /// included.
        /// </summary>
        public IEnumerable<ICanal> this[SensorTarget target]
        {
            get
            {
                return this.Where(n => n.Target == target);
            }
        }

        public double? InstanteInicial
        {
            get
            {
                return this._instanteInicial;
            }

            set
            {
                this.PropertyNotifier.SetAndRaiseIfNecessary(ref this._instanteInicial, value);
            }
        }

        public ObservableCollection<PontoMarcado> Pontos { get; private set; }

        public double MinInst
        {
            get
            {
                return this._minInst;
            }

            set
            {
                // Changes smaller than 0.001 are ignored. From the initial infinity the difference
                // is infinite or NaN, and neither is below 0.001, so the first value is never
                // skipped here.
                if (Math.Abs(this._minInst - value) < 0.001)
                    return;

                this.PropertyNotifier.SetAndRaiseIfNecessary(ref this._minInst, value);
            }
        }

        public double MaxInst
        {
            get
            {
                return this._maxInst;
            }

            set
            {
                // Unlike MinInst, no tolerance applies here; every new value goes to the notifier.
                this.PropertyNotifier.SetAndRaiseIfNecessary(ref this._maxInst, value);
            }
        }
    }
}
