/*
 * ResourceDictionary whose entries are loaded from its paired XAML markup when constructed.
 */
using Xamarin.Forms;


namespace Lorrorix.Resources.Langs
{
	public partial class Language_ja : ResourceDictionary
	{
		public Language_ja()
		{
			InitializeComponent();
		}
	}
}
