/*
 * Shows the film titles of one actor: titles are fetched page by page from the search service by
 * the actor's person id, marked against a favorites list kept in the secure cache, and added to
 * the bound Movies collection. Navigation supplies the actor and category, and GetDataAsync must
 * run only after Actor is set because it reads Actor.PersonId. Refresh reloads page one, while
 * LoadMoreTitles, reached through LoadMoreTitlesCommand or LoadMoreDataEvent, appends the next
 * page. IsLoading and IsLoadingMoreTitles keep overlapping loads apart. Toggling a favorite
 * rewrites the cached list, and opening a title can first show an interstitial ad.
 */
using Akavache;
using RennoTra.Common;
using RennoTra.Common.Extensions;
using MarcTron.Plugin;
using Lorrorix.Events;
using Lorrorix.Models;
using Lorrorix.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Lorrorix.ViewModels
{
    public class ActorTitlesPageViewModel : BaseViewModel
    {
        private string _emptyViewMessage;
        private bool _isEmptyViewVisible;
        private bool _isRefreshing;
        private string _currentCategory;
        int currentPage;
        bool _isLoadingMoreTitles;
        /// <summary>
        /// Starts true so the load-more command can execute before the first page has reported a
        /// total.
        /// </summary>
        bool hasMoreTitles = true;
        /// <summary>
        /// Bound list of titles; it can also hold ad entries (IsAd), which paging leaves out of its
        /// count.
        /// </summary>
        ObservableCollection<MovieDataModel> _movies = new ObservableCollection<MovieDataModel>();
        bool fromNavigatedTo;

        readonly IApipService _apip;
        readonly ISecureBlobCache _cacheSecure;
        readonly ISwipeMService _swipeMService;

        public ObservableCollection<MovieDataModel> Movies { get => _movies; set => SetProperty(ref _movies, value); }
        public ActorModel Actor { get; set; }
        public string CurrentCategory { get => _currentCategory; set => SetProperty(ref _currentCategory, value); }
        public string EmptyViewMessage { get => _emptyViewMessage; set => SetProperty(ref _emptyViewMessage, value); }
        public bool IsEmptyViewVisible { get => _isEmptyViewVisible; set => SetProperty(ref _isEmptyViewVisible, value); }
        public bool IsRefreshing { get => _isRefreshing; set => SetProperty(ref _isRefreshing, value); }
        public bool IsLoadingMoreTitles { get => _isLoadingMoreTitles; set => SetProperty(ref _isLoadingMoreTitles, value); }

        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand<MovieDataModel> ToggleFavoriteCommand { get; set; }
        public DelegateCommand<string> SelectCategoryCommand { get; set; }
        public DelegateCommand ShowFiltersCriteriaCommand { get; set; }
        public DelegateCommand ResetFiltersCommand { get; set; }
        public DelegateCommand ApplyFiltersCommand { get; set; }
        public DelegateCommand LoadMoreTitlesCommand { get; set; }
        public DelegateCommand<MovieDataModel> GoToTitleDetailCommand { get; set; }


        /// <summary>
        /// The commands are built here rather than in OnNavigatedTo, so bindings have them as soon
        /// as the view model exists.
        /// </summary>
        public ActorTitlesPageViewModel(INavigationService navigation, IEventAggregator eventAggregator,
            IApipService apipService, ISwipeMService swipeMService, ISecureBlobCache cacheSecure) : base(navigation, eventAggregator)
        {
            _apip = apipService;
            _swipeMService = swipeMService;
            _cacheSecure = cacheSecure;

            InitCommands();
            SetResources();
        }

        public override void InitCommands()
        {
            BackCommand = new DelegateCommand(() => GoBackAsync());
            RefreshCommand = new DelegateCommand(async () => await Refresh());
            ToggleFavoriteCommand = new DelegateCommand<MovieDataModel>(ToggleFavorite);
            // The can-execute check reads hasMoreTitles, which GetDataAsync updates after each
            // page.
            LoadMoreTitlesCommand = new DelegateCommand(LoadMoreBackground, () => hasMoreTitles);
            GoToTitleDetailCommand = new DelegateCommand<MovieDataModel>(GoToTitleDetail);
        }

        public override void SetResources()
        {
            base.SetResources();
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                base.OnNavigatedTo(parameters);

                // LoadMoreDataEvent triggers paging without the command, so its can-execute check
                // is not consulted; OnNavigatedFrom removes this subscription.
                _eventAggregator.GetEvent<LoadMoreDataEvent>()?.Subscribe(LoadMoreBackground);

                // Coming back from a detail page keeps the list already loaded instead of fetching
                // again.
                if (IsBackNavigated)
                {
                    return;
                }

                // A missing or mistyped "Actor" parameter leaves the previous Actor and Title
                // unchanged.
                var actor = parameters["Actor"] as ActorModel;
                if (actor is not null)
                {
                    Actor = actor;
                    Title = actor?.NameF;
                }

                var cat = parameters["SelectedCategory"] as string;
                if (cat is not null)
                    CurrentCategory = cat;

                await GetDataAsync();
                fromNavigatedTo = true;
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
            finally
            {
                // Clears the loading flag even when an exception skipped GetDataAsync's own
                // finally block.
                IsLoading = false;
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            _eventAggregator.GetEvent<LoadMoreDataEvent>()?.Unsubscribe(LoadMoreBackground);
        }

        async Task Refresh(bool isNotificationRequest = false)
        {
            try
            {
                // Requests from notifications reload quietly, without showing the pull-to-refresh
                // spinner.
                if (!isNotificationRequest)
                {
                    IsRefreshing = true;
                }

                await GetDataAsync();

                // Computed after the load so the empty view reflects the new result, including a
                // failed load that left the list empty.
                IsEmptyViewVisible = Movies is null || Movies.Count == 0;
            }
            catch (Exception e)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {e.Message}", e);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        void LoadMoreBackground()
        {
            // Starts LoadMoreTitles without awaiting it so the event or command handler returns at
            // once; errors are logged inside LoadMoreTitles.
            LoadMoreTitles().ConfigureAwait(false);
        }

        async Task LoadMoreTitles()
        {
            // Paging only begins once the list holds at least 50 entries, one full page.
            if (Movies is null || Movies.Count < 50)
                return;

            // Drops repeated triggers while a page is still being appended.
            if (IsLoadingMoreTitles)
                return;

            try
            {
                IsLoadingMoreTitles = true;
                // The page number comes from non-ad items, 50 per page: with 100 non-ad items,
                // Ceiling(100 / 50) + 1 = 3; with 120, Ceiling(2.4) + 1 = 4.
                Double nextPage = Movies.Count < 50
                    ? 1
                    : Math.Ceiling(Movies.Where(m => m.IsAd == false).Count().ToDouble() / 50) + 1;
                await GetDataAsync(nextPage.ToInt32(), true);
            }
            catch (Exception e)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {e.Message}", e);
            }
            finally
            {
                IsLoadingMoreTitles = false;
            }
        }

        async Task GetDataAsync(int page = 1, bool isLoadMore = false)
        {
            try
            {
                // Only full loads are guarded by IsLoading, so a page append can run while a
                // refresh is in progress.
                if (!isLoadMore && IsLoading)
                    return;

                if (!isLoadMore)
                    IsLoading = true;

                SwipeMMovieListResponse result = new SwipeMMovieListResponse();

                result = await _swipeMService.Search(page: page, personId: Actor.PersonId);

                // The list is cleared only after the search returns, so old titles stay visible
                // until new ones arrive; appended pages (page above 1) keep them.
                if (page <= 1)
                    Movies.Clear();

                var favorites = await _cacheSecure.GetList<MovieFavouriteModel>("Favorites");

                List<string> ids = favorites.Select(p => p.Id).ToList();
                // Cleared before the items are added one by one, so the loading indicator does not
                // wait for the whole page to render.
                IsLoading = false;

                // Sorting by Startyear, newest first, applies within this page only; appended
                // pages are not merged into the earlier order.
                var items = result.Data.OrderByDescending(p => p.Startyear);
                // App.CurrentMovies is rebuilt as the existing non-ad titles followed by this
                // page's items.
                App.CurrentMovies = Movies.Where(m => !m.IsAd).ToList();
                App.CurrentMovies.AddRange(items);

                foreach (var movie in items)
                {
                    // The one-millisecond delay yields between additions so the UI can update
                    // while the page is added.
                    await Task.Delay(1);
                    movie.IsFavourite = ids.Contains(movie.Id);
                    Movies.Add(movie);
                }

                // Movies.Count includes any ad entries, so they count toward the service's Total
                // here.
                hasMoreTitles = Movies.Count < result.Total;
            }
            catch (Exception e)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {e.Message}", e);
            }
            finally
            {
                IsLoading = false;
            }
        }

        async void ToggleFavorite(MovieDataModel model)
        {
            try
            {
                if (model is null)
                    return;

                // The flag is flipped at once for the UI, then set to its final value from the
                // cached list below.
                model.IsFavourite = !model.IsFavourite;

                var favorites = await _cacheSecure.GetList<MovieFavouriteModel>("Favorites");

                // A null cached list yields a null favorite, so the title is added.
                var favorite = favorites?.FirstOrDefault(p => p.Id == model.Id);

                if (favorite is null)
                {
                    model.IsFavourite = true;
                    // The current "Url" setting is stored with the favorite as its Endpoint, and
                    // App.SwipeBaseUrl is refreshed from it.
                    App.SwipeBaseUrl = await _cacheSecure.GetSetting("Url");
                    await _cacheSecure.AppendList<MovieFavouriteModel>("Favorites", new MovieFavouriteModel { Id = model.Id, Movie = model, Endpoint = App.SwipeBaseUrl, CreatedOn = DateTime.Now });
                }
                else
                {
                    if (favorites.Remove(favorite))
                    {
                        // The entry is invalidated and rewritten with the reduced list, but only
                        // if the removal succeeded.
                        await _cacheSecure.Invalidate("Favorites");
                        await _cacheSecure.InsertObject("Favorites", favorites);
                    }

                    model.IsFavourite = false;
                }

                favorites = null;
            }
            catch (Exception e)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {e.Message}", e);
            }
        }

        async void GoToTitleDetail(MovieDataModel model)
        {
            try
            {
                if (model is null)
                    return;

                // The check runs before the increment, so an interstitial appears whenever
                // App.UserClicks is a multiple of six: with the counter at 0, 6, 12 and so on.
                if (App.UserClicks % 6 == 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CrossMTAdmob.Current.LoadInterstitial("YOUR_INTERSTITIAL_AD_UNIT_ID");
                        CrossMTAdmob.Current.ShowInterstitial();
                    });
                }

                App.UserClicks++;

                // The category is passed on, and useModalNavigation is false, so the detail page
                // is pushed onto the navigation stack.
                NavigationParameters parameters = new()
                {
                    { "MovieData", model },
                    { "SelectedCategory", CurrentCategory },
                    { "useModalNavigation", false }
                };
                await _navigation.NavigateAsync(nameof(Views.TitleDetailPage), parameters);
            }
            catch (Exception e)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {e.Message}", e);
            }
        }

    }
}
