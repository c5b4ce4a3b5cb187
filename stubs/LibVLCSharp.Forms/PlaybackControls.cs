// Stand-in for LibVLCSharp.Forms' PlaybackControls: the properties the app's player XAML and control template use, the
// template the app keeps under the resource key "PlaybackControlsTemplate", and the template's named parts over the
// MediaPlayer: play/pause, the elapsed and remaining time and the seek bar (once a second), rewind and seek by a fixed step,
// a user's move of the seek bar, the aspect ratios, and the tracks overlay with libvlc's audio, video and subtitle tracks.
using System;
using System.Linq;
using LibVLCSharp.Shared;
using LibVLCSharp.Shared.Structures;
using Xamarin.Forms;

namespace LibVLCSharp.Forms.Shared
{
    /// <summary>
    /// Unlike LibVLCSharp's PlaybackControls, nothing here hides the controls after a delay or
    /// updates ErrorMessage and BufferingProgress, so those show only what is set from outside.
    /// </summary>
    public class PlaybackControls : TemplatedView
    {
        public static readonly BindableProperty MediaPlayerProperty = BindableProperty.Create(nameof(MediaPlayer), typeof(MediaPlayer), typeof(PlaybackControls),
            propertyChanged: (b, o, n) => ((PlaybackControls)b).Watch((MediaPlayer)o, (MediaPlayer)n));
        public static readonly BindableProperty ErrorMessageProperty = Create<string>(nameof(ErrorMessage));
        public static readonly BindableProperty BufferingProgressProperty = Create<double>(nameof(BufferingProgress));
        public static readonly BindableProperty MainColorProperty = Create(nameof(MainColor), Color.Default);
        public static readonly BindableProperty ForegroundProperty = Create(nameof(Foreground), Color.White);
        public static readonly BindableProperty ButtonBarStartAreaProperty = Create<View>(nameof(ButtonBarStartArea));
        public static readonly BindableProperty ButtonBarEndAreaProperty = Create<View>(nameof(ButtonBarEndArea));
        public static readonly BindableProperty IsSeekBarVisibleProperty = Create(nameof(IsSeekBarVisible), true);
        public static readonly BindableProperty IsRewindButtonVisibleProperty = Create(nameof(IsRewindButtonVisible), true);
        public static readonly BindableProperty IsSeekButtonVisibleProperty = Create(nameof(IsSeekButtonVisible), true);
        public static readonly BindableProperty IsTracksButtonVisibleProperty = Create(nameof(IsTracksButtonVisible), true);
        public static readonly BindableProperty IsAspectRatioButtonVisibleProperty = Create(nameof(IsAspectRatioButtonVisible), true);
        /// <summary>
        /// No lock or cast button is wired here, so this flag and IsCastButtonVisible only reach
        /// the template, while LibVLCSharp's PlaybackControls locks the controls and casts to a
        /// renderer.
        /// </summary>
        public static readonly BindableProperty IsLockButtonVisibleProperty = Create(nameof(IsLockButtonVisible), true);
        public static readonly BindableProperty IsCastButtonVisibleProperty = Create(nameof(IsCastButtonVisible), true);
        public static readonly BindableProperty MessageStyleProperty = Create<Style>(nameof(MessageStyle));
        public static readonly BindableProperty ControlsPanelStyleProperty = Create<Style>(nameof(ControlsPanelStyle));
        public static readonly BindableProperty ElapsedTimeLabelStyleProperty = Create<Style>(nameof(ElapsedTimeLabelStyle));
        public static readonly BindableProperty RemainingTimeLabelStyleProperty = Create<Style>(nameof(RemainingTimeLabelStyle));
        public static readonly BindableProperty SeekBarStyleProperty = Create<Style>(nameof(SeekBarStyle));
        public static readonly BindableProperty ButtonBarStyleProperty = Create<Style>(nameof(ButtonBarStyle));
        public static readonly BindableProperty PlayPauseButtonStyleProperty = Create<Style>(nameof(PlayPauseButtonStyle));
        public static readonly BindableProperty RewindButtonStyleProperty = Create<Style>(nameof(RewindButtonStyle));
        public static readonly BindableProperty SeekButtonStyleProperty = Create<Style>(nameof(SeekButtonStyle));
        public static readonly BindableProperty AspectRatioButtonStyleProperty = Create<Style>(nameof(AspectRatioButtonStyle));

        private const long SeekStep = 5000;

        // The aspect ratios the AspectRatioButton steps through; null is the video's own.
        private static readonly string[] AspectRatios = { null, "16:9", "4:3", "1:1" };

        private Button _playPauseButton, _tracksButton, _rewindButton, _seekButton, _aspectRatioButton;
        private Label _elapsed, _remaining, _aspectRatioLabel;
        private Slider _seekBar;
        private View _tracksOverlay;
        private ListView _audioTracks, _videoTracks, _subtitleTracks;
        private long _second = -1;
        private bool _followingPosition;
        private int _aspectRatio;

        public PlaybackControls()
        {
            SetDynamicResource(ControlTemplateProperty, "PlaybackControlsTemplate");
        }

        public MediaPlayer MediaPlayer { get => (MediaPlayer)GetValue(MediaPlayerProperty); set => SetValue(MediaPlayerProperty, value); }
        public string ErrorMessage { get => (string)GetValue(ErrorMessageProperty); set => SetValue(ErrorMessageProperty, value); }
        public double BufferingProgress { get => (double)GetValue(BufferingProgressProperty); set => SetValue(BufferingProgressProperty, value); }
        public Color MainColor { get => (Color)GetValue(MainColorProperty); set => SetValue(MainColorProperty, value); }
        public Color Foreground { get => (Color)GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }
        public View ButtonBarStartArea { get => (View)GetValue(ButtonBarStartAreaProperty); set => SetValue(ButtonBarStartAreaProperty, value); }
        public View ButtonBarEndArea { get => (View)GetValue(ButtonBarEndAreaProperty); set => SetValue(ButtonBarEndAreaProperty, value); }
        public bool IsSeekBarVisible { get => (bool)GetValue(IsSeekBarVisibleProperty); set => SetValue(IsSeekBarVisibleProperty, value); }
        public bool IsRewindButtonVisible { get => (bool)GetValue(IsRewindButtonVisibleProperty); set => SetValue(IsRewindButtonVisibleProperty, value); }
        public bool IsSeekButtonVisible { get => (bool)GetValue(IsSeekButtonVisibleProperty); set => SetValue(IsSeekButtonVisibleProperty, value); }
        public bool IsTracksButtonVisible { get => (bool)GetValue(IsTracksButtonVisibleProperty); set => SetValue(IsTracksButtonVisibleProperty, value); }
        public bool IsAspectRatioButtonVisible { get => (bool)GetValue(IsAspectRatioButtonVisibleProperty); set => SetValue(IsAspectRatioButtonVisibleProperty, value); }
        public bool IsLockButtonVisible { get => (bool)GetValue(IsLockButtonVisibleProperty); set => SetValue(IsLockButtonVisibleProperty, value); }
        public bool IsCastButtonVisible { get => (bool)GetValue(IsCastButtonVisibleProperty); set => SetValue(IsCastButtonVisibleProperty, value); }
        public Style MessageStyle { get => (Style)GetValue(MessageStyleProperty); set => SetValue(MessageStyleProperty, value); }
        public Style ControlsPanelStyle { get => (Style)GetValue(ControlsPanelStyleProperty); set => SetValue(ControlsPanelStyleProperty, value); }
        public Style ElapsedTimeLabelStyle { get => (Style)GetValue(ElapsedTimeLabelStyleProperty); set => SetValue(ElapsedTimeLabelStyleProperty, value); }
        public Style RemainingTimeLabelStyle { get => (Style)GetValue(RemainingTimeLabelStyleProperty); set => SetValue(RemainingTimeLabelStyleProperty, value); }
        public Style SeekBarStyle { get => (Style)GetValue(SeekBarStyleProperty); set => SetValue(SeekBarStyleProperty, value); }
        public Style ButtonBarStyle { get => (Style)GetValue(ButtonBarStyleProperty); set => SetValue(ButtonBarStyleProperty, value); }
        public Style PlayPauseButtonStyle { get => (Style)GetValue(PlayPauseButtonStyleProperty); set => SetValue(PlayPauseButtonStyleProperty, value); }
        public Style RewindButtonStyle { get => (Style)GetValue(RewindButtonStyleProperty); set => SetValue(RewindButtonStyleProperty, value); }
        public Style SeekButtonStyle { get => (Style)GetValue(SeekButtonStyleProperty); set => SetValue(SeekButtonStyleProperty, value); }
        public Style AspectRatioButtonStyle { get => (Style)GetValue(AspectRatioButtonStyleProperty); set => SetValue(AspectRatioButtonStyleProperty, value); }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _playPauseButton = Wire(_playPauseButton, "PlayPauseButton", OnPlayPauseClicked);
            _tracksButton = Wire(_tracksButton, "TracksButton", OnTracksClicked);
            _rewindButton = Wire(_rewindButton, "RewindButton", OnRewindClicked);
            _seekButton = Wire(_seekButton, "SeekButton", OnSeekClicked);
            _aspectRatioButton = Wire(_aspectRatioButton, "AspectRatioButton", OnAspectRatioClicked);
            _elapsed = GetTemplateChild("ElapsedTimeLabel") as Label;
            _remaining = GetTemplateChild("RemainingTimeLabel") as Label;
            _aspectRatioLabel = GetTemplateChild("AspectRatioLabel") as Label;
            _tracksOverlay = GetTemplateChild("TracksOverlayView") as View;

            if (_seekBar != null)
                _seekBar.ValueChanged -= OnSeekBarValueChanged;
            _seekBar = GetTemplateChild("SeekBar") as Slider;
            if (_seekBar != null)
                _seekBar.ValueChanged += OnSeekBarValueChanged;

            foreach (var (name, text) in new[] { ("AudioTracksLabel", "Audio"), ("VideoTracksLabel", "Video"), ("SubtileTracksLabel", "Subtitles") })
            {
                if (GetTemplateChild(name) is Label label)
                    label.Text = text;
            }
            _audioTracks = Wire(_audioTracks, "AudioTracksListView");
            _videoTracks = Wire(_videoTracks, "VideoTracksListView");
            _subtitleTracks = Wire(_subtitleTracks, "SubtitlesTracksListView");
        }

        private Button Wire(Button old, string name, EventHandler handler)
        {
            if (old != null)
                old.Clicked -= handler;
            var button = GetTemplateChild(name) as Button;
            if (button != null)
                button.Clicked += handler;
            return button;
        }

        private ListView Wire(ListView old, string name)
        {
            if (old != null)
                old.ItemTapped -= OnTrackTapped;
            var list = GetTemplateChild(name) as ListView;
            if (list != null)
                list.ItemTapped += OnTrackTapped;
            return list;
        }

        private void OnPlayPauseClicked(object sender, EventArgs e)
        {
            if (MediaPlayer == null)
            {
                return;
            }
            if (MediaPlayer.IsPlaying)
            {
                MediaPlayer.Pause();
            }
            else
            {
                MediaPlayer.Play();
            }
        }

        private void OnTracksClicked(object sender, EventArgs e)
        {
            if (_tracksOverlay == null)
                return;
            _tracksOverlay.IsVisible = !_tracksOverlay.IsVisible;
            FillTracks();
        }

        private void OnRewindClicked(object sender, EventArgs e) => SeekBy(-SeekStep);

        private void OnSeekClicked(object sender, EventArgs e) => SeekBy(SeekStep);

        private void SeekBy(long step)
        {
            if (MediaPlayer == null)
                return;
            var time = Math.Clamp(MediaPlayer.Time + step, 0, Math.Max(0, MediaPlayer.Length));
            MediaPlayer.Time = time;
            ShowTime(time);
        }

        private void OnSeekBarValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (_followingPosition || MediaPlayer == null)
                return;
            MediaPlayer.Position = (float)(e.NewValue / _seekBar.Maximum);
            ShowTime((long)(MediaPlayer.Length * e.NewValue / _seekBar.Maximum));
        }

        private void OnAspectRatioClicked(object sender, EventArgs e)
        {
            if (MediaPlayer == null)
                return;
            _aspectRatio = (_aspectRatio + 1) % AspectRatios.Length;
            MediaPlayer.AspectRatio = AspectRatios[_aspectRatio];
            if (_aspectRatioLabel != null)
                _aspectRatioLabel.Text = AspectRatios[_aspectRatio] ?? "Original";
        }

        private void OnTrackTapped(object sender, ItemTappedEventArgs e)
        {
            if (MediaPlayer == null || !(e.Item is Track track))
                return;
            if (sender == _audioTracks)
                MediaPlayer.SetAudioTrack(track.Id);
            else if (sender == _videoTracks)
                MediaPlayer.SetVideoTrack(track.Id);
            else
                MediaPlayer.SetSpu(track.Id);
            FillTracks();
        }

        /// <summary>
        /// Lists libvlc's tracks, with the one in use marked, while the tracks overlay is shown.
        /// </summary>
        private void FillTracks()
        {
            var player = MediaPlayer;
            if (player == null || _tracksOverlay?.IsVisible != true)
                return;
            Fill(_audioTracks, player.AudioTrackDescription, player.AudioTrack);
            Fill(_videoTracks, player.VideoTrackDescription, player.VideoTrack);
            Fill(_subtitleTracks, player.SpuDescription, player.Spu);
        }

        private static void Fill(ListView list, TrackDescription[] tracks, int selected)
        {
            if (list != null)
                list.ItemsSource = tracks.Select(t => new Track(t.Id, t.Name, t.Id == selected)).ToList();
        }

        private void OnTracksChanged(object sender, EventArgs e) => Device.BeginInvokeOnMainThread(FillTracks);

        /// <summary>
        /// Only time and track events are followed. When the player starts or pauses on its own,
        /// nothing here switches the play/pause button, as LibVLCSharp's PlaybackControls does.
        /// </summary>
        private void Watch(MediaPlayer old, MediaPlayer now)
        {
            if (old != null)
            {
                old.TimeChanged -= OnTimeChanged;
                old.ESAdded -= OnTracksChanged;
                old.ESDeleted -= OnTracksChanged;
                old.ESSelected -= OnTracksChanged;
            }
            if (now != null)
            {
                now.TimeChanged += OnTimeChanged;
                now.ESAdded += OnTracksChanged;
                now.ESDeleted += OnTracksChanged;
                now.ESSelected += OnTracksChanged;
            }
        }

        private void OnTimeChanged(object sender, MediaPlayerTimeChangedEventArgs e)
        {
            if (e.Time / 1000 == _second)
                return;
            _second = e.Time / 1000;
            Device.BeginInvokeOnMainThread(() => ShowTime(e.Time));
        }

        /// <summary>
        /// The elapsed and remaining time and the seek bar at the given time; a paused player
        /// reports no time after a seek, so a seek shows the time it asked for.
        /// </summary>
        private void ShowTime(long time)
        {
            var length = MediaPlayer?.Length ?? 0;
            if (_elapsed != null) _elapsed.Text = TimeSpan.FromMilliseconds(time).ToString(@"h\:mm\:ss");
            if (_remaining != null) _remaining.Text = TimeSpan.FromMilliseconds(Math.Max(0, length - time)).ToString(@"h\:mm\:ss");
            if (_seekBar != null && length > 0)
            {
                _followingPosition = true;
                _seekBar.Value = _seekBar.Maximum * time / length;
                _followingPosition = false;
            }
        }

        /// <summary>
        /// A row of a track list, as TrackViewCellDataTemplate binds it.
        /// </summary>
        public class Track
        {
            public Track(int id, string name, bool selected)
            {
                Id = id;
                Name = name;
                Selected = selected;
            }

            public int Id { get; }

            public string Name { get; }

            public bool Selected { get; }
        }

        private static BindableProperty Create<T>(string name, T defaultValue = default) =>
            BindableProperty.Create(name, typeof(T), typeof(PlaybackControls), defaultValue);
    }
}
