// Stand-in for the phone's platform under Xamarin.Forms: one main thread with its timers, the device's
// sizes and colours, and the device services that MainActivity registers (rotation, full screen, toasts).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lorrorix.Common;
using Lorrorix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Lorrorix.Host
{
    /// <summary>
    /// The main thread: runs posted work in order, and knows when it has nothing left to do.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private long _lastWork = Environment.TickCount64;

        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        public Action AfterEach { get; set; }

        public long IdleMilliseconds => _queue.Count > 0 ? 0 : Environment.TickCount64 - Interlocked.Read(ref _lastWork);

        public void Enqueue(Action action)
        {
            if (!_queue.IsAddingCompleted)
                _queue.Add(action);
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();
            var done = new TaskCompletionSource<T>();
            Enqueue(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        public void Stop() => _queue.CompleteAdding();

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    AfterEach?.Invoke();
                }
                catch (Exception ex) { Console.Error.WriteLine($"main thread: {ex}"); }
                Interlocked.Exchange(ref _lastWork, Environment.TickCount64);
            }
        }
    }

    public sealed class PlatformServices : IPlatformServices
    {
        private readonly MainLoop _loop;

        public PlatformServices(MainLoop loop) => _loop = loop;

        public bool IsInvokeRequired => !_loop.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The theme is always Dark in this stub, whereas on a device RequestedTheme follows the
        /// system's light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;

        public event Action<Uri> UriOpened;

        public void BeginInvokeOnMainThread(Action action) => _loop.Enqueue(action);

        public Ticker CreateTicker() => new LoopTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Medium => 16,
            NamedSize.Large => 20,
            NamedSize.Title => 24,
            NamedSize.Header => 28,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore(Path.Combine(Path.GetTempPath(), "lorrorix-store"));

        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine($"open: {uri}");
            UriOpened?.Invoke(uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Enqueue(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Every native view measures as 100 by 20 whatever its content and constraints, unlike a
        /// real platform, which measures the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    /// <summary>
    /// The app's own storage, in a folder.
    /// </summary>
    internal sealed class FolderStore : IIsolatedStorageFile
    {
        private readonly string _root;

        public FolderStore(string root) => _root = root;

        private string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    internal sealed class LoopTicker : Ticker
    {
        private readonly MainLoop _loop;
        private Timer _timer;

        public LoopTicker(MainLoop loop) => _loop = loop;

        protected override void EnableTimer() => _timer = new Timer(_ => _loop.Enqueue(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }

    internal sealed class HostDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        /// <summary>
        /// The screen sizes are fixed and stay portrait-shaped even after DeviceService.RotateTo,
        /// whereas on a device these sizes change when the screen turns.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);

        public override Size ScaledScreenSize => new Size(1080 / 2.75, 2340 / 2.75);

        public override double ScalingFactor => 2.75;
    }

    internal sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Application.Properties, kept in memory for the run.
    /// </summary>
    internal sealed class MemoryDeserializer : IDeserializer
    {
        /// <summary>
        /// Application.Properties live only in memory, so they are lost when the process ends,
        /// whereas Xamarin.Forms on a device saves them and restores them at the next start.
        /// </summary>
        private IDictionary<string, object> _properties = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult(_properties);

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            _properties = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The device: its rotation, full screen state and volume.
    /// </summary>
    public sealed class DeviceService : IDeviceService
    {
        public RotationType Rotation { get; private set; } = RotationType.Portrait;

        public bool IsFullScreen { get; private set; }

        public void RotateTo(RotationType type) => Rotation = type;

        public void EnterFullScreen() => IsFullScreen = true;

        public void ExitFullScreen() => IsFullScreen = false;

        public int GetVolume() => 100;

        public void GetFonts()
        {
        }
    }

    /// <summary>
    /// A toast prints its text.
    /// </summary>
    public sealed class ToastService : IToastService
    {
        public List<string> Shown { get; } = new List<string>();

        public void Show(string message, ToastLengthType length)
        {
            lock (Shown) Shown.Add(message);
            Console.WriteLine($"toast: {message}");
        }
    }
}
