/*
 * Resource dictionary that loads its entries from XAML markup when constructed.
 */
using Xamarin.Forms.Xaml;

namespace Lorrorix.Resources.Langs
{
    public partial class Language_es : global::Xamarin.Forms.ResourceDictionary
    {
    	public Language_es()
    	{
    		// Skipping this call leaves the dictionary empty.
    		this.InitializeComponent();
    	}
    }
}
