/*
 * Declares a lockable contract and a monitor-based implementation built around a replaceable sync
 * object. Lock and Unlock are paired by hand, while the timed Lock and AutoLock throw
 * LockTimeoutException with a message naming the owner, the caller's context and ToString().
 * AutoLock returns a handle that is released by disposal.
 */
using System;
using System.Text;
using System.Threading;

namespace Utils.Threading
{
    public interface ILockable
    {
        void Lock();

        void Lock(int seconds, string context);

        void Unlock();

        AutoLock AutoLock(int seconds, string context);

        void SetNewSyncRoot(object newSyncRoot);
    }

    /// <summary>
    /// Defines ILockable implementation. Use with any class that contains thread-safe code / data.
    /// </summary>
    public class LockableDefaultImplementation : ILockable
    {
        /// <summary>
        /// Protected, so derived classes see the same object; SetNewSyncRoot replaces it.
        /// </summary>
        protected object iSyncRoot = new object();
        private string iMasterObjectName = "";

        public LockableDefaultImplementation(string masterObjectName)
        {
            iMasterObjectName = masterObjectName;
        }

        #region ILockable Members

        /// <summary>
        /// Waits with no time limit.
        /// </summary>
        public void Lock()
        {
            Monitor.Enter(iSyncRoot);
        }

        /// <summary>
        /// Locks inner sync root for thread-safe access. Throws LockTimeoutException if timeout occurs
        /// </summary>
        /// <param name="seconds">Time of timeout in seconds.</param>
        /// <param name="context">Lock context (actions to be performed)</param>
        public void Lock(int seconds, string context)
        {
            if (!Monitor.TryEnter(iSyncRoot, TimeSpan.FromSeconds(seconds)))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Timeout on waiting for lock in ").Append(iMasterObjectName).Append(".").Append(Environment.NewLine);
                sb.Append("Lock context: ").Append(context).Append(Environment.NewLine);
                sb.Append("Object.ToString() = ").Append(ToString());
                throw new LockTimeoutException(sb.ToString());
            }
        }

        public void Unlock()
        {
            Monitor.Exit(iSyncRoot);
        }

        public AutoLock AutoLock(int seconds, string context)
        {
            // The timeout message is built on every call before waiting, even when the lock is
            // free at once.
            StringBuilder sb = new StringBuilder();
            sb.Append("Timeout on waiting for lock in ").Append(iMasterObjectName).Append(".").Append(Environment.NewLine);
            sb.Append("Lock context: ").Append(context).Append(Environment.NewLine);
            sb.Append("Object.ToString() = ").Append(ToString());
            return Threading.AutoLock.Lock(iSyncRoot, seconds, sb.ToString());
        }
        /// <summary>
        /// AutoLock handles keep the object they locked, but Unlock exits the current root, so a
        /// swap between Lock and Unlock makes the two calls address different objects.
        /// </summary>
        public void SetNewSyncRoot(object newSyncRoot)
        {
            iSyncRoot = newSyncRoot;
        }

        #endregion
    }

}
