namespace HWMU
{
    /// <summary>
    /// Position, size and state of a window, kept in the settings file. Holds no WPF type, so it
    /// can be saved and read without loading WPF.
    /// </summary>
    public class WindowStateInfo
    {
        /// <summary>
        /// Left edge of the window in its normal (not maximized) state
        /// </summary>
        public double Left { get; set; }

        /// <summary>
        /// Top edge of the window in its normal (not maximized) state
        /// </summary>
        public double Top { get; set; }

        /// <summary>
        /// Width of the window in its normal state; 0 while nothing has been recorded
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Height of the window in its normal state; 0 while nothing has been recorded
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// True when the window was maximized when it closed
        /// </summary>
        public bool Maximized { get; set; }

        /// <summary>
        /// True once a size has been recorded
        /// </summary>
        public bool IsRecorded
        {
            get { return Width > 0 && Height > 0; }
        }
    }
}
