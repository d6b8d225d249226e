/*
 * Marker attribute with no members; only its presence on a target can be read.
 */
using System;

namespace Almeto.Wpf.Graph
{
    public class MultiChannelSingleTargetAttribute : Attribute
    {
    }
}
