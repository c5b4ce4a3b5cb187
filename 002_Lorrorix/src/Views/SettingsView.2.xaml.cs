using Lorrorix.Attributes;
using Lorrorix.Controls;
using Lorrorix.ViewModels;
using Xamarin.Essentials;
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
            InitializeComponent();
        }

        /// <summary>
        /// SelectedItem is bound OneWay, so picking an app language never writes back to
        /// SelectedAppLanguage through the binding.
        /// </summary>
        public void pkrAppLanguages_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// The subtitle picker binding is also OneWay; SelectedSubtitleLanguage is not updated by
        /// the user's pick.
        /// </summary>
        public void pkrSubLanguages_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }
    }
}
