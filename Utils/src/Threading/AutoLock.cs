/*
 * Serves as a disposable lock handle: Lock waits a bounded time for an object's monitor and
 * returns a struct whose Dispose releases it, which suits a using block.
 */
using System;
using System.Threading;

namespace Utils.Threading
{
    public struct AutoLock : IDisposable
    {

        private readonly object iSyncRoot;

        #region IDisposable Members
        public void Dispose()
        {
            Monitor.Exit(iSyncRoot);
        }

        #endregion

        public static AutoLock Lock(object o, int seconds, string messageIfTimeout)
        {
            var autolock = new AutoLock(o);
            // On timeout the exception is thrown before any handle is returned, so there is
            // nothing to dispose.
            if (!Monitor.TryEnter(o, TimeSpan.FromSeconds(seconds)))
            {
                throw new LockTimeoutException(messageIfTimeout);
            }
            return autolock;
        }

        private AutoLock(object o)
        {
            iSyncRoot = o;
        }
    }
}
