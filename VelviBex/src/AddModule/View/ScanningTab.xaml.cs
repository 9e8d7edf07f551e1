/*
 * Shows a once-per-second countdown for a scanning step. Start takes a name/value pair, shows the
 * progress bar and counter, and restarts a one-second timer. Each tick lowers the value by one,
 * stopping at zero, and turns the counter red at zero. Stop hides both controls and halts the
 * timer.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ALDADEX.Threading;
using ALDADEX.Visuals;
using VelviBex.AddModule.DataObjects;

using System.Windows.Controls;

namespace VelviBex.AddModule.View
{
    /// <summary>
    /// Interaction logic for ScanningTab.xaml
    /// </summary>
    public partial class ScanningTab
    {
        private System.Windows.Threading.DispatcherTimer iCountDownTimer = null;
        /// <summary>
        /// Shared by Start, the tick handler and Stop; Start replaces it with the caller's pair.
        /// </summary>
        public NameValuePair values;

        public ScanningTab()
        {
            values = new NameValuePair(10);
            
            iCountDownTimer = new System.Windows.Threading.DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
            iCountDownTimer.Tick += new EventHandler(iCountDownTimer_Tick);

            InitializeComponent();
        }

        private void iCountDownTimer_Tick(object sender, EventArgs e)
        {
            textScanning.Text = values.Name;
            // The guard keeps the count from going below zero: 2, 1, 0, 0. Ticks continue until
            // Stop.
            if (values.Value > 0)
                values.Value--;
            counterStep.Text = values.Value.ToString();

            if (values.Value == 0)
            {
                // Start sets it back to white.
                counterStep.Foreground = Brushes.Red;  
            }
        }

        public void Start(NameValuePair v)
        {
            values = v; 
            progressBarStep.Visibility = Visibility.Visible;
            counterStep.Visibility = Visibility.Visible;

            textScanning.Text = values.Name;
            
            // Stopping first restarts the interval, so the first tick comes a full second after
            // this call.
            iCountDownTimer.Stop();
            iCountDownTimer.Start();
            // The starting value shows at once, before the first tick.
            counterStep.Text = values.Value.ToString();
            counterStep.Foreground = Brushes.White;
        }

        public void Stop()
        {
            textScanning.Text = values.Name;            
            progressBarStep.Visibility = Visibility.Hidden;
            counterStep.Visibility = Visibility.Hidden;
            iCountDownTimer.Stop();       
        }
    }
}
