/*
 * Contract for a recorded channel: a change-notifying, enumerable series of sensor samples looked
 * up by instant. It also exposes the channel's name, source, positions in that source, sensor and
 * meter targets, value and instant extremes, group, and optional fixed step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Almeto.Wpf.Graph
{
    public interface ICanal : INotifyPropertyChanged, INotifyCollectionChanged, IEnumerable<ISensorData>, IEnumerable
    {
        String Nome {get; set; }
        ChannelSource? Source { get; set; }
        Int32[] IndexInSource { get; set; }
        SensorTarget Target { get; set; }
        MedidorTarget Medidor { get; set; }

        Object this[Double instante] { get; }

        Object GetRawValue(Double instante);

        Object Max { get; }

        Object Min { get; }

        Double MinInst { get; }

        Double MaxInst { get; }

        Int32 Group { get; set; }

        Double? FixedStep { get; set; }
    }
}
