// Stand-in for AvalonControlsLibrary's TimePicker: an hour and a minute list; only SelectedTime and SelectedTimeChanged.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AC.AvalonControlsLibrary.Controls
{
    public delegate void TimeSelectedChangedEventHandler(object sender, TimeSelectedChangedRoutedEventArgs e);

    /// <summary>
    /// Arguments of TimePicker.SelectedTimeChanged; the new time is the picker's SelectedTime.
    /// </summary>
    public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((TimeSelectedChangedEventHandler)genericHandler)(genericTarget, this);
        }
    }

    /// <summary>
    /// Picks a time of day (hours and minutes); SelectedTimeChanged is raised whenever SelectedTime changes.
    /// </summary>
    public class TimePicker : ContentControl
    {
        public static readonly RoutedEvent SelectedTimeChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedTimeChanged", RoutingStrategy.Bubble, typeof(TimeSelectedChangedEventHandler), typeof(TimePicker));

        private readonly System.Windows.Controls.ComboBox iHours = new System.Windows.Controls.ComboBox();
        private readonly System.Windows.Controls.ComboBox iMinutes = new System.Windows.Controls.ComboBox();
        private TimeSpan iSelectedTime;
        private bool iShowing;

        public TimePicker()
        {
            iHours.ItemsSource = Enumerable.Range(0, 24).Select(h => h.ToString("00")).ToList();
            iMinutes.ItemsSource = Enumerable.Range(0, 60).Select(m => m.ToString("00")).ToList();
            iHours.SelectionChanged += PartSelectionChanged;
            iMinutes.SelectionChanged += PartSelectionChanged;
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(iHours);
            panel.Children.Add(new TextBlock { Text = ":", Margin = new Thickness(2, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(iMinutes);
            Content = panel;
            ShowTime();
        }

        public event TimeSelectedChangedEventHandler SelectedTimeChanged
        {
            add { AddHandler(SelectedTimeChangedEvent, value); }
            remove { RemoveHandler(SelectedTimeChangedEvent, value); }
        }

        /// <summary>
        /// The picked time; the lists show its Hours and Minutes.
        /// </summary>
        public TimeSpan SelectedTime
        {
            get { return iSelectedTime; }
            set
            {
                if (value == iSelectedTime)
                {
                    return;
                }
                iSelectedTime = value;
                ShowTime();
                RaiseEvent(new TimeSelectedChangedRoutedEventArgs(SelectedTimeChangedEvent));
            }
        }

        private void ShowTime()
        {
            iShowing = true;
            iHours.SelectedIndex = iSelectedTime.Hours;
            iMinutes.SelectedIndex = iSelectedTime.Minutes;
            iShowing = false;
        }

        private void PartSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!iShowing)
            {
                SelectedTime = new TimeSpan(iHours.SelectedIndex, iMinutes.SelectedIndex, 0);
            }
        }
    }
}
