/*
 * Reads the FreqGravacaoLoggerAttribute placed on each GravacaoLogger enum member through
 * reflection and caches it in an array. The array is indexed by the member's value cast to byte
 * and sized by the enum's member count.
 */
using System;
using System.Reflection;

namespace Almeto.Wpf.Graph
{
    public static class GravacaoLoggerUtils
    {
        /// <summary>
        /// Created on first lookup. Indexing by the byte value requires member values to fall below
        /// the member count.
        /// </summary>
        public static FreqGravacaoLoggerAttribute[] GravacaoLoggerAttributes;

        private static int _numOptions;

        public static int NumOptions
        {
            get
            {
                // The count is computed lazily and kept once it is positive.
                if (_numOptions <= 0)
                {
                    _numOptions = Enum.GetValues(typeof(GravacaoLogger)).Length;
                }

                return _numOptions;
            }
        }

        public static FreqGravacaoLoggerAttribute GetFreqGravacaoLoggerAttribute(GravacaoLogger gravacaoLogger)
        {
            if (GravacaoLoggerAttributes == null)
            {
                GravacaoLoggerAttributes = new FreqGravacaoLoggerAttribute[NumOptions];
            }

            var result = GravacaoLoggerAttributes[(byte)gravacaoLogger];

            // A member without the attribute caches null, so its reflection lookup repeats on
            // every call.
            if (result == null)
            {
                var type = typeof(GravacaoLogger);
                var name = Enum.GetName(type, gravacaoLogger);
                result = type.GetField(name).GetCustomAttribute<FreqGravacaoLoggerAttribute>();
                GravacaoLoggerAttributes[(byte)gravacaoLogger] = result;
            }

            return result;
        }
    }
}
