using System;
using System.IO;
using System.Linq;
using System.Text;

using VelviBex.Model;
using VelviBex.Model.HomerFileSystem;
using VelviBex.IL;
using VelviBex.Model.ILMappers;
using VelviBex.View;

using WELLERO.Model;

using VelviBex.ViewModel.MainWorkArea;
using VelviBex.View.Dialogs;

using log4net;

namespace VelviBex.ViewModel.Dialogs
{
    /// <summary>
    /// Drives writing a project to the board: builds the ROM/RAM index tables, the ROM vector, the
    /// RAM mask table and the compressed project, and writes each into its own named file system.
    /// </summary>
    public class FlashProgrammingViewModel : FlashOperationsBaseViewModel
    {
        #region private members

        private byte[] RomVector;
        private byte[] RomIndexTable;
        private byte[] RamIndexTable;
        private byte[] RamVectorMaskTable;
        private byte[] CompressedIL;

        private readonly HomerFileSystem HomerFileSystemForRomIndexTable;
        private readonly HomerFileSystem HomerFileSystemForRamIndexTable;
        private readonly HomerFileSystem HomerFileSystemForRomVector;
        private readonly HomerFileSystem HomerFileSystemForRamVectorMaskTable;
        #endregion

        #region c'tor

        /// <summary>
        /// Requires <seealso cref="VelviBex.ViewModel.ApplicationMainViewModel.RemoteControlViewModel"/>.
        /// </summary>
        /// <param name="amvm"></param>
        public FlashProgrammingViewModel(ApplicationMainViewModel amvm) : base(amvm)
        {
            // Create file systems for the tables
            HomerFileSystemForRomIndexTable = new HomerFileSystem("roib");
            HomerFileSystemForRamIndexTable = new HomerFileSystem("raib");
            HomerFileSystemForRomVector = new HomerFileSystem("romb");
            HomerFileSystemForRamVectorMaskTable = new HomerFileSystem("mskb");
        }

        #endregion

        public bool HasCachedUserSettings
        {
            get
            {
                return ApplicationMainViewModel.RemoteControlViewModel.HasCachedUserSettings;
            }
        }

        /// <summary>
        /// Debug dump of a table as hex into the user's Documents folder, comma after even-indexed
        /// bytes and semicolon after odd ones; e.g. {1,2,3} gives "01,02;03,". An empty table
        /// writes an empty file.
        /// </summary>
        public static void StoreToFile(byte[] table, string tableName)
        {
            string s = null;
            bool sep = false;
            foreach (var b in table)
            {
                if (!sep)
                {
                    s += string.Format("{0:X2},", b);
                }
                else
                {
                    s += string.Format("{0:X2};", b);
                }
                sep = !sep;
            }

            string sSpecialFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            StringBuilder sb = new StringBuilder(s);

            using (StreamWriter outfile = new StreamWriter(sSpecialFolder + "\\" + tableName + ".txt"))
            {
                outfile.Write(sb.ToString());
            }
        }

        public static void StoreToFile(int[] table, string tableName)
        {
            StringBuilder sb = new StringBuilder();

            bool sep = false;
            foreach (var b in table)
            {
                if (!sep)
                {
                    sb.AppendFormat("{0:X2},", b);
                }
                else
                {
                    sb.AppendFormat("{0:X2};", b);
                }
                sep = !sep;
            }

            string sSpecialFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            using (StreamWriter outfile = new StreamWriter(sSpecialFolder + "\\" + tableName + ".txt"))
            {
                outfile.Write(sb.ToString());
            }
        }

        #region setting data

        public void PrepareData()
        {
            PrepareData(null);
        }

        /// <summary>
        /// Builds the ROM and RAM vectors from the project area's drawing and discards them; any
        /// size limits enforced by the generators surface here as exceptions.
        /// </summary>
        public void CheckRamRomSize()
        {
            var correlations = ApplicationMainViewModel.ProjectViewModel.HomeDrawingViewModel.Correlations;

            HomerProjectDTO homerProjectIL = HomerProjectMapper.HomeDrawingToHomerProjectDTO(ApplicationMainViewModel.ProjectViewModel.HomeDrawingViewModel.HomeDrawing, ApplicationMainViewModel.ProjectViewModel.HomeDrawingViewModel.Correlations);
            correlations.GenerateROMVector(homerProjectIL);
            MemoryVectorCellDescriptor[] ramVector = correlations.GenerateRAMVector();
        }

        /// <summary>
        /// User settings are taken before remote control is disabled and the remote view is cleared
        /// and reloaded, because the merge needs it enabled and the reload replaces its state; they
        /// are then stored inside the compressed project.
        /// </summary>
        public void PrepareData(Action<double> PrepareProcessProgress)
        {
            UserSettingsDTO userSettingsIL = ApplicationMainViewModel.GetUserSettingsDTO();

            // Remote commands are disabled, and Clear stops polling, before the remote view is
            // reloaded; SynchronizeRomVectorToRemoteControl and StartRamQuerying re-enable them
            // after writing.
            ApplicationMainViewModel.RemoteControlViewModel.IsRemoteControlEnabled = false;
            ApplicationMainViewModel.RemoteControlViewModel.Clear();
            HomerProjectDTO homerProjectIL = PrepareHomerDTO(PrepareProcessProgress);

            // Tables come from the remote view's correlations, which were just rebuilt from the
            // same DTO, so the tables and stored XML describe the same project.
            CorrelationsManager correlations = ApplicationMainViewModel.RemoteControlViewModel.HomeDrawingViewModel.Correlations;

            RomIndexTable = GetRomIndexTable(homerProjectIL);
            RamIndexTable = GetRamIndexTable(correlations);
            RomVector = GetRomVector(correlations, homerProjectIL);
            RamVectorMaskTable = GetRamVectorMaskTable(correlations);
            CompressedIL = CompressIL(userSettingsIL, homerProjectIL);
        }

        private HomerProjectDTO PrepareHomerDTO(Action<double> PrepareProcessProgress)
        {
            //we create an IL from the current HomeDrawing of the project area and load this IL
            //into the remote control HomeDrawingViewModel, so that the stored data matches what is loaded there.
            HomerProjectDTO homerProjectIL = HomerProjectMapper.HomeDrawingToHomerProjectDTO(ApplicationMainViewModel.ProjectViewModel.HomeDrawingViewModel.HomeDrawing, ApplicationMainViewModel.ProjectViewModel.HomeDrawingViewModel.Correlations);
            ApplicationMainViewModel.RemoteControlViewModel.HomeDrawingViewModel.LoadHomerProject(homerProjectIL, true, PrepareProcessProgress);
            return homerProjectIL;
        }
        #endregion

        #region writing data into file system to PCB

        public void WriteRomIndexTable(Action<int> progressCallback)
        {
            HomerFileSystemForRomIndexTable.Write(RomIndexTable, ArrayPartitioner, progressCallback);
        }

        public void WriteRamIndexTable(Action<int> progressCallback)
        {
            HomerFileSystemForRamIndexTable.Write(RamIndexTable, ArrayPartitioner, progressCallback);
        }

        public void WriteRomVector(Action<int> progressCallback)
        {
            HomerFileSystemForRomVector.Write(RomVector, ArrayPartitioner, progressCallback);
        }

        public void WriteRamVectorMaskTable(Action<int> progressCallback)
        {
            HomerFileSystemForRamVectorMaskTable.Write(RamVectorMaskTable, ArrayPartitioner, progressCallback);
        }

        public void WriteProject(Action<int> progressCallback)
        {
            // The compressed project must be strictly smaller than the file system capacity; the
            // message appends the actual length.
            if (CompressedIL.Length >= FlashInfo.FileSystemCapacity)
            {
                throw new Exception(FlashProgrammingViewModel_Res.ExceptionMessage_FileSystemCapacityTooSmallForCurrentProjectSize + CompressedIL.Length);
            }

            HomerFileSystemForILFile.Write(CompressedIL, ArrayPartitioner, progressCallback);
        }
        #endregion

        #region control flow and status bar

        public void SendFlashProgrammingStart()
        {
            ConToPcb.Singleton.SendFlashProgrammingStart();
        }

        public void SendFlashProgrammingEnd()
        {
            ConToPcb.Singleton.SendFlashProgrammingEnd();
        }

        /// <summary>
        /// Total partitions over all five writes, used for overall progress; valid only after
        /// PrepareData.
        /// </summary>
        public override int CalcPartitionsCount()
        {
            int ramIndexTableSize = ArrayPartitioner.CalcPartitionCount(RamIndexTable.Length);
            int romIndexTableSize = ArrayPartitioner.CalcPartitionCount(RomIndexTable.Length);
            int romVectorSize = ArrayPartitioner.CalcPartitionCount(RomVector.Length);
            int ramVectorMaskTable = ArrayPartitioner.CalcPartitionCount(RamVectorMaskTable.Length);
            int ilFileSize = ArrayPartitioner.CalcPartitionCount(CompressedIL.Length);

            return ramIndexTableSize + romIndexTableSize + romVectorSize + ramVectorMaskTable + ilFileSize;
        }
        #endregion

        #region synchronizing Rom Vector To RemoteControl
        public void SynchronizeRomVectorToRemoteControl()
        {
            ApplicationMainViewModel.RemoteControlViewModel.IsRemoteControlGrayed = false;
            ApplicationMainViewModel.RemoteControlViewModel.IsRemoteControlEnabled = true;
            ApplicationMainViewModel.RemoteControlViewModel.HomeDrawingViewModel.ViewUserCommand.Execute(null);
        }

        public void RestoreCachedUserSettings()
        {
            ApplicationMainViewModel.RemoteControlViewModel.RestoreCachedUserSettings();
        }

        public void StartRamQuerying()
        {
            ApplicationMainViewModel.RemoteControlViewModel.StartRamQuerying();
        }
        #endregion

        #region generating

        /// <summary>
        /// Generates ROM Vector and resizes it to a multiple of the data array partition size.
        /// </summary>
        /// <param name="correlations"><seealso cref="VelviBex.Model.CorrelationsManager"/></param>
        /// <param name="homerProjectIL"><seealso cref="VelviBex.IL.HomerProjectDTO"/></param>
        /// <returns>byte array with size that can be divided by the data array partition size.</returns>
        private byte[] GetRomVector(CorrelationsManager correlations, HomerProjectDTO homerProjectIL)
        {
            byte[] txPendingRomIndexVector = correlations.GenerateRomVectorAsBytes(homerProjectIL);
            return GetTableResizedToMultiplyOfPackSize(txPendingRomIndexVector);
        }

        /// <summary>
        /// Generates RAM vector mask table and resizes it to a multiple of the data array partition size.
        /// </summary>
        /// <param name="correlations"><seealso cref="VelviBex.Model.CorrelationsManager"/></param>
        /// <returns>byte array with size that can be divided by the data array partition size.</returns>
        private byte[] GetRamVectorMaskTable(CorrelationsManager correlations)
        {
            byte[] txPendingRvQuickQueryMask = correlations.GenerateRamVectorQuickQueryMask();
            return GetTableResizedToMultiplyOfPackSize(txPendingRvQuickQueryMask);
        }

        /// <summary>
        /// Is able to resize input table to size that can be divided by the data array partition size.
        /// </summary>
        /// <param name="rawTable">Non-resized data table generated by <seealso cref="CorrelationsManager"/>.</param>
        /// <returns>byte array with size that can be divided by the data array partition size.</returns>
        private byte[] GetTableResizedToMultiplyOfPackSize(byte[] rawTable)
        {
            int txPendingTableLength = rawTable.Length;
            int txPendingTablePartitionCount = ArrayPartitioner.CalcPartitionCount(txPendingTableLength);
            byte[] resizedTable = new byte[txPendingTablePartitionCount * ArrayPartitioner.CalcPartitonSize()];

            for (int i = 0; i < rawTable.Length; i++)
            {
                resizedTable[i] = rawTable[i];
            }
            return resizedTable;
        }

        /// <summary>
        /// Generates ROM table and converts it to bytes.
        /// </summary>
        /// <param name="homerProjectIL"><seealso cref="VelviBex.IL.HomerProjectDTO"/></param>
        /// <returns>ROM index table in bytes.</returns>
        private byte[] GetRomIndexTable(HomerProjectDTO homerProjectIL)
        {
            int[] txPendingRomIndexVector = HomerProjectUtils.GenerateROMIndexTable(homerProjectIL);
            return IntTableToByteTable(txPendingRomIndexVector);
        }

        /// <summary>
        /// Generates RAM table and converts it to bytes.
        /// </summary>
        /// <param name="correlations"><seealso cref="VelviBex.Model.CorrelationsManager"/></param>
        /// <returns>RAM index table in bytes.</returns>
        private byte[] GetRamIndexTable(CorrelationsManager correlations)
        {
            int[] txPendingRAMIndexTable = correlations.GenerateRAMIndexTable();
            return IntTableToByteTable(txPendingRAMIndexTable);
        }

        /// <summary>
        /// Converts int table to byte table.
        /// </summary>
        /// <param name="intTable">Table which should be converted into bytes.</param>
        /// <returns>Converted input.</returns>
        private byte[] IntTableToByteTable(int[] intTable)
        {
            byte[] byteTable = new byte[intTable.Length * sizeof(short)];
            int byteTableIndexer = 0;
            foreach (int elem in intTable)
            {
                byteTable[byteTableIndexer++] = (byte)(elem & 0xFF);
                byteTable[byteTableIndexer++] = (byte)(elem >> 8 & 0xFF);
            }
            return byteTable;
        }

        /// <summary>
        /// Serializes the project to XML and compresses it.
        /// </summary>
        /// <param name="us"><seealso cref="VelviBex.IL.UserSettingsDTO"/></param>
        /// <param name="homerProjectIL"><seealso cref="VelviBex.IL.HomerProjectDTO"/></param>
        /// <returns>Compressed IL project in form of byte array.</returns>
        private byte[] CompressIL(UserSettingsDTO us, HomerProjectDTO homerProjectIL)
        {
            using (var ilMs = new MemoryStream())
            {
                using (StreamWriter ilSw = new StreamWriter(ilMs))
                {

                    HomerProjectXmlSerializer serializer = new HomerProjectXmlSerializer();
                    // User settings are attached to the DTO so they are stored with the project
                    // and come back when it is read.
                    homerProjectIL.UserSettingsDto = us;
                    var xDoc = serializer.SerializeHomerProject(homerProjectIL);
                    xDoc.Save(ilSw);
                }
                // ToArray is called after the writer is disposed, which flushes it;
                // MemoryStream.ToArray still works on a closed stream.
                return SevenZip.Compression.LZMA.SevenZipHelper.Compress(ilMs.ToArray());
            }
        }
        #endregion 
    }
}
