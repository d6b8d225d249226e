namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// Dados de sensores genéricos sendo T o tipo do valor medido
    /// </summary>
    /// <typeparam name="T">Tipo do valor medido</typeparam>
    public interface IGenericSensorData<T> : ISensorData
    {
        /// <summary>
        /// Valor
        /// </summary>
        T Valor { get; set; }
    }
}
