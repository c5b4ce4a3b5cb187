// Stand-in for MainActivity (Lorrorix.Droid): initialises Xamarin.Forms and the device services on this
// machine, makes the App and starts it, and does what the platform does for pages: Appearing and
// Disappearing as they are shown and covered, and the back button.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Akavache;
using Rg.Plugins.Popup.Services;
using RennoTra.Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Lorrorix.Host
{
    public sealed class AppHost : IDisposable
    {
        public static DeviceService Device { get; } = new DeviceService();

        public static ToastService Toasts { get; } = new ToastService();

        private Page _shownPage;

        public MainLoop Loop { get; } = new MainLoop();

        public App App { get; private set; }

        public PlatformServices Platform { get; private set; }

        public Screen Screen { get; } = new Screen();

        /// <summary>
        /// Starts the app as the phone does and returns once its first screen has settled.
        /// </summary>
        public static AppHost Start()
        {
            var host = new AppHost();
            host.Loop.Invoke(() =>
            {
                host.Platform = new PlatformServices(host.Loop);
                Xamarin.Forms.Device.PlatformServices = host.Platform;
                Xamarin.Forms.Device.Info = new HostDeviceInfo();
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                DependencyService.RegisterSingleton<IDeserializer>(new MemoryDeserializer());
                DependencyService.RegisterSingleton<Services.IDeviceService>(Device);
                DependencyService.RegisterSingleton<Services.IToastService>(Toasts);

                var culture = DeviceCulture();
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;

                var apiUrl = Environment.GetEnvironmentVariable("LORRORIX_API_URL");
                if (!string.IsNullOrWhiteSpace(apiUrl))
                {
                    BlobCache.Secure.SaveSetting("ApiUrl", apiUrl).GetAwaiter().GetResult();
                }

                host.App = new App();
                host.App.SendStart();
            });
            host.Loop.AfterEach = host.TrackShownPage;
            host.Loop.Enqueue(() => { });
            host.Settle();
            return host;
        }

        /// <summary>
        /// The device's culture: en-US unless LANG names another.
        /// </summary>
        private static CultureInfo DeviceCulture()
        {
            var lang = Environment.GetEnvironmentVariable("LANG")?.Split('.')[0].Replace('_', '-');
            try
            {
                return string.IsNullOrWhiteSpace(lang) || lang == "C" || lang == "POSIX" ? new CultureInfo("en-US") : new CultureInfo(lang);
            }
            catch (CultureNotFoundException)
            {
                return new CultureInfo("en-US");
            }
        }

        /// <summary>
        /// Waits until the main thread has had nothing to do for a while.
        /// </summary>
        public void Settle(int quietMilliseconds = 400, int timeoutMilliseconds = 15000)
        {
            var end = Environment.TickCount64 + timeoutMilliseconds;
            while (Loop.IdleMilliseconds < quietMilliseconds && Environment.TickCount64 < end)
            {
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Waits until the condition, read on the main thread, holds.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int timeoutMilliseconds = 15000)
        {
            var end = Environment.TickCount64 + timeoutMilliseconds;
            while (Environment.TickCount64 < end)
            {
                if (Loop.Invoke(condition))
                    return true;
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>
        /// The page the user sees under any popup.
        /// </summary>
        public Page ShownPage()
        {
            Page page = Application.Current?.MainPage;
            if (page != null && page.Navigation.ModalStack.Count > 0)
                page = page.Navigation.ModalStack.Last();
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            return page;
        }

        private void TrackShownPage()
        {
            var page = ShownPage();
            if (page == _shownPage)
                return;
            var covered = _shownPage;
            _shownPage = page;
            covered?.SendDisappearing();
            page?.SendAppearing();
        }

        /// <summary>
        /// The back button: a popup gets it first, then the page on top; when nothing handles it,
        /// the app leaves.
        /// </summary>
        public void Back()
        {
            Loop.Invoke(() =>
            {
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                if (popup != null)
                {
                    if (!popup.SendBackButtonPressed())
                        PopupNavigation.Instance.PopAsync();
                    return;
                }

                var root = Application.Current.MainPage;
                var top = root.Navigation.ModalStack.LastOrDefault() ?? root;
                if (!top.SendBackButtonPressed() && top == root)
                {
                    Console.WriteLine("the app has left the screen");
                    Environment.Exit(0);
                }
            });
        }

        /// <summary>
        /// The screen as text, with each element a user can act on numbered.
        /// </summary>
        public string Text() => Loop.Invoke(() => Screen.Render(ShownPage(), PopupNavigation.Instance.PopupStack.LastOrDefault()));

        public void Dispose()
        {
            Loop.Stop();
        }
    }
}
