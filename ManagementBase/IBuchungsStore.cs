/*
 * Enumerable store of BuchungsState values with removal by id, put and clearing, events for
 * additions, removals and updates, and a call to clear event delegates.
 */
using System;
using System.Collections.Generic;

namespace ManagementBase
{
    public interface IBuchungsStore : IEnumerable<BuchungsState>
    {
        void Remove(string id);
        void Clear();
        void Put(BuchungsState value);
        void ClearEventDelegates();

        event Action<BuchungsState> Added;
        event Action<BuchungsState> Removed;
        event Action<BuchungsState> Updated;
    }
}
