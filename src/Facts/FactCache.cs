/*
 * Holds one MemoryCache per workbook name, so cached fact results never cross between books. Every
 * method takes the same static lock, so even separate FactCache instances serialise on it. A book
 * must be registered through AddWorkbookToCache or ClearCacheForBook before AddItemForBook, while
 * GetItemForBook returns null for unknown books. The clear methods dispose the old caches, and the
 * rename method moves a book's cache to its new name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using RalvoNor.Addin.Excel.ApiClient;

namespace RalvoNor.Addin.Excel.Facts
{
    internal class FactCache
    {
        private readonly Dictionary<string, MemoryCache> _cache;
        private static readonly object LockObject = new object();
        /// <summary>
        /// Every book's MemoryCache is created with this name, which MemoryCache also uses to look
        /// up its named configuration.
        /// </summary>
        internal const string FactConfigElementName = "ralvoNorFactCache";

        internal FactCache()
        {
            _cache = new Dictionary<string, MemoryCache>();
        }

        internal void AddWorkbookToCache(string workbookName)
        {
            lock (LockObject)
            {
                if (!_cache.ContainsKey(workbookName))
                {
                    _cache.Add(workbookName, new MemoryCache(FactConfigElementName));
                }
            }
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unregistered book.
        /// MemoryCache.Add leaves an existing key unchanged. Each item is dropped FactCacheLifespan
        /// seconds after it is added, so a lifespan of 300 keeps it for five minutes.
        /// </summary>
        internal void AddItemForBook(string callingBookName, string cacheKey, object returnValue)
        {
            lock (LockObject)
            {
                _cache[callingBookName].Add(cacheKey, returnValue, new CacheItemPolicy
                {
                    AbsoluteExpiration =  DateTime.UtcNow.AddSeconds(ApiFactRequestSettings.FactCacheLifespan)
                });
            }
        }

        internal object GetItemForBook(string callingBookName, string cacheKey)
        {
            lock (LockObject)
            {
                // The MemoryCache indexer returns null for an absent or expired key, so both kinds
                // of miss give null.
                return _cache.ContainsKey(callingBookName) ? _cache[callingBookName][cacheKey] : null;
            }
        }

        internal void ClearAllCaches()
        {
            lock (LockObject)
            {
                // Names are collected first because the dictionary cannot change while it is being
                // enumerated. Each book stays registered with a new empty cache.
                List<string> workbooksToClear = new List<string>();
                foreach (KeyValuePair<string, MemoryCache> keyValuePair in _cache)
                {
                    keyValuePair.Value.Dispose();
                    workbooksToClear.Add(keyValuePair.Key);
                }

                foreach (string workbookName in workbooksToClear)
                {
                    _cache.Remove(workbookName);
                    _cache.Add(workbookName, new MemoryCache(FactConfigElementName));
                }
            }
        }

        internal void ClearCacheForBook(string workbookName)
        {
            lock (LockObject)
            {
                if (_cache.ContainsKey(workbookName))
                {
                    _cache[workbookName].Dispose();
                }

                // Also registers a book that had no cache yet.
                _cache[workbookName] = new MemoryCache(FactConfigElementName);
            }
        }

        internal void ClosingBookFactCacheClearUp(string workbookName)
        {
            lock (LockObject)
            {
                if (_cache.ContainsKey(workbookName))
                {
                    _cache[workbookName].Dispose();
                }

                // Unlike ClearCacheForBook, this removes the book, so later adds for it fail until
                // it is registered again.
                _cache.Remove(workbookName);
            }
        }

        /// <summary>
        /// Keeps cached items after Save As by moving the same MemoryCache under the new name.
        /// Nothing happens if the old name had no cache.
        /// </summary>
        internal void AfterSaveAsNameUpdate(string oldWorkbookName, string newWorkbookName)
        {
            lock (LockObject)
            {
                if (_cache.ContainsKey(oldWorkbookName))
                {
                    var memCache = _cache[oldWorkbookName];
                    _cache[newWorkbookName] = memCache;
                    _cache.Remove(oldWorkbookName);
                }
            }
        }
    }
}
