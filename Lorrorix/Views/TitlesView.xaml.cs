/*
 * Code-behind for a XAML-compiled ChildView, marked with a ChildViewModel attribute that names
 * TitlesViewModel.
 */
using Lorrorix.Attributes;
using Lorrorix.Controls;
using Lorrorix.ViewModels;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ChildViewModel(typeof(TitlesViewModel), true)]
    public partial class TitlesView : ChildView
    {
        public TitlesView()
        {
            // Builds the elements declared in the view's XAML.
            InitializeComponent();
        }
    }
}
