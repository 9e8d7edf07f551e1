using WELLERO.Model;

namespace VelviBex.IL
{
    /// <summary>
    /// The property block shared by every project element, as saved in the XML and ROM image.
    /// </summary>
    public class StandardRomObjectPropertiesDTO
    {
        public VEProtocol Protocol { get; set; }
        public int Class { get; set; }
        public int RouterID { get; set; }
        public int NetworkID { get; set; }
        public int ObjectId { get; set; }
        public int ParentId { get; set; }
        public short PosX { get; set; }
        public short PosY { get; set; }
        public short Preset { get; set; }
        public short Tag { get; set; }
        /// <summary>
        /// An int for most protocols, a string for Wcan nodes.
        /// </summary>
        public object NodeID { get; set; }
    }
}
