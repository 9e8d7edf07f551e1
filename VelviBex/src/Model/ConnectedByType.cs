namespace VelviBex.Model
{
    /// <summary>
    /// How ConToPcb is connected to the board; Closed while no connection is open.
    /// </summary>
    public enum ConnectedByType
    {
        Closed,
        USB,
        LAN,
        Internet
    }
}
