/*
 * Builds the page's view tree in code, binding a title carousel, favourite toggle, play button and
 * loading overlay to the view model.
 */
namespace Lorrorix.Views
{
    using Lorrorix.Common;
    using Lorrorix.Controls;
    using Lorrorix.Converters;
    using Lorrorix.Effects;
    using Prism.Mvvm;
    using XamEffects;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Shapes;

    public partial class TitleDetailPage : BaseContentPage
    {
        private BaseContentPage pageRoot;
        /// <summary>
        /// Created empty in row 2 at 60 units high, and registered in the page's name scope as
        /// "AdContainer".
        /// </summary>
        private Grid AdContainer;

        private void InitializeComponent()
        {
            pageRoot = this;
            AdContainer = new Grid();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("pageRoot", this);
            if (StyleId == null)
            {
                StyleId = "pageRoot";
            }
            nameScope.RegisterName("AdContainer", AdContainer);
            if (AdContainer.StyleId == null)
            {
                AdContainer.StyleId = "AdContainer";
            }

            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            Resources.Add("BooleanInverseConverter", new BooleanInverseConverter());

            var rootGrid = new Grid
            {
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*,Auto, Auto"),
                RowSpacing = 0
            };

            // Title bar with the favourite toggle on the right
            var favouriteIcon = new Path
            {
                Data = Icons.IconHeart,
                Fill = Brush.Transparent,
                StrokeThickness = 1,
                HeightRequest = 18,
                WidthRequest = 18
            };
            favouriteIcon.SetDynamicResource(VisualElement.StyleProperty, "BasePathStyle");
            favouriteIcon.SetDynamicResource(Shape.StrokeProperty, "Red100Accent");
            favouriteIcon.Triggers.Add(new DataTrigger(typeof(Path))
            {
                Binding = new Binding("SelectedTitle.Movie.IsFavourite"),
                Value = "True",
                Setters =
                {
                    new Setter { Property = Shape.FillProperty, Value = new DynamicResource("Red100Accent") },
                    new Setter { Property = Shape.StrokeProperty, Value = new DynamicResource("Red100Accent") }
                }
            });

            var favouriteButton = new StackLayout
            {
                Padding = new Thickness(8)
            };
            favouriteButton.SetDynamicResource(TouchEffect.ColorProperty, "TranslucidWhite3");
            favouriteButton.SetBinding(Commands.TapProperty, new Binding("ToggleFavoriteCommand"));
            favouriteButton.Children.Add(favouriteIcon);

            var rightPanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 4),
                Padding = new Thickness(0)
            };
            rightPanel.Effects.Add(new RoundEffect { CornerRadius = 4f });
            rightPanel.Children.Add(favouriteButton);

            var titleBar = new TitleBar();
            titleBar.SetValue(TitleBar.ShowBackButtonProperty, true);
            titleBar.RightPanelContent = rightPanel;
            rootGrid.Children.Add(titleBar);

            // Swipeable list of titles
            var titlesCarousel = new CarouselView
            {
                Loop = false
            };
            titlesCarousel.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Titles"));
            Grid.SetRow(titlesCarousel, 1);
            titlesCarousel.SetBinding(CarouselView.CurrentItemProperty, new Binding("SelectedTitle", BindingMode.TwoWay));
            var titleTemplate = new DataTemplate(LoadTitleDetailTemplate);
            titlesCarousel.ItemTemplate = titleTemplate;
            rootGrid.Children.Add(titlesCarousel);

            // Ad banner
            Grid.SetRow(AdContainer, 2);
            AdContainer.HeightRequest = 60;
            AdContainer.VerticalOptions = LayoutOptions.End;
            rootGrid.Children.Add(AdContainer);

            // Play button
            var playGrid = new Grid
            {
                Padding = new Thickness(0),
                BackgroundColor = (Color)Application.Current.Resources["Primary"],
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(playGrid, 3);
            var playButton = new Button
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 8),
                Style = (Style)Application.Current.Resources["PlayButtonStyle"]
            };
            playButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTitle.EnableStreaming")
            {
                FallbackValue = "False",
                TargetNullValue = "False"
            });
            playButton.SetBinding(Button.CommandProperty, new Binding("StartStreamingCommand"));
            playGrid.Children.Add(playButton);
            rootGrid.Children.Add(playGrid);

            // Loading overlay
            var loadingGrid = new Grid();
            loadingGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
            Grid.SetRowSpan(loadingGrid, 4);
            loadingGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "TranslucidBlack6");
            var loadingIndicator = new ActivityIndicator
            {
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 48,
                WidthRequest = 48
            };
            loadingIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "Red100Accent");
            loadingGrid.Children.Add(loadingIndicator);
            rootGrid.Children.Add(loadingGrid);

            Content = rootGrid;
        }
    }
}
