/*
 * Boolean channel that adds no behavior; its constructors pass ready samples, or matching lists of
 * instants and values, straight to GenericCanal.
 */
using System;
using System.Collections.Generic;

namespace Almeto.Wpf.Graph
{
    public class CanalDigital : GenericCanal<Boolean>
    {
        public CanalDigital()
        {
        }

        public CanalDigital(IList<IGenericSensorData<bool>> values)
            : base(values)
        {
        }

        public CanalDigital(IList<double> instantes, IList<bool> values)
            : base(instantes, values)
        {
        }
    }
}
