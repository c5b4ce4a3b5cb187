/*
 * Resource dictionary whose entries come from its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Resources.Langs
{
    public partial class Language_ru : ResourceDictionary
    {
        public Language_ru()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
