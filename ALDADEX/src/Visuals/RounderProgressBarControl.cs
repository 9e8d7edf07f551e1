/*
 * Draws a round progress ring on top of the Minimum, Maximum and Value that RangeBase keeps; the
 * overridden change handlers and RotateSpinner only invalidate, and OnRender recomputes everything
 * from the current size and values. Each render draws a background ring, the progress arc over it
 * and the spinner mark last, all through Arc and PointAt, which measure angles clockwise from
 * twelve o'clock.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ALDADEX.Visuals
{
    /// <summary>
    /// Round progress indicator: a ring filled clockwise from the top in proportion to Value
    /// between Minimum and Maximum, with a short spinner mark that RotateSpinner turns while the
    /// amount of work is unknown. 32 by 32 unless sized otherwise.
    /// </summary>
    public class RounderProgressBarControl : RangeBase
    {
        const double DefaultSize = 32;
        /// <summary>
        /// Twelve RotateSpinner calls make one full turn; the mark covers 45 degrees.
        /// </summary>
        const double SpinnerStep = 30;
        const double SpinnerSweep = 45;

        double iSpinnerAngle;

        public RounderProgressBarControl()
        {
            Foreground = SystemColors.HighlightBrush;
            Background = SystemColors.ControlLightBrush;
        }

        /// <summary>
        /// Turns the spinner mark one step clockwise.
        /// </summary>
        public void RotateSpinner()
        {
            // The modulo keeps the angle in 0 to 330.
            iSpinnerAngle = (iSpinnerAngle + SpinnerStep) % 360;
            InvalidateVisual();
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            InvalidateVisual();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Never asks for more than 32 each way, and less if the constraint is smaller.
            return new Size(Math.Min(DefaultSize, constraint.Width), Math.Min(DefaultSize, constraint.Height));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // For a 32 by 32 control, thickness is 5.33 and radius 13.33, so the stroke's outer
            // edge just touches the bounds.
            double thickness = Math.Max(2, Math.Min(ActualWidth, ActualHeight) / 6);
            double radius = (Math.Min(ActualWidth, ActualHeight) - thickness) / 2;
            // A control too small for a ring draws nothing.
            if (radius <= 0)
                return;
            Point centre = new Point(ActualWidth / 2, ActualHeight / 2);

            drawingContext.DrawEllipse(null, new Pen(Background, thickness), centre, radius, radius);

            double range = Maximum - Minimum;
            // A zero or negative range gives 0 instead of dividing by it; Minimum 0, Maximum 200
            // and Value 50 give 0.25, a 90 degree arc from top to right.
            double fraction = range > 0 ? (Value - Minimum) / range : 0;
            Pen arcPen = new Pen(Foreground, thickness);
            // A full ring is drawn as an ellipse, since an arc whose end point equals its start
            // draws nothing.
            if (fraction >= 1)
                drawingContext.DrawEllipse(null, arcPen, centre, radius, radius);
            else if (fraction > 0)
                drawingContext.DrawGeometry(null, arcPen, Arc(centre, radius, 0, fraction * 360));

            // Drawn at half thickness in every state, so it shows over both the empty and the
            // filled part.
            drawingContext.DrawGeometry(null, new Pen(Foreground, thickness / 2), Arc(centre, radius, iSpinnerAngle, SpinnerSweep));
        }

        /// <summary>
        /// Clockwise arc starting startAngle degrees from the top.
        /// </summary>
        static Geometry Arc(Point centre, double radius, double startAngle, double sweep)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(PointAt(centre, radius, startAngle), false, false);
                // The large-arc flag picks the longer of the two arcs joining the points once the
                // sweep passes 180 degrees.
                ctx.ArcTo(PointAt(centre, radius, startAngle + sweep), new Size(radius, radius), 0, sweep > 180, SweepDirection.Clockwise, true, false);
            }
            geometry.Freeze();
            return geometry;
        }

        static Point PointAt(Point centre, double radius, double angle)
        {
            double rad = angle * Math.PI / 180;
            // Sin for x and minus cos for y put 0 degrees at the top and 90 at the right,
            // clockwise because screen y grows downward.
            return new Point(centre.X + radius * Math.Sin(rad), centre.Y - radius * Math.Cos(rad));
        }
    }
}
