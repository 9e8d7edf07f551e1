using System;
using System.Collections.Generic;
using System.Linq;

namespace WELLERO.Model
{
    /// <summary>
    /// One of the 48 presets of a vector element (slot = ComposePreset value): the changes it
    /// makes to the element's sub elements.
    /// </summary>
    [Serializable]
    public class Preset : ICloneable
    {
        public Preset()
        {
            Changes = new List<PresetVSEChanges>();
        }

        public List<PresetVSEChanges> Changes { get; set; }

        /// <summary>
        /// The changes for the named sub element, or null when this preset has none for it.
        /// </summary>
        public PresetVSEChanges GetChangeFor(string vseName)
        {
            return Changes.Where(change => change.VSEName != null && change.VSEName.Equals(vseName)).SingleOrDefault();
        }

        /// <summary>
        /// Deep copy: each change is copied too.
        /// </summary>
        public object Clone()
        {
            Preset clone = new Preset();
            foreach (PresetVSEChanges change in Changes)
                clone.Changes.Add((PresetVSEChanges)change.Clone());
            return clone;
        }
    }
}
