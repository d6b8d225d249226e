/*
 * Extends the channel contract with the CAN peripheral the channel is tied to.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Almeto.Wpf.Graph
{
    public interface ICanalCan : ICanal, INotifyPropertyChanged, INotifyCollectionChanged, IEnumerable<ISensorData>, IEnumerable
    {
        PerifericoCan Periferico { get; set; }
    }
}
