/*
 * A video player view that exposes its media element and hands its button clicks to handlers
 * assigned by the caller. Each click raises its matching field only if one is set, and
 * ShowSubSeekOptions shows or hides both subtitle-seek buttons together.
 */
using LibVLCSharp.Forms.Shared;
using Lorrorix.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayerView : ContentView
    {
        /// <summary>
        /// These are public delegate fields, so assigning one replaces any earlier handler rather
        /// than adding to it.
        /// </summary>
        public EventHandler OnExitClicked;
        public EventHandler OnSubSeekForwardClicked;
        public EventHandler OnSubSeekBackwardClicked;

        public PlayerView()
        {
            InitializeComponent();
        }

        public MediaPlayerElement Player
        {
            get 
            {
                return player;
            }
        }

        /// <summary>
        /// The getter reads only the forward button, since the setter keeps both buttons in step.
        /// </summary>
        public bool ShowSubSeekOptions
        {
            get 
            {
                return BtnSubSeekForward.IsVisible;
            }
            set 
            {
                // The change is queued to the main thread, so reading the property right after
                // setting it may still return the old value.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BtnSubSeekForward.IsVisible = BtnSubSeekBackward.IsVisible = value;
                });
            }
        }

        void BtnExit_Clicked(object sender, EventArgs e) 
        {
            // If no handler is assigned, the click is ignored.
            if (OnExitClicked != null) 
            {
                OnExitClicked(sender, e);
            }
        }
        void BtnSubSeekBackward_Clicked(object sender, EventArgs e)
        {
            if (OnSubSeekBackwardClicked != null)
            {
                OnSubSeekBackwardClicked(sender, e);
            }
        }

        void BtnSubSeekForward_Clicked(object sender, EventArgs e)
        {
            if (OnSubSeekForwardClicked != null)
            {
                OnSubSeekForwardClicked(sender, e);
            }
        }
    }
}
