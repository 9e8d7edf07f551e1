namespace WiHomeViewer.Classes
{
    /// <summary>
    /// Kind of page a navigation request asks for
    /// </summary>
    public enum RequestType
    {
        /// <summary>
        /// Not a request the viewer understands
        /// </summary>
        Unknown,

        /// <summary>
        /// A help page below the program's folder, e.g. "Help\index.html?lang=de_DE"
        /// </summary>
        Help,

        /// <summary>
        /// The mobile panel of a home controller, e.g. "192.168.1.10?lang=de-DE&amp;password=..."
        /// </summary>
        MobilePanel
    }
}
