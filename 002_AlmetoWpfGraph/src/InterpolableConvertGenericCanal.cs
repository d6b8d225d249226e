/*
 * Returns raw channel values at any instant. When TRaw implements IConvertible it interpolates
 * linearly between the two samples around the instant. It uses the base lookup instead when TRaw
 * is not convertible or there are no samples. The surrounding sample is found either by a
 * nearest-element search or, when FixedStep is set, by dividing the time since the first sample by
 * the step. Instants before the first sample or at or after the last sample get the end value,
 * with no extrapolation.
 */
using MathHelpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using CollectionExtensions;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// Canal genérico projetado para os canais do Player.
    /// </summary>
    /// <typeparam name="TRaw">Tipo de dado que é gravado no canal</typeparam>
    /// <typeparam name="TConvert">Tipo de dado processado</typeparam>
    public abstract class InterpolableConvertGenericCanal<TRaw, TConvert> : ConvertGenericCanal<TRaw, TConvert>
        where TConvert : IConvertible
    {
        /// <summary>
        /// Computed once for each closed generic type by the static constructor, so the interface
        /// check is not repeated on every lookup.
        /// </summary>
        private readonly static bool RawConvertible;

        static InterpolableConvertGenericCanal()
        {
             
            RawConvertible = typeof(IConvertible).IsAssignableFrom(typeof(TRaw));
            
            
        }

        protected InterpolableConvertGenericCanal()
        {
        }


        protected InterpolableConvertGenericCanal(IList<IGenericSensorData<TRaw>> values)
            : base(values)
        {
        }


        protected InterpolableConvertGenericCanal(IList<double> instantes, IList<TRaw> values)
            : base(instantes, values)
        {
        }

        public override TRaw GetGenericRawValue(double instante)
        {
            if (!RawConvertible || this.Data.Count == 0)
            {
                return base.GetGenericRawValue(instante);
            }
            
            
            
            // With a fixed step the index is the whole number of steps since the first sample:
            // first at 0, step 0.5, instant 1.3 gives 2.6, truncated to 2. A step of zero or less
            // is treated as 1, and truncation toward zero maps small negative offsets to index 0.
            int index = FixedStep == null? this.Data.IndexOfNearestElement(instante,n=>n.Instante): (int)Math.Truncate(((instante-this.Data[0].Instante) / (FixedStep > 0 ? FixedStep.Value : 1)));

            // The nearest sample may lie after the instant; the one before it starts the pair.
            if (index > 0 && index < this.Data.Count && instante < this.Data[index].Instante)
            {
                index--;
            }
            
            
            // An instant before the first sample returns the first value, and an index on or past
            // the last sample returns the last value, so the pair read below always exists.
            if (index < 0)
            {
                return Data[0].Valor;
            }
            else if (index >= this.Data.Count - 1)
            {
                return Data[Data.Count - 1].Valor;
            }

            IGenericSensorData<TRaw> first = Data[index];
            IGenericSensorData<TRaw> second = Data[index + 1];
            // A computed index may not bracket the instant, for example when the samples are
            // spaced unevenly under a fixed step; the nearer end of the pair is then returned as
            // it is.
            if(instante<first.Instante)
            {
                return first.Valor;
            }

            if (instante > second.Instante)
            {
                return second.Valor;
            }



            // Samples (1, 10) and (3, 20) at instant 2 give 15. The result is converted back to
            // TRaw with the current culture, so an integer TRaw receives the interpolated value
            // converted to that type.
            double x0 = first.Instante;
            double y0 = ((IConvertible)first.Valor).ToDouble(CultureInfo.CurrentCulture);
            double x1 = second.Instante;
            double y1 = ((IConvertible)second.Valor).ToDouble(CultureInfo.CurrentCulture);
            

            var value = Interpolator.Linear(x0, y0, x1, y1, instante);

            return (TRaw)((IConvertible)value).ToType(typeof(TRaw), CultureInfo.CurrentCulture);
        }
    }
}
