// Stand-in for MarcTron.Plugin (AdMob ads): it shows no ad. Interstitials load and show nothing; a banner reports that its ad failed to load.
using System;
using Xamarin.Forms;

namespace MarcTron.Plugin
{
    public static class CrossMTAdmob
    {
        public static MTAdmob Current { get; } = new MTAdmob();
    }

    public class MTAdmob
    {
        public void LoadInterstitial(string adUnitId)
        {
        }

        public void ShowInterstitial()
        {
        }
    }
}

namespace MarcTron.Plugin.Extra
{
    public enum BannerSize
    {
        SmartBanner
    }

    public class MTEventArgs : EventArgs
    {
    }
}

namespace MarcTron.Plugin.Controls
{
    public class MTAdView : View
    {
        public Extra.BannerSize AdSize { get; set; }

        public string AdsId { get; set; }

        public event EventHandler<Extra.MTEventArgs> AdsFailedToLoad;

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
            {
                AdsFailedToLoad?.Invoke(this, new Extra.MTEventArgs());
            }
        }
    }
}
