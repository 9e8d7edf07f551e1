/*
 * Base class for view models that query a connected board's flash status through the shared
 * ConToPcb singleton. GetFlashInfo sends the request, parses a fixed 26-byte little-endian reply,
 * insists the board reports 2048 objects, then asks separately for the com and router versions and
 * merges them into one record exposed as FlashInfo. FlashInfo and the version fields are cleared
 * at the start of each call, so after a failure FlashInfo stays null. Derived classes use
 * FlashInfo, the partitioner and the file system created in the constructor.
 */
using System;
using System.Windows;

using log4net;

using VelviBex.Command;
using VelviBex.CommonData;
using VelviBex.Model;
using VelviBex.Model.HomerFileSystem;
using Microsoft.Win32;
using VelviBex.View;
using VelviBex.View.Dialogs;
using System.Windows.Shell;
using System.Threading;
using HomerDeviceLoader;
using VelviBex.LblCreator;

namespace VelviBex.ViewModel.Dialogs
{
    public abstract class FlashOperationsBaseViewModel : ViewModelBase
    {
        protected readonly IArrayPartitioner ArrayPartitioner;
        protected readonly HomerFileSystem HomerFileSystemForILFile;
        private readonly ApplicationMainViewModel fApplicationMainViewModel;
        /// <summary>
        /// Set only once a full GetFlashInfo sequence has passed its checks.
        /// </summary>
        private GetFlashInfoData fFlashInfo;

        /// <summary>
        /// Filled by ReadComVersion and ReadRouterVersion and then copied into the flash info
        /// record.
        /// </summary>
        protected ServerVersion comVersion;
        protected ServerVersion routerVersion;

        protected FlashOperationsBaseViewModel(ApplicationMainViewModel amvm)
        {
            fApplicationMainViewModel = amvm;
            ArrayPartitioner = new StandardArrayPartitioner();
            HomerFileSystemForILFile = new HomerFileSystem("prjx");
        }

        public void GetFlashInfo()
        {
            SendGetFlashInfo();
            // nebt se pak HID-IO zlobi
            System.Threading.Thread.Sleep(100);
            fFlashInfo = null;
            comVersion = null;
            routerVersion = null;
            GetFlashInfoData data;
            if (!WaitForGetFlashInfoReturn(out data, TimeSpan.FromSeconds(10)))
                throw new Exception(FlashOperationsBaseViewModel_Res.ErrorMessage_PCBDidNotRespondWithCorrectStatusData);
            if (data.ObjectCount != 2048)
                throw new Exception(FlashOperationsBaseViewModel_Res.ErrorMessage_PCBAndVelviBexAreNotConfiguredCorrectly);
            // A failed com or router read is not an error: those version fields just stay 0 in the
            // record.
            if (ReadComVersion())
            {
                data.ComMajorVersion = comVersion.Major;
                data.ComMinorVersion = comVersion.Minor;
                data.ComBuildVersion = comVersion.Build;
            }
            if (ReadRouterVersion())
            {
                data.RouterMajorVersion = routerVersion.Major;
                data.RouterMinorVersion = routerVersion.Minor;
                data.RouterBuildVersion = routerVersion.Build;
            }
            fFlashInfo = data;
        }

        private void SendGetFlashInfo()
        {
            ConToPcb conPcbIns = ConToPcb.Singleton;
            conPcbIns.SendGetFlashInfo();
        }

        /// <summary>
        /// Any exception or timeout yields false; called on its own, a failure leaves the previous
        /// comVersion in place.
        /// </summary>
        internal bool ReadComVersion()
        {
            System.Threading.Thread.Sleep(100);
            try
            {
                ConToPcb conPcbIns = ConToPcb.Singleton;
                conPcbIns.SendGetComVersion();

                byte[] retData;
                if (conPcbIns.WaitForEvent(RecCommandsEvents.GetComInfo, TimeSpan.FromSeconds(10), out retData))
                {
                    comVersion = new ServerVersion(retData, 0);
                }
                else
                    return false;
            }
            catch (Exception) { return false; }
            return true;
        }

        /// <summary>
        /// Same pattern as ReadComVersion, for the router version.
        /// </summary>
        internal bool ReadRouterVersion()
        {
            System.Threading.Thread.Sleep(100);
            try
            {
                ConToPcb conPcbIns = ConToPcb.Singleton;
                conPcbIns.SendGetRouterVersion();

                byte[] retData;
                if (conPcbIns.WaitForEvent(RecCommandsEvents.GetRouterInfo, TimeSpan.FromSeconds(10), out retData))
                {
                    routerVersion = new ServerVersion(retData, 0);
                }
                else
                    return false;
            }
            catch (Exception) { return false; }
            return true;
        }

        private bool WaitForGetFlashInfoReturn(out GetFlashInfoData retData, TimeSpan timeout)
        {
            retData = null;
            byte[] data;
            bool ret = ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.GetFlashInfo, timeout, out data);
            if (!ret)
                return false;
            // Needs at least 26 bytes; the first nine fields are two-byte little-endian values,
            // e.g. data[0] = 0x05 and data[1] = 0x01 give 5 + 256 = 261.
            GetFlashInfoData statusData = new GetFlashInfoData();
            statusData.FirmwareMajorVersion = data[0] + (data[1] << 8);
            statusData.FirmwareMinorVersion = data[2] + (data[3] << 8);
            statusData.FirmwareBuildVersion = data[4] + (data[5] << 8);
            statusData.ROMVectorTableSize = data[6] + (data[7] << 8);
            statusData.RAMVectorTableSize = data[8] + (data[9] << 8);
            statusData.ObjectCount = data[10] + (data[11] << 8);
            statusData.ROMBytesUsed = data[12] + (data[13] << 8);
            statusData.RAMBytesUsed = data[14] + (data[15] << 8);
            statusData.ObjectUsage = data[16] + (data[17] << 8);
            // The last two fields are four-byte little-endian values at offsets 18 and 22.
            statusData.FileSystemCapacity = data[18] + (data[19] << 8) + (data[20] << 16) + (data[21] << 24);
            statusData.FileSize = data[22] + (data[23] << 8) + (data[24] << 16) + (data[25] << 24);
            retData = statusData;
            return true;
        }

        /// <summary>
        /// Default of zero partitions; subclasses override it when they split data.
        /// </summary>
        public virtual int CalcPartitionsCount()
        { return 0; }

        // Properties                           ---------------------------------------------
        protected ApplicationMainViewModel ApplicationMainViewModel { get { return fApplicationMainViewModel; } }
        protected GetFlashInfoData FlashInfo { get { return fFlashInfo; } }

        /// <summary>
        /// Com and router fields stay 0 unless their separate version reads succeed.
        /// </summary>
        public class GetFlashInfoData
        {
            public int FirmwareMajorVersion { get; set; }
            public int FirmwareMinorVersion { get; set; }
            public int FirmwareBuildVersion { get; set; }

            public int ComMajorVersion { get; set; }
            public int ComMinorVersion { get; set; }
            public int ComBuildVersion { get; set; }

            public int RouterMajorVersion { get; set; }
            public int RouterMinorVersion { get; set; }
            public int RouterBuildVersion { get; set; }

            public int ROMVectorTableSize { get; set; }
            public int RAMVectorTableSize { get; set; }
            public int ObjectCount { get; set; }
            public int ROMBytesUsed { get; set; }
            public int RAMBytesUsed { get; set; }
            public int ObjectUsage { get; set; }
            public int FileSystemCapacity { get; set; }
            public int FileSize { get; set; }
        }
        protected class ServerVersion
        {
            /// <summary>
            /// Reads three 16-bit values at offsets 0, 2 and 4 with BitConverter, so machine byte
            /// order applies and values above 32767 come out negative.
            /// </summary>
            public ServerVersion(byte[] versionInfoBytes, int startIndex)
            {
                Major = BitConverter.ToInt16(versionInfoBytes, startIndex);
                Minor = BitConverter.ToInt16(versionInfoBytes, startIndex + 2);
                Build = BitConverter.ToInt16(versionInfoBytes, startIndex + 4);
            }

            public int Major { get; set; }
            public int Minor { get; set; }
            public int Build { get; set; }
        }
    }
}
