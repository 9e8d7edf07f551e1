using System.Windows;
using System.Windows.Media;

namespace Utils.Extensions
{
    /// <summary>
    /// Extensions of the System.Windows.Media.DrawingContext class
    /// </summary>
    public static class DrawingContextExtensions
    {
        /// <summary>
        /// Draws X-mark in provided DrawingContext
        /// </summary>
        /// <param name="dc">The DrawingContext</param>
        /// <param name="pen">The pen</param>
        /// <param name="centerPoint">point with which the X-mark is centered</param>
        /// <param name="size">side size of X-mark</param>
        public static void DrawXMark(this DrawingContext dc, Pen pen, Point centerPoint, double size)
        {
            // Half of the side. For example, size 10 at (50,50) gives diagonals from (45,45) to
            // (55,55) and from (45,55) to (55,45).
            double r = size/2d;

            dc.DrawLine(pen, new Point(centerPoint.X - r, centerPoint.Y - r), new Point(centerPoint.X + r, centerPoint.Y + r));
            // The second diagonal runs at right angles to the first, which makes the cross.
            dc.DrawLine(pen, new Point(centerPoint.X - r, centerPoint.Y + r), new Point(centerPoint.X + r, centerPoint.Y - r));
        }
    }
}
