/*
 * Hosts a PlayerView in a grid, turning the device to landscape full screen while the page is
 * shown and back to portrait when it leaves. The constructor builds the player. A resume event
 * rebuilds it, then plays, pauses, may pick a second audio track and seeks. Player buttons are
 * passed on to commands on the PlayerPageViewModel held in BindingContext. OnDisappearing and
 * OnBackButtonPressed share isStopCalled so that only the first of them stops the media player.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Lorrorix.Common;
using Lorrorix.Controls;
using Lorrorix.Events;
using Lorrorix.ViewModels;
using Prism.Events;
using Xamarin.Forms;

namespace Lorrorix.Views
{
    public partial class PlayerPage : BaseContentPage
    {
        private readonly Services.IDeviceService _deviceService;

        /// <summary>
        /// Replaced on each PreparePlayer call; the grid is cleared first, so it only ever holds
        /// the newest instance.
        /// </summary>
        private PlayerView player;

        /// <summary>
        /// Set once a stop is issued and never reset, so later exits of this page skip the stop.
        /// </summary>
        private bool isStopCalled = false;

        /// <summary>
        /// Kept so OnDisappearing can unsubscribe exactly the subscriptions made in OnAppearing.
        /// </summary>
        private SubscriptionToken resumePlayToken;
        private SubscriptionToken subControlsToken;

        public PlayerPage(IEventAggregator eventAggregator)
        {
            InitializeComponent();

            _eventAggregator = eventAggregator;

            // Not awaited: the wiring after PreparePlayer's first await can finish after the
            // constructor returns.
            PreparePlayer().ConfigureAwait(false);

            _deviceService = DependencyService.Get<Lorrorix.Services.IDeviceService>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed only while the page is shown, so pages left behind get no events.
            resumePlayToken = _eventAggregator.GetEvent<ResumePlaybackEvent>()?.Subscribe(ResumePlay);

            subControlsToken = _eventAggregator?.GetEvent<ShowSubtitleControlsEvent>()?.Subscribe(() => { player.ShowSubSeekOptions = true; });

            _deviceService.RotateTo(RotationType.Landscape);
            _deviceService.EnterFullScreen();

            // Skipped while the player or its inner Player is not built yet.
            if (player?.Player != null)
            {
                player.Player.PlaybackControls.IsCastButtonVisible = false;
            }
        }

        protected override async void OnDisappearing()
        {
            try
            {
                _eventAggregator.GetEvent<ResumePlaybackEvent>()?.Unsubscribe(resumePlayToken);
                _eventAggregator?.GetEvent<ShowSubtitleControlsEvent>()?.Unsubscribe(subControlsToken);

                _deviceService.RotateTo(RotationType.Portrait);
                _deviceService.ExitFullScreen();

                // The stop and base call run in a continuation after this yield, not inside the
                // call that raised OnDisappearing.
                await Task.Delay(1);

                if (!isStopCalled)
                {
                    isStopCalled = true;
                    player?.Player?.MediaPlayer?.Stop();
                }

                base.OnDisappearing();
            }
            catch (Exception e)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name, e);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                if (!isStopCalled)
                {
                    isStopCalled = true;
                    player?.Player?.MediaPlayer?.Stop();
                }
            }
            catch (Exception e)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + e.Message, e);
            }

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// playPosition is in milliseconds, so 90000 seeks to 1:30.
        /// </summary>
        private async void ResumePlay(long playPosition)
        {
            try
            {
                await PreparePlayer();

                if (BindingContext is PlayerPageViewModel viewModel)
                {
                    // A brief play then pause, each followed by a 10 ms wait, comes before the
                    // track choice and the seek.
                    viewModel.MediaPlayer?.Play();

                    await Task.Delay(10);

                    viewModel.MediaPlayer?.Pause();

                    // Index 1 is picked only when more than one track exists; with one track, or a
                    // null player, the comparison is false and the track is left as is.
                    if (viewModel.MediaPlayer?.AudioTrackCount > 1)
                    {
                        viewModel.MediaPlayer.SetAudioTrack(1);
                    }

                    await Task.Delay(10);

                    viewModel.MediaPlayer?.SeekTo(TimeSpan.FromMilliseconds(playPosition));
                }
            }
            catch (Exception e)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + e.Message, e);
            }
        }

        private async Task PreparePlayer()
        {
            try
            {
                // Takes the page's BindingContext as it is at build time.
                player = new PlayerView
                {
                    BindingContext = BindingContext
                };

                await Task.Run(() =>
                {
                });

                player.OnExitClicked += BtnExit_Clicked;
                player.OnSubSeekForwardClicked += BtnSubSeekForward_Clicked;
                player.OnSubSeekBackwardClicked += BtnSubSeekBackward_Clicked;
                player.Player.PlaybackControls.IsCastButtonVisible = false;

                // Clearing first drops any earlier player, so a rebuild from ResumePlay never
                // leaves two views in the grid.
                grdPlayerContainer.Children.Clear();
                grdPlayerContainer.Children.Add(player);
            }
            catch (Exception e)
            { 
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + e.Message, e);
            }
        }

        /// <summary>
        /// Each button handler casts BindingContext to PlayerPageViewModel and runs the matching
        /// command.
        /// </summary>
        private void BtnExit_Clicked(object sender, EventArgs e)
        {
            ((PlayerPageViewModel)BindingContext)?.ShowExitDialogCommand?.Execute();
        }

        private void BtnSubSeekForward_Clicked(object sender, EventArgs e)
        {
            ((PlayerPageViewModel)BindingContext)?.SeekSubtitleForwardCommand?.Execute();
        }

        private void BtnSubSeekBackward_Clicked(object sender, EventArgs e)
        {
            ((PlayerPageViewModel)BindingContext)?.SeekSubtitleBackwardCommand?.Execute();
        }
    }
}
