/*
 * Once loaded, the window starts a background thread. The thread opens a flash programming session
 * and writes the index tables, ROM vector, RAM vector mask table and project in that order, then
 * ends the session. The remaining steps run on the window thread, and only if every write
 * succeeded: the ROM vector is copied to the remote control, cached user settings are restored,
 * and RAM querying starts.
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
    /// Writes the project area's project to the controller: the tables and the compressed project
    /// are built on the window's thread, then written on a worker thread in 512-byte blocks.
    /// </summary>
    public partial class FlashProgrammingDialog : Window
    {
        private readonly FlashProgrammingViewModel iViewModel;
        private volatile bool iWorking;
        /// <summary>
        /// Counts blocks across all five writes and is changed only through Interlocked.
        /// </summary>
        private int iWrittenBlocks;

        public FlashProgrammingDialog(ApplicationMainViewModel amvm)
        {
            InitializeComponent();
            iViewModel = new FlashProgrammingViewModel(amvm);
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
                SetStatus("Preparing data...");
                // Invoke blocks the worker until PrepareData has finished on the window thread.
                Dispatcher.Invoke(new Action(iViewModel.PrepareData));
                iViewModel.GetFlashInfo();
                iViewModel.SendFlashProgrammingStart();
                int partitions = iViewModel.CalcPartitionsCount();
                // Maximum is the partition count. Each block written by any of the five writes
                // adds one.
                Dispatcher.Invoke(new Action(() => progressBar.Maximum = partitions));

                SetStatus("Writing to the controller...");
                iViewModel.WriteRomIndexTable(BlockWritten);
                iViewModel.WriteRamIndexTable(BlockWritten);
                iViewModel.WriteRomVector(BlockWritten);
                iViewModel.WriteRamVectorMaskTable(BlockWritten);
                iViewModel.WriteProject(BlockWritten);
                // Sent only after the project write. An exception in any write skips this call and
                // every step below it.
                iViewModel.SendFlashProgrammingEnd();

                Dispatcher.Invoke(new Action(() =>
                {
                    iViewModel.SynchronizeRomVectorToRemoteControl();
                    // Cached settings are restored only when there are some, and always before RAM
                    // querying starts.
                    if (iViewModel.HasCachedUserSettings)
                        iViewModel.RestoreCachedUserSettings();
                    iViewModel.StartRamQuerying();
                }));
                SetStatus("The project was programmed.");
            }
            catch (HomerFileSystemOperationException ex)
            {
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

        /// <summary>
        /// The callbacks give each write's own block index, so the blocks are counted here.
        /// </summary>
        private void BlockWritten(int blockIndex)
        {
            int written = Interlocked.Increment(ref iWrittenBlocks);
            // The lambda uses the local copy, so each queued update shows the count from its own
            // increment. For example, the third block sets 3 even if more blocks were written
            // before the update runs.
            Dispatcher.BeginInvoke(new Action(() => progressBar.Value = written));
        }

        private void SetStatus(string text)
        {
            Dispatcher.BeginInvoke(new Action(() => txtStatus.Text = text));
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = iWorking;
        }
    }
}
