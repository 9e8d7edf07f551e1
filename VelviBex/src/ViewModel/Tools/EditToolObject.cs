namespace VelviBex.ViewModel.Tools
{
    /// <summary>
    /// Base of the tools that create new objects on the floor (rooms, connections, mobile
    /// displays).
    /// </summary>
    public abstract class EditToolObject : EditTool
    {
    }
}
