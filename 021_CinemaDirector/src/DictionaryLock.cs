using System.Collections.Generic;


/// <summary>
/// Holds named, counted locks. A name stays locked while at least one owner holds it.
/// </summary>
public class DictionaryLock {

    private Dictionary<string, Lock> mLocks = new Dictionary<string, Lock>();


    /// <summary>
    /// Adds a lock. Returns true if lock was added succesfully
    /// </summary>
    public bool AddLock(string aLock)
    {
        // null acts as an owner, so all anonymous locks on a name share one slot.
        return AddLock(aLock, null);
    }

    /// <summary>
    /// Adds a lock locking it with the specific type. Returns true if lock was added succesfully
    /// </summary>
    public bool AddLock(string aLock, object aLockBy)
    {
        if (!mLocks.ContainsKey(aLock))
        {
            mLocks[aLock] = new Lock();
        }

        // Adding the same owner twice returns false and leaves Count unchanged, so Count stays
        // equal to LockedBy.Count.
        if (mLocks[aLock].LockedBy.IndexOf(aLockBy) == -1)
        {
            mLocks[aLock].LockedBy.Add(aLockBy);
            mLocks[aLock].Count++;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes a lock. Returns true if lock was removed succesfully.
    /// </summary>
    public bool RemoveLock(string aLock)
    {
        return RemoveLock(aLock, null);
    }

    /// <summary>
    /// Removes a lock locked by this specific type. Returns true if lock was removed succesfully.
    /// </summary>
    public bool RemoveLock(string aLock, object aLockBy)
    {
        if (mLocks.ContainsKey(aLock) && mLocks[aLock].LockedBy.IndexOf(aLockBy) != -1)
        {
            mLocks[aLock].Count--;
            mLocks[aLock].LockedBy.Remove(aLockBy);
            // The entry is removed when its last owner releases it, so HasLock and IsLocked turn
            // false.
            if (mLocks[aLock].Count == 0)
            {
                mLocks.Remove(aLock);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Searches for a lock with the specific name. Returns true if lock is found.
    /// </summary>
    public bool HasLock(string aLock)
    {
        return mLocks.ContainsKey(aLock);
    }

    /// <summary>
    /// Returns true if any lock exists.
    /// </summary>
    public bool IsLocked()
    {
        return mLocks.Count != 0;
    }

    /// <summary>
    /// Clears all locks
    /// </summary>
    public void Clear()
    {
        mLocks.Clear();
    }

    /// <summary>
    /// Returns the live dictionary, so changes to it affect this object.
    /// </summary>
    public Dictionary<string, Lock> GetLocks()
    {
        return mLocks;
    }

    public void Dispose()
    {
        
    }
}


public class Lock
{
    public int Count;
    public List<object> LockedBy;

    public Lock()
    {
        LockedBy = new List<object>();
    }
}
