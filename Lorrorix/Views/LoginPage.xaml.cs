
/*
 * Page code-behind whose layout comes from its companion XAML markup.
 */
using Xamarin.Forms;

namespace Lorrorix.Views
{
    public partial class LoginPage : BaseContentPage
    {
        public LoginPage()
        {
            // Builds the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
