/*
 * Adds selection and handle drawing on top of a transformable visual that it wraps. Geometry,
 * properties and bounds are all read from the wrapped TransformableVisual. Translate, Scale and
 * SetClipping are forwarded to the wrapped visual. Draw paints only the tracker handles and the
 * center mark, and only while the visual is selected. Subclasses supply the handle positions, the
 * hit tests and the resize logic. Handle squares are drawn as three nested, semi-transparent
 * rectangles whose brushes callers can override.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.Transformable;

namespace WELLERO.Visuals.Editable
{
    public abstract class EditableVisual : TransformableVisual
    {
        #region attributes
        /// <summary>
        /// Minimum side length of a handle square, in the same units as the shape's coordinates.
        /// </summary>
        protected const double HandleSize = 12.0;
        /// <summary>
        /// The default handle brushes share alpha 0x90, so the shape stays partly visible under the
        /// handles: black outer, white middle, blue inner.
        /// </summary>
        private static readonly SolidColorBrush handleBrush1 =
            new SolidColorBrush(Color.FromArgb(0x90, 0x00, 0x00, 0x00));
        private static readonly SolidColorBrush handleBrush2 =
            new SolidColorBrush(Color.FromArgb(0x90, 0xFF, 0xFF, 0xFF));
        private static readonly SolidColorBrush handleBrush3 =
             new SolidColorBrush(Color.FromArgb(0x90, 0x00, 0x00, 0xFF));
        private static readonly SolidColorBrush redCircleHandleBrush =
             new SolidColorBrush(Color.FromArgb(0x90, 0xFF, 0x00, 0x00));
        static readonly Pen redCircleHandlePen = new Pen(Brushes.Black, 1);
        /// <summary>
        /// The wrapped visual; every delegating member here dereferences it, so it must be set
        /// through the TransformableVisual setter before use.
        /// </summary>
        TransformableVisual fTransformableVisual;
        bool fSelected;
        /// <summary>
        /// When null, the matching default brush is used; setting an override back to null restores
        /// the default.
        /// </summary>
        protected SolidColorBrush iOverrideExternalHandleBrush;
        protected SolidColorBrush iOverrideMiddleHandleBrush;
        protected SolidColorBrush iOverrideInternalHandleBrush;
        #endregion

        #region public methods
        public abstract bool Contains(Point point);
        public abstract Point GetHandle(int handleNumber);
        public abstract int MakeHitTest(Point point);
        public abstract bool IntersectsWith(Rect rectangle);
        public abstract void MoveHandleTo(Point point, int handleNumber);
        public abstract Cursor GetHandleCursor(int handleNumber);

        #region overridden public properties
        public abstract int HandleCount
        {
            get;
        }
        #endregion

        #endregion

        #region protected methods
        /// <summary>
        /// The setter also assigns DisplayOnlyVisual, which in turn copies the properties up the
        /// chain.
        /// </summary>
        protected TransformableVisual TransformableVisual
        {
            get
            {
                return fTransformableVisual;
            }
            set
            {
                fTransformableVisual = value;
                DisplayOnlyVisual = fTransformableVisual;
            }
        }

        #region overriden public methods
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "dc")]
        public override void Draw(DrawingContext dc)
        {
            if (null == dc)
            {
                throw new ArgumentNullException("dc");
            }

            if (IsSelected)
            {
                DrawTrackers(dc);
                DrawCenterMark(dc);
            }
        }

        /// <summary>
        /// The move is delegated to the wrapped visual, then the drawing is refreshed so the
        /// handles follow.
        /// </summary>
        public override void Translate(double dx, double dy)
        {
            TransformableVisual.Translate(dx, dy);
            RefreshDrawing(false);
        }

        public override void Scale(double sx, double sy, double originX, double originY)
        {
            TransformableVisual.Scale(sx, sy, originX, originY);
            RefreshDrawing(false);
        }
        #endregion
        #endregion

        #region properties
        /// <summary>
        /// Clipping is applied both to this layer and to the wrapped visual, so handles and shape
        /// are clipped alike.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override void SetClipping(Geometry clipGeometry)
        {
            base.SetClipping(clipGeometry);
            if (TransformableVisual != null)
                TransformableVisual.SetClipping(clipGeometry);
        }

        public PropertiesOfVisual Properties
        {
            get
            {
                return TransformableVisual.Properties;
            }
        }
        #region overridden public properties
        public override Rect BoundingRect
        {
            get
            {
                return TransformableVisual.BoundingRect;
            }
        }

        public override Rect ActualBoundingRect
        {
            get
            {
                return TransformableVisual.ActualBoundingRect;
            }
        }
        #endregion

        /// <summary>
        /// The side is the larger of HandleSize and 1.1 times the pen thickness, centered on the
        /// handle. Example: thickness 20 gives side 22, so a handle at (100,25) yields the
        /// rectangle (89,14,22,22).
        /// </summary>
        public Rect GetHandleRectangle(int handleNumber)
        {
            Point point = GetHandle(handleNumber);
            double dGripSize = Math.Max(HandleSize, Properties.ActualPenThickness * 1.1);
            return new Rect(point.X - dGripSize / 2, point.Y - dGripSize / 2, dGripSize, dGripSize);
        }
        /// <summary>
        /// Setting the value, even to the same value, triggers a refresh, so tracker drawing
        /// appears or disappears at once.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return fSelected;
            }
            set
            {
                fSelected = value;
                RefreshDrawing(false);
            }
        }
        /// <summary>
        /// Hit width is never under 8, so thin lines stay clickable; thicker pens use their own
        /// thickness.
        /// </summary>
        protected double LineHitTestWidth
        {
            get
            {
                // workaround: minimum hit test width of 8 pixels 
                return Math.Max(8, Properties.ActualPenThickness);
            }
        }
        #endregion

        #region overridden methods
        protected virtual void DrawTrackers(DrawingContext drawingContext)
        {
            for (int nHandle = 1; nHandle <= HandleCount; ++nHandle)
            {
                DrawTrackerRectangle(drawingContext, GetHandleRectangle(nHandle));
            }
        }
        #endregion

        /// <summary>
        /// Three nested squares: the full rectangle, one inset by 1/8 of each side (6/8 size), and
        /// one inset by 1/4 (half size). For a 12-unit handle that gives 12, 9 at offset 1.5, and 6
        /// at offset 3.
        /// </summary>
        protected void DrawTrackerRectangle(DrawingContext drawingContext, Rect rectangle)
        {
            var handleBrush = iOverrideExternalHandleBrush ?? handleBrush1;
            drawingContext.DrawRectangle(handleBrush, null, rectangle);
            handleBrush = iOverrideMiddleHandleBrush ?? handleBrush2;
            drawingContext.DrawRectangle(handleBrush, null, new Rect(
                rectangle.Left + rectangle.Width / 8.0, rectangle.Top + rectangle.Height / 8.0,
                rectangle.Width * 6.0 / 8.0, rectangle.Height * 6.0 / 8.0));
            handleBrush = iOverrideInternalHandleBrush ?? handleBrush3;
            drawingContext.DrawRectangle(handleBrush, null, new Rect(
                rectangle.Left + rectangle.Width / 4.0, rectangle.Top + rectangle.Height / 4.0,
                rectangle.Width / 2.0, rectangle.Height / 2.0));
        }

        /// <summary>
        /// Draws a circle of fixed radius 6 centered in the rectangle, whatever the rectangle's
        /// size; that diameter equals HandleSize.
        /// </summary>
        protected void DrawRedCircleTrackerRectangle(DrawingContext drawingContext, Rect rectangle)
        {
            double centerX = rectangle.Left + (rectangle.Right - rectangle.Left) / 2;
            double centerY = rectangle.Top + (rectangle.Bottom - rectangle.Top) / 2;

            drawingContext.DrawEllipse(redCircleHandleBrush,
                    redCircleHandlePen, new Point(centerX, centerY),
                    6, 6);
        }

        /// <summary>
        /// Takes effect on the next tracker draw; nothing here triggers a refresh.
        /// </summary>
        public void SetOverrideExternalHandleBrush(SolidColorBrush brush)
        {
            iOverrideExternalHandleBrush = brush;
        }

        public void SetOverrideMiddleHandleBrush(SolidColorBrush brush)
        {
            iOverrideMiddleHandleBrush = brush;
        }

        public void SetOverrideInternalHandleBrush(SolidColorBrush brush)
        {
            iOverrideInternalHandleBrush = brush;
        }

        /// <summary>
        /// Moves the visual by the two offsets through Translate, so the wrapped visual moves too
        /// and the drawing is refreshed.
        /// </summary>
        public void SnapToGrid(double snapGridSize)
        {
            double cdx = GetCenterXDistanceToSnapLine(snapGridSize);
            double cdy = GetCenterYDistanceToSnapLine(snapGridSize);
            Translate(cdx, cdy);
        }

    }
}
