using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Themes
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataTemplates : ResourceDictionary
    {
        /// <summary>
        /// Loads the converter and templates declared in XAML into this dictionary.
        /// </summary>
        public DataTemplates() => InitializeComponent();
    }
}
