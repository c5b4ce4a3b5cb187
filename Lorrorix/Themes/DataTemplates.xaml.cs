using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Themes
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataTemplates : ResourceDictionary
    {
        /// <summary>
        /// Loads the converter and templates declared in XAML into this dictionary, then gives each
        /// keyed template the builder that makes its items.
        /// </summary>
        public DataTemplates()
        {
            InitializeComponent();

            this["TitleSkeletonDataTemplate"] = new DataTemplate(() => new TitleSkeletonTemplate { parentValues = new object[] { this }, root = this }.LoadDataTemplate());
            this["TitleViewDataTemplate"] = CreateCatalogListMovieDataTemplate();
            this["TitleViewDataTemplateNoAds"] = this["MovieTemplate"];
            this["ActorViewDataTemplate"] = new DataTemplate(LoadActorTemplate);
            this["ActorMiniSkeletonDataTemplate"] = new DataTemplate(CreatePosterSkeleton);
            this["TitleDetailDescriptionSkeletonDataTemplate"] = new DataTemplate(CreateTagSkeleton);
            this["ActorMiniViewDataTemplate"] = new DataTemplate(() => new ActorTemplate { parentValues = new object[] { this }, root = this }.LoadDataTemplate());
        }
    }
}
