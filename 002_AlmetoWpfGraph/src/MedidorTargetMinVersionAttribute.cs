/*
 * Attribute carrying a minimum version as a free-form string.
 */
using System;

namespace Almeto.Wpf.Graph
{
    public class MedidorTargetMinVersionAttribute : Attribute
    {
        public string Version;
    }
}
