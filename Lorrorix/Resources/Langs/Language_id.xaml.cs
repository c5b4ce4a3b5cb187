/*
 * Code-behind for a XAML resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Resources.Langs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Language_id : ResourceDictionary
    {
        public Language_id()
        {
            // Loads the XAML-defined entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
