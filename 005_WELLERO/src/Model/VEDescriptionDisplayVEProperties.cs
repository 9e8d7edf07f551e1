using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.Model
{
    /// <summary>
    /// A description text written beside a vector element: the Graphics element at PosX/PosY
    /// followed by DescriptionText. VisibleForUser tells whether the user view shows it too.
    /// </summary>
    public class VEDescriptionDisplayVEProperties : SpecialVEProperties
    {
        /// <summary>
        /// Height of the text line in design units.
        /// </summary>
        private const double TextFontSize = 120;

        public VEDescriptionDisplayVEProperties()
        {
        }

        public VEDescriptionDisplayVEProperties(VEInVDProperties parent)
        {
            Parent = parent;
        }

        public string DescriptionText { get; set; }

        public bool VisibleForUser { get; set; }

        /// <summary>
        /// The library element drawn in front of the text.
        /// </summary>
        public VEProperties Graphics { get; set; }

        /// <summary>
        /// Attaches this display to its element (the parent).
        /// </summary>
        public override IRomObject FinishCreation(IRomObject parent)
        {
            VEInVDProperties ve = (VEInVDProperties)parent;
            Parent = ve;
            ve.VEDescriptionDisplayVEProperties = this;
            return parent;
        }

        public override IList<DisplayOnlyVisual> CreateVisuals(double scale)
        {
            List<DisplayOnlyVisual> visuals = Graphics != null
                ? Graphics.CreateVisualsAt(scale, StandardROMObjectProperties.PosX, StandardROMObjectProperties.PosY, DisplayZOrderPriority)
                : new List<DisplayOnlyVisual>();

            Rect rect = TextRect;
            PropertiesOfText text = new PropertiesOfText(new Pen(Brushes.Black, 5), rect.Left, rect.Top, rect.Right, rect.Bottom,
                DescriptionText ?? "", TextFontSize, "Arial", FontStyles.Normal, FontWeights.Normal, FontStretches.Normal, 0) { Scale = scale };
            DisplayOnlyVisual visual = text.CreateVisual<DisplayOnlyVisual>();
            visual.DisplayZOrderPriority = DisplayZOrderPriority;
            visual.VisualRole = VisualRole.SpecialVE;
            visuals.Add(visual);
            return visuals;
        }

        public override Rect BoundingRect
        {
            get
            {
                Rect rect = GraphicsRect;
                rect.Union(TextRect);
                return rect;
            }
        }

        private Rect GraphicsRect
        {
            get
            {
                if (Graphics == null)
                    return new Rect(StandardROMObjectProperties.PosX, StandardROMObjectProperties.PosY, 0, 0);
                Rect rect = Graphics.BoundingRect;
                rect.Offset(StandardROMObjectProperties.PosX, StandardROMObjectProperties.PosY);
                return rect;
            }
        }

        /// <summary>
        /// One text line right of the picture, one font size wide per character.
        /// </summary>
        private Rect TextRect
        {
            get
            {
                Rect graphics = GraphicsRect;
                int length = DescriptionText == null ? 0 : DescriptionText.Length;
                return new Rect(graphics.Right + TextFontSize / 2, graphics.Top, Math.Max(1, length) * TextFontSize, TextFontSize);
            }
        }

        public override void Clear()
        {
            base.Clear();
            Graphics = null;
        }
    }
}
