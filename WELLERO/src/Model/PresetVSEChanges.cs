using System;
using WELLERO.PropertiesOfVisuals;

namespace WELLERO.Model
{
    /// <summary>
    /// How one preset shows a named sub element: its shift, rotation, mirroring and visibility.
    /// </summary>
    [Serializable]
    public class PresetVSEChanges : ICloneable
    {
        public PresetVSEChanges()
        {
            IsVisible = true;
        }

        public string VSEName { get; set; }

        public double TranslateX { get; set; }

        public double TranslateY { get; set; }

        public double RotateAngle { get; set; }

        public MirrorType Mirror { get; set; }

        public bool IsVisible { get; set; }

        /// <summary>
        /// Hidden on the user (remote control) view while still shown in the project.
        /// </summary>
        public bool IsHiddenOnUserView { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
