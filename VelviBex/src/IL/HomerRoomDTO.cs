using System.Windows;

namespace VelviBex.IL
{
    /// <summary>
    /// DTO of a room: its name, the offset of the name label and the wall outline.
    /// </summary>
    public class HomerRoomDTO : HomerRomElementDTOBase
    {
        public string Name { get; set; }
        public short NameTranslationX { get; set; }
        public short NameTranslationY { get; set; }
        public Point[] Vertices { get; set; }
    }
}
