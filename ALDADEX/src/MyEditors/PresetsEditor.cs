using WpfPropertyGrid;

namespace ALDADEX.MyEditors
{
    /// <summary>
    /// Property-grid editor for the presets table of the element being composed
    /// (named by [Editor] on HEDComposeSerializationHelper).
    /// </summary>
    public class PresetsEditor : PropertyValueEditor
    {
    }
}
