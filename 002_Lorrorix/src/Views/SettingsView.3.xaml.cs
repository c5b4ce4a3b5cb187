using RennoTra.Common.Models;
using Lorrorix.Attributes;
using Lorrorix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lorrorix.ViewModels;
using Lorrorix.Interfaces;
using Prism.Commands;

namespace Lorrorix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ChildViewModel(typeof(SettingsViewModel), true)]
    public partial class SettingsView : ChildView
    {
        /// <summary>
        /// Builds the settings screen; the view model pairing comes from the ChildViewModel
        /// attribute on the class.
        /// </summary>
        public SettingsView()
        {
            // Loads the compiled XAML, so named elements are null before this call.
            InitializeComponent();
        }
    }
}
