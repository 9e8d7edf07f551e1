namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Result of checking the context help path of the selected element: None when there is no
    /// path, MissingDir / MissigFile when its folder or file does not exist, Ok otherwise.
    /// </summary>
    public enum HelpPathValidationResult
    {
        None,
        Ok,
        MissingDir,
        MissigFile
    }
}
