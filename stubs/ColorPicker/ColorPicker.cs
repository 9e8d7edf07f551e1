// Stand-in for Microsoft.Samples.CustomControls.ColorPicker (assembly ColorPicker): four sliders (alpha, red, green, blue) and a preview; only SelectedColor and SelectedColorChanged.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Samples.CustomControls
{
    /// <summary>
    /// Picks a colour with one slider per channel; SelectedColorChanged is raised on every change.
    /// </summary>
    public class ColorPicker : ContentControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, OnSelectedColorPropertyChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        readonly Slider[] iSliders = new Slider[4];
        readonly Border iPreview = new Border { Height = 24, Margin = new Thickness(4) };
        bool iShowing;

        public ColorPicker()
        {
            StackPanel panel = new StackPanel { MinWidth = 200 };
            string[] channels = { "A", "R", "G", "B" };
            for (int i = 0; i < iSliders.Length; i++)
            {
                iSliders[i] = new Slider { Minimum = 0, Maximum = 255, Margin = new Thickness(4), ToolTip = channels[i] };
                iSliders[i].ValueChanged += SliderValueChanged;
                panel.Children.Add(iSliders[i]);
            }
            panel.Children.Add(iPreview);
            Content = panel;
            ShowColor(SelectedColor);
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (iShowing)
                return;
            SelectedColor = Color.FromArgb((byte)iSliders[0].Value, (byte)iSliders[1].Value, (byte)iSliders[2].Value, (byte)iSliders[3].Value);
        }

        static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker picker = (ColorPicker)d;
            picker.ShowColor((Color)e.NewValue);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent));
        }

        /// <summary>
        /// Moves the sliders to the colour without feeding their changes back.
        /// </summary>
        void ShowColor(Color color)
        {
            iShowing = true;
            iSliders[0].Value = color.A;
            iSliders[1].Value = color.R;
            iSliders[2].Value = color.G;
            iSliders[3].Value = color.B;
            iShowing = false;
            iPreview.Background = new SolidColorBrush(color);
        }
    }
}
