using System.Collections.Generic;
using System.Windows;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.Model
{
    /// <summary>
    /// The pencil shown beside a vector element whose RAM cells the user may set; clicking it on
    /// the remote control opens the user settings. Draws its Graphics element at PosX/PosY.
    /// </summary>
    public class UserSettingsDisplayVEProperties : SpecialVEProperties
    {
        public UserSettingsDisplayVEProperties()
        {
        }

        public UserSettingsDisplayVEProperties(VEInVDProperties parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Attaches this display to its element (the parent).
        /// </summary>
        public override IRomObject FinishCreation(IRomObject parent)
        {
            VEInVDProperties ve = (VEInVDProperties)parent;
            Parent = ve;
            ve.UserSettingsDisplayVEProperties = this;
            return parent;
        }

        public override IList<DisplayOnlyVisual> CreateVisuals(double scale)
        {
            if (Graphics == null)
                return new List<DisplayOnlyVisual>();
            return Graphics.CreateVisualsAt(scale, StandardROMObjectProperties.PosX, StandardROMObjectProperties.PosY, DisplayZOrderPriority);
        }

        public override Rect BoundingRect
        {
            get { return GraphicsRect; }
        }
    }
}
