using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VelviBex.Canvas
{
    /// <summary>
    /// Shows the tooltip the pointer tool suggests for the element under the pointer, next to the
    /// pointer over the canvas; an empty or null text closes it.
    /// </summary>
    public class VETooltipHelper
    {
        private readonly ToolTip iToolTip;

        public VETooltipHelper(FrameworkElement owner)
        {
            iToolTip = new ToolTip { PlacementTarget = owner, Placement = PlacementMode.Mouse };
        }

        public void UpdateTooltip(string tooltip)
        {
            if (string.IsNullOrEmpty(tooltip))
            {
                iToolTip.IsOpen = false;
                return;
            }

            // The same text stays where it is; a new text is reopened at the pointer.
            if (iToolTip.IsOpen && Equals(iToolTip.Content, tooltip))
                return;

            iToolTip.IsOpen = false;
            iToolTip.Content = tooltip;
            iToolTip.IsOpen = true;
        }
    }
}
