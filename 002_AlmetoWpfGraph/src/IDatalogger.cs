/*
 * Contract for a datalogger: a named, change-notifying collection of channels. The channels can be
 * filtered by sensor target and added through AddAndCreate. It also reports its time span, an
 * optional initial instant and its marked points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Almeto.Wpf.Graph
{
    public interface IDatalogger : INotifyCollectionChanged, IEnumerable<ICanal>, IEnumerable
    {
        String Name { get; set; }

        IEnumerable<ICanal> this[SensorTarget target] { get; }

        ICanal AddAndCreate(String name, SensorTarget target, GravacaoLogger gravacao, ChannelSource? source, Int32[] indexInSource);

        Double MinInst { get; }

        Double MaxInst { get; }

        Double? InstanteInicial { get; set; }

        ObservableCollection<PontoMarcado> Pontos { get; }
    }
}
