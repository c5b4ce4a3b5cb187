// Stand-in for LibVLCSharp.Forms' PlaybackControls: the properties the app's player XAML and control template use, the
// template the app keeps under the resource key "PlaybackControlsTemplate", a PlayPauseButton that plays or pauses, and the
// elapsed and remaining time in the template's labels, once a second.
using System;
using LibVLCSharp.Shared;
using Xamarin.Forms;

namespace LibVLCSharp.Forms.Shared
{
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

        private Button _playPauseButton;
        private Label _elapsed, _remaining;
        private long _second = -1;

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
            if (_playPauseButton != null)
            {
                _playPauseButton.Clicked -= OnPlayPauseClicked;
            }
            _playPauseButton = GetTemplateChild("PlayPauseButton") as Button;
            _elapsed = GetTemplateChild("ElapsedTimeLabel") as Label;
            _remaining = GetTemplateChild("RemainingTimeLabel") as Label;
            if (_playPauseButton != null)
            {
                _playPauseButton.Clicked += OnPlayPauseClicked;
            }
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

        private void Watch(MediaPlayer old, MediaPlayer now)
        {
            if (old != null)
                old.TimeChanged -= OnTimeChanged;
            if (now != null)
                now.TimeChanged += OnTimeChanged;
        }

        private void OnTimeChanged(object sender, MediaPlayerTimeChangedEventArgs e)
        {
            if (e.Time / 1000 == _second)
                return;
            _second = e.Time / 1000;
            Device.BeginInvokeOnMainThread(() =>
            {
                var length = MediaPlayer?.Length ?? 0;
                if (_elapsed != null) _elapsed.Text = TimeSpan.FromMilliseconds(e.Time).ToString(@"h\:mm\:ss");
                if (_remaining != null) _remaining.Text = TimeSpan.FromMilliseconds(Math.Max(0, length - e.Time)).ToString(@"h\:mm\:ss");
            });
        }

        private static BindableProperty Create<T>(string name, T defaultValue = default) =>
            BindableProperty.Create(name, typeof(T), typeof(PlaybackControls), defaultValue);
    }
}
