using Lorrorix.Attributes;
using Lorrorix.Controls;
using Lorrorix.ViewModels;
using RennoTra.Common.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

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
            // Builds the controls declared in the XAML; named elements such as the pickers stay
            // null until this has run.
            // InitializeComponent registers the settingsRoot name that each row's buttons use to reach the
            // page's commands.
            InitializeComponent();
        }

        /// <summary>
        /// SelectedItem is bound OneWay, so the user's pick is handed to SelectedAppLanguage here.
        /// </summary>
        private void pkrAppLanguages_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Picker.SelectedItemProperty.PropertyName && pkrAppLanguages.SelectedItem is SelectableDto language && BindingContext is SettingsViewModel vm)
            {
                vm.SelectedAppLanguage = language;
            }
        }

        /// <summary>
        /// The subtitle picker binding is also OneWay; the pick is handed to SelectedSubtitleLanguage
        /// here.
        /// </summary>
        private void pkrSubLanguages_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Picker.SelectedItemProperty.PropertyName && pkrSubLanguages.SelectedItem is LanguageModel language && BindingContext is SettingsViewModel vm)
            {
                vm.SelectedSubtitleLanguage = language;
            }
        }
    }
}
