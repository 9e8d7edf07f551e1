/*
 * Checks the new key with the view model's indexer, then swaps the input panel for a progress
 * panel, disables both buttons and runs ChangeKey on a background thread. The worker collects the
 * outcome in a ChangeStatus, turning any exception into a failure that carries its message. It
 * then hands the status to ShowResult through the dispatcher, because only the UI thread may touch
 * the panels. The volatile iWorking flag is set before the thread starts and cleared before the
 * result is posted, so Window_Closing refuses every way of closing the window in between.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using VelviBex.ViewModel.Dialogs;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Asks for a new connection authorization key and sends it to the controller on a worker
    /// thread, then shows whether the controller accepted it.
    /// </summary>
    public partial class ChangeConnAuthKeyDialog : Window
    {
        private readonly ChangeConnAuthKeyViewModel iViewModel;
        /// <summary>
        /// Written on the worker thread and read on the UI thread, which is why it is volatile.
        /// </summary>
        private volatile bool iWorking;

        public ChangeConnAuthKeyDialog(ChangeConnAuthKeyViewModel viewModel)
        {
            InitializeComponent();
            iViewModel = viewModel;
            DataContext = viewModel;
        }

        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            // The key must pass the view model's validation before anything is sent.
            string error = iViewModel["NewConnectionAuthorizationKey"];
            if (error != null)
            {
                MessageBox.Show(error, Title, MessageBoxButton.OK, MessageBoxImage.Warning, false);
                return;
            }

            pnlInput.Visibility = Visibility.Collapsed;
            pnlChanging.Visibility = Visibility.Visible;
            btnChange.IsEnabled = false;
            btnExit.IsEnabled = false;
            iWorking = true;
            // IsBackground lets the process end without waiting for a send that is still running.
            new Thread(Change) { IsBackground = true }.Start();
        }

        private void Change()
        {
            var status = new ChangeConnAuthKeyViewModel.ChangeStatus();
            try
            {
                iViewModel.ChangeKey(status);
            }
            catch (Exception ex)
            {
                status.WereChanged = false;
                status.CatchedException = ex;
                status.AdditionalErrorInfo = ex.Message;
            }
            // Cleared before the result is posted, so closing is already allowed when ShowResult
            // re-enables Exit.
            iWorking = false;
            Dispatcher.BeginInvoke(new Action(() => ShowResult(status)));
        }

        private void ShowResult(ChangeConnAuthKeyViewModel.ChangeStatus status)
        {
            pnlChanging.Visibility = Visibility.Collapsed;
            if (status.WereChanged)
            {
                pnlSuccess.Visibility = Visibility.Visible;
            }
            else
            {
                txtErrorInfo.Text = status.AdditionalErrorInfo;
                pnlError.Visibility = Visibility.Visible;
            }
            // Only Exit is re-enabled; Change stays disabled and the input panel stays hidden, so
            // one dialog sends at most one key.
            btnExit.IsEnabled = true;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = iWorking;
        }
    }
}
