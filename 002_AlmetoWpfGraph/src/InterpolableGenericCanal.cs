/*
 * Returns a channel's value at any instant by interpolating between the two samples that surround
 * it, instead of the base lookup. The pair is found by a nearest-sample search, or, when FixedStep
 * is set, by dividing the instant's offset from the first sample by the step. Instants outside the
 * data take the first or last value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Almeto.Mvvm;
using CollectionExtensions;

namespace Almeto.Wpf.Graph
{
    public class InterpolableGenericCanal<T> : GenericCanal<T>
        where T : IConvertible
    {
        private static readonly bool Convertible;

        static InterpolableGenericCanal()
        {
            Convertible = typeof(IConvertible).IsAssignableFrom(typeof(T));
        }

        public InterpolableGenericCanal()
        { }

        public InterpolableGenericCanal(IList<IGenericSensorData<T>> values)
            : base(values)
        { }

        public InterpolableGenericCanal(IList<double> instantes, IList<T> values)
            : base(instantes, values)
        { }

        #region Implementation of Generic canal

        public override T GetGenericRawValue(double instante)
        {
            if (!Convertible || Data.Count == 0)
            {
                return base.GetGenericRawValue(instante);
            }

            // With FixedStep 10 and samples at 0, 10 and 20, instante 15 gives 15 / 10 = 1.5,
            // which truncates to 1, so samples 10 and 20 bracket it. A step of zero or less is
            // treated as 1.
            int index = (FixedStep == null) ?
                        Data.IndexOfNearestElement(instante, n => n.Instante) :
                        (int)Math.Truncate((instante - Data[0].Instante) / (FixedStep > 0 ? (double)FixedStep : 1));

            // The nearest sample may lie after the instant; the one before it starts the pair.
            if (index > 0 && index < Data.Count && instante < Data[index].Instante)
            {
                index--;
            }

            if (index < 0)
            {
                return Data[0].Valor;
            }

            // An index at or past the last sample leaves no following sample to pair with, so the
            // last value is returned.
            if (index >= Data.Count - 1)
            {
                return Data[Data.Count - 1].Valor;
            }

            IGenericSensorData<T> anterior = Data[index];
            IGenericSensorData<T> posterior = Data[index + 1];

            if (instante < anterior.Instante)
            {
                return anterior.Valor;
            }
            if (instante > posterior.Instante)
            {
                return posterior.Valor;
            }

            double x0 = anterior.Instante;
            double y0 = anterior.Valor.ToDouble(CultureInfo.CurrentCulture);

            double x1 = posterior.Instante;
            double y1 = posterior.Valor.ToDouble(CultureInfo.CurrentCulture);

            double x = instante;

            var valorInterpolado = MathHelpers.Interpolator.Linear(x0, y0, x1, y1, x);

            // The interpolated double goes back to T through IConvertible.ToType, so for an
            // integral T the fraction is rounded by the conversion rather than kept.
            return (T)((IConvertible)valorInterpolado).ToType(typeof(T), CultureInfo.CurrentCulture);
        }

        #endregion
    }
}
