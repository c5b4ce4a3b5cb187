/*
 * Code-behind for a XAML-compiled resource dictionary whose entries come from its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Resources.Langs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Language_en : ResourceDictionary
    {
        public Language_en()
        {
            // Loads the markup's entries; without this call the dictionary stays empty.
            InitializeComponent();
        }

    }
}
