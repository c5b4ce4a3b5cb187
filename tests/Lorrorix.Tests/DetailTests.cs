/*
 * End-to-end tests of the title detail page, run on a started app against the local servers. The
 * helpers read the host's text rendering, where each element is a line "[n] text". They pick a
 * number by the text of its line and send it as "tap n", "swipe n way" or "more n" through
 * Commands.Execute. State is read on the host's loop and awaited with WaitFor. Each test starts on
 * the titles page with its first 50 non-ad titles loaded. The detail's neighbours follow the
 * shared App.CurrentMovies list, which the tests index through At.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Akavache;
using Lorrorix.Host;
using Lorrorix.Models;
using Lorrorix.ViewModels;
using Lorrorix.Views;
using MarcTron.Plugin.Controls;
using Prism.Navigation;
using RennoTra.Common.Extensions;
using Xamarin.Forms;
using Xunit;

namespace Lorrorix.Tests
{
    public class DetailTests
    {
        private static AppHost StartOnTitles()
        {
            var host = AppRun.Start();
            // Ads are mixed into Movies, so only non-ads are counted; 50 of them with IsLoading
            // false mean the first page is in.
            Assert.True(host.WaitFor(() => App.ActiveChildVM is TitlesViewModel vm && vm.Movies.Count(m => !m.IsAd) == 50 && !vm.IsLoading));
            return host;
        }

        private static void Tap(AppHost host, string text, int skip = 0)
        {
            host.Settle();
            // For the line "[7] Quiet Island", the text "Quiet" gives "tap 7". Skip counts among
            // matching lines only, and First throws when none is left. A non-null answer from
            // Execute fails the test.
            var n = Regex.Matches(host.Text(), @"\[(\d+)\] ([^\n]*)").Where(m => m.Groups[2].Value.Contains(text)).Skip(skip).First().Groups[1].Value;
            Assert.Null(Commands.Execute(host, $"tap {n}"));
        }

        /// <summary>
        /// Runs on the host's loop and gives default when the shown page's context is of another
        /// type, hence the ?. in the waits that use it.
        /// </summary>
        private static T Vm<T>(AppHost host) => host.Loop.Invoke(() => host.ShownPage().BindingContext is T vm ? vm : default);

        private static TitleDetailPageViewModel Open(AppHost host, string title)
        {
            Tap(host, title);
            // The last condition reads BindableBase's non-public PropertyChanged delegate by
            // reflection and looks for a subscribed handler whose method name ends in
            // _PropertyChanged.
            Assert.True(host.WaitFor(() => host.ShownPage() is TitleDetailPage p && p.BindingContext is TitleDetailPageViewModel vm
                && vm.SelectedTitle?.Movie.Title == title && vm.SelectedTitle.HasDescriptionLoaded && !vm.SelectedTitle.IsCastLoading
                && (typeof(Prism.Mvvm.BindableBase).GetField("PropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vm) as System.Delegate)
                    .GetInvocationList().Any(d => d.Method.Name.EndsWith("_PropertyChanged")))); // swipes are followed once OnNavigatedTo is through
            return Vm<TitleDetailPageViewModel>(host);
        }

        private static string At(AppHost host, int index) => host.Loop.Invoke(() => App.CurrentMovies[index].Title);

        private static T Child<T>(AppHost host) where T : class => host.Loop.Invoke(() => App.ActiveChildVM as T);

        private static void Swipe(AppHost host, string way)
        {
            host.Settle();
            // Targets the first line reading "[n] list:", the first list on the page.
            Assert.Null(Commands.Execute(host, $"swipe {Regex.Match(host.Text(), @"\[(\d+)\] list:").Groups[1].Value} {way}"));
        }

        [Fact]
        public void DetailLoadsTheTitleFromTheCatalogue()
        {
            using var host = StartOnTitles();
            var vm = Open(host, "Quiet Island");
            var t = vm.SelectedTitle;
            Assert.Equal("Quiet Island: a romance story from USA.", t.Description);
            Assert.Equal("119 min.", t.Duration);
            Assert.Equal(9, t.AllActors.Count);
            // Actors must be the first six of the nine actors, in the same order.
            Assert.Equal(t.AllActors.Take(6).Select(a => a.PersonId), t.Actors.Select(a => a.PersonId));
            Assert.False(t.HasTrailer);
            Assert.NotNull(t.BackgroundUrl);
            Assert.True(t.EnableStreaming);
            // The stub display is 1080 pixels at density 2.75, so it is 392.73 units wide and a
            // 16:9 image is 220.91 high; the two doubles are compared exactly.
            Assert.Equal(1080 / 2.75 * 9 / 16, vm.TitleImageHeight);
            Assert.True(host.WaitFor(() => host.ShownPage().FindByName<Grid>("AdContainer").Children.Single() is MTAdView));
            Assert.Contains("Ana Reyes", host.Text());
        }

        [Fact]
        public void SwipingLoadsTheNeighbours()
        {
            using var host = StartOnTitles();
            var vm = Open(host, At(host, 0));
            Assert.True(host.WaitFor(() => vm.Titles.Count == 2 && !vm.HasPrevMovie && vm.HasNextMovie));
            // Next, next, next, prev lands on indices 1, 2, 3 and 2; by then the neighbours of
            // index 3 have been loaded, so Titles spans indices 0 to 4 in list order.
            foreach (var (way, i) in new[] { ("next", 1), ("next", 2), ("next", 3), ("prev", 2) })
            {
                Swipe(host, way);
                Assert.True(host.WaitFor(() => vm.SelectedTitle.Movie.Title == At(host, i) && vm.HasPrevMovie && vm.SelectedTitle.Detail != null));
            }
            Assert.Equal(Enumerable.Range(0, 5).Select(i => At(host, i)), vm.Titles.Select(t => t.Movie.Title));
            Assert.Contains(At(host, 2), host.Text());
        }

        [Fact]
        public void FavouriteOnTheDetailShowsOnFavorites()
        {
            using var host = StartOnTitles();
            var vm = Open(host, "Dark Harbor");
            Tap(host, "(ToggleFavorite)");
            Assert.True(host.WaitFor(() => vm.SelectedTitle.Movie.IsFavourite));
            host.Back();
            Assert.True(host.WaitFor(() => host.ShownPage() is MainPage));
            // The titles list, seen back on the main page, shows the title as a favourite.
            Assert.True(Child<TitlesViewModel>(host).Movies.Single(m => m.Title == "Dark Harbor").IsFavourite);
            Tap(host, "tab heart");
            Assert.True(host.WaitFor(() => Child<FavoritesViewModel>(host)?.Movies.Any(m => m.Title == "Dark Harbor") == true));
            vm = Open(host, "Dark Harbor");
            Tap(host, "(ToggleFavorite)");
            Assert.True(host.WaitFor(() => !vm.SelectedTitle.Movie.IsFavourite));
            // Toggling again leaves the stored Favorites list empty; a missing list counts as
            // empty.
            Assert.Empty(BlobCache.Secure.GetList<MovieFavouriteModel>("Favorites").GetAwaiter().GetResult() ?? new());
        }

        [Fact]
        public void TitleActorsAndActorTapsShowTheActorsTitles()
        {
            using var host = StartOnTitles();
            var vm = Open(host, "Quiet Island");
            var all = vm.SelectedTitle.AllActors;
            Tap(host, "View all");
            Assert.True(host.WaitFor(() => Vm<TitleActorsPageViewModel>(host)?.Actors.Count == 9));
            // Skip 6 picks the seventh "(GoToActorTitles)" line, expected to be all[6].
            // "(GoToActorTitlesPage)" lines do not match that text because of the closing
            // parenthesis.
            Tap(host, "(GoToActorTitles)", 6);
            Assert.True(host.WaitFor(() => host.ShownPage() is MainPage && Child<TitlesViewModel>(host)?.SelectedActor?.PersonId == all[6].PersonId && !Child<TitlesViewModel>(host).IsLoading));
            host.Settle();
            Assert.Contains(all[6].NameF, host.Text());
            vm = Open(host, "Quiet Island");
            // The second "(GoToActorTitlesPage)" on the detail, which shows the first six actors,
            // leads to all[1].
            Tap(host, "(GoToActorTitlesPage)", 1);
            Assert.True(host.WaitFor(() => host.ShownPage() is MainPage && Child<TitlesViewModel>(host)?.SelectedActor?.PersonId == all[1].PersonId));
        }

        [Fact]
        public void ActorTitlesPageListsPagesAndOpensTheDetail()
        {
            using var host = StartOnTitles();
            var actor = Open(host, "Quiet Island").SelectedTitle.Actors[0];
            // Opens the actor page directly through Prism navigation, with the actor as a
            // parameter; the returned task is not awaited, and the wait below covers it.
            host.App.Container.Resolve<INavigationService>().NavigateAsync("ActorDetail", new NavigationParameters { { "Actor", actor } });
            Assert.True(host.WaitFor(() => Vm<ActorTitlesPageViewModel>(host)?.Movies.Count == 50));
            var vm = Vm<ActorTitlesPageViewModel>(host);
            Assert.Equal(actor.NameF, vm.Title);
            host.Settle();
            // "more n" asks the list for its next page. The 50 titles become 56, and
            // App.CurrentMovies follows, so the actor's titles are now the shared list.
            Assert.Null(Commands.Execute(host, $"more {Regex.Match(host.Text(), @"\[(\d+)\] list:").Groups[1].Value}"));
            Assert.True(host.WaitFor(() => vm.Movies.Count == 56 && App.CurrentMovies.Count == 56));
            var first = vm.Movies[0];
            // Skip 0 takes the first "(ToggleFavorite)", that of Movies[0], which must then be the
            // only stored favourite.
            Tap(host, "(ToggleFavorite)");
            Assert.True(host.WaitFor(() => first.IsFavourite));
            Assert.Equal(first.Id, BlobCache.Secure.GetList<MovieFavouriteModel>("Favorites").GetAwaiter().GetResult().Single().Id);
            Assert.Equal(first.Id, Open(host, first.Title).SelectedTitle.Movie.Id);
        }

        [Fact]
        public void PlayAndTrailerOpenThePlayerAndComeBackAsTheyWere()
        {
            using var host = StartOnTitles();
            var vm = Open(host, "Dark Harbor");
            // Three Titles means Dark Harbor has a neighbour on each side.
            Assert.True(host.WaitFor(() => vm.Titles.Count == 3 && vm.SelectedTitle.HasTrailer && vm.SelectedTitle.CanPlayTrailer));
            // The line holding "<>" opens the player on the full detail; the trailer button opens
            // it on the movie alone, with MovieDetail null.
            Tap(host, "<>");
            Assert.True(host.WaitFor(() => Vm<PlayerPageViewModel>(host)?.MovieDetail == vm.SelectedTitle.Detail));
            Assert.True(host.WaitFor(() => App.MediaPlayer?.Time >= 1000)); // the player's start-up seek is done
            host.Back();
            // Leaving the player releases App.MediaPlayer.
            Assert.True(host.WaitFor(() => host.ShownPage() is TitleDetailPage && App.MediaPlayer == null));
            Tap(host, "(PlayTrailer)");
            Assert.True(host.WaitFor(() => Vm<PlayerPageViewModel>(host) is { } p && p.MovieDetail == null && p.Movie?.Id == vm.SelectedTitle.Movie.Id));
            host.Back();
            Assert.True(host.WaitFor(() => host.ShownPage() is TitleDetailPage && App.MediaPlayer == null));
            host.Settle();
            Assert.Equal("Dark Harbor", vm.SelectedTitle.Movie.Title);
            Assert.Equal(3, vm.Titles.Count);
            Assert.Contains("Dark Harbor: a adventure story", host.Text());
            host.Back();
            Tap(host, "tab clock");
            // Both plays leave a single entry in the recent titles.
            Assert.True(host.WaitFor(() => Child<RecentTitlesViewModel>(host)?.Movies.Count == 1));
            Open(host, "Dark Harbor");
        }

        [Fact]
        public void DescriptionIsInTheAppsLanguageThenEnglishThenTheFirst()
        {
            using var host = StartOnTitles();
            // With ES as the language, Broken Road has a Spanish text and Quiet Island falls back
            // to English. Frozen River has neither, so it falls back to its first description.
            BlobCache.Secure.SaveSetting("Language", "ES").GetAwaiter().GetResult();
            Assert.StartsWith("Broken Road: una", Open(host, "Broken Road").SelectedTitle.Description);
            host.Back();
            Assert.Equal("Quiet Island: a romance story from USA.", Open(host, "Quiet Island").SelectedTitle.Description);
            host.Back();
            Assert.Equal("Frozen River：Franceの物語。", Open(host, "Frozen River").SelectedTitle.Description);
        }

        [Fact]
        public void NeighbourFlagsFollowTheEndsOfTheList()
        {
            using var host = StartOnTitles();
            // Marks the first two titles on the titles page as favourites.
            Tap(host, "(ToggleFavorite)");
            Tap(host, "(ToggleFavorite)", 1);
            Assert.True(host.WaitFor(() => BlobCache.Secure.GetList<MovieFavouriteModel>("Favorites").GetAwaiter().GetResult()?.Count == 2));
            Tap(host, "tab heart");
            Assert.True(host.WaitFor(() => Child<FavoritesViewModel>(host)?.Movies.Count == 2));
            // On the favourites tab the shared list holds just those two, so index 1 is the last
            // title.
            var last = host.Loop.Invoke(() => App.CurrentMovies[1].Title);
            var vm = Open(host, last);
            Assert.True(host.WaitFor(() => vm.Titles.Count == 2 && vm.HasPrevMovie));
            Assert.False(vm.HasNextMovie);
            Swipe(host, "prev");
            // Going back one reaches the first title, which has a next title but no previous one,
            // and Titles keeps two entries.
            Assert.True(host.WaitFor(() => vm.SelectedTitle.Movie.Title != last && vm.HasNextMovie && !vm.HasPrevMovie));
            Assert.Equal(2, vm.Titles.Count);

            // A title missing from the shared list has no neighbours.
            host.Back();
            Assert.True(host.WaitFor(() => host.ShownPage() is MainPage));
            host.Settle();
            host.Loop.Invoke(() => App.CurrentMovies.RemoveAt(1));
            vm = Open(host, last);
            // No condition marks when neighbour loading is over, so Settle lets it finish before
            // the flags are read.
            host.Settle();
            Assert.False(vm.HasNextMovie || vm.HasPrevMovie);
            Assert.Single(vm.Titles);
        }

        [Fact]
        public void LoadMoreIsPublishedEightTitlesBeforeTheEnd()
        {
            using var host = StartOnTitles();
            var titles = Child<TitlesViewModel>(host);
            // Index 41 of 50 leaves nine titles from it to the end, so opening it loads no more;
            // Titles holds indices 40, 41 and 42.
            var vm = Open(host, At(host, 41));
            Assert.True(host.WaitFor(() => vm.Titles.Count == 3));
            host.Settle();
            Assert.Equal(50, titles.Movies.Count(m => !m.IsAd));
            // Moving to index 42 leaves eight titles, 42 to 49, which publishes load more. The
            // next page brings both the titles view and App.CurrentMovies to 69 non-ads, and the
            // detail gains index 43.
            Swipe(host, "next");
            Assert.True(host.WaitFor(() => titles.Movies.Count(m => !m.IsAd) == 69 && App.CurrentMovies.Count == 69));
            Assert.True(host.WaitFor(() => vm.Titles.Count == 4 && vm.HasNextMovie));
        }

        [Fact]
        public void MissingCastTrailerAndDurationAndALostTrailer()
        {
            using var host = StartOnTitles();
            // Red Mirror comes back without cast or trailer, so no trailer button is drawn.
            var t = Open(host, "Red Mirror").SelectedTitle;
            Assert.False(t.HasCast || t.HasTrailer);
            Assert.DoesNotContain("(PlayTrailer)", host.Text());
            host.Back();
            // A title with no duration shows "--:--".
            Assert.Equal("--:--", Open(host, "Golden Mirror").SelectedTitle.Duration);
            host.Back();
            t = Open(host, "Wild Signal").SelectedTitle;
            // Wild Signal lists a trailer that cannot be played: the tap shows an error toast and
            // clears CanPlayTrailer but not HasTrailer, and the detail page stays shown.
            Tap(host, "(PlayTrailer)");
            Assert.True(host.WaitFor(() => AppHost.Toasts.Shown.Contains("An error occured")));
            Assert.True(t.HasTrailer);
            Assert.False(t.CanPlayTrailer);
            Assert.IsType<TitleDetailPage>(host.ShownPage());
        }
    }
}
