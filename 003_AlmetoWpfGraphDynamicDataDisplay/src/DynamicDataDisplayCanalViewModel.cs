/*
 * Base view model that exposes a channel as a chart data source and keeps optional scale limits.
 * The data source is built on first read through the subclass's adapter factory. Each limit getter
 * returns its stored override or, when none is set, the subclass's own channel extreme.
 */
using System.Linq.Expressions;
using System.Windows.Media;
using Almeto.Wpf.Graph.DynamicDataDisplay.Adapters;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Almeto.Wpf.Graph.DynamicDataDisplay {
	public abstract class DynamicDataDisplayCanalViewModel : CanalViewModel {
		private IPointDataSource _dataSource;
		public IPointDataSource DataSource {
			get { return _dataSource ?? (_dataSource = CreateAdaptedICanal(CanalModel)); }
			set {
				// Only a different reference is stored and raises a DataSource change
				// notification.
				if (_dataSource == value) return;
				_dataSource = value;
				RaisePropertyChanged(() => DataSource);
			}
		}

		protected abstract ICanalToIPointDataSourceAdapter CreateAdaptedICanal(ICanal canal);
		private double? _scaleMax;
		private double? _scaleMin;
		protected DynamicDataDisplayCanalViewModel(ICanal canal, bool isVisible, Color seriesColor, double seriesThickness)
			: base(canal, isVisible, seriesColor, seriesThickness) {
		}

		public abstract double GetCanalMax();

		public double GetScaleMax() {
			// With no override this falls back to GetCanalMax; e.g. after SetScaleMax(null) the
			// channel's own maximum is returned again.
			return _scaleMax ?? GetCanalMax();
		}

		public void SetScaleMax(double? max) {
			_scaleMax = max;
		}


		public abstract double GetCanalMin();


		public double GetScaleMin() {
			return _scaleMin ?? GetCanalMin();
		}

		public void SetScaleMin(double? min) {
			_scaleMin = min;
		}
	}
}
