// Stand-in for the commercial Divelements SandRibbon library: the ribbon (a tab strip with the application button image) and its colour schemes.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Divelements.SandRibbon
{
    /// <summary>
    /// Colour schemes that SetColorScheme accepts.
    /// </summary>
    public enum RibbonColorScheme
    {
        Custom,
        Aero,
        Black,
        Blue,
        Green,
        Luna,
        Office2007Black,
        Office2007Silver,
        Silver
    }

    /// <summary>
    /// Texts of the ribbon's own menus.
    /// </summary>
    public class RibbonLanguageStrings
    {
        public string ShowBelowTheRibbon { get; set; }
    }

    /// <summary>
    /// A tab control whose tabs are RibbonTabs; the application button image stands left of the tab strip.
    /// </summary>
    public class Ribbon : TabControl
    {
        public static readonly DependencyProperty ApplicationButtonImageProperty = DependencyProperty.Register(
            "ApplicationButtonImage", typeof(ImageSource), typeof(Ribbon));

        static Ribbon()
        {
            FrameworkElementFactory strip = new FrameworkElementFactory(typeof(DockPanel));
            strip.SetValue(DockPanel.DockProperty, Dock.Top);
            FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(Image.SourceProperty, new TemplateBindingExtension(ApplicationButtonImageProperty));
            image.SetValue(FrameworkElement.MaxHeightProperty, 32.0);
            image.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
            strip.AppendChild(image);
            FrameworkElementFactory tabs = new FrameworkElementFactory(typeof(TabPanel));
            tabs.SetValue(Panel.IsItemsHostProperty, true);
            strip.AppendChild(tabs);

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.Name = "PART_SelectedContentHost";
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(SelectedContentProperty));
            content.SetValue(FrameworkElement.MarginProperty, new Thickness(2));

            FrameworkElementFactory root = new FrameworkElementFactory(typeof(DockPanel));
            root.AppendChild(strip);
            root.AppendChild(content);
            TemplateProperty.OverrideMetadata(typeof(Ribbon),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(Ribbon)) { VisualTree = root }));
        }

        /// <summary>
        /// Tints a window or control with the scheme's background colour; Custom leaves it as it is.
        /// </summary>
        public static void SetColorScheme(DependencyObject element, RibbonColorScheme scheme)
        {
            Control control = element as Control;
            if (control == null || scheme == RibbonColorScheme.Custom)
            {
                return;
            }
            Color color;
            switch (scheme)
            {
                case RibbonColorScheme.Aero:
                case RibbonColorScheme.Blue:
                case RibbonColorScheme.Luna:
                    color = Color.FromRgb(0xDB, 0xE6, 0xF4);
                    break;
                case RibbonColorScheme.Green:
                    color = Color.FromRgb(0xE0, 0xEE, 0xDB);
                    break;
                case RibbonColorScheme.Black:
                case RibbonColorScheme.Office2007Black:
                    color = Color.FromRgb(0xD4, 0xD4, 0xD4);
                    break;
                default:
                    color = Color.FromRgb(0xE8, 0xEB, 0xEF);
                    break;
            }
            control.Background = new SolidColorBrush(color);
        }

        public ImageSource ApplicationButtonImage
        {
            get { return (ImageSource)GetValue(ApplicationButtonImageProperty); }
            set { SetValue(ApplicationButtonImageProperty, value); }
        }

        /// <summary>
        /// Kept for the caller; this stand-in has no help button.
        /// </summary>
        public bool ShowHelp { get; set; } = true;

        /// <summary>
        /// Kept for the caller; this stand-in has no quick access menu that shows them.
        /// </summary>
        public RibbonLanguageStrings LanguageStrings { get; set; }
    }
}
