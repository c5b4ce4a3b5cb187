/*
 * Boots the Prism application and holds app-wide state in static properties that pages and view
 * models read. Prism calls RegisterTypes to fill the container and then OnInitialized, which
 * awaits InitiateApp before it initialises LibVLC. InitiateApp loads the cached token, account and
 * API URL from the secure Akavache store, seeds missing settings through CacheDefaults, and picks
 * the language that SelectCulture applies as a resource dictionary and thread culture. OnStart
 * navigates to the main page and hooks connectivity changes, which OnConnectivityChanged
 * republishes as ConnectionChangedEvent; OnSleep and OnResume unhook and rehook that handler.
 * Errors are reported to Crashlytics through LogInfo and LogError.
 */
using Akavache;
using RennoTra.Common;
using RennoTra.Common.Extensions;
using RennoTra.Common.Models;
using RennoTra.Core;
using Lorrorix.Events;
using Lorrorix.Models;
using Lorrorix.Resources.Langs;
using Lorrorix.Services;
using Lorrorix.ViewModels;
using Lorrorix.Views;
using Newtonsoft.Json;
using Plugin.FirebaseCrashlytics;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;
using Sharpnado.Tabs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using LibVLCSharp.Shared;
using Microsoft.AspNetCore.SignalR.Client;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;

namespace Lorrorix
{
    public partial class App : PrismApplication
    {
        private long playPosition;

        /// <summary>
        /// Returns a fixed JSON document whose "data" array holds language_code and language_name
        /// pairs. CacheDefaults stores it verbatim under "Languages" only when that key is missing,
        /// so an install that already cached the list keeps its old copy after this text changes.
        /// </summary>
        private static string GetLanguages()
        {
            return @"{
  ""data"": [
    {
      ""language_code"": ""af"",
      ""language_name"": ""Afrikaans""
    },
    {
      ""language_code"": ""sq"",
      ""language_name"": ""Albanian""
    },
    {
      ""language_code"": ""ar"",
      ""language_name"": ""Arabic""
    },
    {
      ""language_code"": ""an"",
      ""language_name"": ""Aragonese""
    },
    {
      ""language_code"": ""hy"",
      ""language_name"": ""Armenian""
    },
    {
      ""language_code"": ""at"",
      ""language_name"": ""Asturian""
    },
    {
      ""language_code"": ""eu"",
      ""language_name"": ""Basque""
    },
    {
      ""language_code"": ""be"",
      ""language_name"": ""Belarusian""
    },
    {
      ""language_code"": ""bn"",
      ""language_name"": ""Bengali""
    },
    {
      ""language_code"": ""bs"",
      ""language_name"": ""Bosnian""
    },
    {
      ""language_code"": ""br"",
      ""language_name"": ""Breton""
    },
    {
      ""language_code"": ""bg"",
      ""language_name"": ""Bulgarian""
    },
    {
      ""language_code"": ""my"",
      ""language_name"": ""Burmese""
    },
    {
      ""language_code"": ""ca"",
      ""language_name"": ""Catalan""
    },
    {
      ""language_code"": ""zh"",
      ""language_name"": ""Chinese (simplified)""
    },
    {
      ""language_code"": ""cs"",
      ""language_name"": ""Czech""
    },
    {
      ""language_code"": ""da"",
      ""language_name"": ""Danish""
    },
    {
      ""language_code"": ""nl"",
      ""language_name"": ""Dutch""
    },
    {
      ""language_code"": ""en"",
      ""language_name"": ""English""
    },
    {
      ""language_code"": ""eo"",
      ""language_name"": ""Esperanto""
    },
    {
      ""language_code"": ""et"",
      ""language_name"": ""Estonian""
    },
    {
      ""language_code"": ""fi"",
      ""language_name"": ""Finnish""
    },
    {
      ""language_code"": ""fr"",
      ""language_name"": ""French""
    },
    {
      ""language_code"": ""ka"",
      ""language_name"": ""Georgian""
    },
    {
      ""language_code"": ""de"",
      ""language_name"": ""German""
    },
    {
      ""language_code"": ""gl"",
      ""language_name"": ""Galician""
    },
    {
      ""language_code"": ""el"",
      ""language_name"": ""Greek""
    },
    {
      ""language_code"": ""he"",
      ""language_name"": ""Hebrew""
    },
    {
      ""language_code"": ""hi"",
      ""language_name"": ""Hindi""
    },
    {
      ""language_code"": ""hr"",
      ""language_name"": ""Croatian""
    },
    {
      ""language_code"": ""hu"",
      ""language_name"": ""Hungarian""
    },
    {
      ""language_code"": ""is"",
      ""language_name"": ""Icelandic""
    },
    {
      ""language_code"": ""id"",
      ""language_name"": ""Indonesian""
    },
    {
      ""language_code"": ""it"",
      ""language_name"": ""Italian""
    },
    {
      ""language_code"": ""ja"",
      ""language_name"": ""Japanese""
    },
    {
      ""language_code"": ""kk"",
      ""language_name"": ""Kazakh""
    },
    {
      ""language_code"": ""km"",
      ""language_name"": ""Khmer""
    },
    {
      ""language_code"": ""ko"",
      ""language_name"": ""Korean""
    },
    {
      ""language_code"": ""lv"",
      ""language_name"": ""Latvian""
    },
    {
      ""language_code"": ""lt"",
      ""language_name"": ""Lithuanian""
    },
    {
      ""language_code"": ""lb"",
      ""language_name"": ""Luxembourgish""
    },
    {
      ""language_code"": ""mk"",
      ""language_name"": ""Macedonian""
    },
    {
      ""language_code"": ""ml"",
      ""language_name"": ""Malayalam""
    },
    {
      ""language_code"": ""ms"",
      ""language_name"": ""Malay""
    },
    {
      ""language_code"": ""ma"",
      ""language_name"": ""Manipuri""
    },
    {
      ""language_code"": ""mn"",
      ""language_name"": ""Mongolian""
    },
    {
      ""language_code"": ""no"",
      ""language_name"": ""Norwegian""
    },
    {
      ""language_code"": ""oc"",
      ""language_name"": ""Occitan""
    },
    {
      ""language_code"": ""fa"",
      ""language_name"": ""Persian""
    },
    {
      ""language_code"": ""pl"",
      ""language_name"": ""Polish""
    },
    {
      ""language_code"": ""pt-pt"",
      ""language_name"": ""Portuguese""
    },
    {
      ""language_code"": ""ru"",
      ""language_name"": ""Russian""
    },
    {
      ""language_code"": ""sr"",
      ""language_name"": ""Serbian""
    },
    {
      ""language_code"": ""si"",
      ""language_name"": ""Sinhalese""
    },
    {
      ""language_code"": ""sk"",
      ""language_name"": ""Slovak""
    },
    {
      ""language_code"": ""sl"",
      ""language_name"": ""Slovenian""
    },
    {
      ""language_code"": ""es"",
      ""language_name"": ""Spanish""
    },
    {
      ""language_code"": ""sw"",
      ""language_name"": ""Swahili""
    },
    {
      ""language_code"": ""sv"",
      ""language_name"": ""Swedish""
    },
    {
      ""language_code"": ""sy"",
      ""language_name"": ""Syriac""
    },
    {
      ""language_code"": ""ta"",
      ""language_name"": ""Tamil""
    },
    {
      ""language_code"": ""te"",
      ""language_name"": ""Telugu""
    },
    {
      ""language_code"": ""tl"",
      ""language_name"": ""Tagalog""
    },
    {
      ""language_code"": ""th"",
      ""language_name"": ""Thai""
    },
    {
      ""language_code"": ""tr"",
      ""language_name"": ""Turkish""
    },
    {
      ""language_code"": ""uk"",
      ""language_name"": ""Ukrainian""
    },
    {
      ""language_code"": ""ur"",
      ""language_name"": ""Urdu""
    },
    {
      ""language_code"": ""uz"",
      ""language_name"": ""Uzbek""
    },
    {
      ""language_code"": ""vi"",
      ""language_name"": ""Vietnamese""
    },
    {
      ""language_code"": ""ro"",
      ""language_name"": ""Romanian""
    },
    {
      ""language_code"": ""pt-br"",
      ""language_name"": ""Portuguese (Brazilian)""
    },
    {
      ""language_code"": ""me"",
      ""language_name"": ""Montenegrin""
    },
    {
      ""language_code"": ""zh-tw"",
      ""language_name"": ""Chinese (traditional)""
    },
    {
      ""language_code"": ""ze"",
      ""language_name"": ""Chinese bilingual""
    }
  ]
}";
        }

        public static ChildBaseViewModel ActiveChildVM { get; set; } = null;

        public static List<AppUrlEndpointModel> UrlAppSettings { get; set; } = new List<AppUrlEndpointModel>();

        /// <summary>
        /// Casts Application.Current, so this is null whenever the current application object is
        /// not an App.
        /// </summary>
        public static new App Instance => Current as App;

        /// <summary>
        /// Read from the secure cache in InitiateApp and set to null by Logout.
        /// </summary>
        public static UserProfileModel Account { get; internal set; }

        public static string Token { get; internal set; }

        /// <summary>
        /// True only when Token holds a non-whitespace character, so both null and "  " count as
        /// logged out.
        /// </summary>
        public static bool IsLoggedIn => !string.IsNullOrWhiteSpace(Token);

        /// <summary>
        /// The "en" and "US" defaults last only until InitiateApp overwrites them with cached
        /// values, which CacheDefaults seeds in upper case as "EN". SelectCulture lower-cases its
        /// input, so the casing does not matter there.
        /// </summary>
        public static string SubtitleLanguage { get; internal set; } = "en";

        public static string Language { get; internal set; } = "US";

        public static HubConnection Connection { get; internal set; }

        /// <summary>
        /// Either assigned by CacheDefaults when it first seeds the "Url" setting, or read back
        /// from that setting in InitiateApp. HasSwipeBaseUrl decides whether the read happens.
        /// </summary>
        public static string SwipeBaseUrl { get; internal set; } = null;

        public static bool HasSwipeBaseUrl => !string.IsNullOrWhiteSpace(SwipeBaseUrl);

        public static List<KeyValueModel> Settings { get; internal set; }

        public static NotificationPayloadModel PassedPayload { get; set; }

        /// <summary>
        /// Both flags come from Xamarin.Essentials VersionTracking. On the first launch ever,
        /// InitiateApp uses the device culture instead of the cached language.
        /// </summary>
        public static bool IsFirstTimeEver => VersionTracking.IsFirstLaunchEver;

        public static bool IsFirstTimeVersion => VersionTracking.IsFirstLaunchForCurrentVersion;

        public static bool RefreshTitlesList { get; set; } = false;

        public static bool RefreshActorsList { get; set; } = false;

        public static bool IsChineseRegion { get; private set; }

        public static string SelectedCategory { get; internal set; } = null;

        /// <summary>
        /// A new list is built on every read, so a caller that changes the returned list does not
        /// affect later reads.
        /// </summary>
        public static List<string> AllowedActorCategories => new List<string>()
        {
            "censored",
            "uncensored",
            "western",
            "movie",
        };

        public static List<MovieDataModel> CurrentMovies { get; set; } = new List<MovieDataModel>();


        public static LibVLCSharp.Shared.LibVLC Vlc { get; internal set; } = null;

        /// <summary>
        /// OnSleep treats a non-null player as a sign that the player page is showing and navigates
        /// back.
        /// </summary>
        public static MediaPlayer MediaPlayer { get; internal set; } = null;

        /// <summary>
        /// Only full Internet access counts. A constrained or local-only network reports false.
        /// </summary>
        public static bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        public static ViewModels.BaseViewModel ActiveVM { get; internal set; }

        public static int UserClicks { get; set; }

        public static Page CurrentPage = null;

        /// <summary>
        /// Per the note in OnInitialized, Prism has already started that method from the base
        /// constructor by the time this body runs, so these JSON defaults are set after it begins.
        /// </summary>
        public App()
        {
            Initializer.Initialize(false, false);
            // Serialising an object graph that refers back to itself skips the repeated reference
            // instead of throwing. This applies to every JsonConvert call that passes no settings
            // of its own, such as the "Urls" serialisation in CacheDefaults.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
        }

        protected override async void OnStart()
        {
            //Register the connectivity changed event
            Connectivity.ConnectivityChanged += HandleConnectivityChanged;
            // The subscription navigates with the relative name "LoginPage", which pushes the
            // login page onto the current stack. RegisterTypes makes that name resolvable by
            // registering LoginPage under its class name.
            Container.Resolve<IEventAggregator>().GetEvent<InitiateLoginEvent>().Subscribe(() => NavigationService.NavigateAsync("LoginPage"));
            await NavigationService.NavigateAsync($"app:///NavigationPage/MainPage");
        }

        protected override async void OnSleep()
        {
            try
            {
                // The navigation service is resolved from the container here instead of using the
                // NavigationService property.
                if (MediaPlayer != null)
                {
                    //Go Back if player is showing
                    await Container.Resolve<INavigationService>().GoBackAsync();
                }

                // The round-trip "O" format keeps full precision and the DateTimeKind, so the
                // stored text parses back to the same instant.
                Current.Properties["SleepDateTime"] = DateTime.Now.ToString("O");
                //Unhook the connectivity event
                Connectivity.ConnectivityChanged -= HandleConnectivityChanged;
            }
            catch (Exception ex)
            {
                LogError($"OnSleep: {ex.Message}", ex);
            }

        }

        protected override void OnResume()
        {
            try
            {
                // Initialises Akavache again before the app continues, because the resumed app
                // uses the cache.
                BlobCache.EnsureInitialized();
                // Lets Prism forward the resume to the base class handling.
                base.OnResume();

                // Removing before adding leaves one subscription, even if OnSleep threw before it
                // could unhook the handler.
                Connectivity.ConnectivityChanged -= HandleConnectivityChanged;
                Connectivity.ConnectivityChanged += HandleConnectivityChanged;
            }
            catch (Exception ex)
            {
                LogError($"OnResume: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Adapts the void event signature to the Task-returning virtual method. Because this is
        /// async void, an exception from OnConnectivityChanged is raised on the synchronisation
        /// context rather than returned to the event source.
        /// </summary>
        private async void HandleConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            await OnConnectivityChanged(sender, e);
        }

        protected override async void OnInitialized()
        {
            try
            {
                // Prism calls this from the base constructor, before the body of App(), so the
                // resources are loaded here, ahead of the language dictionary that InitiateApp adds.
                InitializeComponent();
                // InitiateApp is awaited so the token, account, base URL and language are loaded
                // before the LibVLC setup below runs.
                await InitiateApp(Container.Resolve<ISecureBlobCache>());

                // LibVLCSharp needs Core.Initialize to load the native library before a LibVLC
                // instance is created, so these two lines must stay in this order.
                Core.Initialize();

                Vlc = new LibVLC("--preferred-resolution=-1");
                BlobCache.EnsureInitialized();
            }
            catch (Exception ex)
            {
                // Failures in this method are only written to the console, so Vlc stays null if
                // Core.Initialize or the LibVLC constructor throws.
                Console.WriteLine(ex.Message);
            }
        }

        protected override void RegisterTypes(IContainerRegistry registry)
        {
            // One secure cache instance serves every resolution, including InitiateApp here and
            // Logout.
            registry.RegisterInstance<ISecureBlobCache>(BlobCache.Secure);
            // A single HttpClient instance is shared by every service that takes one.
            registry.RegisterInstance(new HttpClient());
            // Register gives a new service instance on each resolution.
            registry.Register<IApipService, ApipService>();
            registry.Register<ISwipeMService, SwipeMService>();
            registry.Register<IOpenSubtitleService, OpenSubtitleService>();

            // With no name given, each page is reached by its class name, for example "MainPage"
            // in OnStart.
            registry.RegisterForNavigation<NavigationPage>();
            registry.RegisterForNavigation<MainPage, MainPageViewModel>();
            // This page is registered under "ActorDetail", so navigating to it by its class name
            // finds nothing.
            registry.RegisterForNavigation<ActorTitlesPage, ActorTitlesPageViewModel>("ActorDetail");

            registry.RegisterForNavigation<TitlesFilterPage, TitlesFilterPageViewModel>();
            registry.RegisterForNavigation<TitleDetailPage, TitleDetailPageViewModel>();
            registry.RegisterForNavigation<TitleActorsPage, TitleActorsPageViewModel>();
            registry.RegisterForNavigation<PlayerPage, PlayerPageViewModel>();
            registry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
        }

        /// <summary>
        /// Resolves the aggregator each time and publishes true only for NetworkAccess.Internet.
        /// For example, NetworkAccess.ConstrainedInternet publishes false.
        /// </summary>
        protected virtual async Task OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            //continue if app is not asleep(has a valid _eventAggregator)
            IEventAggregator _eventAggregator = Container.Resolve<IEventAggregator>();
            if (_eventAggregator == null)
            {
                return;
            }

            await Task.Run(() =>
            {
            });

            var isConnected = e.NetworkAccess == NetworkAccess.Internet;
            // The null-conditional call skips publishing if the event cannot be obtained.
            _eventAggregator.GetEvent<ConnectionChangedEvent>()?.Publish(isConnected);
        }

        /// <summary>
        /// Reads every key once, then writes a default only for keys that are missing, so values
        /// the user already changed are kept. A null cache leaves everything untouched.
        /// </summary>
        public static async Task CacheDefaults(ISecureBlobCache cache)
        {
            if (cache == null)
            {
                return;
            }

            var keys = await cache.GetAllKeys();

            if (!keys.Any(k => k == "EnableSound"))
            {
                cache.SaveSetting("EnableSound", "true").ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "EnableNotificationSound"))
            {
                cache.SaveSetting("EnableNotificationSound", "true").ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "DownloadDirectory"))
            {
                cache.SaveSetting("DownloadDirectory", "C:\\movies").ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "Duration"))
            {
                cache.SaveSetting("Duration", "").ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "HasAskedForDownloadLocation"))
            {
                cache.SaveSetting("HasAskedForDownloadLocation", "false").ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "IsApiDisclaimerShown"))
            {
                cache.SaveSetting("IsApiDisclaimerShown", "false").ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "IsDetailRightPaneShown"))
            {
                cache.SaveSetting("IsDetailRightPaneShown", "false").ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "IsFirstTime"))
            {
                cache.SaveSetting("IsFirstTime", "true").ConfigureAwait(false);
            }

            // Seeded as "EN". On the first launch ever, InitiateApp overwrites both language
            // settings with the device's upper-cased two-letter code.
            if (!keys.Any(k => k == "Language"))
            {
                cache.SaveSetting("Language", "EN").ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "SubLanguage"))
            {
                cache.SaveSetting("SubLanguage", "EN").ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "Languages"))
            {
                cache.SaveSetting("Languages", GetLanguages()).ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "LoadOnStartup"))
            {
                cache.SaveSetting("LoadOnStartup", "false").ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "MovieDetailCoverOnRight"))
            {
                cache.SaveSetting("MovieDetailCoverOnRight", "false").ConfigureAwait(false);
            }

            // Also sets SwipeBaseUrl in memory, so the HasSwipeBaseUrl check in InitiateApp skips
            // reading "Url" back on the launch that seeds it.
            if (!keys.Any(k => k == "Url"))
            {
                SwipeBaseUrl = "http://movie-catalog.example";
                cache.SaveSetting("Url", "http://movie-catalog.example").ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "Urls"))
            {
                // Each entry passes a host name, two colour strings and two boolean flags to
                // ApiModel, and the list is stored as one JSON string.
                var urls = new List<ApiModel>
                {
                    new ApiModel("netflix.com", "#e30b14", "#FFFFFF", true, false),
                    new ApiModel("primevideo.com", "#08ace4", "#000000", true, false),
                    new ApiModel("disneyplus.com", "#040c7c", "#FFFFFF", true, false),
                    new ApiModel("hulu.com", "#1ce484", "#000000", true, false),
                    new ApiModel("hbomax.com", "#9933ff", "#FFFFFF", true, false),
                    new ApiModel("appletv.com", "#000000", "#FFFFFF", true, false),
                };

                cache.SaveSetting("Urls", JsonConvert.SerializeObject(urls)).ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "Volume"))
            {
                cache.SaveSetting("Volume", "100").ConfigureAwait(false);
            }

            if (!keys.Any(k => k == "IsRegistered"))
            {
                cache.SaveSetting("IsRegistered", "false").ConfigureAwait(false);
            }

            // When no ApiUrl is cached, InitiateApp sets AppConstant.BaseUrl to this same
            // DecryptStream fallback before calling here, so a fresh install stores the default.
            // AppConstant.BaseUrl itself is not updated by this write.
            if (!keys.Any(k => k == "ApiUrl") || AppConstant.BaseUrl == AppCommon.DecryptStream(""))
            {
                cache.SaveSetting("ApiUrl", "https://streaming-api.example").ConfigureAwait(false);
            }
        }

        private bool HasCachedLogin()
        {
            return true;
        }

        private async Task CheckUpdateAvailable()
        {
        }

        /// <summary>
        /// Lower-cases the code and maps it through CountryToLanguageConverter, so a cached "EN" is
        /// converted from "en". It then swaps the current language dictionary for the new one and
        /// sets the current thread's culture. An unknown culture name makes the CultureInfo
        /// constructor throw; the exception is caught and logged.
        /// </summary>
        public static void SelectCulture(string culture)
        {
            try
            {
                // Null or empty input leaves the dictionaries and the culture untouched.
                if (string.IsNullOrEmpty(culture))
                {
                    return;
                }

                culture = CountryToLanguageConverter.Convert(culture.ToLower());

                var list = Current.Resources.MergedDictionaries.ToList();

                ResourceDictionary resources = GetDictionary(culture);

                // Matches the first merged dictionary whose type name or source path contains
                // "language" in any case. For example, a dictionary of type Language_en matches
                // through its full type name.
                var existingDict = list?.FirstOrDefault(d => (d.GetType().FullName?.Contains("language", StringComparison.OrdinalIgnoreCase) ?? false) || d.Source?.OriginalString?.Contains("language", StringComparison.OrdinalIgnoreCase) == true);

                // When GetDictionary returns null, the merged dictionaries stay as they are, but
                // the thread culture below is still changed.
                if (existingDict != null && resources != null)
                {
                    Current.Resources.MergedDictionaries.Remove(existingDict);

                    Current.Resources.MergedDictionaries.Add(resources);
                }
                else if (resources != null)
                {
                    Current.Resources.MergedDictionaries.Add(resources);
                }

                // Only the calling thread's cultures are set here.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            }
            catch (Exception ex)
            {
                LogError($"SelectCulture: {ex.Message}", ex);
            }
        }

        public static async Task Logout()
        {
            // InvalidateAll clears every key in the secure cache, including the settings seeded by
            // CacheDefaults, not just the token. Those settings are seeded again only when
            // CacheDefaults next runs.
            await Instance.Container.Resolve<ISecureBlobCache>().InvalidateAll();

            Token = null;
            Account = null;
        }

        /// <summary>
        /// Adds the text as a Crashlytics log entry without recording an exception.
        /// </summary>
        public static void LogInfo(string log)
        {
            CrossFirebaseCrashlytics.Current.Log(log);
        }

        /// <summary>
        /// Logs the message and records the exception only when it is non-null. Any failure inside
        /// Crashlytics is caught here, so logging never throws into the caller.
        /// </summary>
        public static void LogError(string log, Exception exception)
        {
            try
            {
                LogInfo(log);

                if (exception != null)
                    CrossFirebaseCrashlytics.Current.RecordException(exception);
            }
            catch (Exception ex)
            {
            }
        }

        #region Initializations
        /// <summary>
        /// Order matters here. BaseUrl is set before CacheDefaults, because CacheDefaults compares
        /// BaseUrl when it decides whether to rewrite "ApiUrl". CacheDefaults runs before the "Url"
        /// and language settings are read. An exception is logged, and the statics assigned before
        /// it keep their values.
        /// </summary>
        private static async Task InitiateApp(ISecureBlobCache cacheSecure)
        {
            try
            {
                Token = await cacheSecure.Fetch<string>(nameof(Token));

                Account = await cacheSecure.Fetch<UserProfileModel>(nameof(Account));

                // Falls back to the DecryptStream value when no ApiUrl has been cached yet.
                AppConstant.BaseUrl = await cacheSecure.GetSetting("ApiUrl") ?? AppCommon.DecryptStream("");

                await CacheDefaults(cacheSecure);

                if (!HasSwipeBaseUrl)
                {
                    SwipeBaseUrl = await cacheSecure.GetSetting("Url");
                }

                Language = await cacheSecure.GetSetting("Language");
                SubtitleLanguage = await cacheSecure.GetSetting("SubLanguage");

                var info = Thread.CurrentThread.CurrentCulture;

                // On a first launch with device culture fr-FR, both languages become "FR" and are
                // saved, and SelectCulture below receives "fr".
                if (App.IsFirstTimeEver)
                {
                    SubtitleLanguage = info.TwoLetterISOLanguageName.ToUpper();
                    Language = info.TwoLetterISOLanguageName.ToUpper();

                    await cacheSecure.SaveSetting("Language", Language);
                    await cacheSecure.SaveSetting("SubLanguage", SubtitleLanguage);
                    await cacheSecure.SaveSetting("IsFirstTime", false);
                }

                // Uses the device's two-letter code on the first launch ever and the cached
                // Language otherwise.
                SelectCulture(IsFirstTimeEver ? info.TwoLetterISOLanguageName : Language);
            }
            catch (Exception ex)
            {
                LogError($"InitiateApp: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Builds the type name from Language_en's namespace plus "Language_" and the culture, so
        /// "en" resolves to Language_en in that namespace. The suffix must match the class name's
        /// case. Type.GetType with a name that is not assembly-qualified searches only the calling
        /// assembly and the core library. An unknown culture gives a null type, which makes
        /// CreateInstance throw; that is caught and null is returned.
        /// </summary>
        private static ResourceDictionary GetDictionary(string culture)
        {
            try
            {
                var type = Type.GetType($"{typeof(Language_en).Namespace}.Language_{culture}");
                if (System.Activator.CreateInstance(type) is ResourceDictionary instance)
                {
                    return instance;
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }
        #endregion
    }
}
