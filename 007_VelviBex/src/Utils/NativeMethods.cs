using System.Runtime.InteropServices;

namespace VelviBex.Utils
{
    /// <summary>
    /// Windows calls that WPF does not offer.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Moves the system cursor to a point in screen coordinates.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetCursorPos(int x, int y);
    }
}
