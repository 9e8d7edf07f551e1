namespace VelviBex.Mediator
{
    /// <summary>
    /// Kind of a UIMessage; it decides the caption and the icon the message is shown with
    /// </summary>
    public enum UIMessageTypes
    {
        Info,
        Warning,
        Error
    }
}
