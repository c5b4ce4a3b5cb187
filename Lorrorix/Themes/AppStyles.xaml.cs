/*
 * Code-behind for a Xamarin.Forms resource dictionary whose styles come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class AppStyles : ResourceDictionary
    {
        public AppStyles ()
        {
            // Loads the XAML-declared resources into this dictionary; skipping it leaves the
            // dictionary empty.
            InitializeComponent();
        }
    }
}
