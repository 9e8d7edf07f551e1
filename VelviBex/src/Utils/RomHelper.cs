using System;
using VelviBex.Model;
using WELLERO.Model;

namespace VelviBex.Utils
{
    /// <summary>
    /// Questions about a project object that are answered from its class, protocol and element
    /// definition.
    /// </summary>
    public static class RomHelper
    {
        /// <summary>
        /// True unless the class is one of the special object numbers 256 to 261 (floor, room,
        /// the three displays attached to an element, mobile display).
        /// </summary>
        public static bool VEIsFromStandardRange(VectorElementsManager.Key key)
        {
            return IsStandardClass(key.Class);
        }

        public static bool VEIsFromStandardRange(IRomObject obj)
        {
            return IsStandardClass(obj.StandardROMObjectProperties.Class);
        }

        /// <summary>
        /// An element whose definition is in the RF units category.
        /// </summary>
        public static bool VEIsRFM(IRomObject obj)
        {
            VEInVDProperties ve = obj as VEInVDProperties;
            return ve != null && ve.VE != null && ve.VE.FilterCategory == VEFilterCategory.RFUnits;
        }

        /// <summary>
        /// A driver element, such as the gateway of a radio network.
        /// </summary>
        public static bool VEIsGateway(IRomObject obj)
        {
            VEInVDProperties ve = obj as VEInVDProperties;
            return ve != null && ve.VE != null && ve.VE.FilterCategory == VEFilterCategory.Drivers;
        }

        /// <summary>
        /// A device that is taught in to its network (EnOcean, ZWIR, RF or an RF module),
        /// and not the gateway itself.
        /// </summary>
        public static bool VEIsRegistrable(IRomObject obj)
        {
            VEInVDProperties ve = obj as VEInVDProperties;
            if (ve == null || VEIsGateway(ve)) return false;
            string protocol = ve.StandardROMObjectProperties.Protocol;
            return VEIsRFM(ve)
                || protocol == VEProtocol.EnOcean.ToString()
                || protocol == VEProtocol.ZWIR.ToString()
                || protocol == VEProtocol.RF.ToString();
        }

        /// <summary>
        /// An element of the system itself, which the user may not delete.
        /// </summary>
        public static bool VEIsSystemObject(IRomObject obj)
        {
            VEInVDProperties ve = obj as VEInVDProperties;
            if (ve == null) return false;
            return ve.StandardROMObjectProperties.Protocol == VEProtocol.SYSTEM.ToString()
                || (ve.VE != null && ve.VE.StructuralCategory == VEStructuralCategory.System);
        }

        /// <summary>
        /// An RF module whose second RAM cell is its battery level.
        /// </summary>
        public static bool VEIsUsingBattery(IRomObject obj)
        {
            if (!VEIsRFM(obj)) return false;
            VEInVDProperties ve = (VEInVDProperties)obj;
            if (ve.VE.RAMCells.Count < 2 || ve.VE.RAMCells[1].Name == null) return false;
            string name = ve.VE.RAMCells[1].Name.DefaultPhrase;
            return name != null && name.IndexOf("Battery", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool IsStandardClass(int classNumber)
        {
            return classNumber < (int)SPECNames.SPEC_OBJECT_TYPE.Floor || classNumber > (int)SPECNames.SPEC_OBJECT_TYPE.MobileDisplay;
        }
    }
}
