/*
 * Code-behind for a page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Lorrorix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActorTitlesPage : BaseContentPage
    {
        public ActorTitlesPage() => InitializeComponent();
    }
}
