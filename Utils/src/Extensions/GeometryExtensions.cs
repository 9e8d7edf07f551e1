using System.Windows;
using System.Windows.Media;

namespace Utils.Extensions
{
    /// <summary>
    /// Geometry extensions methods
    /// </summary>
    public static class GeometryExtensions
    {
        /// <summary>
        /// Calculates the center point of a Rect.
        /// </summary>
        /// <param name="rct">this rectangle</param>
        /// <returns>Point in rectangle center</returns>        
        public static Point GetCenterPoint(this Rect rct)
		{
            // For example, Left 10, Top 20, Width 100, Height 40 gives (60, 40). An empty Rect has
            // infinite edges and negative infinite size, so the result is not a real point.
            return new Point
            {
                X = rct.Left + rct.Width / 2,
                Y = rct.Top + rct.Height / 2
            };
        }
    }
}
