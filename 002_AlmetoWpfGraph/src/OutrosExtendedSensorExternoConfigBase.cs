/*
 * Maps a signed raw reading in tenths of a volt onto the straight line from (TensaoMinima,
 * ValorMinimo) to (TensaoMaxima, ValorMaximo). The slope is cached in Coeficiente and recomputed
 * when a bound is set.
 */
namespace Almeto.Wpf.Graph
{
	/// <summary>
	/// The extended twin of OutrosSensorExternoConfigBase: the same voltage-to-value line, on a
	/// signed reading in tenths of a volt.
	/// </summary>
	public class OutrosExtendedSensorExternoConfigBase : GenericExtendedSensorExternoConfigBase<double>
	{
		double _tensaoMinima = 0;
		double _tensaoMaxima = 5;
		double _valorMinimo = -1;
		double _valorMaximo = 6;

		public OutrosExtendedSensorExternoConfigBase(string name, string unidade)
			: base(name, unidade)
		{
			// Field initializers bypass the setters, so the slope is computed here. With the
			// defaults it is (6 - -1) / (5 - 0) = 1.4.
			RefreshCoeficiente();
		}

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

		public override double GenericConvertValue(short value)
		{
			// Dividing by 10.0 rather than 10 keeps fractional volts. For example, raw 25 gives
			// (2.5 - 0) * 1.4 + -1 = 2.5.
			return ((value / 10.0) - TensaoMinima) * Coeficiente + ValorMinimo;
		}

		double Coeficiente { get; set; }

		void RefreshCoeficiente()
		{
			Coeficiente = (ValorMaximo - ValorMinimo) / (TensaoMaxima - TensaoMinima);
			// The slope is updated before InvalidateNeeded fires, so listeners that redraw use the
			// new line.
			this.RaiseInvalidateNeeded();
		}
	}
}
