using Almeto.Mvvm;
using System;
using System.Linq.Expressions;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// View Model que expõe Estatísticas do Canal e gerencia as Updates
    /// </summary>
    /// <typeparam name="TCanalSensorData">Generic Type do Sensor Data do Canal</typeparam>
    /// <typeparam name="TEstatType">Tipo da Estatística</typeparam>
    public abstract class EstatisticaViewModel<TCanalSensorData, TEstatType> : EstatisticaViewModel<TEstatType>
    {
        public new IGenericCanal<TCanalSensorData> Canal
        {
            get
            {
                // Returns null when the assigned channel is not an IGenericCanal of this data
                // type.
                return base.Canal as IGenericCanal<TCanalSensorData>;
            }
            set
            {
                base.Canal = value;
            }
        }
    }
}
