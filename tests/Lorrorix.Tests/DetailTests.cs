using System.Linq;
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
            Assert.True(host.WaitFor(() => App.ActiveChildVM is TitlesViewModel vm && vm.Movies.Count(m => !m.IsAd) == 50));
            return host;
        }

        private static void Tap(AppHost host, string text, int skip = 0)
        {
            host.Settle();
            var n = Regex.Matches(host.Text(), @"\[(\d+)\] ([^\n]*)").Where(m => m.Groups[2].Value.Contains(text)).Skip(skip).First().Groups[1].Value;
            Assert.Null(Commands.Execute(host, $"tap {n}"));
        }

        private static T Vm<T>(AppHost host) => host.Loop.Invoke(() => host.ShownPage().BindingContext is T vm ? vm : default);

        private static TitleDetailPageViewModel Open(AppHost host, string title)
        {
            Tap(host, title);
            Assert.True(host.WaitFor(() => host.ShownPage() is TitleDetailPage p && p.BindingContext is TitleDetailPageViewModel vm
                && vm.SelectedTitle?.Movie.Title == title && vm.SelectedTitle.HasDescriptionLoaded && !vm.SelectedTitle.IsCastLoading));
            return Vm<TitleDetailPageViewModel>(host);
        }

        private static string At(AppHost host, int index) => host.Loop.Invoke(() => App.CurrentMovies[index].Title);

        [Fact]
        public void DetailLoadsTheTitleFromTheCatalogue()
        {
            using var host = StartOnTitles();
            var vm = Open(host, "Quiet Island");
            var t = vm.SelectedTitle;
            Assert.Equal("Quiet Island: a romance story from USA.", t.Description);
            Assert.Equal("119 min.", t.Duration);
            Assert.Equal(9, t.AllActors.Count);
            Assert.Equal(t.AllActors.Take(6).Select(a => a.PersonId), t.Actors.Select(a => a.PersonId));
            Assert.False(t.HasTrailer);
            Assert.NotNull(t.BackgroundUrl);
            Assert.True(t.EnableStreaming);
            Assert.Equal(1080 / 2.75 * 9 / 16, vm.TitleImageHeight);
            Assert.True(host.WaitFor(() => host.ShownPage().FindByName<Grid>("AdContainer").Children.Single() is MTAdView));
            Assert.Contains("Ana Reyes", host.Text());
        }
            private static void Swipe(AppHost host, string way)
        {
            host.Settle();
            Assert.Null(Commands.Execute(host, $"swipe {Regex.Match(host.Text(), @"\[(\d+)\] list:").Groups[1].Value} {way}"));
        }

        [Fact]
        public void SwipingLoadsTheNeighbours()
        {
            using var host = StartOnTitles();
            var vm = Open(host, At(host, 0));
            Assert.True(host.WaitFor(() => vm.Titles.Count == 2 && !vm.HasPrevMovie && vm.HasNextMovie));
            foreach (var (way, i) in new[] { ("next", 1), ("next", 2), ("next", 3), ("prev", 2) })
            {
                Swipe(host, way);
                Assert.True(host.WaitFor(() => vm.SelectedTitle.Movie.Title == At(host, i) && vm.HasPrevMovie && vm.SelectedTitle.Detail != null));
            }
            Assert.Equal(Enumerable.Range(0, 5).Select(i => At(host, i)), vm.Titles.Select(t => t.Movie.Title));
            Assert.Contains(At(host, 2), host.Text());
        }
}
}
