/*
 * Channel that stores raw samples and converts them to a display type only when read, through the
 * subclass's ConvertValor. Add accepts strictly increasing instants, widens the time span and the
 * converted Min and Max, and reports the converted sample as an Add change. Reads by instant find
 * the nearest raw sample, or compute its index from FixedStep, and clamp to the stored range.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using CollectionExtensions;

namespace Almeto.Wpf.Graph
{
    public abstract class ConvertGenericCanal<TRaw, TConvert> : GenericCanalBase<TConvert>
    {
        #region Internal fields

        /// <summary>
        /// Negative infinity lets the first Add on an empty channel pass the ordering check.
        /// </summary>
        private double _lastInstant = Double.NegativeInfinity;

        private bool _boundsSeeded;

        #endregion

        #region Constructor

        protected ConvertGenericCanal()
            : this(new List<IGenericSensorData<TRaw>>())
        {
        }

        protected ConvertGenericCanal(IList<IGenericSensorData<TRaw>> values)
        {
            // The list is stored, not copied, so later Adds append to the caller's list; it is
            // taken as ordered by instant, since its first and last entries set the span.
            Data = values;

            // Samples given here seed the span and the last instant; they seed Min and Max on the
            // first Add, as a subclass can convert only once it is built.
            if (values.Count > 0)
            {
                _lastInstant = values[values.Count - 1].Instante;
                MinInst = values[0].Instante;
                MaxInst = _lastInstant;
            }
        }

        protected ConvertGenericCanal(IList<double> instantes, IList<TRaw> values)
            : this(ComposeSensorData(instantes, values))
        {
        }

        #endregion

        #region Protected members

        protected IList<IGenericSensorData<TRaw>> Data { get; private set; }

        protected abstract TConvert ConvertValor(TRaw rawValue);

        #endregion

        #region Public methods

        public void Add(double instante, TRaw valor)
        {
            // Equal instants are rejected as well as earlier ones.
            if (instante <= _lastInstant)
                throw new ArgumentException("instante");

            if (instante < MinInst)
                MinInst = instante;
            if (instante > MaxInst)
                MaxInst = instante;

            var valorCon = ConvertValor(valor);

            // On the first Add only, samples passed to the constructor are converted once to set
            // Min and Max; the flag is then set even if there were none.
            if (!_boundsSeeded && Data.Count > 0)
            {
                var convertidos = Data.Select(n => ConvertValor(n.Valor)).ToList();
                Min = convertidos.Min();
                Max = convertidos.Max();
            }
            _boundsSeeded = true;

            // With no earlier samples, the new value alone defines both bounds.
            if (Data.Count > 0)
            {
                if (Comparer.Compare(valorCon, Min) < 0)
                    Min = valorCon;
                if (Comparer.Compare(valorCon, Max) > 0)
                    Max = valorCon;
            }
            else
            {
                Min = valorCon;
                Max = valorCon;
            }

            _lastInstant = instante;

            IGenericSensorData<TRaw> sData = new GenericSensorData<TRaw>(instante, valor);
            Data.Add(sData);

            IGenericSensorData<TConvert> sConData = new GenericSensorData<TConvert>(instante, valorCon);
            // The event carries the converted sample, not the raw one stored in Data.
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, sConData));
        }

        public IEnumerator<IGenericSensorData<TRaw>> GetRawEnumerator()
        {
            return Data.GetEnumerator();
        }

        public sealed override object GetRawValue(double instante)
        {
            return GetGenericRawValue(instante);
        }

        public virtual TRaw GetGenericRawValue(double instante)
        {
            if (Data.Count == 0)
                return default(TRaw);

            int index;
            if (FixedStep == null)
                index = Data.IndexOfNearestElement(instante, n => n.Instante);
            else
            {
                var delta = instante - Data[0].Instante;
                // The index is the offset from the first sample counted in steps: with first
                // instant 10, step 0.5 and 11.2 asked, 1.2 / 0.5 = 2.4 rounds to 2. Math.Round
                // rounds halves to even, so 2.5 gives 2. A step of zero or less is treated as 1.
                index = (int)Math.Round(delta / (FixedStep > 0 ? FixedStep.Value : 1)); 
            }

            // Instants before the first or after the last sample clamp to the end samples.
            if (index < 0)
                index = 0;
            if (index >= Data.Count)
                index = Data.Count - 1;

            return Data[index].Valor;
        }
        #endregion



        #region Internal access

        protected override TConvert GetValor(double instante)
        {
            return ConvertValor(GetGenericRawValue(instante));
        }

        #endregion

        protected override IEnumerator<IGenericSensorData<TConvert>> CreateGenericEnumerator()
        {
            // Passes ConvertValor itself, so values are converted during each enumeration with
            // whatever conversion applies at that moment.
            return new ConvertEnumerator<TRaw, TConvert>(Data.GetEnumerator(), ConvertValor);
        }
    }
}
