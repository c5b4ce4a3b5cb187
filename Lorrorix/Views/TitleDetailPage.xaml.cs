/*
 * Sizes the title detail page's image to a 16:9 box based on screen width, swaps in a new banner
 * ad whenever a published event arrives, and asks the device service to leave full screen each
 * time the page appears.
 */
using System;
using Lorrorix.Events;
using Lorrorix.Services;
using Lorrorix.ViewModels;
using Prism.Events;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;
using MarcTron.Plugin.Controls;

namespace Lorrorix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TitleDetailPage : BaseContentPage
    {
        private readonly IDeviceService _deviceService;

        public TitleDetailPage(IEventAggregator eventAggregator)
        {
            InitializeComponent();

            _eventAggregator = eventAggregator;
            _deviceService = DependencyService.Get<IDeviceService>();

            SetTitleImageHeight();

            // The null-conditional call skips subscribing if no event instance is returned.
            _eventAggregator.GetEvent<ShowDetailBannerAdEvent>()?.Subscribe(ShowDetailBannerAd);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _deviceService.ExitFullScreen();
        }

        private void SetTitleImageHeight()
        {
            try
            {
                var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                // Pixels divided by density give device-independent units; for example, 1080 px at
                // density 2.625 is about 411.4, and times 9 over 16 that is about 231.4.
                var realWidth = mainDisplayInfo.Width / mainDisplayInfo.Density;
                var ratio16By9 = (realWidth * 9) / 16;
                ((TitleDetailPageViewModel)BindingContext).TitleImageHeight = ratio16By9;
            }
            catch (Exception ex)
            {
                // A failure here, including a BindingContext that is not this view model, is
                // logged and leaves the height unset.
                App.LogError("TitleDetail Image 16:9 ratio set: " + ex.Message, ex);
            }
        }

        private async void ShowDetailBannerAd()
        {
            await Device.InvokeOnMainThreadAsync(() =>
            {
                // Clearing first keeps only one banner in the container when the event fires more
                // than once.
                AdContainer.Children.Clear();
                MTAdView Ad = new MTAdView
                {
                    AdSize = MarcTron.Plugin.Extra.BannerSize.SmartBanner,

                    AdsId = "ca-app-pub-0000000000000000/0000000000",
                };
                Ad.AdsFailedToLoad += Ad_AdsFailedToLoad;
                AdContainer.Children.Add(Ad);
                return;
            });
        }

        private void Ad_AdsFailedToLoad(object sender, MarcTron.Plugin.Extra.MTEventArgs e)
        {
        }
    }
}
