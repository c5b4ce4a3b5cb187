/*
 * Backs a resource dictionary whose entries are defined in XAML.
 */
using Xamarin.Forms;

namespace Lorrorix.Resources.Langs
{
	public partial class Language_vn : ResourceDictionary
	{
		public Language_vn()
		{
            // Loads the entries declared in the matching XAML file.
            InitializeComponent();
		}
	}
}
