/*
 * Builds the balloon on every render from the adorned element's current size: one closed
 * StreamGeometry traces the box and its tail in a single outline, which is filled and stroked in
 * the system tooltip colours, and the text is then laid inside it with padding. Size and text are
 * fixed at construction, so a different balloon needs a new adorner.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ALDADEX.Adorners
{
    /// <summary>
    /// A balloon of a fixed size with a short text, drawn above the adorned element with its tail
    /// pointing down at the element's centre; the right edge lines up with the element's right
    /// edge. It takes no mouse input.
    /// </summary>
    public class BalloonAdorner : Adorner
    {
        const double TailHeight = 8;
        const double Padding = 6;

        readonly Size iSize;
        readonly string iText;

        public BalloonAdorner(UIElement adornedElement, Size size, string text)
            : base(adornedElement)
        {
            iSize = size;
            iText = text;
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Size adorned = AdornedElement.RenderSize;
            // The balloon grows leftwards from the element's right edge; for an element 40 wide
            // and a balloon 100 wide, left is -60.
            double left = adorned.Width - iSize.Width;
            // Negative, so box and tail sit above the element's top at y = 0; a balloon 30 high
            // gives top -38, box bottom -8 and tail tip 0.
            double top = -iSize.Height - TailHeight;
            double tailX = adorned.Width / 2;

            StreamGeometry balloon = new StreamGeometry();
            using (StreamGeometryContext ctx = balloon.Open())
            {
                ctx.BeginFigure(new Point(left, top), true, true);
                ctx.LineTo(new Point(left + iSize.Width, top), true, false);
                ctx.LineTo(new Point(left + iSize.Width, top + iSize.Height), true, false);
                // The tail's base is TailHeight wide, centred on tailX, so it runs from 4 left to
                // 4 right of the tip.
                ctx.LineTo(new Point(tailX + TailHeight / 2, top + iSize.Height), true, false);
                ctx.LineTo(new Point(tailX, 0), true, false);
                ctx.LineTo(new Point(tailX - TailHeight / 2, top + iSize.Height), true, false);
                ctx.LineTo(new Point(left, top + iSize.Height), true, false);
            }
            balloon.Freeze();
            drawingContext.DrawGeometry(SystemColors.InfoBrush, new Pen(SystemColors.InfoTextBrush, 1), balloon);

            FormattedText text = new FormattedText(iText ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                SystemFonts.MessageFontSize, SystemColors.InfoTextBrush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            // Max keeps both limits at least 1 when the balloon is smaller than its padding.
            text.MaxTextWidth = System.Math.Max(1, iSize.Width - 2 * Padding);
            text.MaxTextHeight = System.Math.Max(1, iSize.Height - Padding);
            // Text starts half a padding below the top, and MaxTextHeight leaves the other half
            // below it.
            drawingContext.DrawText(text, new Point(left + Padding, top + Padding / 2));
        }
    }
}
