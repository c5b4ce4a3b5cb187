/*
 * Drives a detail page that shows one movie at a time and lets the user slide to its neighbours in
 * App.CurrentMovies. OnNavigatedTo wraps the passed movie in a TitleDetailModel, adds it to
 * Titles, selects it and loads it through GetData, which fetches details, starts a trailer check
 * and loads the cast. Each later change of SelectedTitle runs PrepareSideTitles, which adds the
 * previous and next movies to Titles when they are missing and loads them as well. Commands toggle
 * a favourite in the secure cache, open the player for a trailer or a stream, and navigate to
 * actor pages. A shared counter lets PlayTrailer wait until pending trailer checks finish.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Akavache;
using RennoTra.Common.Extensions;
using RennoTra.Core;
using MarcTron.Plugin;
using Lorrorix.Common;
using Lorrorix.Events;
using Lorrorix.Models;
using Lorrorix.Services;
using Prism.Navigation;
using Xamarin.Forms;

namespace Lorrorix.ViewModels
{
    /// <summary>
    /// Titles grows at both ends as the user slides, so its order follows a contiguous run of
    /// App.CurrentMovies around the selection.
    /// </summary>
    public class TitleDetailPageViewModel : BaseViewModel
    {
        #region Fields & Properties

        private ObservableCollection<TitleDetailModel> _titles = new ObservableCollection<TitleDetailModel>();
        private double _titleImageHeight = 190;
        private TitleDetailModel _selectedTitle;
        private bool _enableStreaming;
        private bool _hasPrevMovie;
        private bool _hasNextMovie;
        /// <summary>
        /// Set once in OnNavigatedTo from the stored setting, lowercased and converted.
        /// SetDescription compares it with each description's Language for the main title and for
        /// every neighbour loaded later.
        /// </summary>
        string language = string.Empty;

        /// <summary>
        /// Counts CheckTrailerVideoAvailability calls still running for any title. PlayTrailer
        /// polls it until it reaches zero.
        /// </summary>
        private int trailerValidationsInProgress;

        private readonly IApipService _apipService;
        private readonly ISecureBlobCache _cacheSecure;

        public double TitleImageHeight { get => _titleImageHeight; set => SetProperty(ref _titleImageHeight, value); }
        public ObservableCollection<TitleDetailModel> Titles { get => _titles; set => SetProperty(ref _titles, value); }
        public TitleDetailModel SelectedTitle
        {
            get => _selectedTitle;
            set
            {
                // Equality is decided by the movie's Id, so a model of the same movie is ignored and
                // raises no change notification.
                if (_selectedTitle?.Movie?.Id == value?.Movie?.Id)
                    return;

                SetProperty(ref _selectedTitle, value);
            }
        }
        public bool EnableStreaming { get => _enableStreaming; set => SetProperty(ref _enableStreaming, value); }
        public bool HasPrevMovie { get => _hasPrevMovie; set => SetProperty(ref _hasPrevMovie, value); }
        public bool HasNextMovie { get => _hasNextMovie; set => SetProperty(ref _hasNextMovie, value); }

        #endregion commands

        public Prism.Commands.DelegateCommand ToggleFavoriteCommand { get; set; }
        public Prism.Commands.DelegateCommand StartStreamingCommand { get; set; }
        public Prism.Commands.DelegateCommand StartPlayingTrailerCommand { get; set; }
        public Prism.Commands.DelegateCommand<ActorModel> GoToActorTitlesPageCommand { get; set; }
        public Prism.Commands.DelegateCommand GoToTitleActorsPageCommand { get; set; }

        public Prism.Commands.DelegateCommand SlideToPrevMovieCommand { get; set; }
        public Prism.Commands.DelegateCommand SlideToNextMovieCommand { get; set; }


        public TitleDetailPageViewModel(INavigationService navigation,
                                            IApipService authService,
                                            Prism.Events.IEventAggregator eventAggregator,
                                            ISwipeMService swipeMService,
                                            ISecureBlobCache cacheSecure)
        : base(navigation, eventAggregator, swipeMService)
        {
            _apipService = authService;
            _cacheSecure = cacheSecure;

            InitCommands();
        }

        public override void InitCommands()
        {
            base.InitCommands();

            // BackCommand is replaced after base.InitCommands has run. The lambda discards the
            // task returned by GoBackAsync.
            BackCommand = new Prism.Commands.DelegateCommand(() => GoBackAsync());
            ToggleFavoriteCommand = new Prism.Commands.DelegateCommand(ToggleFavorite);
            SlideToPrevMovieCommand = new Prism.Commands.DelegateCommand(SlideToPrev);
            SlideToNextMovieCommand = new Prism.Commands.DelegateCommand(SlideToNext);
            StartStreamingCommand = new Prism.Commands.DelegateCommand(StreamMovie);
            StartPlayingTrailerCommand = new Prism.Commands.DelegateCommand(PlayTrailer);
            GoToActorTitlesPageCommand = new Prism.Commands.DelegateCommand<ActorModel>(GoToActorTitlesPage);
            GoToTitleActorsPageCommand = new Prism.Commands.DelegateCommand(GoToTitleActorsPage);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                try
                {
                    // When IsBackNavigated is set, the shared media player is stopped and dropped,
                    // and the Titles already loaded are kept as they are. The finally block below
                    // still runs.
                    if (IsBackNavigated)
                    {
                        App.MediaPlayer?.Stop();
                        App.MediaPlayer = null;
                        return;
                    }


                    this.language = await _cacheSecure.GetSetting("Language");
                    // The stored value is lowercased before CountryToLanguageConverter maps it.
                    // The result is the code that SetDescription matches.
                    this.language = CountryToLanguageConverter.Convert(this.language.ToLower());
                    _eventAggregator.GetEvent<ShowDetailBannerAdEvent>()?.Publish();

                    MovieDataModel movie = parameters["MovieData"] as MovieDataModel;

                    if (movie is null)
                        return;

                    // Both flags stay false until PrepareSideTitles computes them from
                    // App.CurrentMovies.
                    HasPrevMovie = false;
                    HasNextMovie = false;

                    TitleDetailModel model = new TitleDetailModel { Movie = movie };
                    Titles.Add(model);
                    // This assignment starts no side-title loading, because the PropertyChanged
                    // handler is not attached yet. PrepareSideTitles is called directly after
                    // GetData instead.
                    SelectedTitle = Titles.FirstOrDefault(t => t.Movie.Id == movie.Id) ?? Titles.First();

                    // Because GetData is awaited first, the neighbours are fetched only after the
                    // main title has its details and either its trailer check or its cast load has
                    // completed.
                    await GetData(model);
                    PrepareSideTitles();
                }
                catch (Exception exc)
                {
                    App.LogError($"{MethodBase.GetCurrentMethod().Name}: {exc.Message}", exc);
                }
            }
            finally
            {
                // The handler is attached only after a short delay and after the first
                // SelectedTitle assignment, whose neighbours are prepared above; later changes to
                // SelectedTitle trigger it. The finally block attaches it even on back navigation
                // or when no movie is passed.
                await Task.Delay(10);
                PropertyChanged += TitleDetailPageViewModel_PropertyChanged;
            }
        }

        private void TitleDetailPageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs PrepareSideTitles for every new selection, whether it comes from the slide
            // commands or from any other setter of SelectedTitle. A null selection is skipped.
            if (SelectedTitle is not null && e.PropertyName == nameof(SelectedTitle))
                PrepareSideTitles();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Pairs with the attach in OnNavigatedTo's finally block, so a later navigation to
            // this page does not add a second subscription.
            PropertyChanged -= TitleDetailPageViewModel_PropertyChanged;
            base.OnNavigatedFrom(parameters);
        }


        /// <summary>
        /// Fills the given TitleDetailModel in place from the detail service. If the response or
        /// its Data is null, the method returns and the model keeps only its Movie.
        /// </summary>
        async Task GetData(TitleDetailModel title, bool isBackground = false)
        {
            try
            {
                if (title is null || title.Movie is null)
                    return;

                SwipeMMovieDetailResponse titleDetailsResponse = await _swipeM.GetMovieDetailById(title.Movie?.Endpoint, title.Movie.Id);
                if (titleDetailsResponse is null || titleDetailsResponse.Data is null)
                {
                    return;
                }
                title.Detail = titleDetailsResponse.Data;

                bool hasTrailerValue = title.Detail.TrailerUrls?.Any() == true;

                List<Task> loadTasks = new List<Task>();
                if (hasTrailerValue)
                {
                    string url = title.Detail.TrailerUrls.First();
                    // HasTrailer looks only at the first URL. CanPlayTrailer is decided separately
                    // by the network check started next.
                    title.HasTrailer = !string.IsNullOrWhiteSpace(url);
                    loadTasks.Add(CheckTrailerVideoAvailability(title, url));
                }

                SetDescription(title, language);

                if (title.Movie.Genre?.Count > 0)
                {
                    // Genres are joined with a bare comma, so [Drama, Crime] becomes
                    // "Drama,Crime".
                    title.Genre = string.Join(",", title.Movie.Genre?.ToArray());
                }

                // FirstOrDefault yields null on an empty list, and the blank check then skips it.
                // BackgroundUrl is only set from a non-blank URL.
                string backgroungUrl = title.Detail.BackdropImages.FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(backgroungUrl))
                {
                    title.BackgroundUrl = ImageSource.FromUri(new System.Uri(backgroungUrl));
                }
                title.ShowDuration = title.Detail.VideoDuration > 0;
                // A duration of 95 gives "95 min.". Zero or a negative value shows "--:--" with
                // ShowDuration false.
                title.Duration = title.ShowDuration ? $"{title.Detail.VideoDuration} min." : "--:--";

                loadTasks.Add(LoadActors(title, title.Movie?.Endpoint));

                // WhenAny returns as soon as the trailer check or the cast load completes. The
                // other task keeps running and updates the model later, and each task catches and
                // logs its own exceptions.
                await Task.WhenAny(loadTasks);
            }
            catch (Exception exc)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {exc.Message}", exc);
            }
        }

        /// <summary>
        /// Picks the overview in this order: an entry matching the chosen language, then English,
        /// then the first entry of any language. In the loop the last matching entry wins.
        /// HasDescriptionLoaded is set in finally, so it becomes true even when an exception is
        /// logged.
        /// </summary>
        private void SetDescription(TitleDetailModel title, string language)
        {
            try
            {
                // getting the description in languages selected in settings
                if (title.Detail != null)
                {
                    foreach (var discription in title.Detail.Discription)
                    {
                        if (language == discription.Language)
                        {
                            title.Description = discription.Overview;
                        }
                    }
                }

                if (string.IsNullOrWhiteSpace(title.Description))
                    title.Description = title.Detail?.Discription.FirstOrDefault(p => p.Language == "en")?.Overview;

                //after 'en' for languages other than available in  'en'
                if (string.IsNullOrWhiteSpace(title.Description))
                    title.Description = title.Detail?.Discription.FirstOrDefault()?.Overview;
            }
            catch (Exception exc)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {exc.Message}", exc);
            }
            finally
            {
                title.HasDescriptionLoaded = true;
            }
        }

        /// <summary>
        /// The cached Favorites list decides the outcome. The first flip of IsFavourite is
        /// overwritten below: it becomes true when the Id is absent and the entry is appended, and
        /// false when the Id is present and the entry is removed.
        /// </summary>
        async void ToggleFavorite()
        {
            try
            {
                if (SelectedTitle == null || SelectedTitle.Movie == null)
                    return;

                SelectedTitle.Movie.IsFavourite = !SelectedTitle.Movie.IsFavourite;

                List<MovieFavouriteModel> titles = await _cacheSecure.GetList<MovieFavouriteModel>("Favorites");
                
                MovieFavouriteModel ExistingFavoriteMovie = titles?.FirstOrDefault(p=>p.Id == SelectedTitle.Movie.Id); 

                if (ExistingFavoriteMovie == null)
                {
                    SelectedTitle.Movie.IsFavourite = true;
                    // set endpoint at time of storing data
                    App.SwipeBaseUrl = await _cacheSecure.GetSetting("Url");
                    SelectedTitle.Movie.Endpoint = App.SwipeBaseUrl;

                    await _cacheSecure.AppendList("Favorites", new MovieFavouriteModel 
                    { Id = SelectedTitle.Movie.Id, 
                      Movie = SelectedTitle.Movie,
                      Endpoint = App.SwipeBaseUrl, 
                      CreatedOn = DateTime.Now
                    });
                    return;
                }
                
                // Invalidate followed by InsertObject replaces the stored list with the shortened
                // copy. If Remove finds nothing, the cache is left unchanged.
                if (titles.Remove(ExistingFavoriteMovie))
                {
                    await _cacheSecure.Invalidate("Favorites");
                    await _cacheSecure.InsertObject("Favorites", titles);
                }

                SelectedTitle.Movie.IsFavourite = false;
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
        }


        async Task LoadActors(TitleDetailModel title, string endpoint)
        {
            try
            {
                // HasCast starts as true and IsCastLoading stays true while the request runs. A
                // null or empty result then turns HasCast off.
                title.HasCast = true;
                title.IsCastLoading = true;
                SwipeMMovieActorResponse actorResponse = await _swipeM.GetActorByMovieId(endpoint, title.Movie.Id);

                title.IsCastLoading = false;
                if (actorResponse?.Data is null || actorResponse.Data is null || actorResponse.Data.Count is 0)
                {
                    title.HasCast = false;
                    return;
                }

                if (actorResponse?.Data?.Count > 0)
                {
                    title.AllActors = actorResponse.Data;
                    // AllActors keeps the full list. Actors receives at most DETAIL_MAX_ACTORS
                    // entries, appended to whatever it already holds.
                    foreach (var actor in actorResponse.Data.Take(TitleConstant.DETAIL_MAX_ACTORS))
                    {
                        title.Actors.Add(actor);
                    }
                }
            }
            catch (Exception exc) { App.LogError($"{MethodBase.GetCurrentMethod().Name}: {exc.Message}", exc); }
        }

        /// <summary>
        /// HasPrevMovie comes from App.CurrentMovies, but the move also needs the neighbour to be
        /// in Titles already. If PrepareSideTitles has not inserted it yet, index is 0 and nothing
        /// changes. A successful move triggers PrepareSideTitles through the PropertyChanged
        /// handler.
        /// </summary>
        void SlideToPrev()
        {
            try
            {
                if (HasPrevMovie is false)
                    return;

                int index = Titles.IndexOf(SelectedTitle);
                if (index > 0)
                    SelectedTitle = Titles[index - 1];
            }
            catch (Exception exc) { App.LogError($"{MethodBase.GetCurrentMethod().Name}: {exc.Message}", exc); }
        }

        /// <summary>
        /// Mirrors SlideToPrev. The move happens only when an item exists after the selection in
        /// Titles; for example, index 1 of 3 moves to index 2.
        /// </summary>
        void SlideToNext()
        {
            try
            {
                if (HasNextMovie is false)
                    return;

                int index = Titles.IndexOf(SelectedTitle);
                if (index < Titles.Count() - 1)
                    SelectedTitle = Titles[index + 1];
            }
            catch (Exception exc) { App.LogError($"{MethodBase.GetCurrentMethod().Name}: {exc.Message}", exc); }
        }

        /// <summary>
        /// The first two flags are computed from Titles before index is reused, and they tell
        /// whether a neighbour item already exists there. A new item is loaded only when
        /// App.CurrentMovies has that neighbour and Titles lacks it. For example, if Titles holds
        /// [B] and B sits at index 3 of 10 current movies, A is inserted at the front and C
        /// appended, giving [A, B, C].
        /// </summary>
        private async void PrepareSideTitles()
        {
            try
            {
                var index = Titles.IndexOf(SelectedTitle);
                bool hasLoadedPrevMovie = index > 0;
                bool hasLoadedNextMovie = index < Titles.Count() - 1;

                // The position comes from App.CurrentMovies, not from Titles. If the selected
                // movie is not in that list, the index is -1 and it has no neighbours.
                MovieDataModel movie = App.CurrentMovies.FirstOrDefault(m => m.Id == SelectedTitle.Movie.Id);
                index = App.CurrentMovies.IndexOf(movie);

                HasPrevMovie = index > 0;
                HasNextMovie = index >= 0 && index < App.CurrentMovies.Count() - 1;

                // LoadMoreDataEvent fires when exactly eight movies remain from the selection to
                // the end, counting the selection itself; with 20 movies that is index 12. The
                // equality test fires it at that one position only, not on every slide near the
                // end.
                if (index >= 0 && (App.CurrentMovies.Count() - index) == 8)
                {
                    _eventAggregator.GetEvent<LoadMoreDataEvent>()?.Publish();
                }

                List<Task> tasks = new List<Task>();
                if (HasPrevMovie && hasLoadedPrevMovie is false)
                {
                    TitleDetailModel model = new TitleDetailModel { Movie = App.CurrentMovies[index - 1] };
                    // Inserting at position 0 moves the selected item to index 1, but the same
                    // reference stays selected.
                    Titles.Insert(0, model);
                    await Task.Delay(1);
                    tasks.Add(GetData(model, true));
                }

                if (HasNextMovie && hasLoadedNextMovie is false)
                {
                    TitleDetailModel model = new TitleDetailModel { Movie = App.CurrentMovies[index + 1] };
                    Titles.Add(model);
                    await Task.Delay(1);
                    tasks.Add(GetData(model, true));
                }

                // Both neighbour fetches run at the same time, and GetData logs its own failures.
                await Task.WhenAll(tasks);
            }
            catch (Exception exc)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {exc.Message}", exc);
            }
        }
        /// <summary>
        /// IsLoading blocks repeated taps until finally resets it. The loop waits at least 10 ms
        /// and keeps polling while any trailer check is still pending, including checks for
        /// neighbouring titles.
        /// </summary>
        private async void PlayTrailer()
        {
            try
            {
                if (IsLoading || SelectedTitle is null || SelectedTitle.HasTrailer is false)
                    return;

                IsLoading = true;

                // wait for videoAvailability validation to complete
                do
                {
                    await Task.Delay(10);
                }
                while (trailerValidationsInProgress > 0);

                // if video not available in youtube, show toast error message and exit
                if (SelectedTitle.CanPlayTrailer is false)
                {
                    ShowToast(Xamarin.Forms.Application.Current.Resources["ErrorOccurred"] as string, ToastLengthType.Long);
                    return;
                }

                string url = SelectedTitle.Detail.TrailerUrls.First();
                url = url.Replace("https:https:", "https:");

                var query = new NavigationParameters
                {
                    { "MovieTrailerUrl", url },
                    {"MovieData", SelectedTitle.Movie },
                };

                await _navigation.NavigateAsync("PlayerPage", query);
            }
            catch (Exception exc) { App.LogError($"{MethodBase.GetCurrentMethod().Name}: {exc.Message}", exc); }
            finally { IsLoading = false; }
        }

        /// <summary>
        /// Opens the same PlayerPage as PlayTrailer but passes the detail and the movie without a
        /// trailer URL. A null SelectedTitle sends null values.
        /// </summary>
        async void StreamMovie()
        {
            try
            {
                if (IsLoading)
                    return;

                IsLoading = true;
                var query = new NavigationParameters
                {
                    {"MovieDetail", SelectedTitle?.Detail },
                    {"MovieData", SelectedTitle?.Movie },
                };

                await _navigation.NavigateAsync("PlayerPage", query);
            }
            catch (Exception exc) { App.LogError($"{MethodBase.GetCurrentMethod().Name}: {exc.Message}", exc); }
            finally { IsLoading = false; }
        }

        async void GoToActorTitlesPage(ActorModel model)
        {
            if (model is null)
                return;

            // UserClicks is tested before it is incremented, so an interstitial shows on the
            // clicks counted 0, 6, 12 and so on. The ad calls are dispatched to the main thread.
            if (App.UserClicks % 6 == 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CrossMTAdmob.Current.LoadInterstitial("ADMOB_INTERSTITIAL_AD_UNIT_ID");
                    CrossMTAdmob.Current.ShowInterstitial();
                });
            }
            App.UserClicks++;

            var query = new NavigationParameters
            {
                {"Actor", model }
            };

            // Goes back with the actor as a parameter instead of pushing a new page, so the
            // previous page receives Actor among its navigation parameters.
            await _navigation.GoBackAsync(query);
        }

        async void GoToTitleActorsPage()
        {
            if (SelectedTitle is null)
                return;

            // The whole TitleDetailModel is passed, including AllActors as filled by LoadActors.
            // useModalNavigation set to false requests a non-modal push.
            var query = new NavigationParameters
            {
                {"Title", SelectedTitle },
                {"useModalNavigation",false }
            };
            await _navigation.NavigateAsync("TitleActorsPage", query);
        }

        /// <summary>
        /// Downloads the trailer page and sets CanPlayTrailer to true only when the body is
        /// non-blank and does not contain the marker text. A failed status, missing content or an
        /// exception leaves CanPlayTrailer unchanged.
        /// </summary>
        private async Task CheckTrailerVideoAvailability(TitleDetailModel title, string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return;

            try
            {
                // The count goes up only after the URL passes the blank check, so a blank URL never
                // makes PlayTrailer wait; the neighbours' checks count too.
                trailerValidationsInProgress++;

                using HttpClient client = new();
                HttpResponseMessage response = await client.GetAsync(url);
                if (!response.IsSuccessStatusCode || response.Content == null)
                {
                    return;
                }

                string errorContainText = "\"streamingData\":{}";

                string htmlContent = await response.Content.ReadAsStringAsync();
                title.CanPlayTrailer = !string.IsNullOrWhiteSpace(htmlContent) && htmlContent.Contains(errorContainText) is false;
            }
            catch (Exception exc)
            {
                App.LogError($"Trailer URL Validation error", exc);
            }
            finally
            {
                // The decrement in finally keeps the counter balanced on an early return or an
                // error, so a failed check does not leave PlayTrailer's wait loop polling.
                trailerValidationsInProgress--;
            }
        }
    }
}
