/*
 * Extension methods over Akavache caches that read and write objects, lists and string settings by
 * key. Most reads first look for the key in GetAllKeys, so a missing key gives null or an empty
 * list. The read methods and SaveSetting catch errors and return null, an empty list or false.
 * ReAssign, and the write half of AppendList, let errors reach the caller. Every write replaces a
 * key by calling Invalidate and then InsertObject. A list is stored as one List<T> object per key,
 * so an append reads, extends and rewrites the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Akavache;

namespace RennoTra.Common.Extensions
{
    public static class BlobCacheExtensions
    {
        /// <summary>
        /// Gets the object under key only if GetAllKeys lists it. Any exception, including a
        /// failure to read the stored value as T, also returns null. So null can mean the key is
        /// missing or that its value could not be read.
        /// </summary>
        public static async Task<T> Fetch<T>(this IBlobCache cache, string key) where T : class
        {
            try
            {
                var keys = await cache.GetAllKeys();
                if (keys == null || !keys.Any(k => k == key))
                {
                    return null;
                }

                return await cache.GetObject<T>(key);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Works like the IBlobCache overload, against the secure cache.
        /// </summary>
        public static async Task<T> Fetch<T>(this ISecureBlobCache cacheSecure, string key) where T : class
        {
            try
            {
                var keys = await cacheSecure.GetAllKeys();
                if (keys == null || !keys.Any(k => k == key))
                {
                    return null;
                }

                return await cacheSecure.GetObject<T>(key);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Compiles the predicate on every call and returns the first matching item of the list
        /// stored under key. Returns null when the list is null, empty or has no match, or when
        /// reading it throws.
        /// </summary>
        public static async Task<T> GetFirst<T>(this IBlobCache cache, string key, System.Linq.Expressions.Expression<Func<T, bool>> predicate) where T : class
        {
            try
            {
                var list = await cache.GetList<T>(key);
                return list?.FirstOrDefault(predicate.Compile());
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Errors reach the caller, so a failed insert after a successful Invalidate, which leaves
        /// the key removed, is not taken for success.
        /// </summary>
        public static async Task ReAssign<T>(
            this IBlobCache cache,
            string key,
            T value) where T : class
        {
            try
            {
                await cache.Invalidate(key);
                await cache.InsertObject(key, value);
            }
            catch
            {
                throw;
            }
        }
        
        /// <summary>
        /// Same Invalidate-then-insert sequence as the IBlobCache overload, for the secure cache,
        /// with errors passed on.
        /// </summary>
        public static async Task ReAssign<T>(
            this ISecureBlobCache cache,
            string key,
            T value) where T : class
        {
            try
            {
                await cache.Invalidate(key);
                await cache.InsertObject(key, value);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// A missing key or any failure gives a new empty list instead of throwing.
        /// </summary>
        public static async Task<List<T>> GetList<T>(this IBlobCache cache, string key)
        {
            try
            {
                var keys = await cache.GetAllKeys();
                return keys == null || !keys.Any(k => k == key)
                        ? []
                        : await cache.GetObject<List<T>>(key);
            }
            catch
            {
                return [];
            }
        }

        /// <summary>
        /// Reads the stored list without a key check, so a missing key's exception falls into the
        /// catch and the append starts from an empty list. For example, with [a, b] stored,
        /// appending c writes [a, b, c]. Returns false only for a null cache, and errors from
        /// Invalidate or InsertObject propagate.
        /// </summary>
        public static async Task<bool> AppendList<T>(
            this IBlobCache cache,
            string key,
            T value)
        {
            if (cache == null)
            {
                return false;
            }
            
            List<T> values;
            try
            {
                values = await cache.GetObject<List<T>>(key);
            }
            catch
            {
                values = [];
            }

            // Covers a read that succeeds but yields a null list, so Add has a list to work on.
            values ??= [];

            values.Add(value);
            await cache.Invalidate(key);
            await cache.InsertObject(key, values);
            return true;
        }
        
        /// <summary>
        /// Adds every item of value, in order, to the end of the stored list. A null value makes
        /// AddRange throw before the cache is changed.
        /// </summary>
        public static async Task<bool> AppendList<T>(
            this IBlobCache cache,
            string key,
            List<T> value)
        {
            if (cache == null)
            {
                return false;
            }
            
            List<T> values;
            try
            {
                values = await cache.GetObject<List<T>>(key);
            }
            catch
            {
                values = [];
            }

            values ??= [];

            values.AddRange(value);
            await cache.Invalidate(key);
            await cache.InsertObject(key, values);
            return true;
        }
        
        /// <summary>
        /// Single-item append for the secure cache, with the same read, extend and rewrite steps.
        /// </summary>
        public static async Task<bool> AppendList<T>(
            this ISecureBlobCache cache,
            string key,
            T value)
        {
            if (cache == null)
            {
                return false;
            }
            
            List<T> values;
            try
            {
                values = await cache.GetObject<List<T>>(key);
            }
            catch
            {
                values = [];
            }

            values ??= [];

            values.Add(value);
            await cache.Invalidate(key);
            await cache.InsertObject(key, values);
            return true;
        }

        public static async Task<string> GetSetting(this IBlobCache cache, string key)
        {
            try
            {
                if (cache != null)
                {
                    var keys = await cache.GetAllKeys();
                    // With a null key list, Any throws and the catch turns that into null. With an
                    // empty list, the Count check fails. So the stored string is read only when
                    // key is listed.
                    if ((keys == null || keys.Count() != 0) && keys.Any(k => k == key))
                    {
                        return await cache.GetObject<string>(key);
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        public static async Task<string> GetSetting(this ISecureBlobCache cache, string key)
        {
            try
            {
                if (cache != null)
                {
                    var keys = await cache.GetAllKeys();
                    // Uses the same key check as the IBlobCache overload, so a null or empty key
                    // list ends in null.
                    if ((keys == null || keys.Count() != 0) && keys.Any(k => k == key))
                    {
                        return await cache.GetObject<string>(key);
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Stores the value's ToString text, so 42 is saved as "42", and a null value is saved as a
        /// null string.
        /// </summary>
        public static async Task<bool> SaveSetting(this IBlobCache cache, string key, object value)
        {
            return await cache.SaveSetting(key, value?.ToString());
        }

        public static async Task<bool> SaveSetting(this IBlobCache cache, string key, string value)
        {
            try
            {
                if (cache == null)
                {
                    return false;
                }
                
                // Returns false on any failure. If InsertObject fails after Invalidate succeeded,
                // the old setting is already gone.
                await cache.Invalidate(key);
                await cache.InsertObject(key, value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Converts the value to text as the IBlobCache overload does, then saves it through the
        /// string overload for the secure cache.
        /// </summary>
        public static async Task<bool> SaveSetting(this ISecureBlobCache cache, string key, object value)
        {
            return await cache.SaveSetting(key, value?.ToString());
        }

        public static async Task<bool> SaveSetting(this ISecureBlobCache cache, string key, string value)
        {
            try
            {
                if (cache == null)
                {
                    return false;
                }
                
                await cache.Invalidate(key);
                await cache.InsertObject(key, value);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
