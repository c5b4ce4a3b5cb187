/*
 * Drives the running app through its text screen to check the Settings tab, login, the PIN,
 * endpoint sources and connectivity events. Each test starts a host with AppRun.Start and finds
 * elements by the bracketed number printed on their screen line. It sends commands such as tap,
 * type, pick and toggle, then polls app state and the secure Akavache store with WaitFor. App's
 * static properties are shared by every test in the process, so the class clears them around each
 * test. Work that touches view models or the cache directly runs on host.Loop, the app's own loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Akavache;
using Lorrorix.Events;
using Lorrorix.Host;
using Lorrorix.ViewModels;
using Lorrorix.Views;
using Prism.Events;
using Prism.Ioc;
using RennoTra.Common.Events;
using RennoTra.Common.Extensions;
using RennoTra.Common.Models;
using Xamarin.Forms;
using Xunit;

namespace Lorrorix.Tests
{
    public class SettingsTests : IDisposable
    {
        // A phone starts each run with the app's statics unset; this process runs many.
        public SettingsTests() => Dispose();

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so together with
        /// the constructor call this reset runs before and after every test. The four names are
        /// looked up by reflection; a name App lacks makes GetProperty return null and the SetValue
        /// call throw.
        /// </summary>
        public void Dispose()
        {
            foreach (var p in new[] { "SwipeBaseUrl", "Token", "Account", "Connection" })
                typeof(App).GetProperty(p).SetValue(null, null);
            // The refresh flags are cleared too, since the endpoint tests assert on when they are
            // set and used up.
            App.RefreshTitlesList = App.RefreshActorsList = false;
        }

        /// <summary>
        /// Lets the connectivity test set App.MediaPlayer before a sleep and put it back to null
        /// afterwards.
        /// </summary>
        private static readonly System.Reflection.PropertyInfo Player = typeof(App).GetProperty(nameof(App.MediaPlayer));

        // The servers' endpoint lookup maps every domain to this server.
        private static string Lookup => $"http://127.0.0.1:{AppRun.Port}";

        /// <summary>
        /// Blocks on the secure cache for one setting; the tests read null as the key no longer
        /// being stored, as after a logout or a change of source.
        /// </summary>
        private static string Get(string key) => BlobCache.Secure.GetSetting(key).GetAwaiter().GetResult();

        /// <summary>
        /// Calls the test server's control endpoints, which set an account's subscription days or
        /// push a hub message. EnsureSuccessStatusCode throws on a non-success status, so a failed
        /// setup fails the test at once instead of later inside a WaitFor.
        /// </summary>
        private static void Post(string path, string json) =>
            new HttpClient().PostAsync(AppRun.Server + path, new StringContent(json, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

        // The number of the screen line holding text (the last one when last).
        private static int N(AppHost host, string text, bool last = false)
        {
            // Takes the first bracketed number on each matching line, so "[12] <Login>" searched
            // with "<Login>" gives 12. The query only runs at First or Last, which throw when no
            // line contains the text; a matching line without a bracketed number leaves an empty
            // group and int.Parse throws.
            var lines = host.Text().Split('\n').Where(l => l.Contains(text)).Select(l => int.Parse(Regex.Match(l, @"\[(\d+)\]").Groups[1].Value));
            return last ? lines.Last() : lines.First();
        }

        private static void Do(AppHost host, string verb, string text, string arg = null, bool last = false)
        {
            // With no arg the interpolation leaves a trailing space that TrimEnd drops, so element
            // 7 gets "tap 7" while a type gets "type 7 text". Execute returns null when it accepts
            // the command; any text it returns is an error and fails the assertion.
            Assert.Null(Commands.Execute(host, $"{verb} {N(host, text, last)} {arg}".TrimEnd()));
            // Lets the app finish the work the command started before the screen is read again.
            host.Settle(200);
        }

        private static (AppHost, SettingsViewModel) OpenSettings()
        {
            var host = AppRun.Start();
            return (host, Settings(host));
        }

        private static SettingsViewModel Settings(AppHost host)
        {
            // Settings is reached only after the titles tab has loaded, so this waits for its
            // movies and for loading to end before tapping the cog tab.
            Assert.True(host.WaitFor(() => App.ActiveChildVM is TitlesViewModel vm && vm.Movies.Count > 0 && !vm.IsLoading));
            host.Settle();
            Do(host, "tap", "tab settings_cog");
            // Waits for both the endpoint and language lists, so the rows and pickers are on
            // screen before a test acts on them. Tests call this again after a login brings
            // MainPage back, to hold the view model shown then.
            Assert.True(host.WaitFor(() => App.ActiveChildVM is SettingsViewModel vm && vm.Urls.Count > 0 && vm.Languages.Count > 0));
            return host.Loop.Invoke(() => (SettingsViewModel)App.ActiveChildVM);
        }

        private static void Run(AppHost host, Action action)
        {
            // Commands and model changes made directly in code run on the app loop, then settle
            // like a screen command.
            host.Loop.Invoke(action);
            host.Settle(200);
        }

        private static void LogIn(AppHost host, string email, string password)
        {
            Assert.True(host.WaitFor(() => host.ShownPage() is LoginPage));
            // The email goes into the first entry on screen and the password into the last, so the
            // login page must list them in that order.
            Do(host, "type", "entry:", email);
            Do(host, "type", "entry:", password, true);
            Do(host, "tap", "<Login>");
        }

        [Fact]
        public void SoundRowFlipsAndStoresTheSetting()
        {
            var (host, vm) = OpenSettings();
            using var _ = host;
            // Sound starts on. Tapping its row turns it off and stores the text "False"; toggling
            // the switch turns it back on.
            Assert.Contains("switch: on", host.Text());
            Do(host, "tap", "Enable Sound");
            Assert.True(host.WaitFor(() => !vm.IsSoundEnabled && Get("EnableSound") == "False"));
            Assert.Contains("switch: off", host.Text());
            Do(host, "toggle", "switch:");
            Assert.True(host.WaitFor(() => vm.IsSoundEnabled && Get("EnableSound") == "True"));
        }

        [Fact]
        public void LanguagePicksSwitchTheDictionaryAndTheSubtitles()
        {
            var (host, vm) = OpenSettings();
            using var _ = host;
            // Index 4 of the language picker is Korean and index 0 English, as the asserts show. A
            // pick must reach App.Language, the stored setting and the Settings title.
            Do(host, "pick", "picker: ", "4");
            Assert.True(host.WaitFor(() => App.Language == "KO" && Get("Language") == "KO" && vm.Title == "설정"));
            // A tab opened after the switch shows its title in Korean too, both on its view model
            // and on screen.
            Do(host, "tap", "tab clock");
            Assert.True(host.WaitFor(() => App.ActiveChildVM is RecentTitlesViewModel r && r.Title == "최근 본 작품"));
            Assert.Contains("최근 본 작품", host.Text());
            Do(host, "tap", "tab settings_cog");
            Do(host, "pick", "picker: ", "0");
            Assert.True(host.WaitFor(() => App.Language == "EN" && Get("Language") == "EN"));
            Do(host, "tap", "tab persons");
            Assert.True(host.WaitFor(() => App.ActiveChildVM is ActorsViewModel a && a.Title == "Actors"));

            Do(host, "tap", "tab settings_cog");
            // The index for French is read from the list rather than fixed. The subtitle picker is
            // the last picker on screen, hence last: true.
            var french = host.Loop.Invoke(() => vm.Languages.IndexOf(vm.Languages.First(l => l.LanguageName == "French")));
            Do(host, "pick", "picker: ", french.ToString(), true);
            Assert.True(host.WaitFor(() => App.SubtitleLanguage == "fr" && Get("SubLanguage") == "fr" && vm.SelectedSubtitleLanguage.LanguageName == "French"));
        }

        [Fact]
        public void AnEndpointOfTheUsersOwnBecomesTheSourceAndTitlesReload()
        {
            var (host, vm) = OpenSettings();
            using var _ = host;
            Do(host, "tap", "tab persons");
            Assert.True(host.WaitFor(() => App.ActiveChildVM is ActorsViewModel a && a.Actors.Count > 0));
            Do(host, "tap", "tab settings_cog");
            // Genres is stored as an empty list so the later check can see a change of source
            // clear it.
            Run(host, () => BlobCache.Secure.SaveSetting("Genres", "[]").Wait());
            Do(host, "tap", "(AddEndpointUrl)");
            // Every domain resolves to the test server, so saving this row makes it the source:
            // the stored Url and App.SwipeBaseUrl both become Lookup, and the screen marks the
            // selected row with " *".
            Do(host, "type", "entry:", "Hulu.com");
            Do(host, "tap", "(SaveEndpointEdit)");
            Assert.True(host.WaitFor(() => Get("Url") == Lookup && App.SwipeBaseUrl == Lookup));
            Assert.Contains("<Hulu.com> *", host.Text());
            // A newly saved row takes the selection, and tapping an older row takes it back.
            Do(host, "tap", "(AddEndpointUrl)");
            Do(host, "type", "entry:", "netflix.com");
            Do(host, "tap", "(SaveEndpointEdit)");
            Assert.Contains("<netflix.com> *", host.Text());
            Do(host, "tap", "<Hulu.com>");
            Assert.Contains("<Hulu.com> *", host.Text());
            // The last delete button belongs to netflix.com, the row added last.
            Do(host, "tap", "(DeleteEndpointUrl)", last: true);
            // A second add while a blank row exists makes no second blank row. Only Hulu.com and
            // one empty row remain, one empty entry is on screen, and the stored list keeps
            // Hulu.com selected.
            Do(host, "tap", "(AddEndpointUrl)");
            Do(host, "tap", "(AddEndpointUrl)");
            Assert.Equal(new[] { "Hulu.com", "" }, host.Loop.Invoke(() => vm.Urls.Where(u => !u.IsDefault).Select(u => u.Data).ToArray()));
            Assert.Single(Regex.Matches(host.Text(), @"entry: .*\(Endpoint URL\)"));
            Assert.Contains("\"Data\":\"Hulu.com\",\"IsSelected\":true", Get("Urls"));

            var first = host.Loop.Invoke(() => App.CurrentMovies[0]);
            // Leaving for the videos tab uses up the titles flag, keeps the actors flag, clears
            // the cached genres and reloads 50 titles without the first one shown before.
            Do(host, "tap", "tab videos");
            Assert.True(host.WaitFor(() => !App.RefreshTitlesList && App.RefreshActorsList && Get("Genres") == null));
            Assert.True(host.WaitFor(() => App.ActiveChildVM is TitlesViewModel t && t.Movies.Count(m => !m.IsAd) == 50 && !t.Movies.Contains(first)));
            // The actors flag is only used up when the actors tab is opened.
            Do(host, "tap", "tab persons");
            Assert.True(host.WaitFor(() => !App.RefreshActorsList && App.ActiveChildVM is ActorsViewModel a && a.Actors.Count > 0));
        }

        [Fact]
        public void LeavingWithNoEndpointOfTheUsersOwnFallsBackToTheBuiltInCatalogue()
        {
            var (host, vm) = OpenSettings();
            using var _ = host;
            // Only the text after the add button holds endpoint rows, and none of them carries the
            // " *" mark.
            Assert.DoesNotContain(" *", host.Text().Split("(AddEndpointUrl)")[1]);
            Do(host, "tap", "tab videos");
            Assert.True(host.WaitFor(() => App.ActiveChildVM is TitlesViewModel));
            // With no own endpoint selected, the source stays the built-in catalogue address and
            // no titles refresh is asked for.
            Assert.Equal("http://default-catalog.example", host.Loop.Invoke(() => App.SwipeBaseUrl));
            Assert.False(App.RefreshTitlesList);
            // The built-in address names no port, so HTTP uses 80. Its titles can only come from
            // the test server when that server listens there, so the category tap is checked only
            // then.
            if (AppRun.Port == "80")
            {
                Do(host, "tap", "<western>");
                Assert.True(host.WaitFor(() => ((TitlesViewModel)App.ActiveChildVM).CurrentCategory == "western" && ((TitlesViewModel)App.ActiveChildVM).Movies.Count > 0));
            }
        }

        [Fact]
        public void EndpointRowsFollowTheirRules()
        {
            var (host, vm) = OpenSettings();
            using var _ = host;
            // The built-in first row can neither enter edit mode nor be selected.
            var first = host.Loop.Invoke(() => vm.Urls[0]);
            Run(host, () => vm.InitiateEndpointEditCommand.Execute(first));
            Run(host, () => vm.SelectPrimarySourceEndpointCommand.Execute(first));
            Assert.False(first.IsInEditMode || first.IsSelected);

            // Adding hulu.com and then netflix.com leaves netflix.com selected. Deleting the row
            // with the first delete button, hulu.com, keeps that selection.
            foreach (var domain in new[] { "hulu.com", "netflix.com" })
            {
                Do(host, "tap", "(AddEndpointUrl)");
                Do(host, "type", "entry:", domain);
                Do(host, "tap", "(SaveEndpointEdit)");
            }
            Do(host, "tap", "(DeleteEndpointUrl)");
            Assert.Equal("netflix.com", host.Loop.Invoke(() => vm.SelectedUrl?.Data));
            Assert.Equal(Lookup, App.SwipeBaseUrl);

            // After one more add, own holds netflix.com and the blank row. Starting an edit on one
            // row leaves the other not editable.
            Run(host, () => vm.AddEndpointUrlCommand.Execute());
            var own = host.Loop.Invoke(() => vm.Urls.Where(u => !u.IsDefault).ToList());
            Run(host, () => vm.InitiateEndpointEditCommand.Execute(own[0]));
            Assert.True(own[0].CanEdit && !own[1].CanEdit);
            // hulu.com becomes the source this visit starts from.
            Run(host, () => { own[1].Data = "hulu.com"; vm.SaveEndpointEditCommand.Execute(own[1]); });
            Do(host, "tap", "tab clock");
            Do(host, "tap", "tab settings_cog");
            // Renaming the selected row to nowhere.example keeps it selected, but the stored Url
            // is removed and SwipeBaseUrl becomes null.
            Run(host, () => { own[0].Data = "nowhere.example"; vm.SaveEndpointEditCommand.Execute(own[0]); });
            Assert.True(host.WaitFor(() => own[0].IsSelected && Get("Url") == null && App.SwipeBaseUrl == null));

            // Deleting the selected row moves the selection to the remaining own row, hulu.com,
            // and the source returns to Lookup.
            Run(host, () => vm.DeleteEndpointCommand.Execute(own[0]));
            Assert.True(host.WaitFor(() => !vm.Urls.Contains(own[0]) && own[1].IsSelected && vm.SelectedUrl == own[1]));
            Assert.Equal(Lookup, App.SwipeBaseUrl);
            // The visit ends on hulu.com, the source it started from, so leaving asks for no
            // refresh of titles or actors.
            Do(host, "tap", "tab clock");
            Assert.False(App.RefreshTitlesList || App.RefreshActorsList);
            Do(host, "tap", "tab settings_cog");
            // Deleting every row, last first, still leaves the built-in row, and the source falls
            // back to the built-in catalogue.
            Run(host, () => { foreach (var u in vm.Urls.Reverse().ToList()) vm.DeleteEndpointCommand.Execute(u); });
            Assert.Single(host.Loop.Invoke(() => vm.Urls.ToList()));
            Assert.Equal("http://default-catalog.example", App.SwipeBaseUrl);
        }

        // My Account's refresh, the only tap on the Settings screen whose command is a lambda.
        private const string Refresh = "(tap)";

        [Fact]
        public void AccountControlsFollowTheServersAccount()
        {
            var (host, vm) = OpenSettings();
            using var _ = host;
            // The server account is shared by every test, so its subscription days are set to 0
            // before use.
            Post("/test/accounts/viewer@lorrorix.test/days", "{\"days\":0}");
            Do(host, "tap", "<Login>");
            LogIn(host, "viewer@lorrorix.test", "viewer-pass");
            Assert.True(host.WaitFor(() => host.ShownPage() is MainPage && App.IsLoggedIn && Get("Token") == App.Token));
            vm = Settings(host);
            // Logging in does not update the account panel. It still says not logged in until the
            // refresh tap fetches the account.
            Assert.Contains("You are not logged in", host.Text());
            Do(host, "tap", Refresh);
            Assert.True(host.WaitFor(() => vm.IsLoggedIn && vm.AccInfo?.Email == "viewer@lorrorix.test"));
            // The account line shows the email, the subscription days (0 here) and the Logout
            // button's element number.
            Assert.Matches(@"viewer@lorrorix\.test\s+0\s+\[\d+\] <Logout>", host.Text());

            Do(host, "tap", "<Logout>");
            // Logout clears the token and account in memory and in the store, and removes the
            // stored sound setting with them.
            Assert.True(host.WaitFor(() => !vm.IsLoggedIn && App.Token == null && App.Account == null && Get("Token") == null && Get("EnableSound") == null));
            Assert.Contains("You are not logged in", host.Text());
            // A refresh while logged out leaves no account info.
            Do(host, "tap", Refresh);
            Assert.True(host.WaitFor(() => !vm.IsLoggedIn && vm.AccInfo == null));
        }

        [Fact]
        public void APinNeedsALoginAndSubscriptionDays()
        {
            var (host, vm) = OpenSettings();
            using var _ = host;
            string Pin() => host.Loop.Invoke(() => BlobCache.Secure.Fetch<string>("AppPin").Result);
            // A PIN saved while logged out sends the user to the login page and stores nothing.
            Do(host, "type", "entry:", "1234");
            Do(host, "tap", "<Save>");
            Assert.True(host.WaitFor(() => host.ShownPage() is LoginPage));
            Assert.Null(Pin());

            Post("/test/accounts/viewer@lorrorix.test/days", "{\"days\":0}");
            LogIn(host, "viewer@lorrorix.test", "viewer-pass");
            Assert.True(host.WaitFor(() => host.ShownPage() is MainPage && App.IsLoggedIn));
            vm = Settings(host);
            // With 0 subscription days, saving shows the membership prompt instead of storing the
            // PIN.
            Do(host, "type", "entry:", "1234");
            Do(host, "tap", "<Save>");
            Assert.Contains("You should subscribe to Membership", host.Text());
            Assert.Null(Pin());
            var opened = new List<Uri>();
            // Recording opened URIs shows that Subscribe opens the server's subscribe page exactly
            // once.
            host.Platform.UriOpened += opened.Add;
            Do(host, "tap", "<Subscribe>");
            Assert.Equal(new Uri(AppRun.Server + "/subscribe"), Assert.Single(opened));
            Do(host, "tap", "<I'll do it later>");
            Assert.DoesNotContain("<Subscribe>", host.Text());

            // With 30 days on the server, a refresh updates App.Account, and the same PIN can then
            // be saved.
            Post("/test/accounts/viewer@lorrorix.test/days", "{\"days\":30}");
            try
            {
                Do(host, "tap", Refresh);
                Assert.True(host.WaitFor(() => App.Account.SubExpiryDays == 30));
                Do(host, "tap", "<Save>");
                Assert.True(host.WaitFor(() => vm.IsPinSet && Pin() == "1234"));
                Assert.DoesNotContain("<Subscribe>", host.Text());
                var removed = new List<string>();
                // Removing the PIN publishes SetPinValueEvent once, with an empty string.
                host.Loop.Invoke(() => App.Instance.Container.Resolve<IEventAggregator>().GetEvent<SetPinValueEvent>().Subscribe(removed.Add));
                Do(host, "tap", "<Remove>");
                Assert.True(host.WaitFor(() => !vm.IsPinSet && Pin() == null && removed.SequenceEqual(new[] { "" })));
            }
            finally
            {
                // The days go back to 0 even when the test fails, because other tests expect the
                // shared account to have none.
                Post("/test/accounts/viewer@lorrorix.test/days", "{\"days\":0}");
            }
        }

        [Fact]
        public void ResetKeepsTokenAndAccountAndRestoresTheDefaults()
        {
            var (host, vm) = OpenSettings();
            using var _ = host;
            Do(host, "tap", "<Login>");
            LogIn(host, "viewer@lorrorix.test", "viewer-pass");
            Assert.True(host.WaitFor(() => App.IsLoggedIn));
            var token = App.Token;
            vm = Settings(host);
            // Sound off and Korean give two changed settings for the reset to undo. The reset
            // button is then labelled in Korean.
            Do(host, "tap", "Enable Sound");
            Do(host, "pick", "picker: ", "4");
            Assert.True(host.WaitFor(() => Get("Language") == "KO" && Get("EnableSound") == "False"));
            Do(host, "tap", "<초기화>");
            Assert.True(host.WaitFor(() => Get("EnableSound") == "True" && vm.IsSoundEnabled && Get("Language") == "EN" && App.Language == "EN"));
            // Reset keeps the stored token and account, restores the English Settings resource and
            // stores the test server as ApiUrl.
            Assert.Equal(token, Get("Token"));
            Assert.Equal("viewer@lorrorix.test", host.Loop.Invoke(() => BlobCache.Secure.Fetch<UserProfileModel>("Account").Result.Email));
            Assert.Equal("Settings", Application.Current.Resources["Settings"]);
            Assert.Equal(AppRun.Server, Get("ApiUrl"));
        }

        [Fact]
        public void TheLoginPageSignsInOrSaysWhy()
        {
            var (host, vm) = OpenSettings();
            using var _ = host;
            Do(host, "tap", "<Login>");
            // An empty password keeps the login page and shows no toast. Only the wrong password
            // raises one, so exactly one toast is expected.
            LogIn(host, "viewer@lorrorix.test", "");
            LogIn(host, "viewer@lorrorix.test", "wrong");
            Assert.True(host.WaitFor(() => AppHost.Toasts.Shown.SequenceEqual(new[] { "Authentication failed!" })));
            Assert.IsType<LoginPage>(host.ShownPage());
            Assert.False(App.IsLoggedIn);

            var messages = new List<string>();
            LogIn(host, "admin@lorrorix.test", "admin-pass");
            // An admin login shows MainPage, stores the account and connects the hub connection.
            Assert.True(host.WaitFor(() => host.ShownPage() is MainPage && App.Account?.IsAdmin == true && App.Connection?.State == Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected));
            Assert.Equal("admin@lorrorix.test", host.Loop.Invoke(() => BlobCache.Secure.Fetch<UserProfileModel>("Account").Result.Email));
            host.Loop.Invoke(() => App.Instance.Container.Resolve<IEventAggregator>().GetEvent<ReceivedMessageEvent>().Subscribe(m => messages.Add(m.Message)));
            // The test server sends ReceiveMessage over the hub, and the app republishes it as
            // ReceivedMessageEvent with the same text.
            Post("/test/hub/send", "{\"method\":\"ReceiveMessage\",\"args\":[{\"Message\":\"hello\"}]}");
            Assert.True(host.WaitFor(() => messages.SequenceEqual(new[] { "hello" })));
            // The hub connection is stopped so it does not outlive this test's host.
            host.Loop.Invoke(() => App.Connection.StopAsync().Wait());
        }

        [Fact]
        public void ConnectivityIsHeardWhileAwakeAndSleepIsNoted()
        {
            using var host = AppRun.Start();
            Assert.True(host.WaitFor(() => App.ActiveChildVM is TitlesViewModel));
            var heard = new List<bool>();
            host.Loop.Invoke(() => App.Instance.Container.Resolve<IEventAggregator>().GetEvent<ConnectionChangedEvent>().Subscribe(heard.Add));
            try
            {
                Assert.Null(Commands.Execute(host, "net off"));
                Assert.True(host.WaitFor(() => heard.SequenceEqual(new[] { false })));
                // Opening the login page lets the sleep be seen returning to MainPage.
                host.Loop.Invoke(() => App.Instance.Container.Resolve<IEventAggregator>().GetEvent<InitiateLoginEvent>().Publish());
                Assert.True(host.WaitFor(() => host.ShownPage() is LoginPage));
                // With a media player set, sleeping brings MainPage back and stores SleepDateTime
                // as a time within the last minute.
                Player.SetValue(null, host.Loop.Invoke(() => new LibVLCSharp.Shared.MediaPlayer(App.Vlc)));
                Assert.Null(Commands.Execute(host, "sleep"));
                Assert.True(host.WaitFor(() => host.ShownPage() is MainPage));
                Assert.True(host.WaitFor(() => Application.Current.Properties.TryGetValue("SleepDateTime", out var d) && DateTime.Parse((string)d) > DateTime.Now.AddMinutes(-1)));
                // Coming back online while asleep is not heard. After resume, going offline is
                // heard again.
                Assert.Null(Commands.Execute(host, "net on"));
                host.Settle();
                Assert.Single(heard);
                Assert.Null(Commands.Execute(host, "resume"));
                Assert.Null(Commands.Execute(host, "net off"));
                Assert.True(host.WaitFor(() => heard.SequenceEqual(new[] { false, false })));
            }
            finally
            {
                // The player and the network are restored even on failure, since both outlast the
                // test.
                Player.SetValue(null, null);
                Commands.Execute(host, "net on");
            }
        }
    }
}
