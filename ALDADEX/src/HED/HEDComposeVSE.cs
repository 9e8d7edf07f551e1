using System.Windows;
using System.Windows.Media;
using Utils.IO;
using WELLERO.PropertiesOfVisuals;
using WELLERO.VectorSubElements;
using WELLERO.Visuals.DisplayOnly;

namespace ALDADEX.HED
{
    /// <summary>
    /// One sub-element placed in the element being composed: the drawing of a library file,
    /// moved, rotated and mirrored as a whole. Refresh applies the placement to every visual.
    /// </summary>
    public class HEDComposeVSE : DisplayOnlyVectorSubElement
    {
        public HEDComposeVSE(Visual parent)
            : base(parent)
        {
        }

        /// <summary>
        /// The library file the visuals came from, relative to the library root; set by
        /// XmlDeserialize.
        /// </summary>
        public string VisualsInVSELibRelativePath { get; set; }

        public double TranslateX { get; set; }

        public double TranslateY { get; set; }

        /// <summary>
        /// Degrees, about the centre of the moved drawing.
        /// </summary>
        public double RotateAngle { get; set; }

        /// <summary>
        /// About the centre of the moved drawing.
        /// </summary>
        public MirrorType Mirror { get; set; }

        /// <summary>
        /// Adds the visuals of the library file and remembers its path for saving.
        /// </summary>
        public new void XmlDeserialize(ResourceDescriptor resDes)
        {
            base.XmlDeserialize(resDes);
            VisualsInVSELibRelativePath = resDes.Path;
        }

        /// <summary>
        /// Gives every visual the translation, rotation and mirror of this sub-element, both about
        /// the centre of the untransformed drawing moved by the translation, and redraws it.
        /// </summary>
        public void Refresh()
        {
            Rect bounds = Rect.Empty;
            foreach (DisplayOnlyVisual visual in this)
                bounds.Union(visual.Properties.BoundingRect);
            Point centre = bounds.IsEmpty ? new Point(TranslateX, TranslateY)
                : new Point(bounds.X + bounds.Width / 2 + TranslateX, bounds.Y + bounds.Height / 2 + TranslateY);

            foreach (DisplayOnlyVisual visual in this)
            {
                visual.Properties.TranslateVector = new Vector(TranslateX, TranslateY);
                visual.Properties.SetRotate(RotateAngle, centre);
                visual.Properties.SetMirror(Mirror, centre);
                visual.RefreshDrawing(false);
            }
        }

        public HED_VSESerializationHelper CreateSerializationHelper()
        {
            return new HED_VSESerializationHelper(this);
        }
    }
}
