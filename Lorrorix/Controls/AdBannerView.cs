using MarcTron.Plugin.Controls;
using Xamarin.Forms;

namespace Lorrorix.Controls
{
    /// <summary>
    /// The banner ad shown in place of every seventh list item.
    /// </summary>
    public class AdBannerView : ContentView
    {
        public AdBannerView()
        {
            Content = new MTAdView();
        }
    }
}
