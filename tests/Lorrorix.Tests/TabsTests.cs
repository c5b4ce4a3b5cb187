/*
 * Drives the app's tabs through its text screen: switching tabs, loading and paging titles and
 * actors, the filter popup, recent titles and favourites. Each test starts a fresh host and acts
 * on elements found by a regex over the screen text. It then checks view models fetched on the app
 * loop along with lists in the secure Akavache store. Some tests also write to that store directly
 * to set up recent titles, then read it back to confirm removals and saved favourites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using Akavache;
using Lorrorix.Controls;
using Lorrorix.Host;
using Lorrorix.Models;
using Lorrorix.ViewModels;
using Lorrorix.Views;
using Rg.Plugins.Popup.Services;
using RennoTra.Common.Extensions;
using Xunit;

namespace Lorrorix.Tests
{
    public class TabsTests
    {
        // Acts on the element whose screen line matches the pattern; "#" stands for its number.
        static void Do(AppHost h, string verb, string pattern, string arg = "")
        {
            // Group 1 is the first capture, so the pattern must have no group before "#". With "#
            // tab clock" the regex is "\[(\d+)\] tab clock", and a screen line "[3] tab clock"
            // sends "tap 3". Trim drops the trailing space when arg is empty.
            var m = Regex.Match(h.Text(), pattern.Replace("#", @"\[(\d+)\]"));
            Assert.True(m.Success, pattern);
            Assert.Null(Commands.Execute(h, $"{verb} {m.Groups[1].Value} {arg}".Trim()));
            h.Settle();
        }

        /// <summary>
        /// Gets a named view's view model through MainPage's presenter control. Tests compare it
        /// with App.ActiveChildVM, so they rely on it handing back the instance in use.
        /// </summary>
        static T Vm<T>(AppHost h, string view) where T : ChildBaseViewModel =>
            h.Loop.Invoke(() => (T)((ChildPageControl)((MainPage)App.CurrentPage).FindByName("presenter")).InitiateView(view).ViewModel);

        static MainPageViewModel Main(AppHost h) => h.Loop.Invoke(() => (MainPageViewModel)App.CurrentPage.BindingContext);

        static List<MovieDataModel> Titles(AppHost h) => h.Loop.Invoke(() => Vm<TitlesViewModel>(h, "TitlesView").Movies.Where(m => !m.IsAd).ToList());

        static AppHost Start()
        {
            // The static is cleared first so the wait cannot pass on a view model left by an
            // earlier test. 58 items are the first page: 50 titles and 8 ads.
            App.ActiveChildVM = null;
            var h = AppRun.Start();
            Assert.True(h.WaitFor(() => App.ActiveChildVM is TitlesViewModel vm && vm.Movies.Count == 58 && !vm.IsLoading));
            return h;
        }

        /// <summary>
        /// A list that was never stored comes back as null and is turned into an empty list.
        /// </summary>
        static List<T> Cached<T>(string key) => BlobCache.Secure.GetList<T>(key).GetAwaiter().GetResult() ?? new List<T>();

        [Fact]
        public void TabsRunTheirViewsLifecycleAndFillTheTitleBar()
        {
            using var h = Start();
            var main = Main(h);
            var seen = new List<string>();
            // Each tab is visited twice to check that a return visit fills the title bar again.
            // The videos tab hides the title bar.
            for (var i = 0; i < 2; i++)
            {
                foreach (var (tab, vm, title) in new[] { ("clock", typeof(RecentTitlesViewModel), "Recently viewed"), ("heart", typeof(FavoritesViewModel), "Favourites"), ("persons", typeof(ActorsViewModel), "Actors") })
                {
                    Do(h, "tap", $"# tab {tab}");
                    Assert.True(h.WaitFor(() => App.ActiveChildVM?.GetType() == vm && main.CurrChildViewTitle == title && main.ShowTitleBar));
                    Assert.Same(App.ActiveChildVM, main.CurrChildViewBase);
                }
                Do(h, "tap", "# tab videos");
                Assert.True(h.WaitFor(() => App.ActiveChildVM is TitlesViewModel && !main.ShowTitleBar && Titles(h).Count == 50));
            }
            Do(h, "tap", "# tab persons");
            Assert.True(h.WaitFor(() => main.ShowRefresh && main.IsRefreshEnabled));
            var refreshed = 0;
            Vm<ActorsViewModel>(h, "ActorsView").RefreshClicked += () => refreshed++;
            // Refresh on the actors tab raises that view model's RefreshClicked exactly once.
            Do(h, "tap", @"# \(InvokeRefresh\)");
            Assert.Equal(1, refreshed);
            Assert.True(main.CanNavigate);
        }

        [Fact]
        public void TitlesLoadCategoriesPagesFavouritesAndDetail()
        {
            using var h = Start();
            var vm = Vm<TitlesViewModel>(h, "TitlesView");
            // The flag is cleared so the test can see the western load set it and the anime load
            // clear it.
            App.RefreshActorsList = false;
            // The categories stay disabled until the last of the category's titles is added.
            Assert.Null(Commands.Execute(h, $"tap {Regex.Match(h.Text(), @"\[(\d+)\] <western>").Groups[1].Value}"));
            // Polls for up to 15 seconds until western is the category and only part of its
            // titles, 1 to 23, are in, so IsLoading can be checked in the middle of the load.
            var end = Environment.TickCount64 + 15000;
            while (h.Loop.Invoke(() => vm.CurrentCategory != "western" || vm.Movies.Count(m => !m.IsAd) is 0 or >= 24) && Environment.TickCount64 < end)
                System.Threading.Thread.Sleep(1);
            Assert.True(h.Loop.Invoke(() => vm.IsLoading));
            Assert.True(h.WaitFor(() => vm.CurrentCategory == "western" && Titles(h).Count == 24 && !vm.IsLoading));
            Assert.Equal("western", App.SelectedCategory);
            Assert.True(App.RefreshActorsList);
            Do(h, "tap", "# <anime>");
            Assert.True(h.WaitFor(() => vm.CurrentCategory == "anime" && !vm.IsLoading));
            h.Settle();
            Assert.False(App.RefreshActorsList);
            Do(h, "tap", "# <movie>");
            Assert.True(h.WaitFor(() => Titles(h).Count == 50 && !vm.IsLoading));

            Do(h, "more", "# list:");
            // The second page adds 19 titles, making 69, and a further "more" loads no new titles.
            // With 69 titles, ads take every seventh index up to 77, 11 in all, so Movies holds
            // 80.
            Assert.True(h.WaitFor(() => Titles(h).Count == 69 && vm.HasLoadedPageTitles));
            Do(h, "more", "# list:");
            Assert.True(h.WaitFor(() => vm.HasLoadedPageTitles));
            Assert.Equal(69, Titles(h).Select(m => m.Id).Distinct().Count());
            Assert.Equal(80, vm.Movies.Count);

            var first = Titles(h)[0];
            // The regex finds the favourite button that follows the title's name.
            Do(h, "tap", $@"{first.Title}\s+# \(ToggleFavorite\)");
            Assert.True(h.WaitFor(() => Cached<MovieFavouriteModel>("Favorites").Any(f => f.Id == first.Id)));
            Assert.True(first.IsFavourite);

            Refresh(h);
            // After a refresh, the reloaded first page still marks the title as favourite.
            Assert.True(h.WaitFor(() => Titles(h).Count == 50 && Titles(h)[0].IsFavourite));

            Do(h, "tap", $"# {first.Title}");
            Assert.True(h.WaitFor(() => h.ShownPage()?.BindingContext is TitleDetailPageViewModel d && d.SelectedTitle?.Movie.Id == first.Id));
        }

        static void Refresh(AppHost h) => h.Loop.Invoke(() => Main(h).RefreshCommand.Execute());

        [Fact]
        public void FilterPopupSearchesResetsAndCloses()
        {
            using var h = Start();
            var vm = Vm<TitlesViewModel>(h, "TitlesView");
            var filter = OpenFilter(h);
            Assert.IsType<TitlesFilterPage>(PopupNavigation.Instance.PopupStack[0]);
            // Both pickers start with "All" ahead of the genres and countries held in the cache.
            Assert.Equal("All", filter.Genres[0]);
            Assert.Equal("All", filter.Countries[0]);
            Assert.Equal(filter.Genres.Skip(1), BlobCache.Secure.GetObject<SwipeMStringListResponse>("Genres").Wait().Data);
            Assert.Equal(filter.Countries.Skip(1), BlobCache.Secure.GetObject<SwipeMStringListResponse>("CountriesMakers").Wait().Data);
            // Index 1 of the genre picker is Action. Applying it closes the popup and leaves 7
            // titles, all with Action, with an ad at index 5.
            Do(h, "pick", "# picker: - of All, Action", "1");
            Do(h, "tap", "# <Apply>");
            Assert.True(h.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0 && vm.IsFilterApplied && Titles(h).Count == 7 && !vm.IsLoading));
            Assert.All(Titles(h), m => Assert.Contains("Action", m.Genre));
            Assert.True(vm.Movies[5].IsAd);

            OpenFilter(h);
            // The title search "Road", with the genre back to All and France as country, gives
            // four titles in the asserted order and an ad at index 3.
            Do(h, "type", @"# entry:  \(Enter title\)", "Road");
            Do(h, "pick", "# picker: Action", "0");
            Do(h, "pick", "# picker: - of All, France", "1");
            Do(h, "tap", "# <Apply>");
            Assert.True(h.WaitFor(() => Titles(h).Count == 4 && !vm.IsLoading));
            Assert.Equal(new[] { "Broken Road", "Red Road", "Frozen Road", "Bright Road" }, Titles(h).Select(m => m.Title));
            Assert.True(vm.Movies[3].IsAd);

            // Closing the popup with its (tap) element or by tapping outside it keeps the applied
            // filter and its 4 titles.
            foreach (var close in new[] { @"# \(tap\)", null })
            {
                OpenFilter(h);
                if (close == null)
                    Assert.Null(Commands.Execute(h, "outside"));
                else
                    Do(h, "tap", close);
                Assert.True(h.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0));
                h.Settle();
                Assert.Equal(4, Titles(h).Count);
            }

            // Back clears the filter and reloads the first 50 titles. Reset on a later filter does
            // the same.
            h.Back();
            Assert.True(h.WaitFor(() => !vm.IsFilterApplied && Titles(h).Count == 50 && !vm.IsLoading));
            OpenFilter(h);
            Do(h, "pick", "# picker: - of All, Action", "2");
            Do(h, "tap", "# <Apply>");
            Assert.True(h.WaitFor(() => vm.IsFilterApplied && Titles(h).Count < 50 && !vm.IsLoading));
            h.Settle();
            OpenFilter(h);
            Do(h, "tap", "# <Reset>");
            Assert.True(h.WaitFor(() => Titles(h).Count == 50 && !vm.IsFilterApplied && !vm.IsLoading));
            Assert.IsType<MainPage>(h.ShownPage());
        }

        static TitlesFilterPageViewModel OpenFilter(AppHost h)
        {
            Do(h, "tap", @"# \(GoToTitleFilterPage\)");
            // Waits for the countries to load so that the pickers are filled.
            Assert.True(h.WaitFor(() => PopupNavigation.Instance.PopupStack.FirstOrDefault()?.BindingContext is TitlesFilterPageViewModel f && f.Countries.Count > 0 && !f.IsLoading));
            return h.Loop.Invoke(() => (TitlesFilterPageViewModel)PopupNavigation.Instance.PopupStack[0].BindingContext);
        }

        [Fact]
        public void AllIsNoFilterRankingIsOneAndFewResultsGetOneAdAtHalf()
        {
            using var h = Start();
            var vm = Vm<TitlesViewModel>(h, "TitlesView");
            OpenFilter(h);
            // All for both genre and country counts as no filter, so the list stays the unfiltered
            // 50.
            Do(h, "pick", @"# picker: \S+ of All, Action", "0");
            Do(h, "pick", @"# picker: \S+ of All, France", "0");
            Do(h, "tap", "# <Apply>");
            Assert.True(h.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0 && !vm.IsLoading && Titles(h).Count == 50));
            Assert.False(vm.IsFilterApplied);

            var f = OpenFilter(h);
            // Show Top Rated with the country at index 3 gives 5 titles scoring 7 or more, with
            // one ad at index 3.
            Do(h, "toggle", @"# checkbox: off\s+Show Top Rated");
            Do(h, "pick", @"# picker: \S+ of All, France", "3");
            Do(h, "tap", "# <Apply>");
            Assert.True(h.WaitFor(() => vm.IsFilterApplied && !vm.IsLoading && Titles(h).Count == 5));
            Assert.All(Titles(h), m => Assert.True(m.ImdbScore >= 7));
            Assert.Equal(new[] { 3 }, vm.Movies.Select((m, i) => m.IsAd ? i : -1).Where(i => i >= 0));

            f = OpenFilter(h);
            Assert.True(f.SearchCriteria.ShowTopRated);
            // Top Rated off plus the title search "Road" leaves one title followed by one ad.
            Do(h, "toggle", @"# checkbox: on\s+Show Top Rated");
            Do(h, "type", @"# entry:  \(Enter title\)", "Road");
            Do(h, "tap", "# <Apply>");
            Assert.True(h.WaitFor(() => !vm.IsLoading && Titles(h).Count == 1 && vm.Movies.Count == 2));
            Assert.Equal("Lost Road", vm.Movies[0].Title);
            Assert.True(vm.Movies[1].IsAd);
        }

        [Fact]
        public void ActorsPageAndOpenTheirTitles()
        {
            using var h = Start();
            Do(h, "tap", "# tab persons");
            var actors = Vm<ActorsViewModel>(h, "ActorsView");
            // Actors load 50 per page. The next page adds 10 distinct ones, and no more remain.
            Assert.True(h.WaitFor(() => actors.Actors.Count == 50 && !actors.IsLoading));
            Do(h, "more", "# list:");
            Assert.True(h.WaitFor(() => actors.Actors.Count == 60 && actors.HasActorPageLoaded));
            Assert.Equal(60, actors.Actors.Select(a => a.PersonId).Distinct().Count());
            Assert.False(actors.HasMoreActors);

            var actor = actors.Actors[1];
            // Opening an actor's titles switches to tab index 0, filtered to that actor, and the
            // list matches App.CurrentMovies.
            Do(h, "tap", $@"# \(GoToActorMovieListPage\)\s+{actor.Name}");
            var titles = Vm<TitlesViewModel>(h, "TitlesView");
            Assert.True(h.WaitFor(() => App.ActiveChildVM == titles && titles.ShowActorAvatar && titles.SelectedActor == actor && !titles.IsLoading && Titles(h).Count > 0 && Titles(h).Count == App.CurrentMovies.Count));
            h.Settle();
            Assert.Equal(0, Main(h).SelectedTabIndex);
            Assert.True(titles.IsFilterApplied);
            Assert.Contains(actor.Name, h.Text());

            // Resetting the actor search restores the first 50 titles. Back from the actors tab
            // then returns to titles.
            Do(h, "tap", @"# \(ResetPersonIdSearch\)");
            Assert.True(h.WaitFor(() => !titles.ShowActorAvatar && titles.SelectedActor == null && Titles(h).Count == 50 && !titles.IsLoading));
            Do(h, "tap", "# tab persons");
            h.Back();
            Assert.True(h.WaitFor(() => App.ActiveChildVM == titles && Main(h).SelectedTabIndex == 0));
        }

        /// <summary>
        /// RecentCreatedOn is offset by the given minutes, so negative values are older. The title
        /// is "R" plus the id, which is what the removal pattern rebuilds from id[1..].
        /// </summary>
        static MovieDataModel Recent(string id, int minutes) => new MovieDataModel { Id = id, Title = "R" + id, RecentCreatedOn = DateTime.Now.AddMinutes(minutes) };

        [Fact]
        public void RecentTitlesNewestFirstRemovedAndResynced()
        {
            using var h = Start();
            // The entries are stored out of time order; the tab lists them newest first as t002,
            // t003, t001.
            BlobCache.Secure.InsertObject("Recent Titles", new List<MovieDataModel> { Recent("t001", -3), Recent("t002", -1), Recent("t003", -2) }).Wait();
            Do(h, "tap", "# tab clock");
            var vm = Vm<RecentTitlesViewModel>(h, "RecentTitlesView");
            Assert.True(h.WaitFor(() => vm.Movies.Count == 3));
            Assert.Equal(new[] { "t002", "t003", "t001" }, vm.Movies.Select(m => m.Id));

            Do(h, "tap", "# tab videos");
            // An entry added while another tab is shown appears first when the tab is opened
            // again.
            BlobCache.Secure.InsertObject("Recent Titles", Cached<MovieDataModel>("Recent Titles").Append(Recent("t004", 0)).ToList()).Wait();
            Do(h, "tap", "# tab clock");
            Assert.True(h.WaitFor(() => vm.Movies.Count == 4));
            Assert.Equal(new[] { "t004", "t002", "t003", "t001" }, vm.Movies.Select(m => m.Id));

            Do(h, "tap", "# Rt003");
            Assert.True(h.WaitFor(() => h.ShownPage()?.BindingContext is TitleDetailPageViewModel d && d.SelectedTitle?.Movie.Id == "t003"));
            // An entry added while the detail page is open shows up after Back.
            BlobCache.Secure.InsertObject("Recent Titles", Cached<MovieDataModel>("Recent Titles").Append(Recent("t005", 1)).ToList()).Wait();
            h.Back();
            Assert.True(h.WaitFor(() => h.ShownPage() is MainPage && vm.Movies.Count == 5));
            Assert.Equal("t005", vm.Movies[0].Id);

            foreach (var id in new[] { "t002", "t004", "t005", "t003", "t001" })
            {
                // Each removal takes the entry out of both the list and the store, so the store
                // ends up empty.
                Do(h, "tap", $@"Rt{id[1..]}\s+# \(RemoveFromRecent\)");
                Assert.True(h.WaitFor(() => vm.Movies.All(m => m.Id != id)));
                Assert.DoesNotContain(Cached<MovieDataModel>("Recent Titles"), m => m.Id == id);
            }
            Assert.Empty(Cached<MovieDataModel>("Recent Titles"));
        }

        [Fact]
        public void FavoritesNewestFirstRemovedAndResynced()
        {
            using var h = Start();
            var a = Titles(h)[0];
            var b = Titles(h)[1];
            var c = Titles(h)[2];
            foreach (var m in new[] { a, b })
            {
                Do(h, "tap", $@"{m.Title}\s+# \(ToggleFavorite\)");
                Assert.True(h.WaitFor(() => Cached<MovieFavouriteModel>("Favorites").Any(f => f.Id == m.Id)));
            }
            Do(h, "tap", "# tab heart");
            var vm = Vm<FavoritesViewModel>(h, "FavoritesView");
            Assert.True(h.WaitFor(() => vm.Movies.Count == 2));
            // Favourites list newest first, so b, added after a, comes first.
            Assert.Equal(new[] { b.Id, a.Id }, vm.Movies.Select(m => m.Id));

            // Unfavouriting on this tab updates the store, and the marks on the titles tab follow.
            Do(h, "tap", $@"{b.Title}\s+# \(ToggleFavorite\)");
            Assert.True(h.WaitFor(() => Cached<MovieFavouriteModel>("Favorites").Select(f => f.Id).SequenceEqual(new[] { a.Id })));

            Do(h, "tap", "# tab videos");
            Assert.True(h.WaitFor(() => !b.IsFavourite && a.IsFavourite));
            Do(h, "tap", $@"{c.Title}\s+# \(ToggleFavorite\)");
            Assert.True(h.WaitFor(() => Cached<MovieFavouriteModel>("Favorites").Count == 2));
            Do(h, "tap", "# tab heart");
            // c, added last, heads the list ahead of a.
            Assert.True(h.WaitFor(() => vm.Movies.Select(m => m.Id).SequenceEqual(new[] { c.Id, a.Id })));

            Do(h, "tap", $"# {a.Title}");
            Assert.True(h.WaitFor(() => h.ShownPage()?.BindingContext is TitleDetailPageViewModel d && d.SelectedTitle?.Movie.Id == a.Id));
        }
    }
}
