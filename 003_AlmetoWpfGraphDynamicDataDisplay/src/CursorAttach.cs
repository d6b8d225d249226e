using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts.Navigation;

namespace Almeto.Wpf.Graph.DynamicDataDisplay {
	/// <summary>
	/// Attached properties for CursorCoordinateGraph. They keep its screen Position and
	/// DataPosition, in data units, in step, and restyle parts of its template.
	/// </summary>
	public class CursorAttach : DependencyObject {
		//PropertyWrappers******

		#region DataPosition

		//Collection de cursores criados
		private static readonly List<CursorCoordinateGraph> Cursors = new List<CursorCoordinateGraph>();

		/// <summary>
		/// The static Cursors list marks a cursor whose change came from the other property. This
		/// lets the echoed change be dropped instead of being pushed back.
		/// </summary>
		public static readonly DependencyProperty DataPositionProperty =
			DependencyProperty.RegisterAttached("DataPosition", typeof(Point), typeof(CursorAttach),
				new UIPropertyMetadata(new Point(), OnDataPositionChanged));

		//Executado ao mudar a posição dos cursores
		private static void OnDataPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			CursorCoordinateGraph cursor = (CursorCoordinateGraph)d;

			// When AttachFollowMouse is false, both properties share one coordinate space and the
			// value is copied unconverted, so no plotter is needed.
			var newPosition = (Point)e.NewValue;

			// if AttachFollowMouse is set to true then transform data pos into screen pos else leave position as is (no transforms)
			var newPosition_trans = GetAttachFollowMouse(cursor) ? newPosition.DataToScreen(GetTransform(cursor)) : newPosition;

			// do nothing when OnPositionChanged fires the change event
			if (!Cursors.Contains(cursor)) {
				// If the cursor is in the list, this call is the echo of OnPositionChanged's
				// write, so it only releases the lock.
				Point oldPosition = cursor.Position;
				if (!oldPosition.Equals(newPosition_trans)) // avoid stack overflow error by only fire event when point changes
				{
					// add cursor to a list to lock it from event handler OnPositionChanged(object sender, EventArgs e)
					Cursors.Add(cursor);
					// SetCurrentValue keeps any binding on Position instead of replacing it with a
					// local value.
					cursor.SetCurrentValue(CursorCoordinateGraph.PositionProperty, newPosition_trans);
					// The echo, if Position is watched, has run by now; the lock is released either way.
					Cursors.Remove(cursor);
				}
			} else //We had locked the cursor, so remove the lock and wait for user input to produce an event
			{
				Cursors.Remove(cursor);
			}
		}

		//Wrapper para propriedade
		public static Point GetDataPosition(CursorCoordinateGraph target) {
			return (Point)target.GetValue(DataPositionProperty);
		}

		//Wrapper para propriedade
		public static void SetDataPosition(CursorCoordinateGraph target, Point value) {
			target.SetValue(DataPositionProperty, value);
		}

		#endregion

		#region WatchDataPosition

		static readonly PropertyDescriptor PositionPropertyDescriptor = System.ComponentModel.DependencyPropertyDescriptor
			.FromProperty(CursorCoordinateGraph.PositionProperty, typeof(CursorCoordinateGraph));

		public static readonly DependencyProperty WatchDataPositionProperty =
			DependencyProperty.RegisterAttached("WatchDataPosition", typeof(bool), typeof(CursorAttach),
				new UIPropertyMetadata(false, OnWatchDataPositionChanged));

		private static void OnWatchDataPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var cursor = (CursorCoordinateGraph)d;
			if ((bool)e.NewValue) {
				// The subscription lives on the shared descriptor, which holds the cursor, so it is
				// dropped while the cursor is unloaded and made again when it loads.
				PositionPropertyDescriptor.AddValueChanged(cursor, OnPositionChanged);
				cursor.Loaded += OnWatchedCursorLoaded;
				cursor.Unloaded += OnWatchedCursorUnloaded;
			} else {
				PositionPropertyDescriptor.RemoveValueChanged(cursor, OnPositionChanged);
				cursor.Loaded -= OnWatchedCursorLoaded;
				cursor.Unloaded -= OnWatchedCursorUnloaded;
			}
		}

		private static void OnWatchedCursorLoaded(object sender, RoutedEventArgs e) {
			// Removed first, so a cursor watched before its first load is subscribed once.
			PositionPropertyDescriptor.RemoveValueChanged(sender, OnPositionChanged);
			PositionPropertyDescriptor.AddValueChanged(sender, OnPositionChanged);
		}

		private static void OnWatchedCursorUnloaded(object sender, RoutedEventArgs e) {
			PositionPropertyDescriptor.RemoveValueChanged(sender, OnPositionChanged);
		}

		//Executado ao alterar a posição do cursor

		private static void OnPositionChanged(object sender, EventArgs e) {
			var cursor = (CursorCoordinateGraph)sender;
			var newPosition_trans = cursor.Position;

			// if AttachFollowMouse is set to true then transform screen pos into data coordinates pos else leave position as is (no transforms)
			Point newPosition = GetAttachFollowMouse(cursor) ? newPosition_trans.ScreenToData(GetTransform(cursor)) : newPosition_trans;

			if (!Cursors.Contains(cursor)) // do nothing when OnDataPositionChanged fires the change event
			{
				Point oldPosition = GetDataPosition(cursor);
				if (!newPosition.Equals(oldPosition)) // avoid stack overflow error by only fire event when point changes
				{
					Cursors.Add(cursor);
					cursor.SetCurrentValue(DataPositionProperty, newPosition);
				}
			}
			// Clears the lock in every case, including a lock set by OnDataPositionChanged whose
			// Position write arrives here.
			Cursors.Remove(cursor);
		}

		public static bool GetWatchDataPosition(CursorCoordinateGraph target) {
			return (bool)target.GetValue(WatchDataPositionProperty);
		}

		public static void SetWatchDataPosition(CursorCoordinateGraph target, bool value) {
			target.SetValue(WatchDataPositionProperty, value);
		}
		#endregion

		#region AttachFollowMouse

		/// <summary>
		/// Defaults to true, so positions are converted between screen and data space unless this
		/// is turned off.
		/// </summary>
		public static readonly DependencyProperty AttachFollowMouseProperty =
			DependencyProperty.RegisterAttached("AttachFollowMouse", typeof(bool), typeof(CursorAttach),
				new UIPropertyMetadata(true, OnAttachFollowMouseChanged));

		private static void OnAttachFollowMouseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var cursor = (CursorCoordinateGraph)d;
			bool attach = (bool)e.NewValue;
			// Keeps the cursor's FollowMouse in step with whether positions are converted.
			cursor.FollowMouse = attach;
		}

		public static bool GetAttachFollowMouse(CursorCoordinateGraph target) {
			return (bool)target.GetValue(AttachFollowMouseProperty);
		}

		public static void SetAttachFollowMouse(CursorCoordinateGraph target, bool value) {
			target.SetValue(AttachFollowMouseProperty, value);
		}

		#endregion

		#region InnerBorderBackground

		public static readonly DependencyProperty InnerBorderBackgroundProperty =
			DependencyProperty.RegisterAttached("InnerBorderBackground", typeof(Brush), typeof(CursorAttach),
				new UIPropertyMetadata(null, OnInnerBorderBackgroundChanged));

		private static void OnInnerBorderBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			CursorCoordinateGraph cursor = (CursorCoordinateGraph)d;
			// Template parts exist only after load, so until then the brush is applied from the
			// Loaded handler, which detaches itself.
			if (!cursor.IsLoaded) {
				cursor.Loaded += OnInnerBorderCursorLoaded;
			} else {
				SetInnerBorderBackground(cursor);
			}
		}

		private static void OnInnerBorderCursorLoaded(object sender, RoutedEventArgs e) {
			CursorCoordinateGraph cursor = (CursorCoordinateGraph)sender;

			cursor.Loaded -= OnInnerBorderCursorLoaded;

			SetInnerBorderBackground(cursor);
		}

		private static void SetInnerBorderBackground(CursorCoordinateGraph cursor) {
			// Uses the first TextBlock found depth-first and casts its visual parent to Border;
			// the cast throws for any other parent.
			TextBlock block = FindChildOfType<TextBlock>(cursor);
			if (block == null)
				return;

			((Border)VisualTreeHelper.GetParent(block)).Background = GetInnerBorderBackground(cursor);
		}

		public static Brush GetInnerBorderBackground(CursorCoordinateGraph target) {
			return (Brush)target.GetValue(InnerBorderBackgroundProperty);
		}

		public static void SetInnerBorderBackground(CursorCoordinateGraph target, Brush value) {
			target.SetValue(InnerBorderBackgroundProperty, value);
		}

		#endregion

		#region OuterBorderBackground

		public static readonly DependencyProperty OuterBorderBackgroundProperty =
			DependencyProperty.RegisterAttached("OuterBorderBackground", typeof(Brush), typeof(CursorAttach),
				new UIPropertyMetadata(null, OnOuterBorderBackgroundChanged));

		private static void OnOuterBorderBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			CursorCoordinateGraph cursor = (CursorCoordinateGraph)d;
			if (!cursor.IsLoaded) {
				cursor.Loaded += OnOuterBorderCursorLoaded;
			} else {
				SetOuterBorderBackground(cursor);
			}
		}

		private static void OnOuterBorderCursorLoaded(object sender, RoutedEventArgs e) {
			CursorCoordinateGraph cursor = (CursorCoordinateGraph)sender;

			cursor.Loaded -= OnOuterBorderCursorLoaded;

			SetOuterBorderBackground(cursor);
		}

		private static void SetOuterBorderBackground(CursorCoordinateGraph cursor) {
			// Fills the first Rectangle found depth-first; without one the brush is not applied.
			Rectangle rectangle = FindChildOfType<Rectangle>(cursor);
			if (rectangle == null)
				return;

			rectangle.Fill = GetOuterBorderBackground(cursor);
		}

		public static Brush GetOuterBorderBackground(CursorCoordinateGraph target) {
			return (Brush)target.GetValue(OuterBorderBackgroundProperty);
		}

		public static void SetOuterBorderBackground(CursorCoordinateGraph target, Brush value) {
			target.SetValue(OuterBorderBackgroundProperty, value);
		}

		#endregion

		#region XValueControlPosition

		public static readonly DependencyProperty XValueControlTopProperty =
			DependencyProperty.RegisterAttached("XValueControlTop", typeof(double),
				typeof(CursorAttach), new PropertyMetadata(double.NaN, OnXValueControlTopChanged));

		private static void OnXValueControlTopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			// The element named "horizGrid" is looked up in the cursor's name scope; if it is
			// missing, the value is ignored.
			Grid control = (Grid)((CursorCoordinateGraph)d).FindName("horizGrid");
			if (control != null) {
				Canvas.SetTop(control, (double)e.NewValue);
			}
		}

		public static double GetXValueControlTop(CursorCoordinateGraph target) {
			return (double)target.GetValue(XValueControlTopProperty);
		}

		public static void SetXValueControlTop(CursorCoordinateGraph target, double value) {
			target.SetValue(XValueControlTopProperty, value);
		}

		#endregion

		#region XValueControlVisibility

		public static readonly DependencyProperty XValueControlVisibilityProperty =
			DependencyProperty.RegisterAttached("XValueControlVisibility", typeof(Visibility),
				typeof(CursorAttach), new PropertyMetadata(Visibility.Visible, OnXValueControlVisibilityChanged));

		private static void OnXValueControlVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			Grid control = (Grid)((CursorCoordinateGraph)d).FindName("horizGrid");
			if (control != null) {
				control.Visibility = (Visibility)e.NewValue;
			}
		}

		public static void SetXValueControlVisibility(DependencyObject element, Visibility value) {
			element.SetValue(XValueControlVisibilityProperty, value);
		}

		public static Visibility GetXValueControlVisibility(DependencyObject element) {
			return (Visibility)element.GetValue(XValueControlVisibilityProperty);
		}

		#endregion

		#region CustomXFormat

		public static readonly DependencyProperty CustomXFormatProperty = DependencyProperty.RegisterAttached("CustomXFormat",
			typeof(string), typeof(CursorAttach), new PropertyMetadata(null, OnCustomXFormatChanged));

		private static void OnCustomXFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((CursorCoordinateGraph)d).CustomXFormat = (string)e.NewValue;
		}

		public static string GetCustomXFormat(CursorCoordinateGraph target) {
			return (string)target.GetValue(CustomXFormatProperty);
		}

		public static void SetCustomXFormat(CursorCoordinateGraph target, string value) {
			target.SetValue(CustomXFormatProperty, value);
		}

		#endregion

		#region HELPERS

		//Atalho para o transform
		private static CoordinateTransform GetTransform(CursorCoordinateGraph ccg) {
			// Requires the cursor to be attached to a Plotter2D; otherwise the cast or the
			// dereference throws.
			return ((Plotter2D)((IPlotterElement)ccg).Plotter).Transform;
		}

		/// <summary>
		/// Depth-first search that checks the root itself first and returns null when nothing
		/// matches.
		/// </summary>
		private static T FindChildOfType<T>(DependencyObject root) where T : DependencyObject {
			T obj = root as T;
			if (obj != null)
				return obj;

			int count = VisualTreeHelper.GetChildrenCount(root);
			for (int i = 0; i < count; i++) {
				var child = VisualTreeHelper.GetChild(root, i);
				obj = FindChildOfType<T>(child);
				if (obj != null)
					return obj;
			}

			return null;
		}

		#endregion
	}
}
