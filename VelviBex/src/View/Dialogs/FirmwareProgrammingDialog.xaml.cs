/*
 * Clicking Program starts a background thread that walks the view model through one handshake per
 * processor: request the bootloader, wait, start, send each block and wait for its confirmation,
 * finish, reset. MAIN is done before COM. Any wait that returns false becomes an exception through
 * Check, which ends the run, so COM is not touched if MAIN fails. The worker reaches the window
 * only through Dispatcher.BeginInvoke.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using VelviBex.Model;
using VelviBex.ViewModel.Dialogs;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Programs the firmware that VelviBex carries into the MAIN and then the COM processor: each
    /// enters its bootloader, receives the blocks one by one and is reset. The board drops the
    /// connection on reset, so it is closed afterwards.
    /// </summary>
    public partial class FirmwareProgrammingDialog : Window
    {
        /// <summary>
        /// Applies to each wait on its own, so a run has no overall limit. Any single block not
        /// confirmed within 10 seconds ends it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private readonly FirmwareProgrammingViewModel iViewModel;
        /// <summary>
        /// Set on the window thread before the worker starts and cleared by the worker. It is
        /// volatile so that Window_Closing sees the cleared value.
        /// </summary>
        private volatile bool iWorking;

        public FirmwareProgrammingDialog(FirmwareProgrammingViewModel viewModel)
        {
            InitializeComponent();
            iViewModel = viewModel;
            DataContext = viewModel;
        }

        private void btnProgram_Click(object sender, RoutedEventArgs e)
        {
            btnProgram.IsEnabled = false;
            btnClose.IsEnabled = false;
            // One step per block of both processors, counted along the first dimension of each
            // flash array. With 3 MAIN rows and 2 COM rows, the bar runs to 5.
            progressBar.Maximum = HomerFirmware.FlashMAIN.GetLength(0) + HomerFirmware.FlashCOM.GetLength(0);
            // Set before the thread starts, so there is no gap in which the window could be
            // closed.
            iWorking = true;
            new Thread(Work) { IsBackground = true }.Start();
        }

        private void Work()
        {
            try
            {
                SetStatus("Programming MAIN...");
                iViewModel.MainToBl();
                Check(iViewModel.WaitForMainInBlConfirmation(Timeout), "MAIN did not enter the bootloader.");
                iViewModel.StartMainFirmwareProgramming();
                Check(iViewModel.WaitForFirmwareProgrammingStarted(Timeout), "MAIN did not start programming.");
                for (int i = 0; i < HomerFirmware.FlashMAIN.GetLength(0); i++)
                {
                    iViewModel.ProgramMainFirmwareBlock(i);
                    Check(iViewModel.WaitForFirmwareBlockProgrammed(Timeout), "MAIN did not confirm block " + i + ".");
                    Step();
                }
                iViewModel.FinishMainFirmwareProgramming();
                iViewModel.MainReset();

                SetStatus("Programming COM...");
                iViewModel.ComToBl();
                Check(iViewModel.WaitForComInBlConfirmation(Timeout), "COM did not enter the bootloader.");
                iViewModel.StartComFirmwareProgramming();
                Check(iViewModel.WaitForFirmwareProgrammingStarted(Timeout), "COM did not start programming.");
                for (int i = 0; i < HomerFirmware.FlashCOM.GetLength(0); i++)
                {
                    iViewModel.ProgramComFirmwareBlock(i);
                    Check(iViewModel.WaitForFirmwareBlockProgrammed(Timeout), "COM did not confirm block " + i + ".");
                    Step();
                }
                iViewModel.FinishComFirmwareProgramming();
                iViewModel.ComReset();

                // Reached only when every wait for both processors was confirmed. The connection
                // is closed below only in that case.
                iViewModel.SuccessfullyProgrammed = true;
                SetStatus("The firmware was programmed.");
            }
            catch (Exception ex)
            {
                SetStatus(ex.Message);
            }
            finally
            {
                iWorking = false;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Runs on the window thread. After a failure the connection stays open and
                    // only Close is enabled again; Program stays disabled.
                    if (iViewModel.SuccessfullyProgrammed)
                        ConToPcb.Singleton.Close();
                    btnClose.IsEnabled = true;
                }));
            }
        }

        /// <summary>
        /// Turns a false result from a wait into an exception. The catch in Work shows its message
        /// as the status.
        /// </summary>
        private static void Check(bool confirmed, string error)
        {
            if (!confirmed)
                throw new Exception(error);
        }

        private void Step()
        {
            // Queued rather than blocking, so the worker moves on to the next block without
            // waiting for the bar to update.
            Dispatcher.BeginInvoke(new Action(() => progressBar.Value++));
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
