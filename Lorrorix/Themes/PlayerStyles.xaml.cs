/*
 * Builds a compiled XAML resource dictionary of player styles, then runs a further style-setup
 * step.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Themes
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayerStyles : ResourceDictionary
    {
        public PlayerStyles()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the XAML-defined resources already exist when
            // this executes.
            InitializeStyles();
        }
    }
}
