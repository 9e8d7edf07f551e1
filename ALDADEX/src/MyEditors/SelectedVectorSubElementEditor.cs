using WpfPropertyGrid;

namespace ALDADEX.MyEditors
{
    /// <summary>
    /// Property-grid editor for the sub-element selected on the canvas of the element being composed
    /// (named by [Editor] on HEDComposeSerializationHelper).
    /// </summary>
    public class SelectedVectorSubElementEditor : PropertyValueEditor
    {
    }
}
