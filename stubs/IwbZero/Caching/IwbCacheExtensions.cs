// Restores the cache call forms Get(key, () => value) and GetAsync(key, async () => value) that the
// ABP version this framework was written for offered, on top of ABP 10's ICache. ABP 10 holds a
// non-reentrant semaphore per cache while a factory runs, and the module's factories read the same
// cache again (a package node from its XML entry), so these forms keep the older behaviour: a
// re-entrant lock for the sync form, none for the async form. Null values are not stored.
using System;
using System.Threading.Tasks;

namespace Abp.Runtime.Caching
{
    public static class IwbCacheExtensions
    {
        public static T Get<T>(this ICache cache, string key, Func<T> factory)
        {
            if (cache.TryGetValue(key, out var value))
            {
                return (T)value;
            }
            lock (cache)
            {
                if (cache.TryGetValue(key, out value))
                {
                    return (T)value;
                }
                var created = factory();
                if (created != null)
                {
                    cache.Set(key, created);
                }
                return created;
            }
        }

        public static async Task<T> GetAsync<T>(this ICache cache, string key, Func<Task<T>> factory)
        {
            var value = await cache.GetOrDefaultAsync(key);
            if (value != null)
            {
                return (T)value;
            }
            var created = await factory();
            if (created != null)
            {
                await cache.SetAsync(key, created);
            }
            return created;
        }
    }
}
