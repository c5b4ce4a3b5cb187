/*
 * Shows the user's recently viewed titles, read from the secure cache list stored under "Recent
 * Titles" and ordered newest first by RecentCreatedOn. The first visit fills Movies from the cache
 * in one go. Later visits and BackNavigatedEvent callbacks call SyncRecents, which merges the
 * cache into the existing Movies collection in place: it copies played durations, inserts new
 * titles at their cache position, moves re-watched ones and may publish ScrollToTopEvent. Removing
 * a title rewrites the cached list, and each load or removal recomputes IsEmptyViewVisible from
 * Movies.Count.
 */
using Akavache;
using RennoTra.Common.Extensions;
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

namespace Lorrorix.ViewModels
{
    public class RecentTitlesViewModel : ChildBaseViewModel
    {
        /// <summary>
        /// SyncRecents edits this collection in place with Add, Insert and Move. It replaces the
        /// collection only while it is empty, so the bound view keeps its existing items.
        /// </summary>
        private ObservableCollection<MovieDataModel> _movies = new ObservableCollection<MovieDataModel>();
        public ObservableCollection<MovieDataModel> Movies
        {
            get => _movies;
            set => SetProperty(ref _movies, value);
        }

        private ObservableCollection<SelectionModel> _categories = new ObservableCollection<SelectionModel>();

        private string _emptyViewMessage;
        public string EmptyViewMessage
        {
            get => _emptyViewMessage;
            set => SetProperty(ref _emptyViewMessage, value);
        }

        private bool _isEmptyViewVisible;

        /// <summary>
        /// Recomputed from Movies.Count after each load, sync and removal, including when loading
        /// threw.
        /// </summary>
        public bool IsEmptyViewVisible
        {
            get => _isEmptyViewVisible;
            set => SetProperty(ref _isEmptyViewVisible, value);
        }

        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand<MovieDataModel> GoToTitleDetailCommand { get; set; }

        readonly IApipService _apip;
        readonly ISecureBlobCache _cacheSecure;
        readonly ISwipeMService _swipeMService;

        public RecentTitlesViewModel(INavigationService navigation, IEventAggregator eventAggregator
            , IApipService apipService
            , ISwipeMService swipeMService
            , ISecureBlobCache cacheSecure)
                : base(navigation, eventAggregator)
        {
            _apip = apipService;
            _swipeMService = swipeMService;
            _cacheSecure = cacheSecure;
            IsRecentTitleView = true;
            InitCommands();
            SetResources();
        }

        public override void InitCommands()
        {
            RemoveFromRecentCommand = new DelegateCommand<MovieDataModel>(RemoveFromRecent);
            GoToTitleDetailCommand = new DelegateCommand<MovieDataModel>(GoToTitleDetail);
        }

        public override void SetResources()
        {
            base.SetResources();
        }

        public override async Task OnNavigatedTo(NavigationParameters parameters)
        {
            try
            {
                // While this is true, OnRecurringNavigatedTo skips its own subscription so the
                // handler is not added twice. That method clears the flag in its finally.
                fromNavigatedTo = true;
                ShowTitleBar = true;
                Title = GetResource("RecentTitle");

                // Paired with the Unsubscribe in OnNavigatedFrom, so each visit subscribes once.
                _eventAggregator.GetEvent<BackNavigatedEvent>()
                    ?.Subscribe(HandleBackNavigation);

                IsLoading = true;

                // If the cache returns null, Movies keeps its current contents, and the finally
                // then shows the empty view when Movies is empty.
                var recents = await _cacheSecure.GetList<MovieDataModel>("Recent Titles");

                if(recents != null)
                {
                    Movies = new ObservableCollection<MovieDataModel>(recents.OrderByDescending(d => d.RecentCreatedOn));
                }
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
            finally
            {
                IsLoading = false;
                // Runs after an exception too, so the empty view matches whatever Movies ended up
                // holding.
                IsEmptyViewVisible = Movies.Count == 0;
            }
        }

        public override async Task OnRecurringNavigatedTo(NavigationParameters parameters)
        {
            try
            {
                Title = GetResource("RecentTitle");
                ShowTitleBar = true;
                ShowFilter = false;
                ShowRefresh = false;

                if (!fromNavigatedTo)
                {
                    //Subscribe only once when from backward navigation
                    _eventAggregator.GetEvent<BackNavigatedEvent>()
                    ?.Subscribe(HandleBackNavigation);
                }

                await Task.Run(() =>
                {
                });

                // SyncRecents logs its own exceptions. The finally below reads Movies.Count once
                // the list is synced.
                await SyncRecents();
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
            finally
            {
                fromNavigatedTo = false;
                IsEmptyViewVisible = Movies.Count == 0;
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            // After leaving the page, HandleBackNavigation stops running until the next navigation
            // subscribes it again.
            _eventAggregator.GetEvent<BackNavigatedEvent>()
                    ?.Unsubscribe(HandleBackNavigation);

            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// Being async void, it catches its own errors. After syncing, it overwrites the
        /// App.CurrentMovies value set inside SyncRecents with the shown list minus ad items.
        /// </summary>
        private async void HandleBackNavigation(INavigationParameters parameters)
        {
            try
            {
                await SyncRecents();

                App.CurrentMovies = Movies
                    .Where(m => !m.IsAd)
                    .ToList();
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Merges the cache into Movies. Titles shown on screen but missing from the cache are
        /// kept; only their order relative to the cache entries can change.
        /// </summary>
        private async Task SyncRecents()
        {
            try
            {
                // A null cache result becomes an empty list, so the steps below always work on a
                // list.
                List<MovieDataModel> recents = (await _cacheSecure.GetList<MovieDataModel>("Recent Titles"))
                    ?.OrderByDescending(d => d.RecentCreatedOn).ToList() ?? new List<MovieDataModel>();

                if (recents != null)
                {
                    App.CurrentMovies = recents.ToList();
                }

                // First fill: the whole sorted list is shown and no scroll event is raised.
                if (Movies.Count == 0)
                {
                    Movies = new ObservableCollection<MovieDataModel>(recents);
                    return;
                }

                var recentIds = recents?.Select(p => p.Id).ToList();

                //update the playedDuration tracking
                foreach (var movie in Movies)
                {
                    // Only PlayedDuration is copied from the cached entry; the shown instance is
                    // kept.
                    var rec = recents.FirstOrDefault(rc => rc.Id == movie.Id);
                    if (rec != null)
                    {
                        movie.PlayedDuration = rec.PlayedDuration;
                    }
                }

                var shouldScroll = false;

                //check to update new recent titles
                if (recentIds != null)
                {
                    // Walking in cache order lets each placement use the final index. Example:
                    // Movies [B,C], cache [A,B,C]. A is missing at index 0, so Insert(0,A) gives
                    // [A,B,C] and sets shouldScroll. B at shown 1 equals cache 1, so it is left
                    // alone.
                    foreach (var id in recentIds)
                    {
                        if (!Movies.Any(f => f.Id == id))
                        {
                            var movie = recents.First(f => f.Id == id);

                            // Get the Current index of that movie
                            var index = recents.IndexOf(movie);

                            // A position past the end is appended without flagging a scroll.
                            // Example: Movies [A], cache [A,B]. B has index 1, which is not less
                            // than Count 1, so it is added at the end.
                            if (index >= Movies.Count)
                            {
                                Movies.Add(movie);
                            }
                            else
                            {
                                shouldScroll = true;
                                Movies.Insert(index, movie);
                            }
                        }
                        else
                        {
                            // A title watched again moves up to its place in the cache order.
                            var shownIndex = Movies.IndexOf(Movies.First(f => f.Id == id));
                            // Example: Movies [A,B,C], cache [C,A,B]. C is shown at 2 but cached
                            // at 0, so Move(2,0) gives [C,A,B]. A and B then already match.
                            if (shownIndex != recentIds.IndexOf(id))
                            {
                                shouldScroll = true;
                                Movies.Move(shownIndex, recentIds.IndexOf(id));
                            }
                        }
                    }
                }

                // Scroll to the top only when a title was inserted inside the list (not appended)
                // or moved, and at least 3 items are shown.
                if (shouldScroll && Movies.Count >= 3)
                {
                    _eventAggregator.GetEvent<ScrollToTopEvent>()?.Publish();
                }
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
            finally
            {
                // Clears the loading flag on every path, including the early return on first fill.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Reads the cached list fresh, matches by Id and persists the removal. If the Id is not in
        /// the cache, neither the cache nor the screen changes.
        /// </summary>
        private async void RemoveFromRecent(MovieDataModel model)
        {
            try
            {
                if (model == null)
                {
                    return;
                }

                var recents = await _cacheSecure.GetList<MovieDataModel>("Recent Titles");
                MovieDataModel movie = recents?.FirstOrDefault(p => p.Id == model.Id);

                if (movie != null && recents.Remove(movie))
                {
                    // Removes the passed instance, not the cached copy found above, so it must be
                    // the object held in Movies.
                    Movies.Remove(model);
                    IsEmptyViewVisible = Movies.Count == 0;

                    // The key is cleared and then rewritten with the shortened list.
                    await _cacheSecure.Invalidate("Recent Titles");
                    await _cacheSecure.InsertObject("Recent Titles", recents);
                }
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Opens TitleDetailPage with the model under "MovieData"; a null model is ignored and the
        /// navigation result is discarded.
        /// </summary>
        private async void GoToTitleDetail(MovieDataModel model)
        {
            try
            {
                if (model == null)
                {
                    return;
                }

                var parameters = new NavigationParameters
                {
                    { "MovieData", model }
                };
                _ = await _navigation.NavigateAsync("TitleDetailPage", parameters);
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
        }
    }
}
