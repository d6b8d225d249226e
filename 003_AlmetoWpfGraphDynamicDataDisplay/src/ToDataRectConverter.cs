/*
 * Turns an X range and two decimal Y bounds into a DataRect for a multi-binding, and splits a
 * DataRect back into the same three values. Unset, wrongly typed or reversed input makes it return
 * Binding.DoNothing, so the binding leaves its target unchanged.
 */
using System.Windows.Data;
using Almeto.Extensions;
using System;
using System.Linq;
using Microsoft.Research.DynamicDataDisplay;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
	public class ToDataRectConverter : IMultiValueConverter
	{

		#region Implementation of IMultiValueConverter

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				if (values.Any(n => n == System.Windows.DependencyProperty.UnsetValue))
					return Binding.DoNothing;

				var x = values[0] as Range;
				var y1 = (decimal)values[1];
				var y2 = (decimal)values[2];

				if (x == null)
					return Binding.DoNothing;

				var xmin = decimal.ToDouble(x.Start);
				var xmax = decimal.ToDouble(x.End);

				var ymin = decimal.ToDouble(y1);
				var ymax = decimal.ToDouble(y2);

				// Reversed bounds give no rect; for x 0..10 and y -5..5 the result is DataRect(0,
				// -5, 10, 10).
				if (xmin > xmax || ymin > ymax)
					return Binding.DoNothing;

				return new DataRect(xmin, ymin, xmax - xmin, ymax - ymin);
			}
			catch (InvalidCastException)
			{
				return Binding.DoNothing;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				var dataRect = (DataRect)value;

				var xmin = dataRect.XMin;
				var xmax = dataRect.XMax;
				var ymin = dataRect.YMin;
				var ymax = dataRect.YMax;

				// Casting a NaN, infinite or out-of-range double to decimal throws
				// OverflowException, which the catch below turns into DoNothing.
				var x = new Range((decimal)xmin, (decimal)xmax);
				var y1 = (decimal)ymin;
				var y2 = (decimal)ymax;

				return new System.Collections.ArrayList
				{
					x, y1, y2
				}.ToArray();
			}
			catch (Exception)
			{
				return new System.Collections.ArrayList { System.Windows.Data.Binding.DoNothing }.ToArray();
			}
		}

		#endregion
	}
}
