/*
 * Drives RAM polling through one executor at a time. StartRamQuerying stops any previous executor
 * and starts a FullRamQuery. When that first full image arrives, RamQueryExecutor_RamReceived
 * swaps in a QuickRamQuery seeded with the image, and the quick query then repeats on its own.
 * Every image is forwarded through RamReceived. Suspended mode pauses or resumes the current
 * executor, and RamQueryingInProgress raises RamQueryStarted or RamQueryStopped whenever its value
 * actually changes.
 */
using System;
using System.Reflection;
using ComPortConnectionGenerics;
using Utils.Threading;
using log4net;

namespace VelviBex.Model.RamQuery
{
    public class RamQueryManager
    {
        private bool fRamQueryingInProgress;
        /// <summary>
        /// Starts as true, so StartRamQuerying suspends the first executor until this mode is
        /// switched off.
        /// </summary>
        private bool fIsRamQueryInSuspendedMode = true;

        private readonly Action<int, int, bool> ReadRamDelegate;

        private readonly ILockable RamUpdatedByUserSyncLock = new LockableDefaultImplementation("RamUpdatedByUserSyncLock");

        internal RamQueryManager(Action<int, int, bool> readRamDelegate)
        {
            ReadRamDelegate = readRamDelegate;
        }

        /// <summary>
        /// Start RamQueryExecutor
        /// </summary>
        public void StartRamQuerying(CorrelationsManager correlations)
        {
            Log.Debug("Starting Ram Quering. IsRamQueryInSuspendedMode is " + IsRamQueryInSuspendedMode);
            // Stopping first unsubscribes the previous executor, so its later events no longer
            // reach this manager.
            StopRamQuerying();
            RamVectorRealSize = correlations.RamVectorRealSize;
            // The size and mask are kept for the QuickRamQuery that is created after the full
            // cycle.
            QuickRamQueryMask = correlations.GenerateRamVectorQuickQueryMask();
            RamQueryingEnabled = true;
            Log.Debug("Creating FullRamQuery executor.");
            RamQueryExecutor = new FullRamQuery(ReadRamDelegate, RamVectorRealSize);
            RamQueryExecutor.RamReceived += RamQueryExecutor_RamReceived;
            RamQueryExecutor.Start();
            // Start has already issued the full read request before the suspension is applied.
            if (IsRamQueryInSuspendedMode)
                RamQueryExecutor.Suspend();
            else
                RamQueryingInProgress = true;
        }

        /// <summary>
        /// Stop RamQueryExecutor
        /// </summary>
        public void StopRamQuerying()
        {
            // Both flags drop before the executor is stopped. A real change of
            // RamQueryingInProgress raises RamQueryStopped here.
            RamQueryingEnabled = false;
            RamQueryingInProgress = false;

            Log.Debug("Stopping Ram Quering.");
            if (RamQueryExecutor != null)
            {
                Log.Debug("Disposing current executor " + RamQueryExecutor);
                RamQueryExecutor.Stop();
                RamQueryExecutor.RamReceived -= RamQueryExecutor_RamReceived;
            }
            RamQueryExecutor = null;
        }

        private void SuspendRamQuerying()
        {
            if (RamQueryExecutor == null)
                return;
            RamQueryExecutor.Suspend();
            RamQueryingInProgress = false;
        }

        private void ContinueRamQuerying()
        {
            if (RamQueryExecutor == null)
                return;
            if (RamQueryExecutor.IsSuspended)
                RamQueryExecutor.Continue();
            // After StopRamQuerying, RamQueryingEnabled is false, so leaving suspended mode does
            // not report progress.
            if (RamQueryingEnabled)
                RamQueryingInProgress = true;
        }

        public bool RamQueryingInProgress
        {
            get
            {
                return fRamQueryingInProgress;
            }
            set
            {
                // Events fire only on a real change, so assigning the same value again raises
                // nothing.
                if (fRamQueryingInProgress == value)
                    return;
                fRamQueryingInProgress = value;
                if (fRamQueryingInProgress) OnRamQueryStarted(); else OnRamQueryStopped();
            }
        }

        public bool IsRamQueryInSuspendedMode
        {
            get
            {
                return fIsRamQueryInSuspendedMode;
            }
            // Assigning the same value again still re-applies suspend or continue to the current
            // executor.
            set
            {
                Log.Debug("IsRamQueryInSuspendedMode goes " + value);
                fIsRamQueryInSuspendedMode = value;
                if (fIsRamQueryInSuspendedMode)
                    SuspendRamQuerying();
                else
                    ContinueRamQuerying();
            }
        }

        /// <summary>
        /// Packets that arrive while no executor exists are discarded.
        /// </summary>
        public void ProcessCommand(int command, byte[] data, int count)
        {
            if (RamQueryExecutor != null)
                RamQueryExecutor.ProcessCommand(command, data, count);
        }

        /// <summary>
        /// Защищает объект от опроса, вызванного в фоновом режиме из-за обновления данных пользовательским интерфейсом.
        /// Вызывающая сторона должна вызывать Dispose на объекте, возвращаемом этим методом.
        /// </summary>
        public IDisposable ProtectAgainstConcurrentRamUpdate(string contextName)
        {
            return RamUpdatedByUserSyncLock.AutoLock(10, contextName);
        }

        public void UpdateCurrentRamVector(int startAddress, byte[] bytes)
        {
            Log.Debug("UpdateCurrentRamVector enter.");
            // With no executor, the update is lost silently and the exit message is not logged.
            if (RamQueryExecutor == null)
                return;
            RamQueryExecutor.UpdateCurrentRamVector(startAddress, bytes);
            Log.Debug("UpdateCurrentRamVector exit.");
        }

        /// <summary>
        /// The flag lives on the executor. It reads false when there is no executor, and it starts
        /// false again after the full query is replaced by a quick one.
        /// </summary>
        public bool CurrentRamVectorManuallyUpdated
        {
            get
            {
                if (RamQueryExecutor == null)
                    return false;
                return RamQueryExecutor.RamVectorManuallyUpdated;
            }
            set
            {
                if (RamQueryExecutor == null)
                    return;
                RamQueryExecutor.RamVectorManuallyUpdated = value;
            }
        }

        private IRamQuery RamQueryExecutor { get; set; }
        private int RamVectorRealSize { get; set; }
        private byte[] QuickRamQueryMask { get; set; }
        private bool RamQueryingEnabled { get; set; }
        
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event EventHandler RamQueryStarted;

        protected void OnRamQueryStarted()
        {
            if (this.RamQueryStarted != null)
                this.RamQueryStarted(this, System.EventArgs.Empty);
        }

        public event EventHandler RamQueryStopped;

        protected void OnRamQueryStopped()
        {
            if (this.RamQueryStopped != null)
                this.RamQueryStopped(this, System.EventArgs.Empty);
        }

        public event Action<byte[]> RamReceived;

        protected void OnRamReceived(byte[] ram)
        {
            if (this.RamReceived != null)
                this.RamReceived(ram);
        }

        private void RamQueryExecutor_RamReceived(byte[] ram)
        {
            Log.Debug("RamReceived");
            OnRamReceived(ram);
            // Only the first completed full cycle triggers the swap. Later images come from the
            // quick executor and are only forwarded.
            if (RamQueryExecutor is FullRamQuery)
            {
                Log.Debug("FullRamQuery cycle just completed. Attaching QuickRamQuery.");
                // The quick query is built and IsSuspended is read before StopRamQuerying, because
                // that call sets RamQueryExecutor to null. The quick query copies RamVector,
                // including any manual updates, when it is constructed.
                var quick = new QuickRamQuery(ReadRamDelegate, RamQueryExecutor.RamVector, RamVectorRealSize, QuickRamQueryMask);
                var suspended = RamQueryExecutor.IsSuspended;
                // The swap raises RamQueryStopped and then, when the executor is not suspended,
                // RamQueryStarted again.
                StopRamQuerying();
                RamQueryExecutor = quick;
                RamQueryExecutor.RamReceived += RamQueryExecutor_RamReceived;
                RamQueryExecutor.Start();
                // Turned back on because StopRamQuerying cleared both flags; progress is set only
                // if not suspended, otherwise the suspension is applied again.
                RamQueryingEnabled = true;
                if (suspended)
                    RamQueryExecutor.Suspend();
                else
                    RamQueryingInProgress = true;
            } 
        }
    }
}
