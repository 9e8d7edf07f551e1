/*
 * Defines a display-only ellipse whose bounds come from a left, top, right and bottom rectangle.
 * The properties are built and frozen in the constructor. Draw works out the center and radii from
 * the properties' rectangle, pushes the transform group, draws the ellipse and pops the transform
 * again. Bounds and snapping come from the rectangle base class.
 */
using System.Windows;
using System.Windows.Media;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.Transformable;
using WELLERO.Helpers;

namespace WELLERO.Visuals.DisplayOnly
{
    public class DisplayOnlyEllipse : DisplayOnlyRectangleBase
    {
        #region Attributes
        PropertiesOfEllipse fProperties;
        #endregion

        #region constructors
        /// <summary>
        /// Short form: no shape or group name, and visible.
        /// </summary>
        public DisplayOnlyEllipse(Pen pen, Brush brush,
            double left, double top, double right, double bottom)
            : this(pen, brush, left, top, right, bottom, null, null, true)
        {

        }

        public DisplayOnlyEllipse(Pen pen, Brush brush,
            double left, double top, double right, double bottom, string shapeName, string groupName, bool visible)
            : base()
        {
            Properties = new PropertiesOfEllipse(pen, brush, left, top, right, bottom, shapeName, groupName, visible, this.GetHashCode());
            Properties.Freeze();
        }
        #endregion

        #region overridden methods
        public override void Draw(DrawingContext dc)
        {
            if (null == dc)
            {
                throw new System.ArgumentNullException("dc");
            }

            if (!Properties.Visible) return;

            // Called only for visible ellipses, because of the early return above.
            UpdateGuidelines();
            Rect rect = Properties.Rectangle;
            // Worked example: a rectangle from (10,20) to (50,40) gives center (30,30), radiusX 20
            // and radiusY 10.
            Point center = new Point((rect.Left + rect.Right) / 2,
                (rect.Top + rect.Bottom) / 2);
            double radiusX = (rect.Right - rect.Left) / 2;
            double radiusY = (rect.Bottom - rect.Top) / 2;

            // Every Push must be matched by the Pop below, or later drawing on this context would
            // inherit the transform.
            dc.PushTransform(Properties.TransformGroup);
            // Draws with Properties.Pen, whereas the Bezier, line, polyline and triangle draw with
            // ActualPen.
            dc.DrawEllipse(Properties.Brush, Properties.Pen, center, radiusX, radiusY);
            dc.Pop();
        }
        #endregion
        #region properties
        public PropertiesOfEllipse Properties
        {
            get
            {
                return fProperties;
            }
            set
            {
                // Keeps the typed field and the base-class Properties pointing at the same object.
                fProperties = value;
                base.Properties = fProperties;
            }
        }
        #endregion
    }
}
