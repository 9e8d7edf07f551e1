using System.Collections.Generic;
using System.Windows;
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
            return CreateVisualsWithText(scale, DescriptionText ?? "", TextFontSize);
        }

        public override Rect BoundingRect
        {
            get { return GraphicsAndTextRect(DescriptionText ?? "", TextFontSize); }
        }
    }
}
