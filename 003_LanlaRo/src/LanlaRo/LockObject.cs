using System.Threading;

namespace LanlaRo
{
    /// <summary>
    /// Non-blocking flag lock: callers getting false should skip the work rather than wait. Nothing
    /// records the holder, and ReleaseLock clears the flag unconditionally.
    /// </summary>
    public class LockObject
    {
        private const int TaskReindexLockedValue = 1;
        private const int TaskReindexReleasedValue = 0;

        private int _taskReindexLock;

        public LockObject()
        {
            _taskReindexLock = TaskReindexReleasedValue; // releaseLock
        }

        public bool TryAquireLock()
        {
            // Sets the flag to 1 only if it is 0 and returns the previous value, so a 1 here means
            // another caller holds it.
            int valueBeforeExchange = Interlocked.CompareExchange(ref _taskReindexLock, TaskReindexLockedValue, TaskReindexReleasedValue);
            if (valueBeforeExchange == TaskReindexLockedValue)
            {
                // it may or may not be our lock
                return false; // someone already has (or looks it does) the lock
            }
            else // we either took or they released it before we looked:
            {
                return _taskReindexLock == TaskReindexLockedValue;
            }
        }
        public void ReleaseLock()
        {
            Interlocked.Exchange(ref _taskReindexLock, TaskReindexReleasedValue);
        }
    }
}
