/*
 * Snaps a dragged point so that the segment from a start point runs horizontal, vertical or at 45
 * degrees. The four branches cover the four quadrants of curPoint around startPoint and differ
 * only in signs.
 */
using System;
using System.Windows;

namespace VelviBex.Utils
{

    public static class Math
    {

        /// <summary>
        /// Only whether xSnap and ySnap are null is read, never their values. newPoint keeps the
        /// coordinates the caller passed, except the one or two that each case overwrites.
        /// </summary>
        public static void ConstrainToWholeAngles(ref Point newPoint,
            Point curPoint, Point startPoint, double? xSnap, double? ySnap)
        {
            Vector V;
            double length, sin, Angle;

            // When curPoint equals startPoint, this branch is taken with a length of zero. sin
            // becomes NaN, every comparison fails, and the diagonal case sets the chosen
            // coordinates to startPoint's.
            if (curPoint.X >= startPoint.X && curPoint.Y <= startPoint.Y)
            {
                V = new Vector(curPoint.X
                    - startPoint.X, curPoint.Y - startPoint.Y);
                length = V.Length;
                // Angle is measured from the horizontal and falls between 0 and 90 degrees. With
                // start (0,0), cur (10,-4) gives a length of about 10.77 and an angle of about
                // 21.8, so newPoint.Y becomes 0. Cur (10,-8) gives about 38.7, so the diagonal
                // case sets newPoint.Y to -10.
                sin = (startPoint.Y - curPoint.Y) / length;
                Angle = System.Math.Asin(sin) * 180 / System.Math.PI;
                if (Angle <= 30)
                    newPoint.Y = startPoint.Y;
                else if (Angle >= 60)
                    newPoint.X = startPoint.X;
                else
                {
                    // With no snap given, or with xSnap given, Y follows the X offset. With ySnap
                    // given, X follows the Y offset, and with both given, both are set.
                    if (xSnap != null || ySnap == null)
                        newPoint.Y = startPoint.Y - (curPoint.X - startPoint.X);
                    if (ySnap != null)
                        newPoint.X = startPoint.X - (curPoint.Y - startPoint.Y);
                }
            }
            else if (curPoint.X >= startPoint.X && curPoint.Y > startPoint.Y)
            {
                V = new Vector(curPoint.X
                    - startPoint.X, startPoint.Y - curPoint.Y);
                length = V.Length;
                sin = (curPoint.Y - startPoint.Y) / length;
                Angle = System.Math.Asin(sin) * 180 / System.Math.PI;
                if (Angle <= 30)
                    newPoint.Y = startPoint.Y;
                else if (Angle >= 60)
                    newPoint.X = startPoint.X;
                else
                {
                    if (xSnap != null || ySnap == null)
                        newPoint.Y = startPoint.Y + (curPoint.X - startPoint.X);
                    if (ySnap != null)
                        newPoint.X = startPoint.X + (curPoint.Y - startPoint.Y);
                }
            }
            else if (curPoint.X < startPoint.X && curPoint.Y <= startPoint.Y)
            {
                V = new Vector(startPoint.X
                    - curPoint.X, startPoint.Y - curPoint.Y);
                length = V.Length;
                sin = (startPoint.Y - curPoint.Y) / length;
                Angle = System.Math.Asin(sin) * 180 / System.Math.PI;
                if (Angle <= 30)
                    newPoint.Y = startPoint.Y;
                else if (Angle >= 60)
                    newPoint.X = startPoint.X;
                else
                {
                    if (xSnap != null || ySnap == null)
                        newPoint.Y = startPoint.Y + (curPoint.X - startPoint.X);
                    if (ySnap != null)
                        newPoint.X = startPoint.X + (curPoint.Y - startPoint.Y);
                }
            }
            else if (curPoint.X < startPoint.X && curPoint.Y > startPoint.Y)
            {
                V = new Vector(startPoint.X
                    - curPoint.X, startPoint.Y - curPoint.Y);
                length = V.Length;
                sin = (curPoint.Y - startPoint.Y) / length;
                Angle = System.Math.Asin(sin) * 180 / System.Math.PI;
                if (Angle <= 30)
                    newPoint.Y = startPoint.Y;
                else if (Angle >= 60)
                    newPoint.X = startPoint.X;
                else
                {
                    if (xSnap != null || ySnap == null)
                        newPoint.Y = startPoint.Y - (curPoint.X - startPoint.X);
                    if (ySnap != null)
                        newPoint.X = startPoint.X - (curPoint.Y - startPoint.Y);
                }
            }
        }
    }
}
