namespace VelviBex.ViewModel
{
    /// <summary>
    /// Pointer button a canvas gesture is made with: Main is the left button, Auxiliary the right
    /// one, None a move with no button held.
    /// </summary>
    public enum PointerButtonsEnum
    {
        None,
        Main,
        Auxiliary
    }
}
