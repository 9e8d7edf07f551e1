using System;
using System.Text;

namespace WELLERO.Model
{
    /// <summary>
    /// The header every ROM object carries: class and protocol name (a VEProtocol member name),
    /// the ids that place it in the network and the object tree, its position, preset and tag.
    /// NodeID is an int or a byte array, depending on the protocol.
    /// </summary>
    [Serializable]
    public class StandardROMObjectProperties
    {
        public int Class { get; set; }

        public string Protocol { get; set; }

        public int RouterID { get; set; }

        public int NetworkID { get; set; }

        public int ObjectId { get; set; }

        public int ParentId { get; set; }

        public short PosX { get; set; }

        public short PosY { get; set; }

        public short Preset { get; set; }

        public short Tag { get; set; }

        public object NodeID { get; set; }

        /// <summary>
        /// Puts every field back to its default.
        /// </summary>
        public void Clear()
        {
            Class = 0;
            Protocol = null;
            RouterID = 0;
            NetworkID = 0;
            ObjectId = 0;
            ParentId = 0;
            PosX = 0;
            PosY = 0;
            Preset = 0;
            Tag = 0;
            NodeID = null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Class = ").Append(Class);
            sb.Append("; Protocol = ").Append(Protocol);
            sb.Append("; ObjectId = ").Append(ObjectId);
            sb.Append("; ParentId = ").Append(ParentId);
            sb.Append("; PosX = ").Append(PosX);
            sb.Append("; PosY = ").Append(PosY);
            sb.Append("; Preset = ").Append(Preset);
            sb.Append("; Tag = ").Append(Tag);
            return sb.ToString();
        }
    }
}
