// Stand-in for the commercial Divelements SandRibbon library: the window that hosts a ribbon.
using System.Windows;

namespace Divelements.SandRibbon
{
    /// <summary>
    /// A plain window; Ribbon is the first ribbon in its content.
    /// </summary>
    public class RibbonWindow : Window
    {
        /// <summary>
        /// The first ribbon found in the window's logical tree, or null.
        /// </summary>
        public Ribbon Ribbon
        {
            get { return FindRibbon(this); }
        }

        private static Ribbon FindRibbon(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                DependencyObject element = child as DependencyObject;
                if (element == null)
                {
                    continue;
                }
                Ribbon found = element as Ribbon ?? FindRibbon(element);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
