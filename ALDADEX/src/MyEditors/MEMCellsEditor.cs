using WpfPropertyGrid;

namespace ALDADEX.MyEditors
{
    /// <summary>
    /// Property-grid editor for the ROM and RAM cells of the element being composed
    /// (named by [Editor] on HEDComposeSerializationHelper).
    /// </summary>
    public class MEMCellsEditor : PropertyValueEditor
    {
    }
}
