namespace VelviBex.Model.HomerFileSystem
{
    /// <summary>
    /// Splits a byte array into the blocks in which it is written to the board.
    /// </summary>
    public interface IArrayPartitioner
    {
        PartitionedArray DoPartitioning(byte[] inputArray);
        int CalcPartitionCount(byte[] inputArray);
        int CalcPartitionCount(int inputArrayLength);
        int CalcPartitonSize();
    }

    /// <summary>
    /// Why a board file operation failed.
    /// </summary>
    public enum HomerFileSystemOperationResultCode
    {
        Success = 0,
        OperationTimeout = 1,
        PcbReturnedError = 2
    }
}
