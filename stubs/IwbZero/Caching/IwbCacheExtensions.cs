// Restores the cache call forms Get(key, () => value) and GetAsync(key, async () => value) that the
// ABP version this framework was written for offered, on top of ABP 10's ICache.
using System;
using System.Threading.Tasks;

namespace Abp.Runtime.Caching
{
    public static class IwbCacheExtensions
    {
        public static T Get<T>(this ICache cache, string key, Func<T> factory)
        {
            return (T)cache.Get(key, k => factory());
        }

        public static async Task<T> GetAsync<T>(this ICache cache, string key, Func<Task<T>> factory)
        {
            return (T)await cache.GetAsync(key, async k => await factory());
        }
    }
}
