/*
 * Drives firmware updates of two processors on the board through the shared ConToPcb connection.
 * Main-processor calls use processor index 2 and COM-processor calls use index 3. The methods come
 * in pairs: one sends a command (enter bootloader, start, send one block, finish, reset), and a
 * matching wait returns whether the expected event arrived within the timeout. The caller drives
 * the sequence and the per-block loop. The firmware images and command bytes come from
 * HomerFirmware, and the version strings are read through to the application view model.
 */
using System;
using VelviBex.Model;

namespace VelviBex.ViewModel.Dialogs
{
    public class FirmwareProgrammingViewModel : ViewModelBase
    {
        public FirmwareProgrammingViewModel(ApplicationMainViewModel amvm)
        {
            this.AppViewModel = amvm;
        }

        /// <summary>
        /// Read through on every get and never raise change notifications here, so a view shows the
        /// value as of its last read.
        /// </summary>
        public string PCBFirmwareVersion { get { return this.AppViewModel.FWVersion; } }
        public string HCFirmwareVersion { get { return this.AppViewModel.HC_FWVersion; } }

        /// <summary>
        /// Plain flag with no logic; it only holds what a caller sets.
        /// </summary>
        public bool SuccessfullyProgrammed { get; set; }

        /// <summary>
        /// True when either of the two version characters is non-zero; both at char 0 means no
        /// firmware image is considered loaded.
        /// </summary>
        public bool HasValidFirmware
        {
            get
            {
                return (HomerFirmware.majnor != (char)0) || (HomerFirmware.minor != (char)0);
            }
        }

        public void MainToBl()
        {
            ConToPcb.Singleton.MainToBL();
        }

        public void ComToBl()
        {
            ConToPcb.Singleton.ComToBL();
        }

        /// <summary>
        /// True only if the bootloader-entered event for the main processor arrives before the
        /// timeout.
        /// </summary>
        public bool WaitForMainInBlConfirmation(TimeSpan timeout)
        {
            return ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.MainEnteredBootloader, timeout);
        }

        public bool WaitForComInBlConfirmation(TimeSpan timeout)
        {
            return ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.ComEnteredBootloader, timeout);
        }

        public void StartMainFirmwareProgramming()
        {
            ConToPcb.Singleton.SendFirmwareProgrammingStart(processorIndex: 2, message: HomerFirmware.CMD_FLASH_FW_START_PROGRAM);
        }

        public void StartComFirmwareProgramming()
        {
            ConToPcb.Singleton.SendFirmwareProgrammingStart(processorIndex: 3, message: HomerFirmware.CMD_FLASH_FW_START_PROGRAM);
        }

        public bool WaitForFirmwareProgrammingStarted(TimeSpan timeout)
        {
            return ConToPcb.Singleton.WaitForEvent(VelviBex.Model.RecCommandsEvents.FirmwareProgrammingStarted, timeout);
        }

        /// <summary>
        /// Copies row blockNr of the two-dimensional image into a flat array; GetUpperBound(1)+1 is
        /// the row width, so an image declared [N, 256] yields 256-byte blocks. A blockNr outside
        /// 0..N-1 throws IndexOutOfRangeException.
        /// </summary>
        public void ProgramMainFirmwareBlock(int blockNr)
        {
            int lenOfBlock = HomerFirmware.FlashMAIN.GetUpperBound(1) + 1;//MAIN
            byte[] oneBlock = new byte[lenOfBlock];
            for (int j = 0; j < lenOfBlock; j++)
            {
                oneBlock[j] = HomerFirmware.FlashMAIN[blockNr, j];
            }
            ConToPcb.Singleton.SendFirmwareProgrammingBlock (processorIndex: 2, message: oneBlock);
        }

        public void ProgramComFirmwareBlock(int blockNr)
        {
            int lenOfBlock = HomerFirmware.FlashCOM.GetUpperBound(1) + 1;//COM
            byte[] oneBlock = new byte[lenOfBlock];
            for (int j = 0; j < lenOfBlock; j++)
            {
                oneBlock[j] = HomerFirmware.FlashCOM[blockNr, j];
            }
            ConToPcb.Singleton.SendFirmwareProgrammingBlock(processorIndex: 3, message: oneBlock);
        }

        /// <summary>
        /// Shared by both processors; the event does not say which block or processor it belongs
        /// to, so each send is followed by its wait before the next block goes out.
        /// </summary>
        public bool WaitForFirmwareBlockProgrammed(TimeSpan timeout)
        {
            return ConToPcb.Singleton.WaitForEvent(VelviBex.Model.RecCommandsEvents.FirmwareBlockProgrammed, timeout);
        }

        public void FinishMainFirmwareProgramming()
        {
            ConToPcb.Singleton.SendFirmwareProgrammingFinish(processorIndex: 2, message: HomerFirmware.CMD_FLASH_FW_FINISH_PROGRAM);
        }

        public void FinishComFirmwareProgramming()
        {
            ConToPcb.Singleton.SendFirmwareProgrammingFinish(processorIndex: 3, message: HomerFirmware.CMD_FLASH_FW_FINISH_PROGRAM);
        }

        public void MainReset()
        {
            ConToPcb.Singleton.SendProcReset(processorIndex: 2);
        }

        public void ComReset()
        {
            ConToPcb.Singleton.SendProcReset(processorIndex: 3);
        }

        ApplicationMainViewModel AppViewModel { get; set; }
    }
}
