using WELLERO.Model;

namespace VelviBex.IL
{
    /// <summary>
    /// DTO of a display showing one memory cell of its parent element.
    /// </summary>
    public class HomerMemCellInVEPropertiesDTO : HomerSpecialVEPropertiesDTO
    {
        public string MemCellName { get; set; }
        public MemCellType MemCellType { get; set; }
        public string TextBeforeValue { get; set; }
        public string TextAfterValue { get; set; }
        public int TextFontSize { get; set; }
    }

    /// <summary>
    /// DTO of a user settings display; it has only the standard properties.
    /// </summary>
    public class HomerUserSettingsDisplayDTO : HomerSpecialVEPropertiesDTO
    {
    }
}
