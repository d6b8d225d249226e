/*
 * Holds a channel's readings in a list and keeps its time span and value bounds current as
 * readings are appended. Add requires strictly rising instants, passes each value through the
 * overridable CoerceAddedValue, updates Min and Max, stores the reading and then raises an Add
 * collection change. Lookups by instant choose an index, either from IndexOfNearestElement keyed
 * on Instante or from a fixed step counted from the first reading. The index is clamped into the
 * list before its value is returned, and GetRawValue and GetGenericRawValue both route through
 * GetValor.
 */
using System.Collections.Generic;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using CollectionExtensions;
using Estruturas;

namespace Almeto.Wpf.Graph
{
    public class GenericCanal<T> : GenericCanalBase<T>
    {
        public GenericCanal()
            : this(new List<IGenericSensorData<T>>())
        {
        }

        /// <summary>
        /// The list is stored as given and later Adds append to it. MinInst and MaxInst are read
        /// from the first and last entries, so the list is expected in rising Instante order.
        /// </summary>
        public GenericCanal(IList<IGenericSensorData<T>> values)
        {
            Data = values;

            // Readings given here seed the span, the bounds and the last instant, as Add would.
            if (values.Count > 0)
            {
                _lastAddedData = values[values.Count - 1];
                MinInst = values[0].Instante;
                MaxInst = _lastAddedData.Instante;
                Min = values.Min(n => n.Valor);
                Max = values.Max(n => n.Valor);
            }
        }

        public GenericCanal(IList<double> instantes, IList<T> values)
            : this(ComposeSensorData(instantes, values))
        {
        }

        protected IList<IGenericSensorData<T>> Data { get; private set; }

        /// <summary>
        /// Last stored reading; Add compares against it to enforce ordering, and its being null
        /// marks an empty channel.
        /// </summary>
        private IGenericSensorData<T> _lastAddedData;

        public void Add(double instante, T valor)
        {
            if (_lastAddedData == null)
            {
                MinInst = instante;
            }
            else
            {
                // Instants must rise strictly: a reading at the same instant as the previous one
                // throws as well.
                if (instante <= _lastAddedData.Instante)
                {
                    throw new ArgumentException("instante");
                }
            }

            MaxInst = instante;

            // Bounds are updated from the coerced value, so Min and Max always match what is
            // stored.
            var valorCoerced = CoerceAddedValue(valor);

            // The first reading sets both bounds; later ones widen them using the base Comparer.
            if (Data.Count > 0)
            {
                if (Comparer.Compare(valorCoerced, Min) < 0)
                {
                    Min = valorCoerced;
                }

                if (Comparer.Compare(valorCoerced, Max) > 0)
                {
                    Max = valorCoerced;
                }
            }
            else
            {
                Min = valorCoerced;
                Max = valorCoerced;
            }

            _lastAddedData = new GenericSensorData<T>(instante, valorCoerced);

            Data.Add(_lastAddedData);
            // The event fires only after the reading is in Data, so handlers that read the channel
            // see it.
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, _lastAddedData));

        }



        /// <summary>
        /// Override point for adjusting a value before it is stored; by default the value is
        /// returned unchanged.
        /// </summary>
        protected virtual T CoerceAddedValue(T value)
        {
            return value;
        }

        protected override T GetValor(double instante)
        {
            if (Data.Count == 0)
            {
                Debug.Assert(false, "Canal vazio");
                return default(T);
            }

            // With a fixed step, the index is the rounded number of steps from the first instant.
            // For example, a step of 0.5, a first instant of 10 and a query at 11.2 give 2.4,
            // which rounds to 2. A step of zero or below is replaced by 1.0.
            var index = FixedStep == null
               ? Data.IndexOfNearestElement(instante, n => n.Instante)
               : (int)Math.Round((instante - Data[0].Instante) / (FixedStep > 0 ? FixedStep.Value : 1.0));

            // Instants before the first or after the last reading clamp to the end entries instead
            // of failing.
            if (index < 0)
            {
                index = 0;
            }

            if (index >= Data.Count)
            {
                index = Data.Count - 1;
            }

            return Data[index].Valor;
        }

        
        /// <summary>
        /// Enumerates the stored list directly, in insertion order.
        /// </summary>
        protected override IEnumerator<IGenericSensorData<T>> CreateGenericEnumerator()
        {
            return Data.GetEnumerator();
        }

        /// <summary>
        /// Sealed so the object form always boxes the typed GetGenericRawValue result.
        /// </summary>
        public sealed override object GetRawValue(double instante)
        {
            return GetGenericRawValue(instante);
        }

        public virtual T GetGenericRawValue(double instante)
        {
            return GetValor(instante);
        }
    }
}
