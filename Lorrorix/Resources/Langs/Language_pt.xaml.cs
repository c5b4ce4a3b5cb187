/*
 * Resource dictionary whose entries come from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Resources.Langs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Language_pt : ResourceDictionary
    {
        public Language_pt()
        {
            // Loads the XAML-defined entries into this dictionary.
            InitializeComponent();
        }
    }
}
