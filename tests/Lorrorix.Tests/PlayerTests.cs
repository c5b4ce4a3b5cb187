/*
 * End-to-end player tests that start the whole app through AppRun.Start, wait on conditions with
 * host.WaitFor, and run view-model commands on host.Loop so they happen on the app's own loop. The
 * helpers form a path: Start waits for the title list, Detail opens a title's detail page, Play
 * starts streaming or a trailer and returns the player view model, and Do acts on the screen text
 * the way a user would. Static state such as App.ActiveChildVM, the toast list and the secure
 * cache outlives a host, so Start and Dispose clear the child view model. Start also sets
 * OPENSUBTITLES_URL before the app starts, choosing the stub subtitles server or an address the
 * subtitle tests expect to fail.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Akavache;
using LibVLCSharp.Shared;
using Lorrorix.Host;
using Lorrorix.Models;
using Lorrorix.ViewModels;
using Lorrorix.Views;
using RennoTra.Common.Extensions;
using Xamarin.Essentials;
using Xunit;

namespace Lorrorix.Tests
{
    public class PlayerTests : IDisposable
    {
        // The next start must not find this app's child view model.
        public void Dispose() => App.ActiveChildVM = null;

        /// <summary>
        /// Climbs out of the build output folder to the stub servers' copy of the English sample
        /// subtitle, which downloaded subtitle files are compared against.
        /// </summary>
        private static readonly string Srt = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Servers/data/media/sample-en.srt");

        private static AppHost Start(bool openSubtitles = true, string category = null)
        {
            App.ActiveChildVM = null;
            // With openSubtitles false the variable points at local port 9 instead of the stub
            // server, and the tests that pass false expect no subtitle from that server.
            Environment.SetEnvironmentVariable("OPENSUBTITLES_URL", openSubtitles ? AppRun.Server + "/opensubtitles" : "http://127.0.0.1:9");
            var host = AppRun.Start();
            // Ready means the titles view model is active, has at least one movie and is no longer
            // loading; Detail and the category switch both rely on that list.
            Assert.True(host.WaitFor(() => App.ActiveChildVM is TitlesViewModel vm && vm.Movies.Count > 0 && !vm.IsLoading));
            if (category != null)
            {
                // After the category switch, t071 being listed is the sign that the new list has
                // arrived; the category tests play that title.
                host.Loop.Invoke(() => ((TitlesViewModel)App.ActiveChildVM).SelectCategoryCommand.Execute(category));
                Assert.True(host.WaitFor(() => ((TitlesViewModel)App.ActiveChildVM).Movies.Any(m => m.Id == "t071")));
            }
            return host;
        }

        private static TitleDetailPageViewModel Detail(AppHost host, string id)
        {
            MovieDataModel movie = null;
            // The search is repeated inside WaitFor and the assignment keeps the match; it uses
            // whichever list is active, so the same helper works from the recent titles tab.
            Assert.True(host.WaitFor(() => (movie = (App.ActiveChildVM is RecentTitlesViewModel r ? r.Movies : ((TitlesViewModel)App.ActiveChildVM).Movies).FirstOrDefault(m => m.Id == id)) != null));
            host.Loop.Invoke(() =>
            {
                if (App.ActiveChildVM is RecentTitlesViewModel recent) recent.GoToTitleDetailCommand.Execute(movie);
                else ((TitlesViewModel)App.ActiveChildVM).GoToTitleDetailCommand.Execute(movie);
            });
            TitleDetailPageViewModel vm = null;
            // The page counts as ready only when the shown page's binding context is a detail view
            // model whose selected title has its Detail loaded; the stream URLs come from that
            // Detail.
            Assert.True(host.WaitFor(() => (vm = host.ShownPage()?.BindingContext as TitleDetailPageViewModel)?.SelectedTitle?.Detail != null));
            return vm;
        }

        private static PlayerPageViewModel Play(AppHost host, TitleDetailPageViewModel detail, bool trailer = false)
        {
            // The command runs on the app loop; the wait then holds until the player page is shown
            // and its view model has created a MediaPlayer.
            host.Loop.Invoke(() => (trailer ? detail.StartPlayingTrailerCommand : detail.StartStreamingCommand).Execute());
            PlayerPageViewModel vm = null;
            Assert.True(host.WaitFor(() => (vm = host.ShownPage()?.BindingContext as PlayerPageViewModel)?.MediaPlayer != null));
            return vm;
        }

        /// <summary>The player's time once it has moved off zero.</summary>
        private static long FirstTime(AppHost host, PlayerPageViewModel vm)
        {
            // Time stays at zero until playback really starts, so the first non-zero value is the
            // start position.
            Assert.True(host.WaitFor(() => vm.MediaPlayer.Time > 0));
            return vm.MediaPlayer.Time;
        }

        /// <summary>Acts on the first numbered element of the screen whose line holds the text, as a user does.</summary>
        private static void Do(AppHost host, string verb, string text, string arg = "")
        {
            // The element's number is read from the first [..] on the matching line: for "[3]
            // <BtnExit>" the split gives "3" and the command becomes "tap 3", with TrimEnd
            // dropping the trailing space when there is no argument. A null result from
            // Commands.Execute means the command was accepted, and Settle runs before the caller's
            // next check.
            Assert.True(host.WaitFor(() => host.Text().Contains(text)));
            var line = host.Text().Split('\n').First(l => l.Contains(text));
            Assert.Null(Commands.Execute(host, $"{verb} {line.Split('[', ']')[1]} {arg}".TrimEnd()));
            host.Settle();
        }

        /// <summary>Pauses the short sample as a user does, once it plays, so that it does not end under the test.</summary>
        private static void Pause(AppHost host, PlayerPageViewModel vm)
        {
            FirstTime(host, vm);
            // Waiting for the first time makes sure the tap pauses running playback rather than
            // racing its start.
            Do(host, "tap", "<PlayPauseButton>");
            Assert.True(host.WaitFor(() => vm.MediaPlayer.State == VLCState.Paused));
        }

        /// <summary>
        /// Reads the stored recent titles on the app loop and blocks for the result, so the test
        /// sees what the app itself saved.
        /// </summary>
        private static MovieDataModel[] Recents(AppHost host) =>
            host.Loop.Invoke(() => BlobCache.Secure.GetList<MovieDataModel>("Recent Titles")).GetAwaiter().GetResult().ToArray();

        /// <summary>
        /// Takes a snapshot under the list's own lock, so the tests can search the toasts while
        /// more may be added.
        /// </summary>
        private static string[] Toasts() { lock (AppHost.Toasts.Shown) return AppHost.Toasts.Shown.ToArray(); }

        private static bool Shown(string toast) => Toasts().Contains(toast);

        private static void AssertLeft(AppHost host, PlayerPageViewModel vm)
        {
            // Leaving playback must return to the detail page, clear the app-wide player, stop the
            // old player, and put the device back to portrait and out of full screen.
            Assert.True(host.WaitFor(() => host.ShownPage() is TitleDetailPage && App.MediaPlayer == null));
            Assert.True(host.WaitFor(() => vm.MediaPlayer.State == VLCState.Stopped && !vm.IsPlaying));
            Assert.Equal(Common.RotationType.Portrait, AppHost.Device.Rotation);
            Assert.False(AppHost.Device.IsFullScreen);
        }

        [Fact]
        public void StreamingPlaysTheTitlesMediaFromOneSecondIn()
        {
            using var host = Start();
            var vm = Play(host, Detail(host, "t032"));

            // Streaming uses the catalogue's sample media for t032, and the player's media must
            // carry that same URL.
            Assert.Equal($"{AppRun.Catalogue}/media/sample.mp4", vm.MovieUrl);
            Assert.Equal(vm.MovieUrl, vm.MediaPlayer.Media.Mrl);
            Assert.Same(vm.MediaPlayer, App.MediaPlayer);
            var first = FirstTime(host, vm);
            // Playback starts about one second in, so the first time seen must lie between 900 and
            // 3000 ms; the next wait checks that it keeps running for another second.
            Assert.InRange(first, 900, 3000);
            Assert.True(host.WaitFor(() => vm.MediaPlayer.Time > first + 1000 && vm.MediaPlayer.IsPlaying));
            Assert.False(vm.MediaPlayer.Mute);
            Assert.Equal(Common.RotationType.Landscape, AppHost.Device.Rotation);
            Assert.True(AppHost.Device.IsFullScreen);
            // The on-screen clock must show a time under ten seconds.
            Assert.Matches(@"0:00:0\d", host.Text());
        }

        [Fact]
        public void ProgressGoesToRecentTitlesAndReplayResumesThere()
        {
            using var host = Start();
            var vm = Play(host, Detail(host, "t032"));
            FirstTime(host, vm);
            // Progress is saved while playing, so the first recent title must gain a played
            // duration within 8000 ms.
            Assert.True(host.WaitFor(() => Recents(host).FirstOrDefault()?.PlayedDuration > 0, 8000));
            Do(host, "tap", "<BtnExit>");
            AssertLeft(host, vm);
            var saved = Recents(host)[0];
            Assert.Equal("t032", saved.Id);
            // The saved record holds the title, a total duration of 12000 ms, the URL it played
            // from, the endpoint and a creation time from this run.
            Assert.Equal(12000, saved.TotalPlayDuration);
            Assert.Equal(vm.MovieUrl, saved.PlayedByUrl);
            Assert.Equal(App.SwipeBaseUrl, saved.Endpoint);
            Assert.True(saved.IsRecent && DateTime.Now - saved.RecentCreatedOn < TimeSpan.FromSeconds(10));
            // Back returns to the list, and the clock tab opens recent titles, where t032 must
            // show its progress.
            host.Back();
            Do(host, "tap", "tab clock");
            Assert.True(host.WaitFor(() => App.ActiveChildVM is RecentTitlesViewModel r && r.Movies.Any(m => m.Id == "t032" && m.HasPlayProgress)));
            Assert.Contains("progress", host.Text());

            vm = Play(host, Detail(host, "t032"));
            // Replay resumes at the saved point: the first time may be up to 200 ms before it or
            // 2000 ms after it.
            Assert.InRange(FirstTime(host, vm), saved.PlayedDuration - 200, saved.PlayedDuration + 2000);
        }

        [Fact]
        public void SubtitleFromTheCatalogueLinkIsSavedAddedAndSeekable()
        {
            using var host = Start(openSubtitles: false);
            var vm = Play(host, Detail(host, "t032"));

            // With the subtitles server off, the subtitle comes from the catalogue link; it is
            // saved in the app data folder with the same content as the stub file, added as a
            // track and announced by toast.
            Assert.True(host.WaitFor(() => vm.DidSubLoaded && vm.MediaPlayer.SpuCount > 0));
            Assert.Equal(File.ReadAllText(Srt), File.ReadAllText(Path.Combine(FileSystem.AppDataDirectory, "sample-en.srt")));
            Assert.True(Shown("Subtitle is loaded"));
            Assert.True(host.WaitFor(() => host.Text().Contains("<BtnSubSeekForward>") && host.Text().Contains("<BtnSubSeekBackward>")));
            Do(host, "tap", "<BtnSubSeekForward>");
            Assert.True(Shown("CC: -0.50sec"));
            // SpuDelay is in microseconds, so one forward tap gives 500000, half a second, while
            // the toast shows it with the opposite sign as -0.50sec.
            Assert.Equal(500000, vm.MediaPlayer.SpuDelay);
        }

        [Fact]
        public void SubtitlesAreLookedUpLocallyThenInTheCatalogueThenOnOpenSubtitles()
        {
            // A file already in the folder wins over the catalogue's link (which would overwrite it).
            using (var host = Start(openSubtitles: false))
            {
                // A file placed under the same name before playing must be used as is, so its own
                // text is still there after the subtitle loads.
                var local = Path.Combine(FileSystem.AppDataDirectory, "sample-en.srt");
                File.WriteAllText(local, "1\n00:00:01,000 --> 00:00:05,000\nmine\n");
                var vm = Play(host, Detail(host, "t032"));
                Assert.True(host.WaitFor(() => vm.DidSubLoaded));
                Assert.Contains("mine", File.ReadAllText(local));
            }

            // A title with no catalogue link and no subtitles server: nothing.
            using (var host = Start(openSubtitles: false, category: "western"))
            {
                // Only the failure toast appears, and the subtitle is not marked as loaded.
                var vm = Play(host, Detail(host, "t071"));
                Assert.True(host.WaitFor(() => Shown("Subtitle does not exist")));
                Assert.False(vm.DidSubLoaded);
            }

            // The same title finds it on the subtitles server by the title's hash.
            using (var host = Start(category: "western"))
            {
                // With the stub subtitles server in place, the file it returns matches the sample
                // and no failure toast is shown.
                var vm = Play(host, Detail(host, "t071"));
                Assert.True(host.WaitFor(() => vm.DidSubLoaded && vm.MediaPlayer.SpuCount > 0));
                Assert.Equal(File.ReadAllText(Srt), File.ReadAllText(Path.Combine(FileSystem.AppDataDirectory, "sample-en.srt")));
                Assert.False(Shown("Subtitle does not exist"));
            }
        }

        [Fact]
        public void TracksOverlayListsTheAddedSubtitleAndATapPicksTheTrack()
        {
            using var host = Start(openSubtitles: false);
            var vm = Play(host, Detail(host, "t032"));
            Assert.True(host.WaitFor(() => vm.DidSubLoaded && vm.MediaPlayer.SpuCount > 0));
            Pause(host, vm);
            // The selected subtitle track is read on the app loop before the overlay opens, so it
            // can be picked again later; the Subtitles heading must be absent while the overlay is
            // closed.
            var subtitle = host.Loop.Invoke(() => vm.MediaPlayer.Spu);
            Assert.NotEqual(-1, subtitle);
            Assert.DoesNotContain("Subtitles", host.Text());

            Do(host, "tap", "<TracksButton>");
            // The number of the Subtitles list's row whose track has the name; a selected row shows the mark first.
            string Row(string name) => Regex.Match(host.Text().Split("Subtitles\n")[1], $@"\[(\d+)\] -\s+(\[\d+\] <•>\s+)?{name}\n").Groups[1].Value;
            // The overlay first lists two rows, Disable and the added track, with the mark on the
            // track row.
            Assert.True(host.WaitFor(() => Regex.IsMatch(host.Text(), @"Subtitles\s+list: 2 rows\s+\[\d+\] -\s+Disable\s+\[\d+\] -\s+\[\d+\] <•>")));
            Assert.Null(Commands.Execute(host, $"tap {Row("Disable")}"));
            // Tapping Disable sets Spu to -1 and moves the mark onto the Disable row.
            Assert.True(host.WaitFor(() => vm.MediaPlayer.Spu == -1));
            Assert.Matches(@"Subtitles\s+list: 2 rows\s+\[\d+\] -\s+\[\d+\] <•>\s+Disable", host.Text());
            // The track's name is taken from the row that now has no mark, where the name sits on
            // the line after "[n] -"; tapping that row must select the original track again.
            var track = Regex.Match(host.Text().Split("Subtitles\n")[1], @"\[\d+\] -\n\s+([^\[\s].*)\n").Groups[1].Value;
            Assert.Null(Commands.Execute(host, $"tap {Row(track)}"));
            Assert.True(host.WaitFor(() => vm.MediaPlayer.Spu == subtitle));

            // A second tap on the tracks button closes the overlay.
            Do(host, "tap", "<TracksButton>");
            Assert.DoesNotContain("Subtitles", host.Text());
        }

        [Fact]
        public void SeekAndRewindButtonsAndTheSeekBarMoveTheTime()
        {
            using var host = Start();
            var vm = Play(host, Detail(host, "t032"));
            // Pausing first keeps the time still, so each jump can be measured against the start.
            Pause(host, vm);
            var start = host.Loop.Invoke(() => vm.MediaPlayer.Time);
            Do(host, "tap", "<SeekButton>");
            // The seek button moves 5000 ms ahead, within 500 ms, and the screen shows the new
            // time; rewind then brings it back to the start.
            Assert.True(host.WaitFor(() => Math.Abs(vm.MediaPlayer.Time - start - 5000) < 500));
            Assert.Contains(TimeSpan.FromMilliseconds(start + 5000).ToString(@"h\:mm\:ss"), host.Text());
            Do(host, "tap", "<RewindButton>");
            Assert.True(host.WaitFor(() => Math.Abs(vm.MediaPlayer.Time - start) < 500));

            // Sliding to 0.5 of the 0 to 1 range gives 6000 ms, half of the 12000 ms total, and
            // the screen shows 0:00:06 twice ahead of the slider.
            Do(host, "slide", "slider:", "0.5");
            Assert.True(host.WaitFor(() => Math.Abs(vm.MediaPlayer.Time - 6000) < 500));
            Assert.Matches(@"0:00:06\s+0:00:06\s+\[\d+\] slider: 0\.5 of 0 to 1", host.Text());
        }

        [Fact]
        public void SubtitleDelayMovesByHalfSecondSteps()
        {
            using var host = Start();
            var vm = Play(host, Detail(host, "t032"));
            Assert.True(host.WaitFor(() => host.Text().Contains("<BtnSubSeekForward>")));
            // Taps forward twice, then backward three times; the toasts trace the delay as -0.50,
            // -1.00, -0.50, -0 and 0.50, which leaves SpuDelay at -500000 microseconds.
            foreach (var button in new[] { "Forward", "Forward", "Backward", "Backward", "Backward" })
                Do(host, "tap", $"<BtnSubSeek{button}>");

            Assert.Equal(new[] { "CC: -0.50sec", "CC: -1.00sec", "CC: -0.50sec", "CC: -0sec", "CC: 0.50sec" }, Toasts().Where(t => t.StartsWith("CC:")));
            Assert.Equal(-500000, vm.MediaPlayer.SpuDelay);
        }

        [Fact]
        public void ExitButtonAndBackButtonStopPlaybackAndRestorePortrait()
        {
            using var host = Start();
            var detail = Detail(host, "t032");
            // Playback is started twice from the same detail page, left once by the exit button
            // and once by the back key, and both ways must leave the same state.
            var vm = Play(host, detail);
            FirstTime(host, vm);
            Do(host, "tap", "<BtnExit>");
            AssertLeft(host, vm);

            vm = Play(host, detail);
            FirstTime(host, vm);
            host.Back();
            AssertLeft(host, vm);
        }

        [Fact]
        public void TrailerPlaysAndPutsTheTitleFirstInRecentsWithoutProgress()
        {
            using var host = Start();
            var detail = Detail(host, "t003");
            // The trailer command is used only once the title reports that it can play one.
            Assert.True(host.WaitFor(() => detail.SelectedTitle.CanPlayTrailer));
            var vm = Play(host, detail, trailer: true);

            Assert.Equal($"{AppRun.Catalogue}/media/sample.mp4", vm.MediaPlayer.Media.Mrl);
            // The trailer is played past 5500 ms; it then heads the recent titles with no played
            // duration saved.
            Assert.True(host.WaitFor(() => vm.MediaPlayer.Time > 5500));
            var recent = Recents(host)[0];
            Assert.Equal("t003", recent.Id);
            Assert.True(recent.IsRecent);
            Assert.Equal(0, recent.PlayedDuration);
        }

        [Fact]
        public void MediaTheServerLacksEndsInTheErrorToast()
        {
            using var host = Start();
            var vm = Play(host, Detail(host, "t022"));

            // Media that the server lacks ends in the error toast and the subtitle failure toast,
            // with nothing playing, loading ended and the player page still shown.
            Assert.True(host.WaitFor(() => Shown("An error occured") && Shown("Subtitle does not exist")));
            Assert.False(vm.MediaPlayer.IsPlaying);
            Assert.False(vm.IsLoading);
            Assert.IsType<PlayerPage>(host.ShownPage());
        }

        [Fact]
        public void StreamUrlIsWasabi1ThenOrgUrlThenWasabi2AndNoneIsInvalid()
        {
            using var host = Start();
            var detail = Detail(host, "t032");
            // The first URL is kept so the others can be built from it: a blank first URL, the
            // real one as OrgUrl, and a second URL that points to missing media.
            var url = detail.SelectedTitle.Detail.WasabiUrl1;
            host.Loop.Invoke(() =>
            {
                detail.SelectedTitle.Detail.WasabiUrl1 = " ";
                detail.SelectedTitle.Detail.OrgUrl = url;
                detail.SelectedTitle.Detail.WasabiUrl2 = url.Replace("sample", "lost");
            });
            var vm = Play(host, detail);
            // The blank first URL is skipped and OrgUrl is chosen ahead of the second one.
            Assert.Equal(url, vm.MovieUrl);
            FirstTime(host, vm);
            host.Back();
            AssertLeft(host, vm);

            // With the first URL blank and the other two null, starting playback gives the invalid
            // URL toast, and the player view model creates no MediaPlayer.
            host.Loop.Invoke(() => detail.SelectedTitle.Detail.OrgUrl = detail.SelectedTitle.Detail.WasabiUrl2 = null);
            host.Loop.Invoke(() => detail.StartStreamingCommand.Execute());
            Assert.True(host.WaitFor(() => Shown("Invalid URL.")));
            Assert.Null(((PlayerPageViewModel)host.ShownPage().BindingContext).MediaPlayer);
        }

        [Fact]
        public void SoundOffSettingMutesThePlayer()
        {
            using var host = Start();
            // Written as the Settings switch writes it.
            host.Loop.Invoke(() => BlobCache.Secure.SaveSetting("EnableSound", false)).GetAwaiter().GetResult();
            // With the sound setting stored as off before playback, the new player must come up
            // muted.
            var vm = Play(host, Detail(host, "t032"));
            Assert.True(host.WaitFor(() => vm.MediaPlayer.Mute));
        }
    }
}
