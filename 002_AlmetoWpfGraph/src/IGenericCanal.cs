using System.Collections.Generic;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// Canal genérico sendo T o tipo do valor medido
    /// </summary>
    /// <typeparam name="T">Tipo do valor medido</typeparam>
    public interface IGenericCanal<T> : ICanal, IEnumerable<IGenericSensorData<T>>
    {
        /// <summary>
        /// Typed overloads that hide the object-typed members of ICanal.
        /// </summary>
        T this[double instante] { get; }
        T Max { get; }
        T Min { get; }
    }
}
