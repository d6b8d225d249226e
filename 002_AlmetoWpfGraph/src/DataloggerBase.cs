/*
 * Holds one data logger's channels as an observable collection. A subclass builds each channel
 * through CreateCanal, and AddAndCreate adds it. An item observer checks every added channel and
 * watches its MinInst and MaxInst, so the logger's MinInst and MaxInst track the lowest and
 * highest instants over all its channels. This class only ever widens that span: removing a
 * channel or raising a channel's MinInst never narrows it. Property changes are raised through
 * PropertyNotifier, which feeds the collection's own OnPropertyChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Almeto.Mvvm;
using System;
using System.Linq.Expressions;


namespace Almeto.Wpf.Graph
{
    public abstract class DataloggerBase : ObservableCollection<ICanal>, IDatalogger
    {
        /// <summary>
        /// Factory hook that each concrete logger supplies; AddAndCreate calls it and then adds the
        /// result, so the span observer sees every channel made this way.
        /// </summary>
        protected abstract ICanal CreateCanal(string name, SensorTarget target, GravacaoLogger gravacao, ChannelSource? source, int[] indexInSource);

        /// <summary>
        /// Wired to the collection's OnPropertyChanged, so Name, MinInst, MaxInst and
        /// InstanteInicial are announced on the same PropertyChanged event as Count and the
        /// indexer.
        /// </summary>
        protected PropertyNotifier PropertyNotifier;

        /// <summary>
        /// Kept in a field so the observer stays referenced for as long as the logger.
        /// </summary>
        private readonly CollectionItemObserver<ObservableCollection<ICanal>, ICanal> _selfItemObserver;

        protected DataloggerBase(string name)
        {
            // Created first because the Name assignment at the end of this constructor and the
            // Verify methods raise notifications through it.
            PropertyNotifier = new PropertyNotifier(OnPropertyChanged);

            // Observes every channel in this collection, so a channel's MinInst and MaxInst, when it
            // is added and whenever they change, widen the logger's span.
            this._selfItemObserver = new CollectionItemObserver<ObservableCollection<ICanal>, ICanal>(this)
                {
                    ObserverFactory = n =>
                    {
                        // Checks the channel's current values when it is attached, because the
                        // registered handlers only fire on later changes; e.g. a logger at MinInst
                        // +∞ that gains a channel with MinInst 0 moves to 0 here.
                        VerifyMinInst(n);
                        VerifyMaxInst(n);
                        return new PropertyObserver<ICanal>(n).RegisterHandler(m => m.MinInst, VerifyMinInst).RegisterHandler(m=>m.MaxInst,VerifyMaxInst);
                    }
                };
            this.Name = name;
            this.Pontos = new ObservableCollection<PontoMarcado>();
        }


        #region Nome

        private string _name = string.Empty;

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _name, value);
            }
        }
        #endregion

        /// <summary>
        /// Filters lazily, so the result reflects the collection at the time it is enumerated, not
        /// when the indexer is read.
        /// </summary>
        public IEnumerable<ICanal> this[SensorTarget target]
        {
            get
            {
                return this.Where(n => n.Target == target);
            }
        }

        #region MinInst

        /// <summary>
        /// Starts at +∞ so the first channel's MinInst always replaces it; a logger with no
        /// channels reports +∞ here and −∞ for MaxInst.
        /// </summary>
        private double _minInst = Double.PositiveInfinity;

        public double MinInst
        {
            get
            {
                return this._minInst;
            }
            set
            {
                this.PropertyNotifier.SetAndRaiseIfNecessary(ref _minInst, value);
            }
        }

        /// <summary>
        /// Only lowers the value: with logger MinInst 2, a channel at 1.5 sets it to 1.5 and a
        /// channel at 3 leaves it at 2. A NaN MinInst fails the comparison and is never taken.
        /// </summary>
        private void VerifyMinInst(ICanal canal)
        {
            if (canal.MinInst < this.MinInst)
            {
                this.MinInst = canal.MinInst;
            }
        }
        #endregion


        #region MaxInst

        /// <summary>
        /// Starts at −∞ so the first channel's MaxInst always replaces it.
        /// </summary>
        private double _maxInst = double.NegativeInfinity;
        public double MaxInst
        {
            get
            {
                return this._maxInst;
            }
            set
            {
                this.PropertyNotifier.SetAndRaiseIfNecessary(ref _maxInst, value);
            }
        }

        /// <summary>
        /// Mirror of VerifyMinInst: only raises the value, e.g. from 10 to 12, never lowers it.
        /// </summary>
        private void VerifyMaxInst(ICanal canal)
        {
            if (canal.MaxInst > this.MaxInst)
            {
                this.MaxInst = canal.MaxInst;
            }
        }
        #endregion

        #region InstanteInicial

        private double? _instanteInicial;

        public double? InstanteInicial
        {
            get
            {
                return this._instanteInicial;
            }
            set
            {
                this.PropertyNotifier.SetAndRaiseIfNecessary(ref _instanteInicial, value);
            }
        }
        #endregion


        /// <summary>
        /// Created once in the constructor; the private setter keeps the same instance for the
        /// logger's life, so bindings to it stay valid.
        /// </summary>
        public ObservableCollection<PontoMarcado> Pontos { get; private set; }

        /// <summary>
        /// Adding raises CollectionChanged, so the item observer has already run the span checks on
        /// the new channel before it is returned.
        /// </summary>
        public ICanal AddAndCreate(string name, SensorTarget target, GravacaoLogger gravacao, ChannelSource? source, int[] indexInSource)
        {
            var canal = CreateCanal(name, target, gravacao, source, indexInSource);
            this.Add(canal);
            return canal;
        }
    }
}
