// Stand-in for the commercial Divelements SandRibbon library: a ribbon button (image above text, optional checked look).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Divelements.SandRibbon
{
    /// <summary>
    /// A button showing Image above Text; a click raises Activate, and IsChecked highlights it.
    /// </summary>
    public class Button : System.Windows.Controls.Button
    {
        public static readonly RoutedEvent ActivateEvent = EventManager.RegisterRoutedEvent(
            "Activate", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Button));

        private readonly Image iImage = new Image { MaxHeight = 32, HorizontalAlignment = HorizontalAlignment.Center };
        private readonly TextBlock iText = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
        private readonly StackPanel iPanel = new StackPanel { Background = Brushes.Transparent };
        private bool iChecked;

        public Button()
        {
            iPanel.Children.Add(iImage);
            iPanel.Children.Add(iText);
            Content = iPanel;
        }

        public event RoutedEventHandler Activate
        {
            add { AddHandler(ActivateEvent, value); }
            remove { RemoveHandler(ActivateEvent, value); }
        }

        public string Text
        {
            get { return iText.Text; }
            set { iText.Text = value; }
        }

        public ImageSource Image
        {
            get { return iImage.Source; }
            set { iImage.Source = value; }
        }

        public bool IsChecked
        {
            get { return iChecked; }
            set
            {
                iChecked = value;
                iPanel.Background = value ? SystemColors.HighlightBrush : Brushes.Transparent;
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RoutedEventArgs(ActivateEvent, this));
        }
    }
}
