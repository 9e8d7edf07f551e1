namespace VelviBex.Model
{
    /// <summary>
    /// Shared state for every caller: all fields are public, static and writable, so a change made
    /// anywhere is seen everywhere. Both flash tables start as 0-by-0 arrays, so GetLength returns
    /// 0 for each dimension until a table is assigned.
    /// </summary>
    public static class HomerFirmware
    {
        #region Extra variable override current data firmware

        // Major version of firmware compatible with this version software
        public static int majnor = 0;
        // Minor version of firmware compatible with version software
        public static int minor = 0;
        // Build version of firmware compatible with version software
        public static int build = 0;

        // Command write data flash COM
        /// <summary>
        /// Command write data flash COM
        /// </summary>
        /// <value>
        /// This is a single byte sequence with value {0x02}
        /// </value>
        public static byte[] CMD_FLASH_FW_START_PROGRAM = 
        {
            0x02
        };

        /// <summary>
        /// Command flash COM done
        /// </summary>
        /// <value>
        /// This is a 9 byte sequence with value {0x20, 0x2B, 0x30, 0x2E, 0x34, 0x30, 0x33, 0x2E, 0x34}
        /// </value>
        public static byte[] CMD_FLASH_FW_FINISH_PROGRAM = 
        {
            0x20, 0x2B, 0x30, 0x2E, 0x34, 0x30, 0x33, 0x2E, 0x34
        };

        // Content data flash of MAIN
        public static byte[,] FlashMAIN = new byte[0, 0];

        // Content data flash of COM
        public static byte[,] FlashCOM = new byte[0, 0];

        #endregion
    }
}
