namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Buttons shown by View.Dialogs.MessageBox. CustomCustomCustom shows three buttons with the
    /// caller's texts.
    /// </summary>
    public enum MessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
        CustomCustomCustom
    }

    /// <summary>
    /// Choice returned by View.Dialogs.MessageBox; None when the dialog was closed without a button.
    /// Custom1..Custom3 are the three buttons of MessageBoxButton.CustomCustomCustom.
    /// </summary>
    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        Custom1,
        Custom2,
        Custom3
    }
}
