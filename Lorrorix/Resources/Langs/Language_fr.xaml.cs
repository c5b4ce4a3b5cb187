/*
 * Backs a French resource dictionary whose entries come from paired XAML markup.
 */
using Xamarin.Forms.Xaml;

namespace Lorrorix.Resources.Langs
{
    public partial class Language_fr : global::Xamarin.Forms.ResourceDictionary
    {
        public Language_fr()
        {
            // Loads the XAML entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
