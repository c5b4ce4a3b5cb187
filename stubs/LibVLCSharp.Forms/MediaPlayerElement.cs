// Stand-in for LibVLCSharp.Forms' MediaPlayerElement: a VideoView with the PlaybackControls over it, both given the element's MediaPlayer.
using LibVLCSharp.Shared;
using Xamarin.Forms;

namespace LibVLCSharp.Forms.Shared
{
    public class MediaPlayerElement : ContentView
    {
        public static readonly BindableProperty LibVLCProperty = BindableProperty.Create(nameof(LibVLC), typeof(LibVLC), typeof(MediaPlayerElement));

        public static readonly BindableProperty MediaPlayerProperty = BindableProperty.Create(nameof(MediaPlayer), typeof(MediaPlayer), typeof(MediaPlayerElement));

        public static readonly BindableProperty PlaybackControlsProperty = BindableProperty.Create(nameof(PlaybackControls), typeof(PlaybackControls), typeof(MediaPlayerElement),
            propertyChanged: (b, o, n) => ((MediaPlayerElement)b).ShowControls((PlaybackControls)o, (PlaybackControls)n));

        private readonly Grid _grid = new Grid();

        public MediaPlayerElement()
        {
            var video = new VideoView();
            video.SetBinding(VideoView.MediaPlayerProperty, new Binding(nameof(MediaPlayer), source: this));
            _grid.Children.Add(video);
            Content = _grid;
        }

        public LibVLC LibVLC
        {
            get => (LibVLC)GetValue(LibVLCProperty);
            set => SetValue(LibVLCProperty, value);
        }

        public MediaPlayer MediaPlayer
        {
            get => (MediaPlayer)GetValue(MediaPlayerProperty);
            set => SetValue(MediaPlayerProperty, value);
        }

        public PlaybackControls PlaybackControls
        {
            get => (PlaybackControls)GetValue(PlaybackControlsProperty);
            set => SetValue(PlaybackControlsProperty, value);
        }

        private void ShowControls(PlaybackControls oldControls, PlaybackControls newControls)
        {
            if (oldControls != null)
            {
                _grid.Children.Remove(oldControls);
            }
            if (newControls != null)
            {
                newControls.SetBinding(PlaybackControls.MediaPlayerProperty, new Binding(nameof(MediaPlayer), source: this));
                _grid.Children.Add(newControls);
            }
        }
    }
}
