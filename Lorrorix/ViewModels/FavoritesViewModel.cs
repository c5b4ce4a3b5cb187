/*
 * Shows the user's saved favorite movies, read from the secure blob cache under the "Favorites"
 * key as MovieFavouriteModel entries and listed newest first by CreatedOn. The first navigation
 * replaces Movies with a new collection. Later navigations run SyncFavorites, which edits the
 * existing collection in place and may publish ScrollToTopEvent. ToggleFavorite adds or removes
 * the cache entry and sets the model's IsFavourite flag, but it does not touch Movies, so a
 * removal shows up in the list only after the next SyncFavorites. GoToTitleDetail opens the detail
 * page for a movie.
 */
using Akavache;
using Lorrorix.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Lorrorix.Models;
using Lorrorix.Services;
using System;
using System.Linq;
using System.Reactive.Linq;
using RennoTra.Common.Extensions;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Reflection;

namespace Lorrorix.ViewModels
{
    public class FavoritesViewModel : ChildBaseViewModel
    {
        #region Fields

        private string _emptyViewMessage;
        private bool _isEmptyViewVisible;
        private DataTemplate _dataTemplate;
        private bool _isRefreshing;
        private string _currentCategory;
        private int currentPage;
        private int totalTitles;
        private bool _isLoadingMoreTitles;
        private bool hasMoreTitles = true;

        private readonly IApipService _apip;
        private readonly ISecureBlobCache _cacheSecure;
        private readonly ISwipeMService _swipeMService;

        #endregion

        #region Properties

        /// <summary>
        /// Starts as an empty collection rather than null, so the Count checks in the navigation
        /// methods and SyncFavorites work on first use.
        /// </summary>
        private ObservableCollection<MovieDataModel> _movies = new ObservableCollection<MovieDataModel>();
        public ObservableCollection<MovieDataModel> Movies
        {
            get => _movies;
            set { SetProperty(ref _movies, value); }
        }

        private ObservableCollection<SelectionModel> _categories = new ObservableCollection<SelectionModel>();
        public ObservableCollection<SelectionModel> Categories
        {
            get => _categories;
            set { SetProperty(ref _categories, value); }
        }

        private TitleSearchModel _searchCriteria = new TitleSearchModel();
        public TitleSearchModel SearchCriteria
        {
            get => _searchCriteria;
            set { SetProperty(ref _searchCriteria, value); }
        }

        public string CurrentCategory
        {
            get => _currentCategory;
            set { SetProperty(ref _currentCategory, value); }
        }

        public string EmptyViewMessage
        {
            get => _emptyViewMessage;
            set { SetProperty(ref _emptyViewMessage, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is empty view visible.
        /// </summary>
        public bool IsEmptyViewVisible
        {
            get { return _isEmptyViewVisible; }
            set { SetProperty(ref _isEmptyViewVisible, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is refreshing.
        /// </summary>
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public bool IsLoadingMoreTitles
        {
            get { return _isLoadingMoreTitles; }
            set { SetProperty(ref _isLoadingMoreTitles, value); }
        }

        /// <summary>
        /// Gets or sets the refresh command.
        /// </summary>
        public DelegateCommand RefreshCommand { get; set; }

        /// <summary>
        /// Gets or sets the add to list command.
        /// </summary>
        public DelegateCommand<MovieDataModel> ToggleFavoriteCommand { get; set; }

        /// <summary>
        /// Gets or sets the select category command.
        /// </summary>
        public DelegateCommand<string> SelectCategoryCommand { get; set; }

        /// <summary>
        /// Gets or sets the show filters criteria command.
        /// </summary>
        public DelegateCommand ShowFiltersCriteriaCommand { get; set; }

        /// <summary>
        /// Gets or sets the reset filters command.
        /// </summary>
        public DelegateCommand ResetFiltersCommand { get; set; }

        /// <summary>
        /// Gets or sets the apply filters command.
        /// </summary>
        public DelegateCommand ApplyFiltersCommand { get; set; }

        /// <summary>
        /// Gets or sets the load more titles command.
        /// </summary>
        public DelegateCommand LoadMoreTitlesCommand { get; set; }

        public DelegateCommand<MovieDataModel> GoToTitleDetailCommand { get; set; }

        #endregion

        public FavoritesViewModel(INavigationService navigation,
            IEventAggregator eventAggregator,
            IApipService apipService,
            ISwipeMService swipeMService,
            ISecureBlobCache cacheSecure
            ):
            base(navigation, eventAggregator)
        {
            _apip = apipService;
            _swipeMService = swipeMService;
            _cacheSecure = cacheSecure;

            // Only ToggleFavoriteCommand and GoToTitleDetailCommand get handlers in this class's
            // InitCommands. SetResources just defers to the base.
            InitCommands();
            SetResources();
        }

        #region Methods

        public override void InitCommands()
        {
            ToggleFavoriteCommand = new DelegateCommand<MovieDataModel>(ToggleFavorite);
            GoToTitleDetailCommand = new DelegateCommand<MovieDataModel>(GoToTitleDetail);
        }

        public override void SetResources()
        {
            base.SetResources();
        }

        /// <summary>
        /// First arrival: reads the cached entries, sorts them by CreatedOn descending and projects
        /// each one to its Movie, replacing the whole Movies collection.
        /// </summary>
        public override async Task OnNavigatedTo(NavigationParameters parameters)
        {
            try
            {
                ShowTitleBar = true;
                Title = GetResource("FavouriteList");

                IsLoading = true;

                var favorites = await _cacheSecure.GetList<MovieFavouriteModel>("Favorites");
                // With nothing stored, GetList yields null here and Movies keeps its current
                // contents.
                if (favorites != null)
                {
                    Movies = new ObservableCollection<MovieDataModel>(favorites.OrderByDescending(d => d.CreatedOn).Select(f => f.Movie));
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the page still opens, and the finally block
                // still clears IsLoading and updates the empty view.
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
            finally
            {
                IsLoading = false;
                // Runs even after a failure, so an unreadable cache with an empty collection shows
                // the empty view.
                IsEmptyViewVisible = Movies.Count == 0;
            }

        }

        /// <summary>
        /// Repeat arrival on an existing page: hides the filter and refresh buttons and merges the
        /// cache into the current collection instead of replacing it.
        /// </summary>
        public override async Task OnRecurringNavigatedTo(NavigationParameters parameters)
        {
            try
            {
				Title = GetResource("FavouriteList");
				ShowTitleBar = true;
                ShowFilter = false;
                ShowRefresh = false;

                await SyncFavorites();
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
            finally
            {
                IsEmptyViewVisible = Movies.Count == 0;
            }
        }

        /// <summary>
        /// Merges the cache into Movies. Example: Movies [B, C] and cache sorted [A, B, D]. C is
        /// missing from the cache and is removed, leaving [B]. A sits at cache index 0, which is
        /// less than the count of 1, so it is inserted at 0 and marks an order change, giving [A,
        /// B]. D sits at index 2, which equals the count, so it is appended, giving [A, B, D]. The
        /// count is now 3, so ScrollToTopEvent is published.
        /// </summary>
        private async Task SyncFavorites()
        {
            try
            {
                // A null cache result becomes an empty list, so an empty cache clears Movies
                // through the removal loop. This also means the null check below always passes.
                var favorites = (await _cacheSecure.GetList<MovieFavouriteModel>("Favorites"))?.OrderByDescending(d => d.CreatedOn).Select(f => f.Movie).ToList() ?? new List<MovieDataModel>();
                if (favorites != null)
                {
                    // App.CurrentMovies gets its own list copy of the sorted favorites.
                    App.CurrentMovies = favorites.ToList();
                }

                // An empty collection is simply replaced; no diffing is needed.
                if (Movies.Count == 0)
                {
                    Movies = new ObservableCollection<MovieDataModel>(favorites);
                }
                else
                {
                    var currentIds = favorites.Select(p => p.Id).ToList();
                    // Ids shown in Movies but no longer present in the cache.
                    var removedIds = Movies.Select(m => m.Id).ToList().Where(e => !currentIds.Any(i => i == e)).ToList();

                    if (removedIds?.Count > 0)
                    {
                        foreach (var id in removedIds)
                        {
                            var remove = Movies.First(f => f.Id == id);
                            Movies.Remove(remove);
                        }
                    }

                    var hasOrderChanged = false;

                    if (currentIds?.Count > 0)
                    {
                        foreach (var id in currentIds)
                        {
                            // Walks the ids in cache order, so each earlier insert shifts Movies
                            // to match the cache before later indexes are used.
                            if (!Movies.Any(f => f.Id == id))
                            {
                                var movie = favorites.First(f => f.Id == id);

                                var index = favorites.IndexOf(movie);

                                // An index at or past the end is appended and does not count as a
                                // reorder. Only an insert before the end sets the flag.
                                if (index >= Movies.Count)
                                {
                                    Movies.Add(movie);
                                }
                                else
                                {
                                    hasOrderChanged = true;

                                    Movies.Insert(index, movie);
                                }
                            }
                        }
                    }

                    // A scroll-to-top request is sent only when a movie was inserted ahead of
                    // existing ones and the list holds at least three items.
                    if (hasOrderChanged && Movies.Count >= 3)
                    {
                        _eventAggregator.GetEvent<ScrollToTopEvent>()?.Publish();
                    }
                }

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

        /// <summary>
        /// Runs as async void from the command, so every exception is caught and logged here.
        /// </summary>
        private async void ToggleFavorite(MovieDataModel model)
        {
            try
            {
                if (model == null)
                {
                    return;
                }

                // Flips the flag immediately so the bound view reacts before the cache read. The
                // final value is set below from whether the id was found in the cache, not from
                // this flip.
                model.IsFavourite = !model.IsFavourite;

                var favs = await _cacheSecure.GetList<MovieFavouriteModel>("Favorites");
                var fav = favs?.FirstOrDefault(p => p.Id == model.Id);

                if (fav == null)
                {
                    model.IsFavourite = true;

                    // Reads the "Url" setting, stores it in App.SwipeBaseUrl and records it on the
                    // new entry as its Endpoint.
                    App.SwipeBaseUrl = await _cacheSecure.GetSetting("Url");
                    await _cacheSecure.AppendList("Favorites", new MovieFavouriteModel()
                    {
                        Id = model.Id,
                        Movie = model,
                        Endpoint = App.SwipeBaseUrl,
                        CreatedOn = DateTime.Now
                    });
                }
                else
                {
                    // Removal rewrites the whole list: the key is invalidated and then the
                    // shortened list is inserted. If Remove returns false, the cache is left
                    // unchanged but the flag still ends up false.
                    if (favs.Remove(fav))
                    {
                        await _cacheSecure.Invalidate("Favorites");
                        await _cacheSecure.InsertObject("Favorites", favs);
                    }

                    model.IsFavourite = false;
                }
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
        }

        private async void GoToTitleDetail(MovieDataModel model)
        {
            try
            {
                if (model == null)
                {
                    return;
                }

                // The detail page receives the model under the "MovieData" key.
                var navParams = new NavigationParameters
                {
                    { "MovieData", model }
                };

                await _navigation.NavigateAsync("TitleDetailPage", navParams);
                
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
        }

        #endregion
    }
}
