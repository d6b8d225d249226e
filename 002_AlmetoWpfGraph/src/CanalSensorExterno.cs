/*
 * Channel that stores raw 16-bit readings and converts them to doubles through a chosen sensor
 * config. For each registered target it keeps the allowed configs and the one last chosen; when
 * Target changes, ConfigOptions is refilled and Config is restored to that target's choice.
 * Changing Config, or an InvalidateNeeded event from it, raises a Reset so every converted sample
 * is read again. A target must be registered with AddSensorTargetOptions before it is set as
 * Target or a config is assigned, since both look it up in the map.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Almeto.Mvvm;

namespace Almeto.Wpf.Graph
{
    public class CanalSensorExterno: InterpolableConvertGenericCanal<ushort, double>
    {
        #region Fields

        /// <summary>
        /// Per target, Item1 is the list of allowed configs and Item2 the one currently chosen.
        /// </summary>
        private IDictionary<SensorTarget, Tuple<IEnumerable<ISensorExternoConfig>, ISensorExternoConfig>> _targetToConfigsMap;
        private PropertyObserver<CanalSensorExterno> _selfObserver;

        #endregion

        #region Constructor

        public CanalSensorExterno()
        {
            _targetToConfigsMap = new Dictionary<SensorTarget, Tuple<IEnumerable<ISensorExternoConfig>, ISensorExternoConfig>>();

            _sensorTargetOptions = new ObservableCollection<SensorTarget>();
            _configOptions = new ObservableCollection<ISensorExternoConfig>();

            SensorTargetOptions = new ReadOnlyObservableCollection<SensorTarget>(_sensorTargetOptions);
            ConfigOptions = new ReadOnlyObservableCollection<ISensorExternoConfig>(_configOptions);

            _selfObserver = new PropertyObserver<CanalSensorExterno>(this);
            // Watches this channel's own Target property so the config lists follow it.
            _selfObserver.RegisterHandler(n => n.Target, OnTargetChanged);
        }

        #endregion

        #region Public properties

        public ReadOnlyObservableCollection<SensorTarget> SensorTargetOptions { get; private set; }
        public ReadOnlyObservableCollection<ISensorExternoConfig> ConfigOptions { get; private set; }

        private ObservableCollection<SensorTarget> _sensorTargetOptions;
        private ObservableCollection<ISensorExternoConfig> _configOptions;

        private ISensorExternoConfig _config;
        public ISensorExternoConfig Config
        {
            get
            {
                return _config;
            }
            set
            {
                if (object.ReferenceEquals(_config, value))
                    return;

                // Detaches from the previous config so its later invalidations no longer reset
                // this channel.
                if (_config != null)
                    _config.InvalidateNeeded -= OnConfigInvalidateNeeded;

                _config = value;

                if (_config != null)
                {
                    // Records the choice for the current target while keeping its list of options.
                    _targetToConfigsMap[Target] = new Tuple<IEnumerable<ISensorExternoConfig>, ISensorExternoConfig>(_targetToConfigsMap[Target].Item1, _config);
                    _config.InvalidateNeeded += OnConfigInvalidateNeeded;
                }

                RaisePropertyChanged(() => Config);
                // A Reset, because every converted value may differ under the new config.
                RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        #endregion

        private void OnConfigInvalidateNeeded(object sender, EventArgs e)
        {
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnTargetChanged(CanalSensorExterno cse)
        {
            _configOptions.Clear();

            var tuple = _targetToConfigsMap[Target];

            foreach (var config in tuple.Item1)
                _configOptions.Add(config);

            // Restores the last choice; if that is the config already in use, the setter returns
            // without a reset.
            Config = tuple.Item2;
        }

        protected override double ConvertValor(ushort rawValue)
        {
            // Without a config the raw reading is returned unchanged as a double.
            if (Config == null)
                return rawValue;

            return Config.ConvertValue(rawValue);
        }

        public void AddSensorTargetOptions(SensorTarget target, ISensorExternoConfig config, params ISensorExternoConfig[] extraConfigs)
        {
            // With config A and extras B and C this builds [A, B, C], and A starts as the chosen
            // config; registering the same target twice throws from Dictionary.Add.
            var configs = new ISensorExternoConfig[extraConfigs.Length + 1];
            configs[0] = config;
            extraConfigs.CopyTo(configs, 1);

            _targetToConfigsMap.Add(target, new Tuple<IEnumerable<ISensorExternoConfig>, ISensorExternoConfig>(configs, config));
            _sensorTargetOptions.Add(target);
        }
    }
}
