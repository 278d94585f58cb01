using System;
using System.Collections.Concurrent;

namespace QualaRa.Common
{
    /// <summary>
    /// Process-wide in-memory cache.
    /// </summary>
    public static class CacheHelper
    {
        private static readonly ConcurrentDictionary<string, (object Value, DateTime? Expire)> Items = new ConcurrentDictionary<string, (object, DateTime?)>();

        /// <summary>
        /// seconds 0 keeps the value until the process ends.
        /// </summary>
        public static void Set(string key, object value, int seconds)
        {
            Items[key] = (value, seconds > 0 ? DateTime.Now.AddSeconds(seconds) : (DateTime?)null);
        }

        /// <summary>
        /// False for an absent or expired key, or a value that is not a T (null included).
        /// </summary>
        public static bool TryGet<T>(string key, out T value)
        {
            if (Items.TryGetValue(key, out var item) && (item.Expire == null || item.Expire > DateTime.Now) && item.Value is T t)
            {
                value = t;
                return true;
            }
            value = default;
            return false;
        }
    }
}
