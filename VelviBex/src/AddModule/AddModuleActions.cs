namespace VelviBex.AddModule
{
    /// <summary>
    /// What the add-module window does with a device: add one from the catalogue without the
    /// board, register (teach in) a new one through the board, replace the device given to the
    /// window, or take the given device out of the board's network.
    /// </summary>
    public enum AddModuleActions
    {
        add,
        register,
        replace,
        unregister
    }
}
