/*
 * Exposes the standard arrow cursor through one static property for default pointer use.
 */
namespace WELLERO.Helpers
{
    using System.Windows.Input;

    internal static class HelperFunctions
    {
        public static Cursor DefaultCursor
        {
            get { return Cursors.Arrow; }
        }
    }
}
