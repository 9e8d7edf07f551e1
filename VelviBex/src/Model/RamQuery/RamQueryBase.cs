/*
 * Shared base for RAM query executors. The public Start, Stop, Suspend, Continue and
 * ProcessCommand calls forward to the matching abstract *Proc methods that each subclass
 * implements. The base owns the RAM vector of RamVectorRealSize bytes, the suspended flag, the
 * read-request delegate, and the RamReceived event that subclasses raise when a cycle completes.
 */
using System;
using ComPortConnectionGenerics;
using VelviBex.Utils;
using VelviBex.Utils.ConnectionHelpers;
using log4net;

namespace VelviBex.Model.RamQuery
{
    internal abstract class RamQueryBase : IRamQuery
    {
        /// <summary>
        /// Marked volatile because QuickRamQuery's restart loop reads it on a pool thread while
        /// Suspend and Continue set it.
        /// </summary>
        protected volatile bool fIsSuspended;
        protected abstract void StartProc();
        protected abstract void StopProc();
        protected abstract void ProcessCommandProc(int command, byte[] data, int count);
        protected abstract void SuspendProc();
        protected abstract void ContinueProc();

        public void Start()
        {
            this.StartProc();
        }

        public void Stop()
        {
            this.StopProc();
        }

        public void Suspend()
        {
            this.SuspendProc();
        }

        public void Continue()
        {
            this.ContinueProc();
        }

        public bool IsSuspended
        {
            get { return this.fIsSuspended; }
        }

        public event Action<byte[]> RamReceived;

        protected void OnRamReceived(byte[] ram)
        {
            // Subscribers receive the executor's own array, not a copy, so its contents change
            // when a later cycle completes.
            if (this.RamReceived != null)
                this.RamReceived(ram);
        }

        protected byte[] fRamVector;
        private volatile bool fRamVectorManuallyUpdated;

        public byte[] RamVector
        {
            get
            {
                return this.fRamVector;
            }
        }

        public void ProcessCommand(int command, byte[] data, int count)
        {
            this.ProcessCommandProc(command, data, count);
        }

        public void UpdateCurrentRamVector(int startAddress, byte[] bytes)
        {
            // Writes the bytes into the vector from startAddress onward. If startAddress +
            // bytes.Length exceeds RamVectorRealSize, an IndexOutOfRangeException is thrown
            // partway through; the earlier bytes stay written and the flag stays unset.
            for (int i = 0; i < bytes.Length; i++)
            {
                this.fRamVector[i + startAddress] = bytes[i];
            }
            this.RamVectorManuallyUpdated = true;
        }

        public bool RamVectorManuallyUpdated
        {
            get
            {
                return this.fRamVectorManuallyUpdated;
            }
            set
            {
                this.fRamVectorManuallyUpdated = value;
            }
        }

        protected Action<int, int, bool> ReadRamDelegate;
        
        protected RamQueryBase(Action<int, int, bool> readRamDelegate, int ramVectorRealSize)
        {
            // Checked here so that every subclass can call ReadRamDelegate without its own null
            // check.
            if (readRamDelegate == null)
                throw new ArgumentNullException("readRamDelegate");

            ReadRamDelegate = readRamDelegate;
            RamVectorRealSize = ramVectorRealSize;
            fRamVector = new byte[ramVectorRealSize];
        }

        protected int RamVectorRealSize { get; private set; }
    }
}
