/*
 * Shows a paged list of actors for the selected category and lets the user refresh it, load
 * further pages and open an actor's titles. GetDataAsync does all the fetching. It reads the API
 * URL from the secure cache and picks a category if none is set. It then asks the swipe service
 * for a 50-item page and either replaces or appends to Actors. OnNavigatedTo,
 * OnRecurringNavigatedTo, Refresh and LoadMoreActors all lead into it. They share the IsLoading,
 * IsLoadingMoreActors and fromNavigatedTo flags so that loads don't overlap and handlers don't
 * stack. App.SelectedCategory and App.RefreshActorsList are static state read and written here.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Akavache;
using RennoTra.Common;
using RennoTra.Common.Extensions;
using Lorrorix.Events;
using Lorrorix.Models;
using Lorrorix.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Lorrorix.ViewModels
{
    public class ActorsViewModel : ChildBaseViewModel
    {
        /// <summary>
        /// GetDataAsync clears this list on page 0 and appends to it on later pages; its Count also
        /// drives paging and whether the empty view is shown.
        /// </summary>
        public ObservableCollection<ActorModel> Actors { get; } = new ObservableCollection<ActorModel>();

        private string _emptyViewMessage;
        public bool ShowAllActors { get; private set; }
        public bool ShowCategorySelectionInstruction
        {
            get => _showCategorySelectionInstruction;
            set => SetProperty(ref _showCategorySelectionInstruction, value);
        }
        public string EmptyViewMessage
        {
            get => _emptyViewMessage;
            set => SetProperty(ref _emptyViewMessage, value);
        }

        private bool _isEmptyViewVisible;
        public bool IsEmptyViewVisible
        {
            get => _isEmptyViewVisible;
            set => SetProperty(ref _isEmptyViewVisible, value);
        }
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }
        public bool IsLoadingMoreActors
        {
            get => _isLoadingMoreActors;
            set => SetProperty(ref _isLoadingMoreActors, value);
        }
        public bool HasActorPageLoaded
        {
            get => _hasActorPageLoaded;
            set => SetProperty(ref _hasActorPageLoaded, value);
        }

        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand<MovieDataModel> ToggleFavoriteCommand { get; set; }
        public DelegateCommand<string> SelectCategoryCommand { get; set; }
        public DelegateCommand ShowFiltersCriteriaCommand { get; set; }
        public DelegateCommand ResetFiltersCommand { get; set; }
        public DelegateCommand ApplyFiltersCommand { get; set; }
        public DelegateCommand LoadMoreActorsCommand { get; set; }
        public DelegateCommand<ActorModel> GoToActorTitlesPageCommand { get; set; }

        private IApipService _apip;
        private ISecureBlobCache _cacheSecure;
        private ISwipeMService _swipeMService;
        private bool hasMoreActors = true;
        /// <summary>
        /// _hasActorPageLoaded starts true so LoadMoreActorsCommand is usable before any load-more
        /// has run.
        /// </summary>
        private bool _isRefreshing, _isLoadingMoreActors, _hasActorPageLoaded = true, _showCategorySelectionInstruction;

        /// <summary>
        /// Set after each non-empty fetch: true when the page came back full (50 or more items),
        /// meaning another page may exist.
        /// </summary>
        public bool HasMoreActors { get; private set; } = true;

        public ActorsViewModel(INavigationService navigation, IEventAggregator eventAggregator, IApipService apipService, ISwipeMService swipeMService, ISecureBlobCache cacheSecure) : base(navigation, eventAggregator)
        {
            _apip = apipService;
            _swipeMService = swipeMService;
            _cacheSecure = cacheSecure;

            InitCommands();
            SetResources();
        }

        public override void InitCommands()
        {
            // Re-evaluated whenever HasActorPageLoaded changes; LoadMoreActors clears that flag
            // while a page is being fetched, so the list can't start a second load-more
            // mid-request.
            LoadMoreActorsCommand = new DelegateCommand(LoadMoreActors, () =>
            {
                return hasMoreActors;
            }).ObservesCanExecute(() => HasActorPageLoaded);
            GoToActorTitlesPageCommand = new DelegateCommand<ActorModel>(GoToActorMovieListPage);
        }

        public override void SetResources()
        {
            base.SetResources();
            ShowCategorySelectionInstruction = false;
        }

        public override async Task OnNavigatedTo(NavigationParameters parameters)
        {
            try
            {
                ShowTitleBar = true;
                IsRefreshEnabled = false;
                Title = GetResource("Actors");

                // A full load of the first page, which sets and clears IsLoading itself.
                await GetDataAsync(0);

                // Attached once here; fromNavigatedTo then tells OnRecurringNavigatedTo not to
                // attach it again or reload.
                RefreshClicked += Refresh;

                fromNavigatedTo = true;
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
            finally
            {
                IsLoading = false;
                // Runs even after a failed load, so the empty view still appears when nothing was
                // loaded.
                IsEmptyViewVisible = Actors.Count == 0;
            }
        }

        public override async Task OnRecurringNavigatedTo(NavigationParameters parameters)
        {
            try
            {
                ShowTitleBar = true;
                ShowFilter = false;
                ShowRefresh = true;
                IsRefreshEnabled = false;
                Title = GetResource("Actors");

                // Subscribes Refresh on each return not preceded by OnNavigatedTo, replacing the
                // handler an earlier return attached.
                if (!fromNavigatedTo)
                {
                    RefreshClicked -= Refresh;
                    RefreshClicked += Refresh;
                }

                // Reloads only when the app has flagged the list as stale, and clears the flag so
                // later returns don't refetch.
                if (App.RefreshActorsList && !fromNavigatedTo)
                {
                    await GetDataAsync(0);

                    App.RefreshActorsList = false;
                }
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
            finally
            {
                // Cleared so the next return is treated as a plain revisit.
                fromNavigatedTo = false;
                IsEmptyViewVisible = Actors.Count == 0;
                IsRefreshEnabled = true;
            }
        }

        /// <summary>
        /// async void because it is an event handler; every exception is caught here since none
        /// could reach a caller.
        /// </summary>
        private async void Refresh()
        {
            try
            {
                IsRefreshEnabled = false;

                await GetDataAsync(page: 0);

                IsEmptyViewVisible = Actors == null || Actors.Count == 0;
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
            finally
            {
                // Clears the refreshing indicator whether or not the reload succeeded.
                IsRefreshing = false;
                IsRefreshEnabled = true;
            }
        }

        async void LoadMoreActors()
        {
            // Paging starts only once at least one full 50-item page is shown; a shorter list came
            // from a first page that wasn't full.
            if (Actors == null || Actors.Count < 50)
            {
                return;
            }
            // Guards against re-entry while a previous load-more is still awaiting.
            if (IsLoadingMoreActors)
            {
                return;
            }

            double pg = 0;

            try
            {
                HasActorPageLoaded = false;
                IsLoadingMoreActors = true;

                // The next page index is the number of pages already held: 50 items gives
                // ceil(50/50) = 1, 100 gives 2, and a partial 75 gives ceil(1.5) = 2.
                pg = Actors.Count < 50 ? 0 : Math.Ceiling(Actors.Count.ToDouble() / 50);

                // isLoadMore bypasses the IsLoading guard, and a non-zero page keeps the existing
                // items.
                await GetDataAsync(pg.ToInt32(), showActorCounts: false, isLoadMore: true);
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
            finally
            {
                IsLoadingMoreActors = false;
                HasActorPageLoaded = true;
            }
        }

        /// <summary>
        /// page is zero-based and is always requested with a size of 50; a page 0 result replaces
        /// the list and any other page is appended.
        /// </summary>
        private async Task GetDataAsync(int page = 0, bool showActorCounts = true, bool isLoadMore = false)
        {
            string apiUrl = null;

            // A full reload already in progress wins; load-more calls bypass this so they
            // don't depend on IsLoading. It returns before the finally that clears IsLoading.
            if (isLoadMore == false && IsLoading)
            {
                return;
            }

            try
            {
                if (isLoadMore == false)
                {
                    IsLoading = true;
                }

                // Cleared on every call and set again below only when no usable category is found.
                ShowCategorySelectionInstruction = false;

                apiUrl = await _cacheSecure.GetSetting("Url");

                if (string.IsNullOrWhiteSpace(App.SelectedCategory))
                {
                    // With no category chosen, the first one the service returns becomes the
                    // app-wide selection. If it returns none, the instruction is shown and the
                    // method leaves, and finally still clears IsLoading.
                    var cat = await _swipeMService.GetCategories();

                    if (cat != null && cat.Data?.Length > 0)
                    {
                        App.SelectedCategory = cat.Data.First();
                    }
                    else
                    {
                        ShowCategorySelectionInstruction = true;
                        return;
                    }
                }


                // Catches a first category that is itself blank or whitespace.
                if (string.IsNullOrWhiteSpace(App.SelectedCategory))
                {
                    ShowCategorySelectionInstruction = true;
                    return;
                }

                // A category outside App.AllowedActorCategories (compared case-insensitively) gets
                // no actor list, so actors left over from an earlier category are removed.
                if (!App.AllowedActorCategories.Any(a => a.Equals(App.SelectedCategory, StringComparison.OrdinalIgnoreCase)))
                {
                    Actors.Clear();
                    return;
                }

                var data = new SwipeMMovieActorAllResponse();

                data = await _swipeMService.GetActors(apiUrl, page, 50, App.SelectedCategory);

                // Cleared as soon as the request returns, before the list is rebuilt.
                IsLoading = false;

                if (data?.Data != null)
                {
                    var fetchedNames = data.Data.Select(r => r.Name).ToList();
                    var existingNames = Actors.Select(r => r.Name).ToList();

                    // Leaves the list untouched when the number of fetched names already present
                    // equals the list's size. For example, existing A,B and fetched B,A gives 2 ==
                    // 2. An empty list never matches, so a first load always proceeds.
                    if (fetchedNames.Where(t => existingNames.Contains(t)).ToList().Count == existingNames.Count && existingNames.Count > 0)
                    {
                        return;
                    }
                }

                if (page == 0)
                {
                    Actors.Clear();
                }

                if (data != null)
                {
                    if (data.Data?.Count > 0)
                    {
                        // Items are added one at a time in ascending Order value, raising a
                        // collection change for each.
                        foreach (var item in data.Data.OrderBy(o => o.Order).ToList())
                        {
                            Actors.Add(item);
                        };

                        HasMoreActors = data.Data.Count >= 50;
                    }
                }

                apiUrl = null;
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async void GoToActorMovieListPage(ActorModel model)
        {
            try
            {
                if (model != null)
                {
                    // Requests an interstitial ad through the event aggregator before navigating.
                    _eventAggregator.GetEvent<ShowInterstitialAdEvent>()?.Publish();

                    var navParam = new NavigationParameters
                    {
                        { "Actor", model }
                    };

                    // Opens TitlesView modally, passing the selected actor under the "Actor" key.
                    NavigateToView($"{nameof(Views.TitlesView)}", navParam, useModalNavigation: true, forceTabNavigation: true);
                }
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
        }
    }
}
