using WpfPropertyGrid;

namespace ALDADEX.MyEditors
{
    /// <summary>
    /// Property-grid editor for the setter bindings (Bindings) of the element being composed
    /// (named by [Editor] on HEDComposeSerializationHelper).
    /// </summary>
    public class SettersEditor : PropertyValueEditor
    {
    }
}
