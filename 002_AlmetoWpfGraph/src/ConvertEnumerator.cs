/*
 * Enumerator adapter that converts raw samples as it walks them: each MoveNext advances the
 * wrapped enumerator and, on success, builds a new sample with the same instant and the converted
 * value. Conversion happens at enumeration time, so a changed conversion shows up on the next
 * pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Almeto.Wpf.Graph
{
    public class ConvertEnumerator<TRaw, TConvert> : IEnumerator<IGenericSensorData<TConvert>>
    {
        private readonly IEnumerator<IGenericSensorData<TRaw>> _baseEnumerator;
        private Func<TRaw, TConvert> _convert;

        public ConvertEnumerator(IEnumerator<IGenericSensorData<TRaw>> baseEnumerator, Func<TRaw, TConvert> convert)
        {
            _baseEnumerator = baseEnumerator;
            _convert = convert;
        }


        public IGenericSensorData<TConvert> Current { get; private set; }

        public void Dispose()
        {
            _baseEnumerator.Dispose();
            _convert = null;
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public bool MoveNext()
        {
            var moved = _baseEnumerator.MoveNext();
            if (moved)
            {
                var raw = _baseEnumerator.Current;
                // After the last sample, MoveNext returns false and Current keeps the last
                // converted sample; Reset does not clear it.
                Current = new GenericSensorData<TConvert>(raw.Instante, _convert(raw.Valor));
            }
            return moved;
        }
        public void Reset()
        {
            _baseEnumerator.Reset();
        }
    }
}
