/*
 * Splits a byte array into consecutive 512-byte chunks. The last chunk is shorter when the length
 * is not a multiple of 512. It also reports the chunk size and chunk count that HomerFileSystem
 * uses.
 */
using System;

namespace VelviBex.Model.HomerFileSystem
{
    public class StandardArrayPartitioner : IArrayPartitioner
    {
        public PartitionedArray DoPartitioning(byte[] inputArray)
        {
            var partitions = new PartitionedArray();
            int partitionCount = CalcPartitionCount(inputArray);
            // i holds the bytes left after the current chunk, and goes negative for a short final
            // chunk. For 1100 bytes, i becomes 588, 76 and -436. That gives chunk sizes 512, 512
            // and 512 - 436 = 76, copied from offsets 0, 512 and 1024.
            int i = inputArray.Length;

            for (int p = 0; p < partitionCount; p++)
            {
                i = i - CalcPartitonSize();
                byte[] partition = AllocatePartition(i);
                Array.Copy(inputArray, p * CalcPartitonSize(), partition, 0, partition.Length);
                partitions.AddPartition(partition);
            }

            return partitions;
        }

        public int CalcPartitionCount(byte[] inputArray)
        {
            int fileSize = inputArray.Length;
            return CalcPartitionCount(fileSize, CalcPartitonSize());
        }

        public int CalcPartitionCount(int inputArrayLength)
        {
            int fileSize = inputArrayLength;
            return CalcPartitionCount(fileSize, CalcPartitonSize());
        }

        public int CalcPartitonSize()
        {
            return 512;
        }

        /// <summary>
        /// A zero remainder means the input ended exactly on a chunk boundary, so a full 512-byte
        /// chunk is still allocated. A negative remainder shortens the chunk by that amount.
        /// </summary>
        private byte[] AllocatePartition(int arrayLength)
        {
            if (arrayLength > 0)
            {
                return new byte[CalcPartitonSize()];
            }
            else
            {
                return new byte[CalcPartitonSize() + arrayLength];
            }
        }

        /// <summary>
        /// Ceiling division, so any leftover bytes add one more chunk. An empty array gives zero
        /// chunks.
        /// </summary>
        private int CalcPartitionCount(int fileSize, int packSize)
        {
            int partitionCount = fileSize / packSize;
            if ((fileSize % packSize) != 0)
            {
                partitionCount++;
            }

            return partitionCount;
        }
    }
}
