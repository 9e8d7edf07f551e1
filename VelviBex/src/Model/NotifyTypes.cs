namespace VelviBex.Model
{
    /// <summary>
    /// Kind of a notification; the names are also the EnumResStrings keys (NotifyTypes_Hint, ...).
    /// </summary>
    public enum NotifyTypes
    {
        Notify,
        Hint,
        SuccessNotify,
        Warning,
        Error
    }

    /// <summary>
    /// How a notification is shown: stacked in the notification area or as a popup.
    /// </summary>
    public enum NotifyMode
    {
        Stack,
        Popup
    }
}
