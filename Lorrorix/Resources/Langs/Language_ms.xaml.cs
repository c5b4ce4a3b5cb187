/*
 * Resource dictionary whose XAML-declared entries are compiled at build time and loaded on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Resources.Langs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Language_ms : ResourceDictionary
    {
        public Language_ms()
        {
            // Fills this dictionary from the paired XAML markup.
            InitializeComponent();
        }
    }
}
