/*
 * Base for channels whose samples have a fixed value type T. The typed indexer and enumerator
 * delegate to the abstract GetValor and CreateGenericEnumerator, and the explicit ICanal members
 * box those same results for untyped callers. Min and Max raise a change only when Comparer finds
 * the new value different. MinInst and MaxInst ignore changes smaller than 0.0001.
 * ComposeSensorData lets subclasses turn parallel lists into sample objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Almeto.Mvvm;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// Base para canais genéricos
    /// </summary>
    /// <typeparam name="T">Tipo do dado do canal</typeparam>
    public abstract class GenericCanalBase<T> : CanalBase, IGenericCanal<T>
    {
        protected GenericCanalBase()
        {
            // Set once here; Min and Max use it to decide whether a new value counts as a change.
            this.Comparer = Comparer<T>.Default;
        }

        /// <summary>
        /// Untyped view of the typed indexer, boxing the T that GetValor returns.
        /// </summary>
        object ICanal.this[double instante]
        {
            get { return this[instante]; }
        }


        public T this[double instante]
        {
            get
            {
                return this.GetValor(instante);
            }
        }
        #region GetEnumerator

        public IEnumerator<IGenericSensorData<T>> GetEnumerator()
        {
            return CreateGenericEnumerator();
        }

        #endregion
  
        #region Max

        private T _max;

        public T Max
        {
            get
            {
                return this._max;
            }
            protected set
            {
                // Values the comparer rates equal leave the field as it is and raise nothing, so a
                // value equal to the current one causes no notification.
                if (Comparer.Compare(this._max, value) != 0)
                {
                    this._max = value;
                    this.RaisePropertyChanged(() => this.Max);
                }
            }
        }
        #endregion

        #region Min

        private T _min;

        public T Min
        {
            get
            {
                return this._min;
            }
            protected set
            {
                if (Comparer.Compare(this._min, value) != 0)
                {
                    this._min = value;
                    this.RaisePropertyChanged(() => this.Min);
                }
            }
        }
        #endregion

        #region MaxInst

        /// <summary>
        /// Defaults to 1 while MinInst defaults to 0, so a new channel spans the instants 0 to 1.
        /// </summary>
        private double _maxInst = 1d;

        /// <summary>
        /// Gets the max inst.
        /// </summary>
        /// <value>The max inst.</value>
        public double MaxInst
        {
            get
            {
                return this._maxInst;
            }
            set
            {
                // Differences under 0.0001 are ignored: setting 1.00005 while the value is 1
                // leaves it at 1 and raises nothing, while 1.001 is stored and announced.
                if (Math.Abs(this._maxInst - value) < 0.0001)
                {
                    return;
                }
                this._maxInst = value;
                this.RaisePropertyChanged(() => this.MaxInst);
            }
        }
        #endregion

        #region MinInst

        private double _minInst;

        /// <summary>
        /// Gets the min inst.
        /// </summary>
        /// <value>The min inst.</value>
        public double MinInst
        {
            get
            {
                return this._minInst;
            }
            set
            {
                // Same 0.0001 tolerance as MaxInst, so a tiny move of the start instant is neither
                // stored nor announced.
                if (Math.Abs(this._minInst - value) < 0.0001)
                {
                    return;
                }
                this._minInst = value;
                this.RaisePropertyChanged(() => this.MinInst);
            }
        }
        #endregion

        #region ICanal Members

        object ICanal.Max
        {
            get { return this.Max; }
        }

        object ICanal.Min
        {
            get { return this.Min; }
        }

        /// <summary>
        /// Reuses the typed enumerator, so untyped and typed enumeration yield the same items in
        /// the same order.
        /// </summary>
        protected override IEnumerator<ISensorData> CreateEnumerator()
        {
            return this.CreateGenericEnumerator();
        }

        #endregion


        #region Helpers

        protected abstract T GetValor(double instante);
       
        protected abstract IEnumerator<IGenericSensorData<T>> CreateGenericEnumerator();

        public abstract object GetRawValue(double instante);


        /// <summary>
        /// Pairs the lists by index, e.g. instants [0, 1] and values [5, 7] give (0, 5) and (1, 7).
        /// Lists of different lengths throw ArgumentException before anything is built.
        /// </summary>
        protected static IList<IGenericSensorData<TData>> ComposeSensorData<TData>(IList<double> instantes, IList<TData> valores)
        {
            if (instantes.Count != valores.Count)
                throw new ArgumentException("valores.Count");

            var returnList = new List<IGenericSensorData<TData>>(instantes.Count);

            for (int i = 0; i < instantes.Count; i++)
            {
                returnList.Add(new GenericSensorData<TData>(instantes[i], valores[i]));
            }

            return returnList;
        }
        #endregion

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        public IComparer<T> Comparer { get; private set; }
    }
}
