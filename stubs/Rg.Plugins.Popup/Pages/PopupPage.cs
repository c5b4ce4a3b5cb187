// Stand-in for Rg.Plugins.Popup's PopupPage: a content page shown above the current page.
using System;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool IsAnimationEnabled { get; set; } = true;

        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        public MoveAnimation Animation { get; set; }

        public event EventHandler BackgroundClicked;

        // What the platform does when the area around the popup is tapped.
        public void SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            var stack = PopupNavigation.Instance.PopupStack;
            if (CloseWhenBackgroundIsClicked && stack.Count > 0 && stack[stack.Count - 1] == this)
                PopupNavigation.Instance.PopAsync();
        }

        // A popup is not in the application's modal stack, so the page's own handling (a modal pop) must not run.
        protected override bool OnBackButtonPressed() => false;
    }
}
