using System;
using System.Collections.Generic;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.Model
{
    /// <summary>
    /// Raised after the visuals of an element are built; handlers may add adorner visuals to
    /// VisualList. AddParentTranslation tells whether the element's own offset was applied.
    /// </summary>
    public class AdornerPaintEventArgs : EventArgs
    {
        public IList<DisplayOnlyVisual> VisualList { get; set; }

        public bool AddParentTranslation { get; set; }
    }
}
