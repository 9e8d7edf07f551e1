namespace ComPortConnectionGenerics
{
    /// <summary>
    /// Command codes of the replies that the RAM readers handle.
    /// </summary>
    public enum Commands
    {
        /// <summary>
        /// A RAM packet, the reply to ConToPcb.MAIN_CMD_READ_RAM: address (2 bytes, little-endian),
        /// one more header byte, then the RAM bytes.
        /// </summary>
        Ram = 0x2B
    }
}
