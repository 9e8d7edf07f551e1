/*
 * Defines the dashed rubber-band rectangle, built from left, top, right and bottom. The
 * constructor sets a black pen of thickness 1 on the properties before freezing them. Draw first
 * strokes the rectangle in solid light gray, then strokes it again in dashed black, so the gray
 * shows through the gaps. It has no visibility check, so it draws whenever Draw is called.
 */
using System.Windows;
using System.Windows.Media;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.Transformable;
using WELLERO.Helpers;

namespace WELLERO.Visuals.DisplayOnly
{
    public class DisplayOnlySelectionRectangle : DisplayOnlyRectangleBase
    {
        #region Attributes
        PropertiesOfSelectionRectangle fProperties;
        #endregion

        #region constructors
        /// <summary>
        /// Short form: no shape or group name, and visible.
        /// </summary>
        public DisplayOnlySelectionRectangle(double left, double top, double right, double bottom)
            : this(left, top, right, bottom, null, null, true)
        {

        }

        public DisplayOnlySelectionRectangle(double left, double top, double right, double bottom, string shapeName, string groupName, bool visible)
            : base()
        {
            Properties = new PropertiesOfSelectionRectangle(left, top, right, bottom, shapeName, groupName, visible, this.GetHashCode());
            // Set before Freeze, so this pen is part of the frozen properties.
            Properties.Pen = new Pen(Brushes.Black, 1);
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

            // Draw never reads Properties.Pen; both pens used below are created on each call.
            UpdateGuidelines();
            dc.DrawRectangle(null, new Pen(System.Windows.Media.Brushes.LightGray, 1), Properties.Rectangle);
            DashStyle dashStyle = new DashStyle();
            // A single dash length of 4, measured in pen thicknesses as WPF dash values are.
            dashStyle.Dashes.Add(4);
            Pen pen = new Pen(System.Windows.Media.Brushes.Black, 1);
            pen.DashStyle = dashStyle;
            dc.DrawRectangle(null, pen, Properties.Rectangle);
        }
        #endregion
        #region properties
        /// <summary>
        /// Typed access to the same object stored in base.Properties.
        /// </summary>
        public PropertiesOfSelectionRectangle Properties
        {
            get
            {
                return fProperties;
            }
            set
            {
                fProperties = value;
                base.Properties = fProperties;
            }
        }
        #endregion
    }
}
