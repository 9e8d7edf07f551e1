using System;
using System.Runtime.CompilerServices;

// The RAM readers are internal; the tests drive them over the emulated connection.
[assembly: InternalsVisibleTo("VelviBex.Tests")]

namespace VelviBex.Model.RamQuery
{
    /// <summary>
    /// One way of reading the board's RAM into a local copy, driven by RamQueryManager.
    /// </summary>
    internal interface IRamQuery
    {
        void Start();
        void Stop();
        void Suspend();
        void Continue();
        bool IsSuspended { get; }
        event Action<byte[]> RamReceived;
        byte[] RamVector { get; }
        void ProcessCommand(int command, byte[] data, int count);
        void UpdateCurrentRamVector(int startAddress, byte[] bytes);
        bool RamVectorManuallyUpdated { get; set; }
    }
}
