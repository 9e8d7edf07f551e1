/*
 * Ordered list of byte chunks built by a partitioner. Chunks keep the order in which they were
 * added. Partitions exposes the underlying list itself, so callers can also change it directly.
 */
using System.Collections.Generic;
using VelviBex.Model;

namespace VelviBex.Model.HomerFileSystem
{
    public class PartitionedArray
    {
        private readonly IList<byte[]> fPartitions = new List<byte[]>(); 

        public IList<byte[]> Partitions
        {
            get { return fPartitions; }
        }

        public int PartitionsCount
        {
            get { return Partitions.Count; }
        }

        public void AddPartition(byte[] partition)
        {
            Partitions.Add(partition);
        }
    }
}
