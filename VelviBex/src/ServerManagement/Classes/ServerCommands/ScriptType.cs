namespace VelviBex.ServerManagement.Classes.ServerCommands
{
    /// <summary>
    /// Scripts that the server runs on request; the member name is the name of the script sent
    /// to the server.
    /// </summary>
    public enum ScriptType
    {
        /// <summary>
        /// Wi-Fi configuration: scan, configure, on, off, status2.
        /// </summary>
        wificonf,

        /// <summary>
        /// Time zone of the server: get, set.
        /// </summary>
        timezone
    }
}
