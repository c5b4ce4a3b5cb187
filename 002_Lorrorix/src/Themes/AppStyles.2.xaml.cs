using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Themes
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Themes\\AppStyles.xaml")]
    public partial class AppStyles : ResourceDictionary
    {
        public AppStyles()
        {
            // Loads the styles from AppStyles.xaml; without this the dictionary stays empty.
            InitializeComponent();
        }
    }
}
