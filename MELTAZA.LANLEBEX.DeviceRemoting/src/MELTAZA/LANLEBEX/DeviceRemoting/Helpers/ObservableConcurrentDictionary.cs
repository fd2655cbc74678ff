using System;
using System.Collections.Concurrent;

namespace MELTAZA.LANLEBEX.DeviceRemoting.Helpers
{
    /// <summary>
    /// Thread-safe dictionary with the plain Add and Remove that ChannelCollection builds on;
    /// derived classes raise their own change events.
    /// </summary>
    public class ObservableConcurrentDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
    {
        /// <summary>
        /// Throws on a key already present, as a dictionary's Add does.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            if (!TryAdd(key, value))
            {
                throw new ArgumentException("An item with the same key has already been added.", nameof(key));
            }
        }

        public bool Remove(TKey key)
        {
            TValue value;
            return TryRemove(key, out value);
        }
    }
}
