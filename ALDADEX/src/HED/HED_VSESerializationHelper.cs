/*
 * Holds the stored fields of an HEDComposeVSE and rebuilds a live element from them. The
 * constructor that takes a vse copies its fields out, and CreateHEDComposeVSE loads the element's
 * visuals from the library, copies the fields back and applies preset changes. Presets find the
 * element by Name, so Name must match between saving and loading.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;
using WELLERO.Model;
using WELLERO.VectorSubElements;
using WELLERO.Visuals.DisplayOnly;
using Utils.Localisation;
using Utils.IO;
using HEL;

namespace ALDADEX.HED
{
    public class HED_VSESerializationHelper
    {
        /// <summary>
        /// ToolTip starts non-null, so an instance filled only through its setters still has an
        /// XmlLocalString.
        /// </summary>
        public HED_VSESerializationHelper()
        {
            ToolTip = new XmlLocalString();
        }

        public HED_VSESerializationHelper(HEDComposeVSE vse)
        {
            VisualsInVSELibRelativePath = vse.VisualsInVSELibRelativePath;
            ID = vse.ID;
            Name = vse.Name;
            Type = vse.Type;
            ToolTip = vse.ToolTip;
            MemCellId = vse.MemCellId;
        }

        public string VisualsInVSELibRelativePath { get; set; }
        public string Name { get; set; }
        public XmlLocalString ToolTip { get; set; }
        public VectorSubElementType Type { get; set; }

        /// <summary>
        /// Not written to XML, so a deserialized helper has ID 0 until something sets it.
        /// </summary>
        [XmlIgnore] public int ID { get; set; }

        public Nullable<int> MemCellId { get; set; }

        public HEDComposeVSE CreateHEDComposeVSE(Visual parent, double scale, Preset defaultPreset, Preset currentPreset)
        {
            HEDComposeVSE vse = new HEDComposeVSE(parent);

            // The fields below are assigned after this load, so they override anything the load
            // sets.
            vse.XmlDeserialize(new ResourceDescriptor(VisualsInVSELibRelativePath, ResourceLookupType.INSTALLATION_ROOT_REL,
                                                      LibraryDirectories.LibraryRootDir));

            vse.ID = ID;
            vse.Name = Name;
            vse.Type = Type;
            vse.Scale = scale;
            vse.ToolTip = ToolTip;
            vse.MemCellId = MemCellId;

            PresetVSEChanges defVSE = null;
            if (defaultPreset != null)
                defVSE = defaultPreset.Changes.Where(defPC => defPC.VSEName != null && defPC.VSEName.Equals(Name)).SingleOrDefault();

            PresetVSEChanges curVSE = null;
            if (currentPreset != null)
                curVSE = currentPreset.Changes.Where(curPC => curPC.VSEName != null && curPC.VSEName.Equals(Name)).SingleOrDefault();

            // The default preset is applied before the current one, so when both name this element
            // the current values win.
            if (defVSE != null)
            {
                vse.TranslateX = defVSE.TranslateX;
                vse.TranslateY = defVSE.TranslateY;
                vse.RotateAngle = defVSE.RotateAngle;
                vse.Mirror = defVSE.Mirror;

                foreach (DisplayOnlyVisual visual in vse)
                {
                    // Properties must be unfrozen to change Visible, then frozen again.
                    visual.Properties.Unfreeze();
                    visual.Properties.Visible = defVSE.IsVisible;
                    visual.Properties.Freeze();
                }
            }

            if (curVSE != null)
            {
                vse.TranslateX = curVSE.TranslateX;
                vse.TranslateY = curVSE.TranslateY;
                vse.RotateAngle = curVSE.RotateAngle;
                vse.Mirror = curVSE.Mirror;

                foreach (DisplayOnlyVisual visual in vse)
                {
                    visual.Properties.Unfreeze();
                    visual.Properties.Visible = curVSE.IsVisible;
                    visual.Properties.Freeze();
                }
            }

            vse.Refresh();

            return (vse);
        }

        public HEDComposeVSE CreateHEDComposeVSEWithNewID(Visual parent, double scale, Preset defaultPreset, Preset currentPreset)
        {
            HEDComposeVSE vse = CreateHEDComposeVSE(parent, scale, defaultPreset, currentPreset);
            // Replaces the copied ID with the new instance's hash code.
            vse.ID = vse.GetHashCode();
            return (vse);
        }
    }
}
