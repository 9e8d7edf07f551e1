/*
 * Moves a byte array to or from a named file on a connected PCB, in chunks, through the ConToPcb
 * singleton. Write lets an IArrayPartitioner split the data. It sends each chunk with its offset
 * and a mode byte, then waits for a block-write-finish event. Read requests chunk-sized ranges and
 * copies each reply into the caller's array. Each chunk waits up to 30 seconds. A timeout, or a
 * null or empty reply, throws HomerFileSystemOperationException and stops the transfer, leaving
 * earlier chunks already done. Progress is reported after each chunk with its zero-based index.
 */
using System;
using PCBConnection;

namespace VelviBex.Model.HomerFileSystem
{
    public class HomerFileSystem
    {
        public HomerFileSystem(string fileName)
        {
            FileName = fileName;
        }

        public void Write(byte[] arrayToWrite, IArrayPartitioner arrayPartitioner, Action<int> progressCallback)
        {
            // An empty input gives zero partitions, so nothing is sent and no progress is
            // reported.
            var partitions = arrayPartitioner.DoPartitioning(arrayToWrite);
            int offset = 0;
            // The mode byte is 0 for the first chunk, 1 for later chunks and 2 for the last one.
            // Three chunks send 0, 1, 2. A single chunk sends only 2, because the last-chunk check
            // overrides the initial 0.
            byte mode = 0;

            for (int i = 0; i < partitions.PartitionsCount; i++)
            {
                if (IsLastPartitionToWrite(i, partitions))
                {
                    mode = 2;
                }

                SendWriteToPcb(offset, mode, partitions.Partitions[i]);
                byte[] bytesReturnedByPcb;
                bool operationSucceded = WaitForWriteReponse(out bytesReturnedByPcb);

                if (!operationSucceded)
                    ThrowTimeoutError();
                if (DidPcbReturnError(bytesReturnedByPcb))
                    ThrowPcbError();

                // The offset advances by the real chunk length. Writing 1100 bytes in 512-byte
                // chunks sends offsets 0, 512 and 1024.
                offset += partitions.Partitions[i].Length;
                mode = 1;
                ProcessProgress(i, progressCallback);
            }
        }

        private bool IsLastPartitionToWrite(int i, PartitionedArray partitions)
        {
            return i == (partitions.PartitionsCount - 1);
        }

        private void SendWriteToPcb(int offset, byte mode, byte[] partition)
        {
            ConToPcb.Singleton.SendWriteFileToHomerFileSystem(FileName, offset, mode, partition);
        }

        private bool WaitForWriteReponse(out byte[] returnedData)
        {
            // Blocks for up to 30 seconds. It returns false if no event arrived in that time.
            bool operationSucceded = ConToPcb.Singleton.WaitForEvent(
                RecCommandsEvents.HomerFileSystemBlockWriteFinish, 
                TimeSpan.FromSeconds(30), 
                out returnedData);
            return operationSucceded;
        }

        public void Read(byte[] readArray, IArrayPartitioner arrayPartitioner, Action<int> progressCallback)
        {
            // Only the chunk size comes from the partitioner. The total amount to read is
            // readArray.Length.
            int partitionSize = arrayPartitioner.CalcPartitonSize();
            // Ceiling division: 1100 bytes with 512-byte chunks needs 3 reads. An empty readArray
            // needs 0.
            int numberOfReads = CalcNumberOfReads(readArray.Length, partitionSize);

            for (int i = 0; i < numberOfReads; i++)
            {
                int offset = i * partitionSize;
                int countOfBytes = partitionSize;
                if (IsLastPartitionToRead(i, numberOfReads))
                {
                    // The last read asks only for the remainder, here 1100 - 1024 = 76 bytes.
                    countOfBytes = readArray.Length - offset;
                }

                SendReadToPcb(offset, countOfBytes);
                byte[] bytesReturnedByPcb;
                bool operationSucceded = WaitForReadReponse(out bytesReturnedByPcb);

                if (!operationSucceded)
                    ThrowTimeoutError();
                if (DidPcbReturnError(bytesReturnedByPcb))
                    ThrowPcbError();
                
                // The payload starts 12 bytes into the reply. A reply shorter than 12 +
                // countOfBytes makes Array.Copy throw ArgumentException.
                Array.Copy(bytesReturnedByPcb, 12, readArray, offset, countOfBytes);
                ProcessProgress(i, progressCallback);
            }
        }

        private int CalcNumberOfReads(int count, int partitionSize)
        {
            int numberOfReads = count / partitionSize;
            if ((count % partitionSize) != 0)
            {
                numberOfReads++;
            }

            return numberOfReads;
        }

        private bool IsLastPartitionToRead(int i, int numberOfPartitions)
        {
            return i == (numberOfPartitions - 1);
        }

        private void SendReadToPcb(int offset, int countToRead)
        {
            ConToPcb.Singleton.SendReadFileFromHomerFileSystem(FileName, offset, countToRead);
        }

        private bool WaitForReadReponse(out byte[] returnedData)
        {
            bool operationSucceded = ConToPcb.Singleton.WaitForEvent(
                RecCommandsEvents.HomerFileSystemBlockReadFinish, 
                TimeSpan.FromSeconds(30),
                out returnedData);
            return operationSucceded;
        }

        private void ThrowTimeoutError()
        {
            throw new HomerFileSystemOperationException(
                HomerFileSystemOperationResultCode.OperationTimeout, 
                HomerFileSystem_Res.TimeoutDuringWaitingForResponseFromPCB_ErrorMessage);
        }

        private void ThrowPcbError()
        {
            throw new HomerFileSystemOperationException(
                HomerFileSystemOperationResultCode.PcbReturnedError, 
                HomerFileSystem_Res.PcbReturnedError_ErrorMessage);
        }

        private bool DidPcbReturnError(byte[] returnedData)
        {
            // Only a null or zero-length reply counts as an error. The reply's content is not
            // inspected.
            return returnedData == null || returnedData.Length == 0;
        }

        private void ProcessProgress(int i, Action<int> progressCallback)
        {
            // The callback is optional. A null callback is skipped.
            if (progressCallback != null)
            {
                progressCallback(i);
            }
        }

        private readonly string FileName;
    }
}
