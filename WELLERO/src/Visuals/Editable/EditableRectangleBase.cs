/*
 * Provides editing behaviour for any rectangle-shaped visual: eight resize handles, hit testing,
 * cursors and handle dragging, all worked out from the properties' Left, Top, Right and Bottom.
 * Handles are numbered 1 to 8, going clockwise from the top-left corner. Hit testing checks the
 * handles first, and only when the visual is selected, then the rectangle body. Dragging a handle
 * changes only the edges that handle touches, then calls RefreshDrawing. A hidden visual reports
 * no handles and never matches a hit.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WELLERO.Helpers;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.Transformable;

namespace WELLERO.Visuals.Editable
{
    public abstract class EditableRectangleBase : EditableVisual
    {
        #region attributes
        /// <summary>
        /// The wrapped transformable rectangle; its setter also sets TransformableVisual, so the
        /// whole wrapper chain shares one properties object.
        /// </summary>
        TransformableRectangleBase fTransformableRectangleBase;
        #endregion

        #region public methods
        /// <summary>
        /// Zero handles when hidden means the handle loops in MakeHitTest and DrawTrackers do
        /// nothing.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return Properties.Visible ? 8 : 0;
            }
        }

        public override bool Contains(Point point)
        {
            if (!Properties.Visible) return false;
            return Properties.Rectangle.Contains(point);
        }

        /// <summary>
        /// Handle numbers outside 1 to 8 fall back to the top-left corner, because x and y are set
        /// to that corner before the switch. Example: Left 0, Right 100, Top 0 and Bottom 50 put
        /// handle 4 at (100,25).
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            double x, y;
            double xCenter = (Properties.Right + Properties.Left) / 2;
            double yCenter = (Properties.Bottom + Properties.Top) / 2;

            x = Properties.Left;
            y = Properties.Top;

            switch (handleNumber)
            {
                case 1:
                    x = Properties.Left;
                    y = Properties.Top;
                    break;
                case 2:
                    x = xCenter;
                    y = Properties.Top;
                    break;
                case 3:
                    x = Properties.Right;
                    y = Properties.Top;
                    break;
                case 4:
                    x = Properties.Right;
                    y = yCenter;
                    break;
                case 5:
                    x = Properties.Right;
                    y = Properties.Bottom;
                    break;
                case 6:
                    x = xCenter;
                    y = Properties.Bottom;
                    break;
                case 7:
                    x = Properties.Left;
                    y = Properties.Bottom;
                    break;
                case 8:
                    x = Properties.Left;
                    y = yCenter;
                    break;
            }

            return new Point(x, y);
        }

        /// <summary>
        /// Returns -1 for no hit, 1 to 8 for a handle, and 0 for the body. Handles are checked in
        /// order, so where handle rectangles overlap on a small shape the lowest number wins.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            if (!Properties.Visible) return -1;
            if (IsSelected)
            {
                for (int nHandle = 1; nHandle <= HandleCount; ++nHandle)
                {
                    if (GetHandleRectangle(nHandle).Contains(point))
                        return nHandle;
                }
            }

            if (Contains(point))
                return 0;
            return -1;
        }

        /// <summary>
        /// Corners use diagonal cursors (1 and 5 NW-SE, 3 and 7 NE-SW), and edge midpoints use
        /// vertical (2, 6) or horizontal (4, 8) cursors.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            if (!Properties.Visible) return HelperFunctions.DefaultCursor;
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeNWSE;
                case 2:
                    return Cursors.SizeNS;
                case 3:
                    return Cursors.SizeNESW;
                case 4:
                    return Cursors.SizeWE;
                case 5:
                    return Cursors.SizeNWSE;
                case 6:
                    return Cursors.SizeNS;
                case 7:
                    return Cursors.SizeNESW;
                case 8:
                    return Cursors.SizeWE;
            }
            return HelperFunctions.DefaultCursor;
        }

        /// <summary>
        /// Move handle to new point (resizing)
        /// </summary>
        /// <param name="point">new handle postion</param>
        /// <param name="handleNumber">handle number</param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Corner handles set one X edge and one Y edge; midpoint handles set a single edge.
            // Any other number changes nothing but still refreshes.
            switch (handleNumber)
            {
                case 1:
                    Properties.Left = point.X;
                    Properties.Top = point.Y;
                    break;
                case 2:
                    Properties.Top = point.Y;
                    break;
                case 3:
                    Properties.Right = point.X;
                    Properties.Top = point.Y;
                    break;
                case 4:
                    Properties.Right = point.X;
                    break;
                case 5:
                    Properties.Right = point.X;
                    Properties.Bottom = point.Y;
                    break;
                case 6:
                    Properties.Bottom = point.Y;
                    break;
                case 7:
                    Properties.Left = point.X;
                    Properties.Bottom = point.Y;
                    break;
                case 8:
                    Properties.Left = point.X;
                    break;
            }

            RefreshDrawing(false);
        }

        /// <summary>
        /// A hidden visual never intersects, so it is left out of rubber-band selection that relies
        /// on this test.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            if (!Properties.Visible) return false;
            return Properties.Rectangle.IntersectsWith(rectangle);
        }
        #endregion

        #region protected methods
        protected TransformableRectangleBase TransformableRectangleBase
        {
            get
            {
                return fTransformableRectangleBase;
            }
            set
            {
                fTransformableRectangleBase = value;
                TransformableVisual = fTransformableRectangleBase;
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Hides the base Properties with the rectangle-typed properties from the wrapped
        /// rectangle. It throws if TransformableRectangleBase has not been set yet.
        /// </summary>
        public new PropertiesOfRectangleBase Properties
        {
            get
            {
                return TransformableRectangleBase.Properties;
            }
        }
        #endregion
    }
}
