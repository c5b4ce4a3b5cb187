/*
 * Drives a LibVLC player page for either a full movie or a trailer, chosen from the navigation
 * parameters. For a movie, OnNavigatedTo loads the cached recent-titles list, then StartStreaming
 * builds the media and player and starts LoadSubtitle in the background. When the media first
 * reports its duration, MediaOnDurationChanged resumes from the saved position, attaches a
 * subtitle if one is ready and starts TrackProgress. The subtitle loader and the duration handler
 * meet through subtitleLock and two flags, so whichever finishes second attaches the subtitle.
 * TrackProgress writes the playback position back into the recents cache every five seconds until
 * navigation away stops it, while trailers skip subtitles and tracking and only move the title to
 * the front of recents.
 */
using Akavache;
using RennoTra.Common;
using RennoTra.Common.Extensions;
using RennoTra.Extensions;
using Lorrorix.Common;
using Lorrorix.Events;
using Lorrorix.Models;
using Lorrorix.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using Xamarin.Forms;
using LibVLCS = LibVLCSharp.Shared;

namespace Lorrorix.ViewModels
{
    /// <summary>
    /// Player page state bound by the view; most properties raise change notifications through
    /// SetProperty, so the page follows playback as values change.
    /// </summary>
    public class PlayerPageViewModel : BaseViewModel
    {
        #region [Declarations]

        private string _movieUrl;
        private LibVLCS.MediaPlayer _mediaPlayer;
        private MovieDetailModel _movieDetail;
        private LibVLCS.Media _currentMedia;
        private bool _canPlay;
        private int _currentVolume;
        private int _totalSeconds;
        private int _currentSecond;
        private int _totalSpentTime;
        private int _totalStreamingSize;
        private bool _isMute;
        private bool _isPlaying;
        private TimeSpan _currentPosition;
        private TimeSpan _endPosition;
        /// <summary>
        /// Created for each movie playback in OnNavigatedTo and cancelled in OnNavigatedFrom; it
        /// stays null when a trailer is played.
        /// </summary>
        private CancellationTokenSource subLoaderToken;
        /// <summary>
        /// Checked on each TrackProgress tick, where cancellation ends the five-second timer; it is
        /// null for trailers, which is why TrackProgress returns before reading it.
        /// </summary>
        private CancellationTokenSource playbackTrackToken;
        private bool _isExitDialogVisible;
        /// <summary>
        /// True when a trailer URL was passed instead of a movie detail; TrackProgress returns at
        /// once when it is set, so trailers never write a resume position.
        /// </summary>
        private bool _isTrailerPlay;
        /// <summary>
        /// Recent-titles list read from and written back to the secure cache; an updated entry is
        /// moved to index 0, so the list stays most recent first.
        /// </summary>
        private List<MovieDataModel> _recents;
        /// <summary>
        /// Set by the subtitle path when a subtitle file is ready before the media duration is
        /// known; MediaOnDurationChanged then attaches it.
        /// </summary>
        private bool isSubFetched = false;
        /// <summary>
        /// Set by MediaOnDurationChanged when the duration arrives before any subtitle file; the
        /// subtitle path then attaches the file itself.
        /// </summary>
        private bool isMediaDurationChanged = false;
        /// <summary>
        /// Makes MediaOnDurationChanged resume, attach the subtitle and start tracking at most once
        /// per view model, even if the event fires again.
        /// </summary>
        private bool isDurationHandled = false;
        /// <summary>
        /// Held while reading and setting isSubFetched and isMediaDurationChanged, because the
        /// subtitle loader runs at the same time as the media events; without it both sides could
        /// see the other flag unset and neither would attach the subtitle.
        /// </summary>
        private readonly object subtitleLock = new object();

        private readonly ISecureBlobCache _cacheSecure;
        private readonly IOpenSubtitleService _subtitleService;

        #endregion

        #region [Properties]

        /// <summary>
        /// Complete movie data
        /// </summary>
        public MovieDataModel Movie { get; set; }

        /// <summary>
        /// Complete model of movie detail
        /// </summary>
        public MovieDetailModel MovieDetail
        {
            get
            {
                return _movieDetail;
            }
            set
            {
                SetProperty(ref _movieDetail, value);
            }
        }

        /// <summary>
        /// Url of movie to play
        /// </summary>
        public string MovieUrl
        {
            get
            {
                return _movieUrl;
            }
            set
            {
                SetProperty(ref _movieUrl, value);
            }
        }

        /// <summary>
        /// Media player for running media
        /// </summary>
        public LibVLCS.MediaPlayer MediaPlayer
        {
            get { return _mediaPlayer; }
            set { SetProperty(ref _mediaPlayer, value); }
        }

        /// <summary>
        /// Indicator for stream media or not
        /// </summary>
        public bool CanPlay
        {
            get
            {
                return _canPlay;
            }
            set
            {
                SetProperty(ref _canPlay, value);
            }
        }

        /// <summary>
        /// Indicator for exit dialog visible or not
        /// </summary>
        public bool IsExitDialogVisible
        {
            get
            {
                return _isExitDialogVisible;
            }
            set
            {
                SetProperty(ref _isExitDialogVisible, value);
            }
        }

        /// <summary>
        /// Volume of media player
        /// </summary>
        public int CurrentVolume
        {
            get
            {
                return _currentVolume;
            }
            set
            {
                SetProperty(ref _currentVolume, value);
            }
        }

        /// <summary>
        /// Total seconds of movie
        /// </summary>
        public int TotalSeconds
        {
            get { return _totalSeconds; }
            private set { SetProperty(ref _totalSeconds, value); }
        }

        /// <summary>
        /// Current seconds of movie which is playing
        /// </summary>
        public int CurrentSecond
        {
            get { return _currentSecond; }
            set { SetProperty(ref _currentSecond, value); }
        }

        /// <summary>
        /// Total time spent human seen
        /// </summary>
        public int TotalSpentTime
        {
            get
            {
                return _totalSpentTime;
            }
            set
            {
                SetProperty(ref _totalSpentTime, value);
            }
        }

        /// <summary>
        /// Total streaming size of movie played
        /// </summary>
        public int TotalStreamingSize
        {
            get
            {
                return _totalStreamingSize;
            }
            set
            {
                SetProperty(ref _totalStreamingSize, value);
            }
        }

        /// <summary>
        /// Indicator for sound on or off
        /// </summary>
        public bool IsMute
        {
            get
            {
                return _isMute;
            }
            set
            {
                SetProperty(ref _isMute, value);
                // Pushes the value to the player when one exists; with no player only the bound
                // flag changes.
                if (MediaPlayer != null)
                {
                    MediaPlayer.Mute = value;
                }
            }
        }

        /// <summary>
        /// Indicator for playing the media or not
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
            set
            {
                SetProperty(ref _isPlaying, value);
            }
        }

        /// <summary>
        /// Position of the playing media in sec/min
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get
            {
                return _currentPosition;
            }
            private set
            {
                SetProperty(ref _currentPosition, value);
                // Keeps the whole-second value in step with the TimeSpan, truncating: 83.9 seconds
                // gives CurrentSecond 83.
                CurrentSecond = (int)_currentPosition.TotalSeconds;
            }
        }

        /// <summary>
        /// Total media length in sec/min
        /// </summary>
        public TimeSpan EndPosition
        {
            get
            {
                return _endPosition;
            }
            private set
            {
                SetProperty(ref _endPosition, value);
            }
        }

        /// <summary>
        /// Subtitle delay offset by user when seeking
        /// </summary>
        public long SubtitleDelay { get; set; }

        /// <summary>
        /// Indicator for loaded subtitles
        /// </summary>
        public bool DidSubLoaded { get; set; }

        /// <summary>
        /// Show exit dialog command
        /// </summary>
        public DelegateCommand ShowExitDialogCommand { get; set; }

        /// <summary>
        /// Close exit dialog command
        /// </summary>
        public DelegateCommand CloseExitDialogCommand { get; set; }

        /// <summary>
        /// Seek subtitle forward
        /// </summary>
        public DelegateCommand SeekSubtitleForwardCommand { get; set; }

        /// <summary>
        /// Seek subtitle backward
        /// </summary>
        public DelegateCommand SeekSubtitleBackwardCommand { get; set; }

        #endregion

        #region [Constructor]
        private string subtitlePath = string.Empty;

        public PlayerPageViewModel(INavigationService navigation, IOpenSubtitleService openSubtitleService, IEventAggregator eventAggregator, ISecureBlobCache cacheSecure, ISwipeMService swipeMService)
            : base(navigation, eventAggregator, swipeMService)
        {
            _subtitleService = openSubtitleService;
            _cacheSecure = cacheSecure;
            InitCommands();
        }

        #endregion

        #region [Methods]

        public override void InitCommands()
        {
            base.InitCommands();
            BackCommand = new DelegateCommand(() => GoBackAsync(null));
            // Despite its name this command shows no dialog: InitExit stops the player and
            // navigates back straight away.
            ShowExitDialogCommand = new DelegateCommand(InitExit);
            CloseExitDialogCommand = new DelegateCommand(() => IsExitDialogVisible = false);
            // Each press shifts the subtitle delay by half a second; see SeekSubtitle.
            SeekSubtitleForwardCommand = new DelegateCommand(() => SeekSubtitle(true));
            SeekSubtitleBackwardCommand = new DelegateCommand(() => SeekSubtitle(false));
        }

        /// <summary>
        /// Returns the movie data as route data
        /// </summary>
        /// <param name="parameters"></param>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                // Recents are loaded first because the duration handler, the trailer path and the
                // tracker all read _recents; a missing cache entry becomes an empty list.
                _recents = await _cacheSecure.GetList<MovieDataModel>("Recent Titles");
                if (_recents == null)
                {
                    _recents = new List<MovieDataModel>();
                }

                if (parameters["MovieData"] is MovieDataModel movieData)
                {
                    // Movie becomes a new MovieDataModel filled by Clone rather than the passed
                    // object, and this instance is what gets stored in recents.
                    MovieDataModel clonedMovie = new MovieDataModel();
                    movieData.Clone(ref clonedMovie);
                    Movie = clonedMovie;
                }

                if (parameters["MovieDetail"] is MovieDetailModel movieDetail)
                {
                    MovieDetail = movieDetail;
                    // Prefers WasabiUrl1, then WasabiUrl2, then OrgUrl; StartStreaming recomputes
                    // MovieUrl in a different order, and its choice is the one used for playback.
                    MovieUrl = string.IsNullOrWhiteSpace(movieDetail.WasabiUrl1) ? string.IsNullOrWhiteSpace(movieDetail.WasabiUrl2) ? movieDetail.OrgUrl : movieDetail.WasabiUrl2 : movieDetail.WasabiUrl1;

                    // Fresh tokens for each movie playback; OnNavigatedFrom cancels both.
                    _isTrailerPlay = false;
                    subLoaderToken = new CancellationTokenSource();
                    playbackTrackToken = new CancellationTokenSource();
                    await StartStreaming();
                }
                else if (parameters["MovieTrailerUrl"] is string trailerUrl)
                {
                    // MovieDetail wins when both parameters are present; the trailer path runs
                    // only without it and creates no tokens.
                    _isTrailerPlay = true;
                    await PlayTrailer(trailerUrl);
                }

            }
            catch (Exception ex)
            {
                App.LogError($"{System.Reflection.MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }

            // Runs after the awaited setup has finished or failed, since exceptions above are
            // caught and logged.
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Stop tracking and pause playback
        /// </summary>
        /// <param name="parameters"></param>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            try
            {
                // Cancelling playbackTrackToken makes the next TrackProgress tick return false and
                // end the timer; the null checks cover trailers, which never create tokens.
                subLoaderToken?.Cancel();
                playbackTrackToken?.Cancel();

                // Setting IsPlaying false also ends the timer at its next tick, because the timer
                // callback returns IsPlaying.
                IsPlaying = false;
                // Pauses and keeps the player and its position; InitExit stops it instead.
                MediaPlayer?.Pause();
                base.OnNavigatedFrom(parameters);
            }
            catch (Exception ex)
            {
                App.LogError($"PlayerPage Navigating From: {ex.Message}", ex);
            }
        }

        #region [Privates]

        /// <summary>
        /// Initialize durations and fire events for duration change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void MediaOnDurationChanged(object sender, LibVLCS.MediaDurationChangedEventArgs e)
        {
            try
            {
                // e.Duration is in milliseconds: 5,400,000 ms gives TotalSeconds 5400 and
                // EndPosition 01:30:00. These two update on every event, before the once-only
                // check.
                TotalSeconds = (int)e.Duration / 1000;
                EndPosition = TimeSpan.FromSeconds(TotalSeconds);

                // Streaming can raise the event again; only the first one resumes, attaches the
                // subtitle and starts tracking.
                if (isDurationHandled)
                    return;
                isDurationHandled = true;

                string soundSetting = await _cacheSecure.GetSetting("EnableSound");

                if (MediaPlayer != null)
                {
                    // Resumes from the saved millisecond position in recents; with no saved entry
                    // or a zero position, playback starts one second in (Time = 1000).
                    MovieDataModel foundRecent = _recents.FirstOrDefault(r => r.Id == Movie?.Id);
                    if (foundRecent?.PlayedDuration > 0)
                    {
                        MediaPlayer.Time = foundRecent.PlayedDuration;
                    }
                    else
                    {
                        MediaPlayer.Time = 1000;
                    }

                    // Mute is the negation of the EnableSound setting as converted by
                    // AppCommon.ToBoolean, so sound plays only when that conversion yields true.
                    MediaPlayer.Mute = !AppCommon.ToBoolean(soundSetting);

                    /// if sub is fetched already then add it
                    lock (subtitleLock)
                    {
                        // If the subtitle loader finished first it left isSubFetched set, so the
                        // file is attached now; otherwise the flag records that the duration is
                        // known and the loader attaches when it finishes.
                        if (isSubFetched)
                            AddSubtitle();
                        else
                            isMediaDurationChanged = true;
                    }

                    MediaPlayer.Play();
                }
                // Called even when MediaPlayer is null; TrackProgress itself returns early for
                // trailers.
                TrackProgress();
            }
            catch (Exception ex)
            {
                App.LogError($"{System.Reflection.MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
        }

        private void MediaPlayer_Buffering(object sender, LibVLCS.MediaPlayerBufferingEventArgs e)
        {
            // e.Cache is the buffer fill percentage; anything below 100 shows the loader, and
            // TrackProgress skips saving on ticks while IsLoading is true.
            IsLoading = e.Cache != 100;
        }

        private async void MediaPlayer_EncounteredError(object sender, EventArgs e)
        {
            try
            {
                // Clears the loader that Buffering may have left on, then shows the localized
                // error text from the application resources.
                IsLoading = false;
                ShowToast((Application.Current.Resources["ErrorOccurred"] as string), ToastLengthType.Long);
                await Task.Run(() =>
                {
                });
            }
            catch (Exception ex)
            {
                App.LogError($"On Play Error Occurred: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Timer ticking event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SeekbarTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                CurrentPosition = TimeSpan.FromMilliseconds(MediaPlayer?.Time ?? 0);
                TotalSpentTime += 1;
            }
            catch { }
        }

        /// <summary>
        /// Streaming the movie from the url
        /// </summary>
        /// <returns></returns>
        private async Task StartStreaming()
        {
            // Title is the TitleDisplayName entry whose Language matches the cached Language
            // setting, or null when none matches or the list is null.
            string language = await _cacheSecure.GetSetting("Language");
            Title = MovieDetail.TitleDisplayName?.FirstOrDefault(t => t.Language == language)?.Title;

            // The order here is WasabiUrl1, OrgUrl, then WasabiUrl2, replacing the value set in
            // OnNavigatedTo; if all are blank a toast is shown, no player is created and
            // LoadSubtitle does not run.
            MovieUrl = !string.IsNullOrWhiteSpace(MovieDetail.WasabiUrl1) ? MovieDetail.WasabiUrl1 : !string.IsNullOrWhiteSpace(MovieDetail.OrgUrl) ? MovieDetail.OrgUrl : MovieDetail.WasabiUrl2;

            if (string.IsNullOrWhiteSpace(MovieUrl))
            {
                ShowToast("Invalid URL.", ToastLengthType.Long); return;
            }

            // The URL is decoded before building the Uri, so an escaped name such as
            // Movie%20One.mkv becomes Movie One.mkv; LoadSubtitle decodes MovieUrl the same way to
            // derive the subtitle file name.
            string decodedUrl = HttpUtility.UrlDecode(MovieUrl);
            _currentMedia = new LibVLCS.Media(App.Vlc, new Uri(decodedUrl));

            /// Set sub encoding from chars set
            string subEncoding = "Windows-1252";
            // Tells VLC's subtitle decoder the text encoding: EUC-KR when App.SubtitleLanguage is
            // ko in any letter case, otherwise Windows-1252.
            if (App.SubtitleLanguage.ToLower() == "ko")
            {
                subEncoding = "EUC-KR";
            }
            else
            {
                subEncoding = "Windows-1252";
            }

            _currentMedia.AddOption(":subsdec-encoding=" + subEncoding);
            // Subscribed before Play, so the first duration report reaches MediaOnDurationChanged,
            // which does the resume and subtitle work.
            _currentMedia.DurationChanged += MediaOnDurationChanged;

            MediaPlayer = new LibVLCS.MediaPlayer(App.Vlc);
            MediaPlayer.EncounteredError += MediaPlayer_EncounteredError;
            MediaPlayer.Buffering += MediaPlayer_Buffering;
            MediaPlayer.Media = _currentMedia;

            CanPlay = true;

            MediaPlayer.Play();

            App.MediaPlayer = MediaPlayer;
            IsPlaying = true;

            // Not awaited: subtitles load in the background while the stream starts, and the
            // subtitleLock handshake lets whichever of the loader and the duration event finishes
            // second attach the file.
            this.LoadSubtitle().ConfigureAwait(false);
        }

        private async Task PlayTrailer(string url)
        {
            try
            {
                // The youtu test also matches youtu.be short links; such URLs are resolved through
                // YoutubeExplode, while any other URL goes to VLC directly.
                bool isYoutubeVIdeo = url.Contains("youtube", StringComparison.OrdinalIgnoreCase) || url.Contains("youtu", StringComparison.OrdinalIgnoreCase);

                CanPlay = true;

                LibVLCS.Media media;
                if (isYoutubeVIdeo)
                {
                    YoutubeExplode.YoutubeClient ytClient = new YoutubeExplode.YoutubeClient();
                    try
                    {
                        // Fetching the video metadata first checks that it is available; on
                        // failure the page navigates back and nothing plays.
                        await ytClient.Videos.GetAsync(url);
                    }
                    catch (Exception ex)
                    {
                        App.LogError($"Trailer Video not available for title: {Movie?.Title} ({url})", ex);
                        GoBackAsync(null);
                        return;
                    }

                    IEnumerable<YoutubeExplode.Videos.Streams.MuxedStreamInfo> mergeableStreams = (await ytClient.Videos.Streams.GetManifestAsync(url)).GetMuxedStreams();
                    // Muxed streams carry audio and video together. The tallest stream at or below
                    // 720 lines is preferred, so heights 1080, 720 and 360 give 720. A single
                    // stream is used whatever its height, and if every stream is above 720, First
                    // throws and the outer catch logs it.
                    IOrderedEnumerable<YoutubeExplode.Videos.Streams.MuxedStreamInfo> orderedStreams = mergeableStreams.OrderByDescending(s => s.VideoQuality.MaxHeight);
                    YoutubeExplode.Videos.Streams.IVideoStreamInfo chosenStream = orderedStreams.FirstOrDefault();

                    if (orderedStreams != null && orderedStreams.Count() > 1)
                    {
                        if (chosenStream.VideoQuality.MaxHeight > 720)
                        {
                            chosenStream = mergeableStreams.Where(s => s.VideoQuality.MaxHeight <= 720).OrderByDescending(s => s.VideoQuality.MaxHeight).First();
                        }
                    }

                    /// set the player
                    MediaPlayer = new LibVLCS.MediaPlayer(App.Vlc);
                    // The YouTube stream URL is parsed over the network before playing, and
                    // because this media was never set on the player it is passed to Play below.
                    media = new LibVLCS.Media(App.Vlc, chosenStream.Url, LibVLCS.FromType.FromLocation);
                    await media.Parse(LibVLCS.MediaParseOptions.ParseNetwork);
                }
                else
                {
                    media = new LibVLCS.Media(App.Vlc, new Uri(url));
                    // Here the media is given to the player at construction with hardware decoding
                    // enabled, so a plain Play is enough below.
                    MediaPlayer = new LibVLCS.MediaPlayer(media) { EnableHardwareDecoding = true };
                    media.Dispose();
                }

                if (isYoutubeVIdeo) MediaPlayer.Play(media);
                else MediaPlayer.Play();

                App.MediaPlayer = MediaPlayer;

                // Moves the trailer's title to the front of recents without a played position;
                // Movie must be set here, otherwise the exception is caught and logged after
                // playback has already started.
                MovieDataModel foundRecent = _recents.FirstOrDefault(r => r.Id == Movie.Id);
                foundRecent ??= Movie;
                int oldIndex = _recents.IndexOf(foundRecent);
                if (oldIndex >= 0)
                {
                    _recents.RemoveAt(oldIndex);
                }

                foundRecent.IsRecent = true;
                _recents.Insert(0, foundRecent);

                // The save is started without awaiting it, so IsPlaying is set before the cache
                // write completes.
                this.CacheRecent(_recents).ConfigureAwait(false);
                IsPlaying = true;

            }
            catch (Exception ex)
            {
                App.LogError($"{System.Reflection.MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Load subtitles for the current movie
        /// </summary>
        /// <returns></returns>
        private async Task LoadSubtitle()
        {
            string fileUrl = string.Empty;
            try
            {
                var folder = Xamarin.Essentials.FileSystem.AppDataDirectory;

                // First looks for an existing subtitle in the app data folder, matched by the
                // decoded URL's file name without extension; for a URL ending in Movie.One.mkv the
                // name is Movie.One.
                if (!string.IsNullOrWhiteSpace(MovieUrl))
                {
                    fileUrl = HttpUtility.UrlDecode(MovieUrl);

                    if (!string.IsNullOrWhiteSpace(folder))
                    {
                        var titleName = System.IO.Path.GetFileNameWithoutExtension(fileUrl);
                        subtitlePath = _subtitleService.GetSrtFileFromFolder(folder, titleName);
                    }
                }

                // Next asks the app's own server silently; on success the subtitle is already
                // attached or queued, so the method returns after the toast. Only then does it
                // fall back to OpenSubtitles, using the file name, the stored hash and the IMDb
                // number.
                if (string.IsNullOrWhiteSpace(subtitlePath))
                {
                    var done = await ExecuteLoadSrtFromServer(folder, silentLoad: true);
                    if (done)
                    {
                        ShowToast(this.GetResource("SubtitleLoaded"), ToastLengthType.Long); return;
                    }
                    else
                    {
                        // The tt prefix is removed before conversion, so tt0111161 reaches
                        // AppCommon.ToInt32 as 0111161.
                        var imdbId = AppCommon.ToInt32(Movie.ImdbId?.Replace("tt", ""));
                        var hash = Movie.Hash;
                        subtitlePath = await _subtitleService.GetFromOpenSubServer(System.IO.Path.GetFileName(fileUrl), hash, imdbId, folder);
                    }
                }

                if (!string.IsNullOrWhiteSpace(subtitlePath))
                {
                    try
                    {
                        if (subtitlePath.ToCharArray()[0] == '/')
                            subtitlePath = subtitlePath.Substring(1);

                        /// if media duration is not loaded then skip it
                        lock (subtitleLock)
                        {
                            // Mirror of the check in MediaOnDurationChanged: attach now if the
                            // duration has already arrived, otherwise leave isSubFetched set for
                            // the duration handler.
                            if (isMediaDurationChanged)
                                AddSubtitle();
                            else
                                isSubFetched = true;
                        }

                    }
                    catch
                    {
                        ShowToast(this.GetResource("SubtitleLoadError"), ToastLengthType.Long);
                    }
                }
                else
                {
                    // Shown when none of the three sources produced a path.
                    ShowToast(this.GetResource("SubtitleNotExist"), ToastLengthType.Long);
                }
            }
            catch (Exception ex)
            {
                App.LogError($"{System.Reflection.MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
        }

        private async Task<bool> ExecuteLoadSrtFromServer(string folder, bool silentLoad = false)
        {
            try
            {
                // Both the base URL and MovieUrl are needed for the request; when either is blank
                // an error toast appears even in silent mode, and LoadSubtitle falls through to
                // OpenSubtitles.
                if (string.IsNullOrWhiteSpace(App.SwipeBaseUrl))
                {
                    ShowToast(this.GetResource("ErrorOccurred"), ToastLengthType.Long);
                    return false;
                }

                if (string.IsNullOrWhiteSpace(MovieUrl))
                {
                    ShowToast(this.GetResource("ErrorOccurred"), ToastLengthType.Long);
                    return false;
                }

                var movieTitle = System.IO.Path.GetFileNameWithoutExtension(HttpUtility.UrlDecode(MovieUrl));
                // Looks up the subtitle by MovieDetail.Id and the decoded file name without
                // extension, saving it into folder; the returned path is stored in the shared
                // subtitlePath.
                subtitlePath = await _swipeM.GetSubtitle(App.SwipeBaseUrl, MovieDetail.Id, movieTitle, folder);
                if (string.IsNullOrWhiteSpace(subtitlePath))
                {
                    // silentLoad suppresses only the not-found and load-error toasts, so the
                    // automatic attempt from LoadSubtitle stays quiet before the fallback.
                    if (!silentLoad)
                        ShowToast(this.GetResource("SubtitleNotExist"), ToastLengthType.Long);
                    return false;
                }

                if (subtitlePath.ToCharArray()[0] == '/')
                    subtitlePath = subtitlePath.Substring(1);

                /// if media duration is not loaded then skip it
                lock (subtitleLock)
                {
                    // Same handshake as in LoadSubtitle; returning true tells LoadSubtitle not to
                    // try OpenSubtitles.
                    if (isMediaDurationChanged)
                        AddSubtitle();
                    else
                        isSubFetched = true;
                }

                return true;
            }
            catch (Exception)
            {
                if (!silentLoad)
                    ShowToast(this.GetResource("SubtitleLoadError"), ToastLengthType.Long);
            }
            return false;
        }


        /// <summary>
        /// Exit from player
        /// </summary>
        private void InitExit()
        {
            // Stops rather than pauses, unlike OnNavigatedFrom, which still runs during the
            // navigation back.
            MediaPlayer?.Stop();
            GoBackAsync(null);
        }

        /// <summary>
        /// Track progress of each video user is watching
        /// </summary>
        private void TrackProgress()
        {
            if (_isTrailerPlay)
                return;

            // Fires every five seconds through the platform timer; returning false ends it, so it
            // stops on token cancellation or on the first tick after IsPlaying turns false, while
            // ticks during buffering are skipped but keep it alive.
            Device.StartTimer(new TimeSpan(0, 0, 5), () =>
            {
                if (playbackTrackToken.IsCancellationRequested)
                    return false;

                if (IsLoading)
                    return true;

                // The save runs on the thread pool and is not awaited, so the tick returns at
                // once; the shared _recents list is reordered from that thread.
                Task.Run(() =>
                {
                    try
                    {
                        // Uses the existing entry for this movie or Movie itself, so a first-time
                        // watch adds a new entry.
                        MovieDataModel foundRecent = _recents.FirstOrDefault(r => r.Id == Movie.Id);
                        foundRecent ??= Movie;

                        long playedDuration = MediaPlayer?.Time ?? 0;
                        // Nothing is saved until the player reports a positive time, so a stream
                        // that has not started leaves recents untouched.
                        if (playedDuration > 0)
                        {
                            int oldIndex = _recents.IndexOf(foundRecent);
                            if (oldIndex >= 0)
                            {
                                _recents.RemoveAt(oldIndex);
                            }

                            // Positions are stored in milliseconds as reported by the player, and
                            // MediaOnDurationChanged reads PlayedDuration back as the resume
                            // point. PlayedByUrl and Endpoint are set only while still null, so
                            // the first recorded values are kept.
                            foundRecent.PlayedDuration = playedDuration;
                            foundRecent.TotalPlayDuration = MediaPlayer.Length;
                            foundRecent.RecentCreatedOn = DateTime.Now;
                            foundRecent.IsRecent = true;
                            foundRecent.PlayedByUrl ??= MovieUrl;
                            foundRecent.Endpoint ??= App.SwipeBaseUrl;

                            _recents.Insert(0, foundRecent);
                            this.CacheRecent(_recents).ConfigureAwait(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        App.LogError($"{System.Reflection.MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
                    }
                });

                return IsPlaying;
            });
        }

        /// <summary>
        /// Cache the list of watched movies
        /// </summary>
        /// <param name="recents"></param>
        /// <returns></returns>
        private async Task CacheRecent(List<MovieDataModel> recents)
        {
            // Invalidates, then inserts under the same key that OnNavigatedTo reads; the object
            // stored is the _recents field.
            await _cacheSecure.Invalidate("Recent Titles");
            await _cacheSecure.InsertObject("Recent Titles", _recents);
        }

        /// <summary>
        /// Attach the loaded subtitle file to the player
        /// </summary>
        private void AddSubtitle()
        {
            // Removes slaves on the current media, then adds the file as a subtitle slave with
            // select set to true so VLC switches to it; MediaPlayer must exist when this runs.
            MediaPlayer.Media?.ClearSlaves();
            MediaPlayer.AddSlave(LibVLCS.MediaSlaveType.Subtitle, "file:///" + subtitlePath, true);

            ShowToast(this.GetResource("SubtitleLoaded"), ToastLengthType.Long);
            DidSubLoaded = true;

            // Publishing lets subscribers elsewhere show the subtitle controls, while DidSubLoaded
            // records the same state on this view model.
            _eventAggregator?.GetEvent<ShowSubtitleControlsEvent>()?.Publish();
        }

        public void SeekSubtitle(bool doPositiveSync)
        {
            try
            {
                if (doPositiveSync)
                {
                    // SetSpuDelay takes microseconds, so each press moves the delay by 500,000 µs,
                    // half a second.
                    SubtitleDelay += 500000;
                }
                else
                {
                    SubtitleDelay -= 500000;
                }

                // The toast is shown only when VLC accepts the delay, and its sign is the reverse
                // of the stored value: after one forward press SubtitleDelay is 500000 and the
                // toast reads CC: -0.50sec, while one backward press from zero reads CC: 0.50sec.
                if (MediaPlayer.SetSpuDelay(SubtitleDelay))
                {
                    string subtitleOffset = SubtitleDelay == 0 ? "0" : (Math.Abs(SubtitleDelay).ToDouble() / 1000000).ToString("F2");
                    ShowToast($"CC: {(SubtitleDelay < 0 ? "" : "-")}{subtitleOffset}sec", ToastLengthType.Short);
                }
            }
            catch (Exception ex)
            {
                App.LogError($"Sub Seek: {ex.Message}", ex);
            }
        }



        #endregion

        #endregion
    }
}
