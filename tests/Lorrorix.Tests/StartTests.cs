/*
 * Starts the app and checks its first screen: MainPage with the first category, "movie", selected
 * and the first page of its titles. The 50 titles are ordered by newest start year, and ads sit
 * among them. Choosing a culture without a dictionary leaves the current resources in place.
 */
using System.Linq;
using Lorrorix.Converters;
using Lorrorix.ViewModels;
using Lorrorix.Views;
using Xamarin.Forms;
using Xunit;

namespace Lorrorix.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheFirstPageOfTheFirstCategory()
        {
            using var host = AppRun.Start();
            Assert.True(host.WaitFor(() => App.ActiveChildVM is TitlesViewModel vm && vm.Movies.Count(m => !m.IsAd) == 50));

            host.Settle();
            var titles = host.Loop.Invoke(() => (TitlesViewModel)App.ActiveChildVM);
            Assert.IsType<MainPage>(host.ShownPage());
            Assert.Equal("movie", titles.CurrentCategory);
            Assert.True(titles.Categories.First().IsSelected);
            var movies = titles.Movies.Where(m => !m.IsAd).ToList();
            Assert.Equal(50, movies.Count);
            Assert.Equal(movies.OrderByDescending(m => m.Startyear).Select(m => m.Id), movies.Select(m => m.Id));
            // Ads sit at indexes 7, 14 and on up to 56, so 50 titles and 8 ads make 58 items.
            Assert.Equal(Enumerable.Range(1, 8).Select(n => n * 7), titles.Movies.Select((m, i) => (m, i)).Where(x => x.m.IsAd).Select(x => x.i));
            Assert.Contains("No titles are found.", (string)Application.Current.Resources["NoTitlesFoundMessage"]);
            Assert.Contains("movie", host.Text());

            // A language without a dictionary keeps the one in use; the inverse converter inverts both ways.
            host.Loop.Invoke(() => App.SelectCulture("DE"));
            Assert.Contains("No titles are found.", host.Loop.Invoke(() => (string)Application.Current.Resources["NoTitlesFoundMessage"]));
            Assert.Equal(false, new BooleanInverseConverter().ConvertBack(true, typeof(bool), null, null));
        }
    }
}
