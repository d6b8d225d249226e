/*
 * A serializable pressure configuration that only passes its display name and the unit "bar" to
 * its base; all conversion behaviour comes from the base class.
 */
using System;
using System.Runtime.Serialization;
using Estruturas;

namespace Almeto.Wpf.Graph
{
    [Serializable]
    public class PressaoOutrosExtendedSensorExternoConfig : OutrosExtendedSensorExternoConfigBase
    {
        public PressaoOutrosExtendedSensorExternoConfig():
            base("Pressão (outros)","bar")
        {
        }

        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {

        }
    }
}
