/*
 * Attribute whose Freq field names a recording option, defaulting to Freq10H.
 */
using System;

namespace Almeto.Wpf.Graph
{
    public class AlwaysRecordDataloggerAttribute : Attribute
    {
        public GravacaoLogger Freq = GravacaoLogger.Freq10H;
    }
}
