namespace VelviBex.ViewModel.Tools
{
    /// <summary>
    /// The edit tools of the home drawing toolbar; the names are also the EnumResStrings keys
    /// (EditToolTypes_Pointer, ...).
    /// </summary>
    public enum EditToolTypes
    {
        Pointer,
        PointerForRemoteControl,
        RoomCreator,
        RoomEditer,
        RoomDeleter,
        AdjustSchematicImage,
        MobileDisplayCreator,
        MobileDisplayEditer,
        MobileDisplayDeleter
    }
}
