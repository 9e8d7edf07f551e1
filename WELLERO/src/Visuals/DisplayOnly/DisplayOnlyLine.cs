/*
 * Defines a display-only straight line between two points, drawn with the actual pen at the
 * properties' actual start and end points. Unlike the path-based shapes, it builds no geometry and
 * pushes no transform; it draws the actual points directly. Its snapping guidelines are the
 * endpoint coordinates pushed outward by half the pen thickness.
 */
using System;
using System.Windows;
using System.Windows.Media;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.Transformable;
using WELLERO.Helpers;

namespace WELLERO.Visuals.DisplayOnly
{
    public class DisplayOnlyLine : DisplayOnlyVisual
    {
        #region Attributes
        PropertiesOfLine fProperties;
        #endregion

        #region constructors
        /// <summary>
        /// Short form: no shape or group name, and visible.
        /// </summary>
        public DisplayOnlyLine(Pen pen, Point startPoint, Point endPoint)
            : this(pen, startPoint, endPoint, null, null, true)
        {

        }

        /// <summary>
        /// A line takes no brush, since there is no area to fill.
        /// </summary>
        public DisplayOnlyLine(Pen pen, Point startPoint, Point endPoint, string shapeName, string groupName, bool visible)
            : base()
        {
            Properties = new PropertiesOfLine(pen, startPoint, endPoint, shapeName, groupName, visible, this.GetHashCode());
            Properties.Freeze();
        }
        #endregion

        #region overridden methods
        public override void Draw(DrawingContext dc)
        {
            if (null == dc)
            {
                throw new ArgumentNullException("dc");
            }

            // Hidden lines return before UpdateGuidelines and draw nothing.
            if (!Properties.Visible) return;

            UpdateGuidelines();
            dc.DrawLine(Properties.ActualPen, Properties.ActualStartPoint, Properties.ActualEndPoint);
        }
        #endregion
        #region overridden properties
        public override Rect BoundingRect
        {
            get { return Properties.BoundingRect; }
        }
        #endregion

        /// <summary>
        /// Example: start X 10, end X 50 and pen thickness 2 give guidelines 9 and 51. The offsets
        /// follow start and end order, not left and right order.
        /// </summary>
        public override DoubleCollection CalcXSnappingGuidelines()
        {
            double halfPenWidth = Properties.ActualPenThickness / 2;

            var guidelineSet =
            new DoubleCollection();

            guidelineSet.Add(Properties.ActualStartPoint.X - halfPenWidth);
            guidelineSet.Add(Properties.ActualEndPoint.X + halfPenWidth);

            return guidelineSet;
        }

        public override DoubleCollection CalcYSnappingGuidelines()
        {
            // Same rule on the Y axis: the start is moved up by half the pen and the end is moved
            // down by half the pen.
            double halfPenWidth = Properties.ActualPenThickness / 2;

            var guidelineSet =
            new DoubleCollection();

            guidelineSet.Add(Properties.ActualStartPoint.Y - halfPenWidth);
            guidelineSet.Add(Properties.ActualEndPoint.Y + halfPenWidth);

            return guidelineSet;
        }
        #region properties
        public PropertiesOfLine Properties
        {
            get
            {
                return fProperties;
            }
            set
            {
                // Also updates base.Properties so that shared code sees the same object.
                fProperties = value;
                base.Properties = fProperties;
            }
        }
        #endregion
    }
}
