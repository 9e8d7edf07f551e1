using VelviBex.Utils;
using WELLERO.Model;

namespace VelviBex.ViewModel
{
    /// <summary>
    /// The extension form in which the system floor check asks RomHelper about system objects.
    /// </summary>
    internal static class RomHelperExtensions
    {
        internal static bool VEIsSystemObject(this VEInVDProperties ve)
        {
            return RomHelper.VEIsSystemObject(ve);
        }

        /// <summary>
        /// The same rule for an element definition not yet placed in the drawing.
        /// </summary>
        internal static bool VEIsSystemObject(this VEProperties ve)
        {
            return ve.Protocol == VEProtocol.SYSTEM || ve.StructuralCategory == VEStructuralCategory.System;
        }
    }
}
