/*
 * Maps a raw sensor reading linearly from a configured voltage range onto a configured value
 * range. Each of the four range properties stores its value through the shared PropertyNotifier
 * and passes RefreshCoeficiente as its callback. RefreshCoeficiente recomputes the slope that
 * ConvertValue uses and calls RaiseInvalidateNeeded. Property changes reach listeners through
 * RaisePropertyChanged.
 */
using Almeto.Mvvm;
using System.ComponentModel;

namespace Almeto.Wpf.Graph
{
	public class OutrosSensorExternoConfigBase : SensorExternoConfigBase, INotifyPropertyChanged
	{
		#region Attributes

		protected PropertyNotifier PropertyNotifier;

		double _tensaoMinima = 0;
		double _tensaoMaxima = 5;
		double _valorMinimo = -1;
		double _valorMaximo = 6;

		#endregion

		#region Constructor

		public OutrosSensorExternoConfigBase(string unidade)
			: base(unidade)
		{
			this.PropertyNotifier = new PropertyNotifier(this.RaisePropertyChanged);
			// Computes the slope from the default ranges; without this Coeficiente stays 0, and
			// ConvertValue returns ValorMinimo for every reading until a range property is set.
			RefreshCoeficiente();
		}

		#endregion

		#region Properties

		public double TensaoMinima
		{
			set { this.PropertyNotifier.SetAndRaiseIfNecessary(ref this._tensaoMinima, value, (n, m) => RefreshCoeficiente()); }
			get { return this._tensaoMinima; }
		}

		public double TensaoMaxima
		{
			set { this.PropertyNotifier.SetAndRaiseIfNecessary(ref this._tensaoMaxima, value, (n, m) => RefreshCoeficiente()); }
			get { return this._tensaoMaxima; }
		}

		public double ValorMinimo
		{
			set { this.PropertyNotifier.SetAndRaiseIfNecessary(ref this._valorMinimo, value, (n, m) => RefreshCoeficiente()); }
			get { return this._valorMinimo; }
		}

		public double ValorMaximo
		{
			set { this.PropertyNotifier.SetAndRaiseIfNecessary(ref this._valorMaximo, value, (n, m) => RefreshCoeficiente()); }
			get { return this._valorMaximo; }
		}

		#endregion

		#region Public Methods

		public override double ConvertValue(ushort value)
		{
			// The reading is divided by 10 before mapping. With the defaults, 25 becomes 2.5, then
			// (2.5 - 0) * 1.4 + (-1) = 2.5.
			return ((value / 10.0) - TensaoMinima) * Coeficiente + ValorMinimo;
		}

		#endregion

		#region Private Methods

		double Coeficiente { get; set; }

		void RefreshCoeficiente()
		{
			// The slope is the value span over the voltage span; the defaults give (6 - (-1)) / (5
			// - 0) = 1.4.
			Coeficiente = (ValorMaximo - ValorMinimo) / (TensaoMaxima - TensaoMinima);
			this.RaiseInvalidateNeeded();
		}

		#endregion

		#region INotifyPropertyChanged Implementation

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Handed to PropertyNotifier in the constructor as the method it calls to raise change
		/// notifications.
		/// </summary>
		protected void RaisePropertyChanged(PropertyChangedEventArgs args)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, args);
		}

		#endregion
	}
}
