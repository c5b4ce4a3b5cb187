/*
 * Resource dictionary filled from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Resources.Langs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Language_tw : ResourceDictionary
	{
		public Language_tw ()
		{
			// Loads the XAML-defined entries; without it the dictionary stays empty.
			InitializeComponent ();
		}
	}
}
