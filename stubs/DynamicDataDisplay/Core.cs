// Stand-in for the DynamicDataDisplay chart library: only the members this project calls, with plain bodies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
	/// <summary>A rectangle in data (viewport) coordinates, Y growing upwards.</summary>
	public struct DataRect
	{
		public DataRect(double xMin, double yMin, double width, double height)
			: this()
		{
			XMin = xMin;
			YMin = yMin;
			Width = width;
			Height = height;
		}

		public double XMin { get; }

		public double YMin { get; }

		public double Width { get; set; }

		public double Height { get; set; }

		public double XMax { get { return XMin + Width; } }

		public double YMax { get { return YMin + Height; } }

		public Size Size { get { return new Size(Width, Height); } }

		public static explicit operator DataRect(Rect rect)
		{
			return new DataRect(rect.X, rect.Y, rect.Width, rect.Height);
		}

		internal static DataRect FromPoints(Point a, Point b)
		{
			return new DataRect(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
		}
	}

	/// <summary>Maps between data, viewport and screen coordinates.</summary>
	public sealed class CoordinateTransform
	{
		private readonly DataRect _visible;
		private readonly Rect _screen;
		private readonly DataTransform _dataTransform;

		internal CoordinateTransform(DataRect visible, Rect screen, DataTransform dataTransform)
		{
			_visible = visible;
			_screen = screen;
			_dataTransform = dataTransform;
		}

		internal CoordinateTransform WithDataTransform(DataTransform dataTransform)
		{
			return new CoordinateTransform(_visible, _screen, dataTransform);
		}

		internal Point DataToViewport(Point p)
		{
			return _dataTransform == null ? p : _dataTransform.DataToViewport(p);
		}

		internal Point ViewportToData(Point p)
		{
			return _dataTransform == null ? p : _dataTransform.ViewportToData(p);
		}

		internal Point ViewportToScreen(Point p)
		{
			double x = _screen.Left + (p.X - _visible.XMin) / _visible.Width * _screen.Width;
			double y = _screen.Bottom - (p.Y - _visible.YMin) / _visible.Height * _screen.Height;
			return new Point(x, y);
		}

		internal Point ScreenToViewport(Point p)
		{
			double x = _visible.XMin + (p.X - _screen.Left) / _screen.Width * _visible.Width;
			double y = _visible.YMin + (_screen.Bottom - p.Y) / _screen.Height * _visible.Height;
			return new Point(x, y);
		}
	}

	/// <summary>Maps data coordinates to viewport coordinates and back.</summary>
	public abstract class DataTransform
	{
		internal abstract Point DataToViewport(Point p);

		internal abstract Point ViewportToData(Point p);
	}

	public sealed class LambdaDataTransform : DataTransform
	{
		private readonly Func<Point, Point> _dataToViewport;
		private readonly Func<Point, Point> _viewportToData;

		public LambdaDataTransform(Func<Point, Point> dataToViewport, Func<Point, Point> viewportToData)
		{
			_dataToViewport = dataToViewport;
			_viewportToData = viewportToData;
		}

		internal override Point DataToViewport(Point p)
		{
			return _dataToViewport(p);
		}

		internal override Point ViewportToData(Point p)
		{
			return _viewportToData(p);
		}
	}

	/// <summary>Coordinate conversions and zooming.</summary>
	public static class CoordinateExtensions
	{
		public static Point DataToScreen(this Point p, CoordinateTransform transform)
		{
			return transform.ViewportToScreen(transform.DataToViewport(p));
		}

		public static IEnumerable<Point> DataToScreen(this IEnumerable<Point> points, CoordinateTransform transform)
		{
			return points.Select(p => p.DataToScreen(transform));
		}

		public static Point ScreenToData(this Point p, CoordinateTransform transform)
		{
			return transform.ViewportToData(transform.ScreenToViewport(p));
		}

		public static Point ScreenToViewport(this Point p, CoordinateTransform transform)
		{
			return transform.ScreenToViewport(p);
		}

		public static DataRect ScreenToViewport(this Rect rect, CoordinateTransform transform)
		{
			return DataRect.FromPoints(transform.ScreenToViewport(rect.TopLeft), transform.ScreenToViewport(rect.BottomRight));
		}

		public static Rect ViewportToScreen(this DataRect rect, CoordinateTransform transform)
		{
			return new Rect(transform.ViewportToScreen(new Point(rect.XMin, rect.YMin)), transform.ViewportToScreen(new Point(rect.XMax, rect.YMax)));
		}

		public static DataRect ViewportToData(this DataRect rect, CoordinateTransform transform)
		{
			return DataRect.FromPoints(transform.ViewportToData(new Point(rect.XMin, rect.YMin)), transform.ViewportToData(new Point(rect.XMax, rect.YMax)));
		}

		/// <summary>Scales the rectangle by ratio around zoomCenter; a ratio below 1 zooms in.</summary>
		public static DataRect Zoom(this DataRect rect, Point zoomCenter, double ratio)
		{
			return rect.ZoomX(zoomCenter, ratio).ZoomY(zoomCenter, ratio);
		}

		public static DataRect ZoomX(this DataRect rect, Point zoomCenter, double ratio)
		{
			double xMin = zoomCenter.X - (zoomCenter.X - rect.XMin) * ratio;
			return new DataRect(xMin, rect.YMin, rect.Width * ratio, rect.Height);
		}

		public static DataRect ZoomY(this DataRect rect, Point zoomCenter, double ratio)
		{
			double yMin = zoomCenter.Y - (zoomCenter.Y - rect.YMin) * ratio;
			return new DataRect(rect.XMin, yMin, rect.Width, rect.Height * ratio);
		}
	}
}
