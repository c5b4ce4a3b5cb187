using Lorrorix.Attributes;
using Lorrorix.Controls;
using Lorrorix.Resources.Values;
using Lorrorix.ViewModels;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ChildViewModel(typeof(SettingsViewModel), true)]
    public partial class SettingsView : ChildView
    {
        public SettingsView()
        {
            // Builds the controls declared in the XAML; named elements such as the pickers stay
            // null until this has run.
            InitializeComponent();
        }

        private void pkrAppLanguages_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        private void pkrSubLanguages_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
