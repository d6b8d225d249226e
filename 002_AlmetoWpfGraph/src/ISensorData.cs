using System;
using System.ComponentModel;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// Interface para dados de um instante no tempo seja o valor qual for
    /// </summary>
    public interface ISensorData : INotifyPropertyChanged
    {
        /// <summary>
        /// Valor
        /// </summary>
        Object Valor { get; }
        /// <summary>
        /// Instante
        /// </summary>
        Double Instante { get; }
    }
}
