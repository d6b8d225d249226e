/*
 * Base for every graph channel: it holds the notifying properties that place a channel (name,
 * source, indices, target, meter, group) and exposes its samples as ISensorData. Subclasses supply
 * the samples through CreateEnumerator and report changes to them through RaiseCollectionChanged,
 * which fires the CollectionChanged event. Each notifying setter except IndexInSource returns
 * early on an equal value, so listeners hear only real changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.Practices.Prism.ViewModel;

namespace Almeto.Wpf.Graph
{
    public abstract class CanalBase : NotificationObject, IEnumerable<ISensorData>
    {
        #region Fields

        private string _nome = string.Empty;
        /// <summary>
        /// New channels start in group 1.
        /// </summary>
        private int _group = 1;
        private ChannelSource? _source;
        private int[] _indexInSource;
        private SensorTarget _target;
        private MedidorTarget _medidor;

        #endregion

        #region Constructors

        protected CanalBase()
        {

        }
        #endregion

        #region Public properties

        public string Nome
        {
            get
            {
                return _nome;
            }
            set
            {
                if (_nome == value)
                    return;

                _nome = value;
                RaisePropertyChanged(() => Nome);
            }
        }

        public ChannelSource? Source
        {
            get
            {
                return _source;
            }

            set
            {
                if (_source == value)
                    return;

                _source = value;
                RaisePropertyChanged(() => Source);
            }
        }

        public int[] IndexInSource
        {
            get
            {
                return _indexInSource;
            }

            // Raises on every assignment, even of the same array, since there is no equality check
            // here.
            set
            {
                _indexInSource = value;
                RaisePropertyChanged(() => IndexInSource);
            }
        }

        public SensorTarget Target
        {
            get
            {
                return _target;
            }
            set
            {
                if (_target == value)
                    return;

                // The old target is kept so OnTargetChanged, which runs before listeners are told,
                // can compare the two.
                var oldValue = _target;
                _target = value;
                OnTargetChanged(oldValue, _target);
                RaisePropertyChanged(() => Target);
            }
        }

        /// <summary>
        /// Hook for subclasses; it does nothing by default.
        /// </summary>
        protected virtual void OnTargetChanged(SensorTarget oldTarget, SensorTarget newTarget)
        {
        }

        public MedidorTarget Medidor
        {
            get
            {
                return _medidor;
            }
            set
            {
                if (_medidor == value)
                    return;

                _medidor = value;
                RaisePropertyChanged(() => Medidor);
            }
        }

        /// <summary>
        /// Plain property with no notification; when set, ConvertGenericCanal finds samples by
        /// arithmetic on this step instead of by search.
        /// </summary>
        public double? FixedStep { get; set; }

        public int Group
        {
            get
            {
                return _group;
            }
            set
            {
                if (_group == value)
                    return;
                
                _group = value;
                RaisePropertyChanged(() => Group);
            }
        }

        #endregion

        #region Enumeration and change notification

        /// <summary>
        /// Both enumerators come from the same subclass method, so generic and non-generic
        /// enumeration yield the same samples.
        /// </summary>
        public IEnumerator<ISensorData> GetEnumerator()
        {
            return CreateEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return CreateEnumerator();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, args);
        }

        #endregion

        /// <summary>
        /// Called on each enumeration request to walk the channel's samples.
        /// </summary>
        protected abstract IEnumerator<ISensorData> CreateEnumerator();
    }
}
