/*
 * Opening the window starts a background thread. It reads the flash information and every
 * partition, unpacks the project into XML, checks its version and then loads it. Steps that touch
 * the view models go through Dispatcher.Invoke, which blocks the worker until they finish. Status
 * and progress updates are queued with BeginInvoke.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using VelviBex.Model.HomerFileSystem;
using VelviBex.ViewModel;
using VelviBex.ViewModel.Dialogs;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Reads the project from the controller's file system and loads it into the project and
    /// remote-control areas. The board is read on a worker thread; the view models are touched on
    /// the window's thread.
    /// </summary>
    public partial class FlashLoadingDialog : Window
    {
        private readonly FlashLoadingViewModel iViewModel;
        private volatile bool iWorking;

        public FlashLoadingDialog(ApplicationMainViewModel amvm)
        {
            InitializeComponent();
            iViewModel = new FlashLoadingViewModel(amvm);
            DataContext = iViewModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            iWorking = true;
            new Thread(Work) { IsBackground = true }.Start();
        }

        private void Work()
        {
            try
            {
                // Uses Invoke, not BeginInvoke, because Prepare must finish on the window thread
                // before the board is read.
                Dispatcher.Invoke(new Action(iViewModel.Prepare));
                SetStatus(FlashLoadingDialog_Res.ReadingProject);
                iViewModel.GetFlashInfo();
                iViewModel.ProcessAndVerifyFlashInfo();
                int partitions = iViewModel.CalcPartitionsCount();
                // Set synchronously so the bar has its Maximum before the first progress update
                // arrives.
                Dispatcher.Invoke(new Action(() => progressBar.Maximum = partitions));
                // The callback receives a partition index, and adding one turns it into a count.
                // With 4 partitions indexed 0 to 3, the bar ends at 4.
                iViewModel.ReadProject(i => Dispatcher.BeginInvoke(new Action(() => progressBar.Value = i + 1)));
                iViewModel.DecompressILAndLoadToXml();

                switch (iViewModel.VerifyVersions())
                {
                    case FlashLoadingViewModel.FlashAndVersionCheckResult.NewerInPcb:
                        ShowMessage(FlashLoadingDialog_Res.ProjectFromNewerVersionVelviBexCannotBeLoaded, FlashLoadingDialog_Res.LoadingErrorMessage, MessageBoxImage.Hand);
                        SetStatus(FlashLoadingDialog_Res.InvalidProjectVersionCaption);
                        // Returning still runs the finally block, which clears iWorking and
                        // enables Close. The project is not loaded.
                        return;
                    case FlashLoadingViewModel.FlashAndVersionCheckResult.OlderInPcb:
                        ShowMessage(FlashLoadingDialog_Res.ProjectFromDifferentVersionVelviBexProjectWillBeConvertedToCurrentVersionRemoteControlWillBeDisabled, FlashLoadingDialog_Res.DifferentVersionMessage, MessageBoxImage.Exclamation);
                        // An older project goes on to load after the warning. Any other result
                        // loads without a message.
                        break;
                }

                SetStatus(FlashLoadingDialog_Res.LoadingProject);
                // Invoke keeps the Finished status from being set before LoadProject has returned.
                Dispatcher.Invoke(new Action(() => iViewModel.LoadProject(true)));
                SetStatus(FlashLoadingDialog_Res.Finished);
            }
            catch (HomerFileSystemOperationException ex)
            {
                // This handler sits ahead of the general one so that ErrorMessage is shown rather
                // than Message.
                SetStatus(ex.ErrorMessage);
            }
            catch (Exception ex)
            {
                SetStatus(ex.Message);
            }
            finally
            {
                iWorking = false;
                Dispatcher.BeginInvoke(new Action(() => btnClose.IsEnabled = true));
            }
        }

        private void SetStatus(string text)
        {
            Dispatcher.BeginInvoke(new Action(() => txtStatus.Text = text));
        }

        private void ShowMessage(string text, string caption, MessageBoxImage image)
        {
            // Invoke blocks the worker until the message box returns, so loading does not carry on
            // behind it.
            Dispatcher.Invoke(new Action(() => MessageBox.Show(text, caption, MessageBoxButton.OK, image, false)));
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The window stays open while the board is being read.
            e.Cancel = iWorking;
        }
    }
}
