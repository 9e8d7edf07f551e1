/*
 * Lets objects share one ILockable: each starts with its own, and linking to a parent makes it use
 * the parent's lockable, so both lock the same monitor.
 */
namespace Utils.Threading
{
    public interface ISyncLock
    {
        ILockable SyncLock { get; }

        void LinkToParentISyncLock(ISyncLock parentSyncLock);
    }


    public class SyncLockDefaultImplementation : ISyncLock
    {
        #region ISyncLock Members
        private ILockable iSyncLock;
        public ILockable SyncLock
        {
            get { return iSyncLock; }
        }

        public void LinkToParentISyncLock(ISyncLock parentSyncLock)
        {
            // Takes the parent's current lockable, and a null parent throws
            // NullReferenceException.
            iSyncLock = parentSyncLock.SyncLock;
        }
        public SyncLockDefaultImplementation(string masterObjectName)
        {
            iSyncLock = new LockableDefaultImplementation(masterObjectName);
        }
        
        #endregion
    }
}
