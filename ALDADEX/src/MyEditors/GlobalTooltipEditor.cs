using WpfPropertyGrid;

namespace ALDADEX.MyEditors
{
    /// <summary>
    /// Property-grid editor for the element's name and tooltip of the element being composed
    /// (named by [Editor] on HEDComposeSerializationHelper).
    /// </summary>
    public class GlobalTooltipEditor : PropertyValueEditor
    {
    }
}
