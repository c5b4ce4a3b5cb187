/*
 * Resource dictionary whose entries come from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Resources.Langs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Language_ko : ResourceDictionary
    {
        public Language_ko()
        {
            // Loads the XAML entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
