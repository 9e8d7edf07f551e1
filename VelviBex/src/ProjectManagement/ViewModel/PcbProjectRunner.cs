/*
 * Writes a project to the connected board in three ordered steps on one FlashProgrammingViewModel.
 * StartFlashProgramming prepares the data, reads flash info and sends the start command.
 * WriteRamRom writes the index tables, vectors and project. EndFlashProgramming sends the end
 * command, syncs the ROM vector to the remote control and starts RAM querying. RunProject stops at
 * the first failure and returns that step's status, each step raises its event when subscribed,
 * and progress goes through two optional callbacks, one for preparation and one for writing.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Threading;
using LEL.Commands;
using LEL.Dialogs;
using LEL.Localization;

using VelviBex.Model;
using VelviBex.IL;
using VelviBex.Model.Xml;
using VelviBex.ViewModel.FrontPanel;
using VelviBex.ViewModel.Xml;
using VelviBex.ViewModel.Dialogs;
using VelviBex.ViewModel.Actions;
using VelviBex.ProjectManagement.Model;
using VelviBex.ViewModel;
using HmXml = VelviBex.Model.Xml;

namespace VelviBex.ProjectManagement.ViewModel
{
    class PcbProjectRunner
    {
        public delegate void UpdateStatus(StepExecutionStatus s);

        public Action<int> WriteProcessProgress;
        public Action<double> PrepareProcessProgress;

        PcbProjectLoader pcbProjectLoader;


        VelviBex.ViewModel.Dialogs.FlashProgrammingViewModel flashProgrammingViewModel;
        /// <summary>
        /// Kept only to fetch and restore user settings through the application view model.
        /// </summary>
        ApplicationMainViewModel applicationMainViewModel;
        

        /// <summary>
        /// Inicijalizacija za download projekta u modul
        /// </summary>
        public PcbProjectRunner(ApplicationMainViewModel application)
        {
            applicationMainViewModel = application;
            
            pcbProjectLoader = new PcbProjectLoader(application);

            flashProgrammingViewModel = new FlashProgrammingViewModel(application);
        }

        /// <summary>
        /// Only MemVectorSizeOverflowException becomes a failed status; any other exception reaches
        /// the caller. On success the message is left unset.
        /// </summary>
        public StepExecutionStatus CheckRamRomSize()
        {
            StepExecutionStatus stepStatus = new StepExecutionStatus() { Success = true };
            try
            {
                this.flashProgrammingViewModel.CheckRamRomSize();
            }
            catch (MemVectorSizeOverflowException ex)
            {
                stepStatus.Success = false;
                stepStatus.Message = ex.Message;
            }
            return stepStatus;
        }

        #region RunProject
        public StepExecutionStatus RunProject()
        {
            StepExecutionStatus stepStatus;

            stepStatus = StartFlashProgramming();
            if (stepStatus.Success)
            {
                stepStatus = WriteRamRom();
                if (stepStatus.Success)
                {
                    stepStatus = EndFlashProgramming();
                }
            }
            return stepStatus;
        }
        /// <summary>
        /// The null check lets either progress callback be left unassigned.
        /// </summary>
        void ProcessProgress(double v, Action<double> progressCallback)
        {
            if (progressCallback != null)
            {
                progressCallback(v);
            }
        }
        StepExecutionStatus StartFlashProgramming()
        {
            StepExecutionStatus startFlashProgrammingStatus = new StepExecutionStatus() { Success = true };
            // Counts preparation ticks: two around each of the three actions, so a clean run ends
            // at 6 before ProgressMax is computed.
            double initialProgress = 0;
            try
            {
                ProcessProgress(initialProgress += 1, PrepareProcessProgress);
                // PrepareData gets the same callback, so it can report its own progress between
                // ticks 1 and 2.
                flashProgrammingViewModel.PrepareData(PrepareProcessProgress);
                ProcessProgress(initialProgress += 1, PrepareProcessProgress);
                Thread.Sleep(100);

                ProcessProgress(initialProgress += 1, PrepareProcessProgress);
                flashProgrammingViewModel.GetFlashInfo();
                ProcessProgress(initialProgress += 1, PrepareProcessProgress);
                Thread.Sleep(100);

                ProcessProgress(initialProgress += 1, PrepareProcessProgress);
                flashProgrammingViewModel.SendFlashProgrammingStart();
                ProcessProgress(initialProgress += 1, PrepareProcessProgress);
                Thread.Sleep(100);


                // Adds the six preparation ticks to the partition count, so 10 partitions give a
                // ProgressMax of 16. If an earlier call throws, ProgressMax is never set.
                startFlashProgrammingStatus.ProgressMax = this.flashProgrammingViewModel.CalcPartitionsCount() + (int)initialProgress;
            }
            catch (Exception ex)
            {
                startFlashProgrammingStatus.Success = false;
                startFlashProgrammingStatus.Message = ex.Message;
            }
            if (this.StartFlashProgrammingStatus != null)
            {
                // A seventh tick is reported only when a subscriber exists, just before the event
                // is raised.
                ProcessProgress(initialProgress += 1, PrepareProcessProgress);
                this.StartFlashProgrammingStatus(startFlashProgrammingStatus);
            }
            return startFlashProgrammingStatus;
        }
        StepExecutionStatus WriteRamRom()
        {
            StepExecutionStatus writeRamRomStatus = new StepExecutionStatus() { Success = true };
            int partitionsCount;
            try
            {
                partitionsCount = this.flashProgrammingViewModel.CalcPartitionsCount();
                // The writes run in this order and share WriteProcessProgress; the first exception
                // skips the rest.
                this.flashProgrammingViewModel.WriteRomIndexTable(WriteProcessProgress);
                this.flashProgrammingViewModel.WriteRamIndexTable(WriteProcessProgress);
                this.flashProgrammingViewModel.WriteRomVector(WriteProcessProgress);
                this.flashProgrammingViewModel.WriteRamVectorMaskTable(WriteProcessProgress);
                this.flashProgrammingViewModel.WriteProject(WriteProcessProgress);
            }
            catch (VelviBex.Model.HomerFileSystem.HomerFileSystemOperationException ex)
            {
                writeRamRomStatus.Success = false;
                writeRamRomStatus.Message = ex.ErrorMessage;
            }
            catch (Exception ex)
            {
                writeRamRomStatus.Success = false;
                writeRamRomStatus.Message = ex.Message;
            }
            if (this.WriteRamRomStatus != null)
            {
                this.WriteRamRomStatus(writeRamRomStatus);
            }            
            return writeRamRomStatus;
        }

        StepExecutionStatus EndFlashProgramming()
        {
            StepExecutionStatus endFlashProgrammingStatus = new StepExecutionStatus() { Success = true };
            try
            {
                // 100 ms pauses separate the three commands. An exception skips the rest, so RAM
                // querying does not start if the ROM vector sync throws.
                Thread.Sleep(100);
                this.flashProgrammingViewModel.SendFlashProgrammingEnd();
                Thread.Sleep(100);
                this.flashProgrammingViewModel.SynchronizeRomVectorToRemoteControl();
                Thread.Sleep(100);
                this.flashProgrammingViewModel.StartRamQuerying();
            }
            catch (Exception ex)
            {
                endFlashProgrammingStatus.Success = false;
                endFlashProgrammingStatus.Message = ex.Message;
                
            }
            if (this.EndFlashProgrammingStatus != null)
            {
                this.EndFlashProgrammingStatus(endFlashProgrammingStatus);
            }

            return endFlashProgrammingStatus;
        }
        #endregion

        public event UpdateStatus StartFlashProgrammingStatus;
        public event UpdateStatus WriteRamRomStatus;
        public event UpdateStatus EndFlashProgrammingStatus;

        public IL.UserSettingsDTO GetUserSettingsDTO()
        {
            return this.applicationMainViewModel.GetUserSettingsDTO();
        }

        public void RestoreUserSettingsOnRemote(UserSettingsDTO userSettings)
        {
            this.applicationMainViewModel.RestoreUserSettingsOnRemote(userSettings);
        }
    }
}
