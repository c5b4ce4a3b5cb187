// Stand-in for Akavache: BlobCache.Secure keeps JSON objects by key in one file under the local
// application data folder (XDG_DATA_HOME on Linux), so what is stored survives a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace Akavache
{
    public interface IBlobCache
    {
        IObservable<IEnumerable<string>> GetAllKeys();
        IObservable<T> GetObject<T>(string key);
        IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null);
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> InvalidateAll();
    }

    public interface ISecureBlobCache : IBlobCache
    {
    }

    public class FileBlobCache : ISecureBlobCache
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _entries;

        public FileBlobCache(string path)
        {
            _path = path;
            _entries = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        public IObservable<IEnumerable<string>> GetAllKeys()
        {
            lock (_entries) return Observable.Return(_entries.Keys.ToList().AsEnumerable());
        }

        public IObservable<T> GetObject<T>(string key)
        {
            lock (_entries)
            {
                if (key == null || !_entries.TryGetValue(key, out var json))
                {
                    return Observable.Throw<T>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."));
                }
                try
                {
                    return Observable.Return(JsonConvert.DeserializeObject<T>(json));
                }
                catch (Exception ex)
                {
                    return Observable.Throw<T>(ex);
                }
            }
        }

        /// <summary>
        /// absoluteExpiration is ignored in this stub, so an entry never expires, unlike Akavache,
        /// where an entry past its expiration time is no longer returned.
        /// </summary>
        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            return Change(() => _entries[key] = JsonConvert.SerializeObject(value));
        }

        public IObservable<Unit> Invalidate(string key)
        {
            return Change(() => _entries.Remove(key));
        }

        public IObservable<Unit> InvalidateAll()
        {
            return Change(() => _entries.Clear());
        }

        private IObservable<Unit> Change(Action change)
        {
            lock (_entries)
            {
                try
                {
                    change();
                    Directory.CreateDirectory(Path.GetDirectoryName(_path));
                    // The whole dictionary is written to disk as plain JSON text, whereas
                    // Akavache's Secure cache encrypts what it stores.
                    File.WriteAllText(_path, JsonConvert.SerializeObject(_entries));
                    return Observable.Return(Unit.Default);
                }
                catch (Exception ex)
                {
                    return Observable.Throw<Unit>(ex);
                }
            }
        }
    }

    public static class BlobCache
    {
        private static ISecureBlobCache _secure;

        /// <summary>
        /// The application name is a fixed constant here, while Akavache exposes
        /// BlobCache.ApplicationName as a settable property.
        /// </summary>
        private const string ApplicationName = "Lorrorix";

        public static ISecureBlobCache Secure
        {
            get
            {
                EnsureInitialized();
                return _secure;
            }
            set { _secure = value; }
        }

        public static void EnsureInitialized()
        {
            if (_secure == null)
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                _secure = new FileBlobCache(Path.Combine(folder, ApplicationName, "secret.json"));
            }
        }
    }
}
