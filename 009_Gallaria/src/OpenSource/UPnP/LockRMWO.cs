using System.Threading;

namespace OpenSource.UPnP
{
    /// <summary>
    /// Reader writer lock
    /// </summary>
    public class LockRMWO
    {
        /// <summary>
        /// Start read
        /// </summary>
        public void StartRead()
        {
            RWLock.EnterReadLock();
        }

        /// <summary>
        /// End read
        /// </summary>
        public void EndRead()
        {
            RWLock.ExitReadLock();
        }

        /// <summary>
        /// Start write
        /// </summary>
        public void StartWrite()
        {
            RWLock.EnterWriteLock();
        }

        /// <summary>
        /// End write
        /// </summary>
        public void EndWrite()
        {
            RWLock.ExitWriteLock();
        }

        /// <summary>
        /// Recursion is allowed, so a thread holding the lock may enter it again, but each Start
        /// call must be matched by its End call on that same thread.
        /// </summary>
        private ReaderWriterLockSlim RWLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
    }
}
