/*
 * Converts raw channel samples with a delegate passed to the constructor, so a converting channel
 * can be built without writing a subclass. The three constructors mirror the ways the base class
 * takes data: none, ready-made samples, or parallel lists of instants and raw values.
 */
using System;
using System.Collections.Generic;

namespace Almeto.Wpf.Graph
{
    public class DelegateConvertGenericCanal<TRaw, TConvert> : ConvertGenericCanal<TRaw, TConvert>
    {
        #region Construtores

        public DelegateConvertGenericCanal(Func<TRaw, TConvert> convert)
        {
            this._convert = convert;
        }

        public DelegateConvertGenericCanal(Func<TRaw, TConvert> convert, IList<IGenericSensorData<TRaw>> values)
            : base(values)
        {
            this._convert = convert;
        }

        public DelegateConvertGenericCanal(Func<TRaw, TConvert> convert, IList<double> instantes, IList<TRaw> values)
            : base(instantes, values)
        {
            this._convert = convert;
        }
        #endregion

        /// <summary>
        /// Set by every constructor and never replaced; ConvertValor calls it once per raw value.
        /// </summary>
        private Func<TRaw, TConvert> _convert;

        protected override TConvert ConvertValor(TRaw rawValue)
        {
            return _convert(rawValue);
        }
    }
}
