using System;
using System.Collections.Concurrent;

namespace DataAccess.Cache
{
    /// <summary>
    /// One cache context per database name, shared by every thread of the process.
    /// </summary>
    public static class CacheProvider
    {
        private static readonly ConcurrentDictionary<string, CacheContext> caches =
            new ConcurrentDictionary<string, CacheContext>(StringComparer.OrdinalIgnoreCase);

        public static CacheContext RecuperaCache(string databaseName)
        {
            return caches.GetOrAdd(databaseName, nome => new CacheContext());
        }
    }
}
