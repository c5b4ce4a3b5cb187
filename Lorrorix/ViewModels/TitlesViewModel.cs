/*
 * Drives a paged list of titles with favourites, categories, filters and placeholder ad items.
 * Navigation callbacks and commands all lead into GetDataAsync. It fetches a category page when
 * appliedCriteria holds no active filter and runs a search otherwise, then fills Movies and
 * inserts ad items between titles. appliedCriteria is the shared state. Category changes, app-wide
 * refreshes and clearing the actor reset it, while back-navigation results and actor selection
 * replace it. Favourites are kept in the secure cache under "Favorites" and are reapplied on each
 * load and when the page is shown again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Lorrorix.Services;
using Lorrorix.Models;
using System.Collections.ObjectModel;
using Prism.Events;
using Prism.Navigation;
using System.Reflection;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using RennoTra.Common;
using Akavache;
using Lorrorix.Events;
using RennoTra.Common.Extensions;

namespace Lorrorix.ViewModels {
    /// <summary>
    /// Screen state for the titles list. The load-more and back-navigation subscriptions and the
    /// RefreshClicked handler are added on navigation and removed in OnNavigatedFrom.
    /// </summary>
    public class TitlesViewModel : ChildBaseViewModel {
        #region -- Public properties --
        /// <summary>
        /// Bound list that mixes real titles with placeholder items whose IsAd is true, so code
        /// that counts or snapshots titles filters on IsAd.
        /// </summary>
        private ObservableCollection<MovieDataModel> _movies = new ObservableCollection<MovieDataModel>();
        public ObservableCollection<MovieDataModel> Movies {
            get {
                return _movies;
            }
            set {
                SetProperty(ref _movies, value);
            }
        }

        private ObservableCollection<SelectionModel> _categories = new ObservableCollection<SelectionModel>();
        public ObservableCollection<SelectionModel> Categories {
            get {
                return _categories;
            }
            set {
                SetProperty(ref _categories, value);
            }
        }

        private ActorModel _selectedActor;
        public ActorModel SelectedActor {
            get {
                return _selectedActor;
            }
            set {
                SetProperty(ref _selectedActor, value);
            }
        }

        private string _currentCategory;
        public string CurrentCategory {
            get {
                return _currentCategory;
            }
            set {
                SetProperty(ref _currentCategory, value);
            }
        }

        private string _emptyViewMessage;
        public string EmptyViewMessage {
            get {
                return _emptyViewMessage;
            }
            set {
                SetProperty(ref _emptyViewMessage, value);
            }
        }

        private bool _showTitlesFilterPopup;
        public bool ShowTitlesFilterPopup {
            get {
                return _showTitlesFilterPopup;
            }
            set {
                SetProperty(ref _showTitlesFilterPopup, value);
            }
        }

        private bool _isRefreshing;
        public bool IsRefreshing {
            get {
                return _isRefreshing;
            }
            set {
                SetProperty(ref _isRefreshing, value);
            }
        }

        private bool _isLoadingMoreTitles;
        public bool IsLoadingMoreTitles {
            get {
                return _isLoadingMoreTitles;
            }
            set {
                SetProperty(ref _isLoadingMoreTitles, value);
            }
        }

        /// <summary>
        /// Filter set that decides how GetDataAsync fetches: a plain category page when
        /// IsFilterApplied is false, otherwise a search. Category changes and resets replace it
        /// with an empty object.
        /// </summary>
        private TitleSearchModel appliedCriteria = new TitleSearchModel();
        private TitleSearchModel _searchCriteria = new TitleSearchModel();

        public string PersonId { get; set; }

        /// <summary>
        /// True when any criterion is active: non-blank title, actor or person id text, a genre or
        /// country other than blank or "All", or either ranking flag. A null criteria object counts
        /// as no filter. Example: SelectedGenre "All" alone gives false, while any other genre name
        /// gives true.
        /// </summary>
        public bool IsFilterApplied {
            get {
                return appliedCriteria != null &&
                        !(string.IsNullOrWhiteSpace(appliedCriteria.TitleSearchText) &&
                        string.IsNullOrWhiteSpace(appliedCriteria.ActorSearchText) &&
                        string.IsNullOrWhiteSpace(appliedCriteria.PersonId) &&
                        (string.IsNullOrWhiteSpace(appliedCriteria.SelectedGenre) || appliedCriteria.SelectedGenre == "All") &&
                        (string.IsNullOrWhiteSpace(appliedCriteria.SelectedCountry) || appliedCriteria.SelectedCountry == "All") &&
                        appliedCriteria.ShowTopRated == false && appliedCriteria.ShowMostPopular == false);
            }
        }
        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Set from HasPersonId each time the criteria change, so the avatar shows only during a
        /// person search.
        /// </summary>
        private bool _showActorAvatar = false;

        public bool ShowActorAvatar {
            get {
                return _showActorAvatar;
            }
            set {
                SetProperty(ref _showActorAvatar, value);
            }
        }

        /// <summary>
        /// Recomputed after each load by comparing non-ad items with the server total. When false,
        /// the load-more command is disabled.
        /// </summary>
        private bool hasMoreTitles = true;
        /// <summary>
        /// False while a page is being appended. The load-more command re-evaluates whenever it
        /// changes.
        /// </summary>
        private bool _hasLoadedPageTitles = true;

        public bool HasLoadedPageTitles {
            get {
                return _hasLoadedPageTitles;
            }
            set {
                SetProperty(ref _hasLoadedPageTitles, value);
            }
        }

        private readonly IApipService _apip;
        private readonly ISecureBlobCache _cacheSecure;
        private readonly ISwipeMService _swipeMService;

        #endregion

        #region -- Public commands --
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand<MovieDataModel> ToggleFavoriteCommand { get; set; }
        public DelegateCommand<string> SelectCategoryCommand { get; set; }
        public DelegateCommand ShowFiltersCriteriaCommand { get; set; }
        public DelegateCommand LoadMoreTitlesCommand { get; set; }
        public DelegateCommand<MovieDataModel> GoToTitleDetailCommand { get; set; }
        public DelegateCommand HideActorAvatarCommand { get; set; }
        #endregion

        #region -- Constructor --
        /// <summary>
        /// Commands are created here, so they exist before any navigation callback can fire them.
        /// </summary>
        public TitlesViewModel(INavigationService navigation, IEventAggregator eventAggregator, IApipService apipService, ISwipeMService swipeMService, ISecureBlobCache cacheSecure) : base(navigation, eventAggregator) {
            _apip = apipService;
            _swipeMService = swipeMService;
            _cacheSecure = cacheSecure;

            InitCommands();
            SetResources();
        }
        #endregion

        public override void InitCommands() {
            ToggleFavoriteCommand = new DelegateCommand<MovieDataModel>(ToggleFavorite);
            SelectCategoryCommand = new DelegateCommand<string>(ToggleCategory);
            ShowFiltersCriteriaCommand = new DelegateCommand(GoToTitleFilterPage);
            // Paging can run only while more titles remain and no page load is in progress.
            // ObservesProperty re-queries this whenever HasLoadedPageTitles changes.
            LoadMoreTitlesCommand = new DelegateCommand(LoadMoreBackground, () => {
                return hasMoreTitles && HasLoadedPageTitles;
            }).ObservesProperty(() => HasLoadedPageTitles);
            GoToTitleDetailCommand = new DelegateCommand<MovieDataModel>(GoToTitleDetail);
            HideActorAvatarCommand = new DelegateCommand(ResetPersonIdSearch);
        }

        public override void SetResources() {
            base.SetResources();
        }

        public async override Task OnNavigatedTo(NavigationParameters parameters) {
            try {
                base.OnNavigatedTo(parameters).ConfigureAwait(false);
                // Subscribed here, and in OnRecurringNavigatedTo only when fromNavigatedTo is not
                // set, so one visit does not add the handler twice.
                _eventAggregator.GetEvent<LoadMoreDataEvent>()?.Subscribe(LoadMoreBackground);
                ShowTitleBar = false;
                ShowRefresh = false;
                IsRefreshEnabled = false;
                Title = "Lorrorix";

                // Without a base URL nothing is fetched and the empty view shows. With one,
                // categories reload, the first one is selected and its first page loads.
                if (App.HasSwipeBaseUrl) {
                    await GetDataAsync(page: 1, refreshCurrentCategory: true, showTitleCounts: true);
                }

                RefreshClicked += Refresh;
                // Tells the next OnRecurringNavigatedTo that subscriptions and data are already in
                // place. That method clears the flag in its finally block.
                fromNavigatedTo = true;
            } catch (Exception ex) {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            } finally {
                IsLoading = false;
                IsRefreshEnabled = true;
                IsEmptyViewVisible = Movies.Count == 0;
            }
        }

        /// <summary>
        /// True from OnNavigatedTo until the next OnRecurringNavigatedTo finishes, and read only
        /// there.
        /// </summary>
        bool fromNavigatedTo = false;
        public async override Task OnRecurringNavigatedTo(NavigationParameters parameters) {
            try {
                base.OnRecurringNavigatedTo(parameters).ConfigureAwait(false);

                ShowFilter = false;
                ShowRefresh = true;
                ShowTitleBar = false;
                IsRefreshEnabled = false;
                // Subscribed on every recurring visit and removed in OnNavigatedFrom, so results
                // from pages navigated back from reach HandleBackNavigation while this page is
                // active.
                _eventAggregator.GetEvent<BackNavigatedEvent>()?.Subscribe(HandleBackNavigation);
                if (!fromNavigatedTo) {
                    _eventAggregator.GetEvent<LoadMoreDataEvent>()?.Subscribe(LoadMoreBackground);
                    RefreshClicked += Refresh;
                }

                if (!App.HasSwipeBaseUrl) { 
                    return;
                }

                // Stores the shown titles, without ad placeholders, in App.CurrentMovies before
                // any reload.
                App.CurrentMovies = Movies.Where(m => !m.IsAd).ToList();

                // An actor passed in starts a person search with every other filter blank.
                // refreshCurrentCategory is false, so the current category is kept and sent with
                // the search.
                if (parameters != null && parameters.TryGetValue("Actor", out ActorModel actor)) {
                    var criteria = new TitleSearchModel() { PersonId = actor.PersonId };
                    SelectedActor = actor;
                    appliedCriteria = criteria;
                    ShowActorAvatar = criteria.HasPersonId;
                    await GetDataAsync(page: 1, refreshCurrentCategory: false, showTitleCounts: true);
                } else if (App.RefreshTitlesList && !fromNavigatedTo) {
                    appliedCriteria = new TitleSearchModel();
                    ShowActorAvatar = appliedCriteria.HasPersonId;
                    SelectedActor = null;
                    await GetDataAsync(page: 1, refreshCurrentCategory: true, showTitleCounts: true);
                    App.RefreshTitlesList = false;
                } else if (!fromNavigatedTo) {
                    await SetFavourites();
                }
            } catch (Exception ex) {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            } finally {
                fromNavigatedTo = false;
                IsEmptyViewVisible = Movies.Count == 0;
                IsRefreshEnabled = true;
            }
        }

        /// <summary>
        /// Removes both event subscriptions and the refresh handler added on arrival.
        /// </summary>
        public override void OnNavigatedFrom(NavigationParameters parameters) {
            RefreshClicked -= Refresh;
            _eventAggregator.GetEvent<BackNavigatedEvent>()?.Unsubscribe(HandleBackNavigation);
            _eventAggregator.GetEvent<LoadMoreDataEvent>()?.Unsubscribe(LoadMoreBackground);
            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// Handles values returned by back navigation. "SelectedFilters" is the key
        /// GoToTitleFilterPage uses and replaces the criteria, though a null value is ignored;
        /// "Actor" starts a person search. As an async void handler it catches its own exceptions.
        /// </summary>
        private async void HandleBackNavigation(INavigationParameters parameters) {
            try {
                App.CurrentMovies = Movies.Where(m => !m.IsAd).ToList();
                
                if (parameters != null && parameters.TryGetValue("SelectedFilters", out TitleSearchModel criteria)) {
                    if (criteria != null) {
                        appliedCriteria = criteria;
                        ShowActorAvatar = appliedCriteria.HasPersonId;
                        await GetDataAsync(page: 1, refreshCurrentCategory: false, showTitleCounts: true);
                    }
                } else if (parameters != null && parameters.TryGetValue("Actor", out ActorModel actor)) {
                    criteria = new TitleSearchModel() { PersonId = actor.PersonId };
                    SelectedActor = actor;
                    appliedCriteria = criteria;
                    ShowActorAvatar = appliedCriteria.HasPersonId;
                    await GetDataAsync(page: 1, refreshCurrentCategory: false, showTitleCounts: true);
                }
            } catch (Exception ex) {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            } finally {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Reloads page 1 with the current criteria and category. IsRefreshing is cleared in
        /// finally, so the refreshing state ends even after a failure.
        /// </summary>
        private async void Refresh() {
            try {
                IsRefreshEnabled = false;
                await GetDataAsync(page: 1, refreshCurrentCategory: false, showTitleCounts: true);
                IsEmptyViewVisible = Movies == null || Movies.Count == 0;
            } catch (Exception ex) {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            } finally {
                IsRefreshEnabled = true;
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Clears the actor search. With empty criteria, GetDataAsync falls back to page 1 of the
        /// current category.
        /// </summary>
        private async void ResetPersonIdSearch() {
            try {
                ShowActorAvatar = false;
                SelectedActor = null;
                appliedCriteria = new TitleSearchModel();
                await GetDataAsync(page: 1, refreshCurrentCategory: false, showTitleCounts: true);
            } catch (Exception ex) {
                App.LogError("Actor Search Reset", ex);
            }
        }

        /// <summary>
        /// The cache decides the final state, not the flip on the first line: a title missing from
        /// "Favorites" is appended and marked true, and a stored one is removed and marked false.
        /// Example: an item shown as favourite but missing from the cache flips to false, is
        /// re-added, and ends up true.
        /// </summary>
        private async void ToggleFavorite(MovieDataModel model) {
            try {
                if (model == null) {
                    return;
                }
                model.IsFavourite = !model.IsFavourite;
                var movies = await _cacheSecure.GetList<MovieFavouriteModel>("Favorites");
                var movie = movies?.FirstOrDefault(p => p.Id == model.Id);
                if (movie == null) {
                    model.IsFavourite = true;
                    // Reads the stored base URL so that both the model and the favourite record
                    // keep the endpoint.
                    App.SwipeBaseUrl = await _cacheSecure.GetSetting("Url");
                    model.Endpoint = App.SwipeBaseUrl;
                    await _cacheSecure.AppendList("Favorites", new MovieFavouriteModel {
                        Id = model.Id,
                        Movie = model,
                        Endpoint = App.SwipeBaseUrl,
                        CreatedOn = DateTime.Now
                    });
                } else {
                    // The key is invalidated and the shortened list inserted in its place. If
                    // Remove returns false, the cache is left as it was.
                    if (movies.Remove(movie)) {
                        await _cacheSecure.Invalidate("Favorites");
                        await _cacheSecure.InsertObject("Favorites", movies);
                    }
                    model.IsFavourite = false;
                }
            } catch (Exception ex) {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Blank names, and names not present in Categories, are ignored.
        /// </summary>
        private async void ToggleCategory(string category) {
            try {
                if (string.IsNullOrWhiteSpace(category)) {
                    return;
                }
                var movieCategory = Categories.FirstOrDefault(c => c.Name == category);
                if (movieCategory == null) {
                    return;
                }

                // Requests an actor-list refresh only when the category actually changes and
                // appears in App.AllowedActorCategories, compared case-insensitively. Reselecting
                // the same category sets it false.
                App.RefreshActorsList = (CurrentCategory != category) && App.AllowedActorCategories.Any(a => a.Equals(category, StringComparison.OrdinalIgnoreCase));
                CurrentCategory = category;
                // Marks as selected only the items whose name matches exactly, unlike the
                // case-insensitive check above.
                foreach (var item in Categories) {
                    item.IsSelected = item.Name == category;
                }

                App.SelectedCategory = category;

                // Filters are dropped, so the load below fetches a plain category page.
                appliedCriteria = new TitleSearchModel();

                ShowActorAvatar = appliedCriteria.HasPersonId;
                await GetDataAsync(page: 1, refreshCurrentCategory: false, showTitleCounts: true);
            } catch (Exception ex) {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Shared by the command and LoadMoreDataEvent. The task is not awaited, so errors are
        /// handled inside LoadMoreTitles.
        /// </summary>
        private void LoadMoreBackground() {
            LoadMoreTitles().ConfigureAwait(false);
        }

        private async Task LoadMoreTitles() {
            // Paging assumes pages of 50, so with fewer than 50 items, ads included, nothing is
            // requested.
            if (Movies == null || Movies.Count < 50) {
                return;
            }
            // Blocks overlapping scroll-triggered loads, and paging while a first page loads. The
            // flag is cleared in the finally block, so a failed load does not leave paging locked.
            if (IsLoadingMoreTitles || IsLoading) {
                return;
            }
            try {
                HasLoadedPageTitles = false;
                // The next page comes from the number of non-ad items: 50 gives ceil(1)+1 = 2, 100
                // gives 3, and 73 gives ceil(1.46)+1 = 3.
                var nextPage = Movies.Count < 50 ? 1 : Math.Ceiling(Movies.Where(m => !m.IsAd).Count().ToDouble() / 50) + 1;
                IsLoadingMoreTitles = true;
                await GetDataAsync(page: nextPage.ToInt32(), refreshCurrentCategory: false, showTitleCounts: false, isLoadMore: true);
            } catch (Exception ex) {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            } finally {
                HasLoadedPageTitles = true;
                IsLoadingMoreTitles = false;
            }
        }

        /// <summary>
        /// Clears the filters and the actor without reloading, so the next GetDataAsync fetches a
        /// category page.
        /// </summary>
        internal void ResetFilter() {
            appliedCriteria = new TitleSearchModel();
            ShowActorAvatar = appliedCriteria.HasPersonId;
            SelectedActor = null;            
        }

        /// <summary>
        /// Fetches one page and adds it to Movies. Page 1 or lower replaces the list; higher pages
        /// append to it.
        /// </summary>
        internal async Task GetDataAsync(int page = 1, bool refreshCurrentCategory = false, bool showTitleCounts = true, bool isLoadMore = false) {
            // Load-more calls skip the IsLoading guard, so paging can run alongside the flag.
            // Any other call made while a load is in progress is dropped, before the finally
            // that clears the flag.
            if (!isLoadMore && IsLoading) {
                return;
            }
            try {
                if (!isLoadMore) {
                    IsLoading = true;
                }
                SwipeMMovieListResponse result = new SwipeMMovieListResponse();

                // Raised before the check so bindings reflect criteria replaced since the last
                // load.
                RaisePropertyChanged(nameof(IsFilterApplied));
                if (!IsFilterApplied) {
                    // Categories reload before the fetch, so the fetch already uses the first
                    // newly loaded category as CurrentCategory.
                    if (refreshCurrentCategory) {
                        await LoadCategories();
                    }
                    result = await _swipeMService.GetData(page: page, category: CurrentCategory);
                    // Replaces a null criteria object, or one whose only values are blanks or
                    // "All", with an empty one.
                    appliedCriteria = new TitleSearchModel();
                } else {
                
                    // "All" means no restriction and is sent as an empty string.
                    var genre = appliedCriteria.SelectedGenre == "All" ? string.Empty : appliedCriteria.SelectedGenre;
                    var country = appliedCriteria.SelectedCountry == "All" ? string.Empty : appliedCriteria.SelectedCountry;
                    // When a person id is set, the free-text actor search is sent as null, so the
                    // id alone picks the actor.
                    result = await _swipeMService.Search(
                            page,
                            appliedCriteria.TitleSearchText,
                            genre,
                            appliedCriteria.HasPersonId ? null : appliedCriteria.ActorSearchText,
                            country,
                            CurrentCategory,
                            appliedCriteria.PersonId,
                            appliedCriteria.ShowTopRated,
                            appliedCriteria.ShowMostPopular
                        );
                }
                
                totalTitles = result.Total;

                // The list is cleared only after the fetch succeeds, so a failed request leaves
                // the old list on screen.
                if (page <= 1) {
                    Movies.Clear();
                }


                var favorites = await _cacheSecure.GetList<MovieFavouriteModel>("Favorites");
                var ids = favorites.Select(p => p.Id).ToList();

                // Each page is ordered by Startyear, newest first, within itself only; earlier
                // pages are not re-sorted.
                var sorted = result.Data.OrderByDescending(p => p.Startyear);

                // App.CurrentMovies becomes the titles already shown plus this page, without ad
                // placeholders.
                App.CurrentMovies = Movies.Where(m => !m.IsAd).ToList();
                App.CurrentMovies.AddRange(sorted);

                foreach (var item in sorted) {
                    // Yields once per item, so items are added across continuations rather than in
                    // one synchronous loop.
                    await Task.Delay(1);
                    item.IsFavourite = ids.Contains(item.Id);
                    Movies.Add(item);

                    // Pages with more than 7 results get an ad whenever the list count, earlier
                    // items and ads included, reaches a multiple of 7. Example on page 1: after
                    // the 7th title the count is 7 and an ad makes it 8; the next ad follows the
                    // 13th title, at count 14.
                    if (sorted.Count() > 7) {
                        if (Movies.Count() % 7 == 0) {
                            Movies.Add(new MovieDataModel { IsAd = true });
                        }
                    } else {
                        // Short pages get one ad after the item at index half, rounded by
                        // Math.Round's default to-even rule. Five results give 2.5 → 2, so the ad
                        // follows the third title; seven give 3.5 → 4; one gives 0.5 → 0, placing
                        // the ad after the only title.
                        var half = Convert.ToInt32(Math.Round(sorted.Count().ToDouble() / 2));
                        var index = sorted.IndexOf(item);
                        if (index <= half) {
                            if (index == half) {
                                Movies.Add(new MovieDataModel { IsAd = true });
                            }
                        }
                    }
                }

                // Ads are excluded so the count matches the server's title total.
                hasMoreTitles = Movies.Count(m => !m.IsAd) < totalTitles;
            } catch (Exception ex) {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            } finally {
                // This also clears IsLoading after load-more calls, which never set it.
                IsLoading = false;
                IsEmptyViewVisible = Movies.Count == 0;
            }
        }

        /// <summary>
        /// Re-marks every listed item, ad placeholders included, against the cached favourites. A
        /// null cached list leaves the current marks unchanged.
        /// </summary>
        private async Task SetFavourites() {
            if (Movies == null || Movies.Count == 0) {
                return;
            }
            var titles = await _cacheSecure.GetList<MovieFavouriteModel>("Favorites");
            var titleIds = titles?.Select(p => p.Id).ToHashSet();
            if (titleIds != null) {
                foreach (var title in Movies) {
                    title.IsFavourite = titleIds.Contains(title.Id);
                }
            }
        }

        /// <summary>
        /// Replaces Categories with the server's names and selects the first one. A null or empty
        /// response keeps the existing categories and selection.
        /// </summary>
        async Task LoadCategories() {

            var cats = await _swipeMService.GetCategories();
            if (cats?.Data?.Length > 0 ) {
                Categories = new ObservableCollection<SelectionModel>(cats.Data.Select(c => new SelectionModel { Name = c }));
                Categories.First().IsSelected = true;
                var cat = Categories.First().Name;
                App.SelectedCategory = cat;
                CurrentCategory = cat;
            }
        }

        private int totalTitles = 0;
        /// <summary>
        /// Opens the filter page with the current criteria under "SelectedFilters", the key
        /// HandleBackNavigation reads on return. It does nothing when no filter is active and the
        /// list is empty.
        /// </summary>
        public async void GoToTitleFilterPage() {
            if (IsFilterApplied == false && Movies != null && Movies.Count == 0) {
                return;
            }

            var nav = new NavigationParameters();
            nav.Add("SelectedFilters", appliedCriteria);

            await _navigation.NavigateAsync("TitlesFilterPage", nav);
        }

        /// <summary>
        /// Publishes the interstitial event before navigating, then passes the title and the
        /// current category to the detail page with modal navigation turned off.
        /// </summary>
        private async void GoToTitleDetail(MovieDataModel model) {
            try {
                if (model == null) {
                    return;
                }

                //Show the Interstitial Ad
                _eventAggregator.GetEvent<ShowInterstitialAdEvent>()?.Publish();

                var nav = new NavigationParameters();
                nav.Add("MovieData", model);
                nav.Add("SelectedCategory", CurrentCategory);
                nav.Add("useModalNavigation", false);

                await _navigation.NavigateAsync("TitleDetailPage", nav);
            } catch (Exception ex) {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
        }
    }
}
