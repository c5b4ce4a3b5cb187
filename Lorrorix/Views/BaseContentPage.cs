/*
 * Base page that sets safe-area handling per device and hides the navigation bar. When the device
 * model or name matches one of the listed strings, iOS safe-area layout is turned off and a fixed
 * padding of 45 units at the top and 25 at the bottom is used instead. Every other device keeps
 * the safe area. Each appearance reapplies the Tertiary application colour as the background, and
 * each disappearance forces a garbage collection.
 */
using System;
using FFImageLoading.Forms;
using Prism;
using Prism.Events;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Lorrorix.Views
{
    public class BaseContentPage : ContentPage
    {
        protected IEventAggregator _eventAggregator;

        public BaseContentPage()
        {
            if (DeviceInfo.Model.Contains("iPhone15,2", StringComparison.OrdinalIgnoreCase) || DeviceInfo.Model.Contains("iPhone15,3", StringComparison.OrdinalIgnoreCase) ||
                DeviceInfo.Name.Contains("iPhone 14 Pro") || DeviceInfo.Name.Contains("iPhone 14 Pro Max"))
            {
                On<Xamarin.Forms.PlatformConfiguration.iOS>()
                                .SetUseSafeArea(false);

                Padding = new Thickness(0, 45, 0, 25);
            }
            else
            {
                On<Xamarin.Forms.PlatformConfiguration.iOS>()
                                .SetUseSafeArea(true);
            }

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            this.BackgroundColor = (Color)PrismApplicationBase.Current.Resources["Tertiary"];
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            GC.Collect();
        }
    }
}
