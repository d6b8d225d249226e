/*
 * Adds mouse zooming to a DynamicDataDisplay plotter. A left-button drag draws a selection
 * rectangle on a lazily created adorner, and the release converts that rectangle from screen to
 * viewport coordinates and makes it the visible area. The wheel scales the visible area around the
 * mouse. ZoomMode restricts both gestures to the allowed axes, and every new visible rectangle
 * passes through CoerceVisible to keep its size within the configured limits. The cached adorner
 * is discarded when the plotter unloads.
 */
using System;
using System.Linq;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Navigation;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
    public class ZoomMouseNavigation : MouseNavigationBase
    {
        #region AdornerLayerStyle dependency property.

        /// <summary>
        /// Identifies the AdornerLayerStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty AdornerLayerStyleProperty = DependencyProperty.Register(
          "AdornerLayerStyle",
          typeof(Style),
          typeof(ZoomMouseNavigation));

        /// <summary>
        /// Gets or sets adorner layer style.
        /// </summary>
        /// <remarks>By default it sets <see cref="AdornerLayer.IsHitTestVisible"/> a <c>false</c>.</remarks>
        public Style AdornerLayerStyle
        {
            get { return (Style)GetValue(AdornerLayerStyleProperty); }
            set { SetValue(AdornerLayerStyleProperty, value); }
        }

        #endregion

        /// <summary>
        /// Drag state shared by the mouse handlers. The start point is in this element's
        /// coordinates; it is set on a left press and cleared after a release that reaches the zoom
        /// step.
        /// </summary>
        private Point? _dragStartPoint;
        private RectangleSelectionAdorner _selectionAdorner;
        private AdornerLayer _adornerLayer;

        /// <summary>
        /// Creates the adorner on first access and caches it. When no adorner layer exists above
        /// this element it returns null, and the next access tries again.
        /// </summary>
        public RectangleSelectionAdorner SelectionAdorner
        {
            get
            {
                if (_selectionAdorner == null)
                {
                    _adornerLayer = AdornerLayer.GetAdornerLayer(this);
                    if (_adornerLayer == null)
                        return null;

                    // Hit testing is turned off on the layer so the rectangle drawn over the plot
                    // does not catch the mouse. The layer's Style is bound to AdornerLayerStyle on
                    // this object.
                    _adornerLayer.IsHitTestVisible = false;
                    _adornerLayer.SetBinding(FrameworkElement.StyleProperty, new Binding
                    {
                        Path = new PropertyPath(ZoomMouseNavigation.AdornerLayerStyleProperty),
                        Source = this
                    });

                    _selectionAdorner = new RectangleSelectionAdorner(this);
                    _selectionAdorner.SetBinding(FrameworkElement.StyleProperty, new Binding
                    {
                        Path = new PropertyPath(ZoomMouseNavigation.SelectionAdornerStyleProperty),
                        Source = this
                    });
                    // The field is already assigned at this point, so reading the property returns
                    // it instead of recursing.
                    _adornerLayer.Add(SelectionAdorner);
                }

                return _selectionAdorner;
            }
        }

        #region SelectionAdornerStyle dependency property.

        /// <summary>
        /// Identifies the SelectionAdornerStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionAdornerStyleProperty = DependencyProperty.Register(
          "SelectionAdornerStyle",
          typeof(Style),
          typeof(ZoomMouseNavigation));

        /// <summary>
        /// Gets or sets selection rectangle style
        /// </summary>
        public Style SelectionAdornerStyle
        {
            get { return (Style)GetValue(SelectionAdornerStyleProperty); }
            set { SetValue(SelectionAdornerStyleProperty, value); }
        }

        #endregion

        #region ZoomMode dependency property.

        /// <summary>
        /// Identifies the ZoomMode dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register(
          "ZoomMode",
          typeof(ZoomMode),
          typeof(ZoomMouseNavigation),
          new PropertyMetadata(ZoomMode.Both));

        /// <summary>
        /// Gets or sets zoom mode (None, Both, Horizontal or Vertical)
        /// </summary>
        public ZoomMode ZoomMode
        {
            get { return (ZoomMode)GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }

        #endregion

        /// <summary>
        /// Multiplier applied per whole wheel step in OnPlotterMouseWheel; the default is 1.2.
        /// </summary>
        public double ZoomSpeed
        {
            get { return (double)GetValue(ZoomSpeedProperty); }
            set { SetValue(ZoomSpeedProperty, value); }
        }
        public static readonly DependencyProperty ZoomSpeedProperty = DependencyProperty.Register("ZoomSpeed", typeof(double), typeof(ZoomMouseNavigation), new PropertyMetadata(1.2d));

        /// <summary>
        /// Smallest drag, in this element's screen units, that each enabled axis must exceed for a
        /// release to zoom; the default is 10.
        /// </summary>
        public double MinDragToZoom
        {
            get { return (double)GetValue(MinDragToZoomProperty); }
            set { SetValue(MinDragToZoomProperty, value); }
        }
        public static readonly DependencyProperty MinDragToZoomProperty = DependencyProperty.Register("MinDragToZoom", typeof(double), typeof(ZoomMouseNavigation), new PropertyMetadata(10d));

        /// <summary>
        /// This property and the three below bound the visible width and height in viewport units
        /// inside CoerceVisible. The defaults of infinity and zero never clamp.
        /// </summary>
        public double MaxHorizontalVisibleArea
        {
            get { return (double)GetValue(MaxHorizontalVisibleAreaProperty); }
            set { SetValue(MaxHorizontalVisibleAreaProperty, value); }
        }
        public static readonly DependencyProperty MaxHorizontalVisibleAreaProperty = DependencyProperty.Register("MaxHorizontalVisibleArea", typeof(double), typeof(ZoomMouseNavigation), new PropertyMetadata(double.PositiveInfinity));

        public double MinHorizontalVisibleArea
        {
            get { return (double)GetValue(MinHorizontalVisibleAreaProperty); }
            set { SetValue(MinHorizontalVisibleAreaProperty, value); }
        }
        public static readonly DependencyProperty MinHorizontalVisibleAreaProperty = DependencyProperty.Register("MinHorizontalVisibleArea", typeof(double), typeof(ZoomMouseNavigation), new PropertyMetadata(0d));

        public double MaxVerticalVisibleArea
        {
            get { return (double)GetValue(MaxVerticalVisibleAreaProperty); }
            set { SetValue(MaxVerticalVisibleAreaProperty, value); }
        }
        public static readonly DependencyProperty MaxVerticalVisibleAreaProperty = DependencyProperty.Register("MaxVerticalVisibleArea", typeof(double), typeof(ZoomMouseNavigation), new PropertyMetadata(double.PositiveInfinity));

        public double MinVerticalVisibleArea
        {
            get { return (double)GetValue(MinVerticalVisibleAreaProperty); }
            set { SetValue(MinVerticalVisibleAreaProperty, value); }
        }
        public static readonly DependencyProperty MinVerticalVisibleAreaProperty = DependencyProperty.Register("MinVerticalVisibleArea", typeof(double), typeof(ZoomMouseNavigation), new PropertyMetadata(0d));

        /// <summary>
        /// Hooks Unloaded so the cached adorner is dropped when the plotter leaves the tree.
        /// </summary>
        protected override void OnPlotterAttached(Plotter plotter)
        {
            base.OnPlotterAttached(plotter);

            plotter.Unloaded += OnPlotterUnloaded;
        }

        protected override void OnPlotterMouseDown(MouseButtonEventArgs e)
        {
            base.OnPlotterMouseDown(e);
            if (e.ChangedButton != MouseButton.Left)
                return;

            _dragStartPoint = e.GetPosition(this);
        }

        protected override void OnPlotterMouseUp(MouseButtonEventArgs e)
        {
            base.OnPlotterMouseUp(e);
            // Nothing happens without a recorded start and a drawn rectangle. A click with no
            // movement leaves the start point set until the next left press replaces it.
            if (ZoomMode == ZoomMode.None || 
                !_dragStartPoint.HasValue || 
                !SelectionAdorner.Border.HasValue)
                return;

            // ZoomMode is tested bitwise: Horizontal is 1, Vertical 2 and Both 3, so Both passes
            // both HasFlag checks. In Horizontal mode a 30-wide rectangle zooms, but an 8-wide one
            // does not.
            if ((!ZoomMode.HasFlag(ZoomMode.Horizontal) || SelectionAdorner.Border.Value.Width > MinDragToZoom) &&
                (!ZoomMode.HasFlag(ZoomMode.Vertical) || SelectionAdorner.Border.Value.Height > MinDragToZoom))
                Viewport.Visible = CoerceVisible(SelectionAdorner.Border.Value.ScreenToViewport(Viewport.Transform));

            // The rectangle and start point are cleared whether or not the zoom was applied.
            SelectionAdorner.Border = null;
            SelectionAdorner.InvalidateVisual();
            _dragStartPoint = null;
        }

        protected override void OnPlotterMouseMove(MouseEventArgs e)
        {
            base.OnPlotterMouseMove(e);

            // Redraws only during a left-button drag that began in OnPlotterMouseDown.
            if (ZoomMode == ZoomMode.None || !_dragStartPoint.HasValue || e.LeftButton != MouseButtonState.Pressed)
                return;

            double left, top, width, height;
            var point1 = _dragStartPoint.Value;
            var point2 = e.GetPosition(this);
            // The minimum and absolute difference keep the size positive whichever way the mouse
            // moves. From (50, 40) to (20, 90) in Both mode this gives left 20, width 30, top 40
            // and height 50.
            if (ZoomMode.HasFlag(ZoomMode.Horizontal))
            {
                left = Math.Min(point1.X, point2.X);
                width = Math.Abs(point2.X - point1.X);
            }
            else
            {
                // On an axis the mode excludes, the rectangle spans the whole plot output, so a
                // release keeps that axis at its full visible extent.
                left = Viewport.Output.Left;
                width = Viewport.Output.Width;
            }
            if (ZoomMode.HasFlag(ZoomMode.Vertical))
            {
                top = Math.Min(point1.Y, point2.Y);
                height = Math.Abs(point2.Y - point1.Y);
            }
            else
            {
                top = Viewport.Output.Top;
                height = Viewport.Output.Height;
            }
            SelectionAdorner.Border = new Rect(left, top, width, height);
            SelectionAdorner.InvalidateVisual();
        }

        protected override void OnPlotterMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPlotterMouseWheel(e);

            if (ZoomMode == ZoomMode.None)
                return;

            Point point = e.GetPosition(this);
            // Negating the delta means turning the wheel away from the user (positive Delta) ends
            // in a factor below 1.
            int delta = -e.Delta;

            Point mousePos = point.ScreenToViewport(Viewport.Transform);

            // Get zoom speed (wheel rotation steps * base zoom speed)
            double k = Math.Abs(delta / Mouse.MouseWheelDeltaForOneLine) * ZoomSpeed;

            // delta / Mouse.MouseWheelDeltaForOneLine is integer division by 120. A Delta of 240
            // gives 2 steps and k = 2.4 at the default speed, while a partial step such as 60
            // gives 0 and the event is ignored.
            if (k == 0)
                return;

            // For a Delta of 120, k becomes 1 / 1.2, about 0.83, so the two wheel directions use
            // reciprocal factors around the mouse position.
            if (delta < 0)
                k = 1 / k;

            switch (ZoomMode)
            {
                case ZoomMode.Both:
                    Viewport.Visible = CoerceVisible(Viewport.Visible.Zoom(mousePos, k));
                    break;
                case ZoomMode.Horizontal:
                    Viewport.Visible = CoerceVisible(Viewport.Visible.ZoomX(mousePos, k));
                    break;
                case ZoomMode.Vertical:
                    Viewport.Visible = CoerceVisible(Viewport.Visible.ZoomY(mousePos, k));
                    break;
            }
        }

        /// <summary>
        /// Clamps width and height independently; only the size is set, so the position values stay
        /// as they were. For example, a 150-wide rectangle with MaxHorizontalVisibleArea 100 comes
        /// back 100 wide.
        /// </summary>
        private DataRect CoerceVisible(DataRect visible)
        {
            if (visible.Size.Width > MaxHorizontalVisibleArea)
                visible.Width = MaxHorizontalVisibleArea;
            else if (visible.Size.Width < MinHorizontalVisibleArea)
                visible.Width = MinHorizontalVisibleArea;
            if (visible.Size.Height > MaxVerticalVisibleArea)
                visible.Height = MaxVerticalVisibleArea;
            else if (visible.Size.Height < MinVerticalVisibleArea)
                visible.Height = MinVerticalVisibleArea;
            return visible;
        }

        /// <summary>
        /// Forgets the cached adorner so the next access to SelectionAdorner looks up the layer
        /// again and builds a new one.
        /// </summary>
        private void OnPlotterUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _selectionAdorner = null;
        }
    }
}
