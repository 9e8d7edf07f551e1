/*
 * Defines display-only text laid out inside a rectangle. The constructor forces the given pen to
 * black with thickness 1, then stores it with the text and font settings in the frozen properties.
 * Each Draw rebuilds the formatted text from the current properties, filling in defaults first. It
 * then pushes the transform group and a clip to the rectangle, draws the text at the rectangle's
 * top-left corner, and pops both.
 */
using System;
using System.Windows;
using System.Windows.Media;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.Transformable;
using WELLERO.Helpers;
using System.Globalization;

namespace WELLERO.Visuals.DisplayOnly
{
    public class DisplayOnlyText : DisplayOnlyRectangleBase
    {
        #region Attributes
        PropertiesOfText fProperties;
        /// <summary>
        /// Rebuilt by CreateFormattedText on every Draw; it is not kept up to date between draws.
        /// </summary>
        FormattedText iFormattedText;
        #endregion

        #region constructors
        /// <summary>
        /// Short form: no shape or group name, and visible.
        /// </summary>
        public DisplayOnlyText(Pen pen,
            double left, double top, double right, double bottom,
            string text, double textFontSize, string textFontFamilyName,
            FontStyle textFontStyle, FontWeight textFontWeight, FontStretch textFontStretch)
            : this(pen, left, top, right, bottom, text, textFontSize, textFontFamilyName, textFontStyle,
            textFontWeight, textFontStretch, null, null, true)
        {

        }

        public DisplayOnlyText(Pen pen,
            double left, double top, double right, double bottom,
            string text, double textFontSize,
            string textFontFamilyName, FontStyle textFontStyle, FontWeight textFontWeight, FontStretch textFontStretch,
            string shapeName, string groupName, bool visible)
            : base()
        {
            // Changes the caller's Pen object itself: its brush and thickness are overwritten
            // before it is stored. The pen's brush later becomes the text colour.
            pen.Brush = Brushes.Black;
            pen.Thickness = 1;
            Properties = new PropertiesOfText(pen, left, top, right, bottom, text, textFontSize, textFontFamilyName,
                textFontStyle, textFontWeight, textFontStretch, shapeName, groupName,
                visible, this.GetHashCode());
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

            if (!Properties.Visible) return;

            UpdateGuidelines();
            // Runs on each visible draw, so changes to text or font are picked up without any
            // extra call.
            CreateFormattedText();

            Rect rect = Properties.Rectangle;
            dc.PushTransform(Properties.TransformGroup);
            RectangleGeometry rg = new RectangleGeometry(rect);
            // The clip is pushed after the transform, so it is applied in the same transformed
            // space as the text. Text that does not fit the rectangle is cut off.
            dc.PushClip(rg);
            dc.DrawText(iFormattedText, new Point(rect.Left, rect.Top));
            // Two Pops match the PushClip and the PushTransform; removing one would leave state on
            // the drawing context.
            dc.Pop();
            dc.Pop();
        }
        #endregion
        #region properties
        public PropertiesOfText Properties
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

        /// <summary>
        /// Writes defaults back into Properties: Tahoma for an empty family name, an empty string
        /// for null text, and size 12 for a size of zero or less. Later draws therefore see the
        /// corrected values.
        /// </summary>
        private void CreateFormattedText()
        {
            if (string.IsNullOrEmpty(Properties.TextFontFamilyName))
            {
                Properties.TextFontFamilyName = "Tahoma";
            }
            if (null == Properties.Text)
            {
                Properties.Text = "";
            }
            if (Properties.TextFontSize <= 0)
            {
                Properties.TextFontSize = 12;
            }
              
            Typeface typeface =
                new Typeface(new FontFamily(Properties.TextFontFamilyName),
                Properties.TextFontStyle, Properties.TextFontWeight, Properties.TextFontStretch);
            // Invariant culture and left-to-right flow are fixed; the brush comes from
            // Properties.Pen.Brush.
            iFormattedText = new FormattedText(Properties.Text,
                System.Globalization.CultureInfo.InvariantCulture,
                System.Windows.FlowDirection.LeftToRight,
                typeface,
                Properties.TextFontSize,
                Properties.Pen.Brush);
            // Wrapping width equals the rectangle width, so lines break at the right edge while
            // overflow below the bottom is clipped in Draw.
            iFormattedText.MaxTextWidth = Properties.Rectangle.Width;
        }
    }
}
