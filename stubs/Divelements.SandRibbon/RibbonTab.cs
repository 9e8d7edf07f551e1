// Stand-in for the commercial Divelements SandRibbon library: a ribbon tab and the groups on it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Divelements.SandRibbon.Primitives;

namespace Divelements.SandRibbon
{
    /// <summary>
    /// A tab whose header is a chrome around the Text and whose content shows its groups side by side.
    /// </summary>
    [ContentProperty("Groups")]
    public class RibbonTab : TabItem
    {
        private readonly TextBlock iText = new TextBlock();
        private readonly StackPanel iGroups = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTab()
        {
            Header = new RibbonTabStripTabChrome { Child = iText, Background = Brushes.Transparent, Padding = new Thickness(6, 2, 6, 2) };
            Content = iGroups;
        }

        public string Text
        {
            get { return iText.Text; }
            set { iText.Text = value; }
        }

        public UIElementCollection Groups
        {
            get { return iGroups.Children; }
        }
    }

    /// <summary>
    /// A group of ribbon controls laid out in a row, closed by a line on its right.
    /// </summary>
    public class RibbonGroup : ItemsControl
    {
        static RibbonGroup()
        {
            FrameworkElementFactory row = new FrameworkElementFactory(typeof(StackPanel));
            row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanelProperty.OverrideMetadata(typeof(RibbonGroup), new FrameworkPropertyMetadata(new ItemsPanelTemplate(row)));
        }

        public RibbonGroup()
        {
            BorderBrush = SystemColors.ControlDarkBrush;
            BorderThickness = new Thickness(0, 0, 1, 0);
            Padding = new Thickness(4, 2, 4, 2);
        }
    }
}
