/*
 * Builds the page at run time from its XAML, then binds two named elements to fields.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Views
{
    public partial class TitleDetailPage : BaseContentPage
    {
        #pragma warning disable

		private void __InitComponentRuntime() {
            this.LoadFromXaml(typeof(TitleDetailPage));
			// Lookups must follow loading, since FindByName only finds elements the XAML has
			// already created.
			pageRoot = this.FindByName<Lorrorix.Views.BaseContentPage>("pageRoot");
			AdContainer = this.FindByName<global::Xamarin.Forms.Grid>("AdContainer");
		}
		
        #pragma warning restore
    }
}
