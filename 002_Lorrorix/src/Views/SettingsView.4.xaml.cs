using Lorrorix.Attributes;
using Lorrorix.ViewModels;
using Lorrorix.Controls;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  [ChildViewModel(typeof(SettingsViewModel), true)]
  public partial class SettingsView : ChildView
  {
    /// <summary>
    /// InitializeComponent registers the settingsRoot name that each row's buttons use to reach the
    /// page's commands.
    /// </summary>
    public SettingsView () : base() => InitializeComponent();
  }
}
