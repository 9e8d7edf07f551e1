// Stand-in for WpfPropertyGrid.PropertyValueEditor: the base type that [Editor(..., typeof(PropertyValueEditor))] names for property-grid value editors; no member of it is called.
namespace WpfPropertyGrid
{
    /// <summary>
    /// Base of the editors that a property grid shows for a property's value.
    /// </summary>
    public class PropertyValueEditor
    {
    }
}
