/*
 * Builds, in code, the view tree for a title's detail screen and returns it wrapped in a scroll
 * view. The top of the grid stacks wide artwork under a centred trailer button. A header pulled up
 * over the artwork shows the poster, the title and rating, duration and year badges, and a details
 * section holds the description and cast. Most values bind to the inherited BindingContext; the
 * two commands bind through the page's own BindingContext. Paired visibility bindings on loading
 * flags swap skeleton placeholders for real content, and each call builds a new tree with nothing
 * cached.
 */
using FFImageLoading.Forms;
using Lorrorix.Common;
using Lorrorix.Effects;
using Lorrorix.Events;
using Lorrorix.ViewModels;
using Prism.Events;
using System;
using XamEffects;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Lorrorix.Views
{
    public partial class TitleDetailPage : BaseContentPage
    {
        public TitleDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds every element from scratch on each call and returns the root ScrollView as
        /// object; the caller is expected to host it.
        /// </summary>
        private object LoadTitleDetailTemplate()
        {
            // Looks in the page's Resources first and falls back to the application dictionary.
            // The value is read once, here, so later changes to that entry do not reach values set
            // this way, unlike the SetDynamicResource calls below.
            object StaticResource(string key) =>
                Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

            var scrollView = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };

            // Rows are Auto-sized and RowSpacing is 0, so the header's negative top margin
            // measures its overlap directly from the bottom edge of the artwork.
            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0
            };

            // Wide artwork
            var wideImage = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(7),
                DownsampleToViewSize = true,
                LoadingPlaceholder = "list_placeholder",
                FadeAnimationForCachedImages = true
            };
            // Binding with source set to the page resolves TitleImageHeight on the page's
            // BindingContext, whatever BindingContext this image itself carries.
            wideImage.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.TitleImageHeight", source: this));
            wideImage.SetBinding(CachedImage.SourceProperty, "Movie.WideThumbnailImage");
            // No row is set, so the image sits in row 0; the play button added next shares that
            // cell and is drawn on top of it.
            rootGrid.Children.Add(wideImage);

            // Trailer play button
            var playButton = new StackLayout
            {
                HeightRequest = 64,
                WidthRequest = 64,
                BackgroundColor = (Color)StaticResource("TranslucidWhite5"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // Hidden entirely when the bound HasTrailer is false, so neither the button nor its
            // tap is available then.
            playButton.SetBinding(VisualElement.IsVisibleProperty, "HasTrailer");
            // TouchEffect.ColorProperty sets the colour of the touch feedback on the button, read
            // once from the TranslucidWhite3 resource.
            playButton.SetValue(TouchEffect.ColorProperty, (Color)StaticResource("TranslucidWhite3"));
            playButton.SetBinding(Commands.TapProperty, new Binding("BindingContext.StartPlayingTrailerCommand", source: this));
            // A corner radius of 32 is half of the 64 by 64 size, which makes the button a circle.
            playButton.Effects.Add(new RoundEffect { CornerRadius = 32f });

            var playIcon = new Path
            {
                Data = Icons.IconPlay,
                HeightRequest = 40,
                WidthRequest = 40,
                Aspect = Stretch.Uniform,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Fill = new SolidColorBrush(Color.White),
                Margin = new Thickness(4, 12, 0, 0)
            };
            playButton.Children.Add(playIcon);
            rootGrid.Children.Add(playButton);

            // Poster and title information
            var headerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Padding = new Thickness(16, 0),
                ColumnSpacing = 10,
                Margin = new Thickness(0, -40, 0, 0)
            };
            // Row 2 is used directly; row 1 holds nothing, so as an Auto row it collapses.
            Grid.SetRow(headerGrid, 2);

            var posterFrame = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start
            };
            // The TranslucidWhite4 background shows behind the poster while it loads; as a dynamic
            // resource it follows changes to that entry.
            posterFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "TranslucidWhite4");
            posterFrame.Effects.Add(new RoundEffect { CornerRadius = 6f });

            var posterImage = new CachedImage
            {
                HeightRequest = 150,
                WidthRequest = 120,
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true,
                LoadingPlaceholder = "list_placeholder",
                FadeAnimationForCachedImages = true
            };
            // Unlike the wide image, no CacheDuration is set here, so the library default applies.
            posterImage.SetBinding(CachedImage.SourceProperty, "Movie.ThumbnailImage");
            posterFrame.Children.Add(posterImage);
            headerGrid.Children.Add(posterFrame);

            var infoLayout = new StackLayout
            {
                Margin = new Thickness(0, 54, 0, 0)
            };
            // Column 1 is Star-sized, so the text takes whatever width the Auto poster column
            // leaves.
            Grid.SetColumn(infoLayout, 1);

            var titleLabel = new Label
            {
                FontSize = 18,
                TextColor = Color.White,
                LineBreakMode = LineBreakMode.WordWrap
            };
            titleLabel.SetBinding(Label.TextProperty, "Movie.Title");
            infoLayout.Children.Add(titleLabel);

            var badgesLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 8,
                Margin = new Thickness(0, 8, 0, 0)
            };

            // Rating badge
            var ratingBadge = new StackLayout
            {
                Padding = new Thickness(8, 6)
            };
            ratingBadge.SetDynamicResource(VisualElement.BackgroundColorProperty, "TranslucidWhite");
            // Only this badge has a visibility binding. The duration and year badges show whenever
            // the header does.
            ratingBadge.SetBinding(VisualElement.IsVisibleProperty, "Movie.ShowMovieRating");
            ratingBadge.Effects.Add(new RoundEffect { CornerRadius = 6f });

            var ratingLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 4
            };

            var starIcon = new Path();
            // The style is linked dynamically, but the Data, size and margin set below are local
            // values and take precedence over any style setters for the same properties.
            starIcon.SetDynamicResource(VisualElement.StyleProperty, "BasePathStyle");
            starIcon.Data = Icons.IconStar;
            // The star fill tracks the Yellow100Accent resource, while the clock icon's fill below
            // is read once and stays fixed.
            starIcon.SetDynamicResource(Shape.FillProperty, "Yellow100Accent");
            starIcon.WidthRequest = 16;
            starIcon.Margin = new Thickness(0, -2, 0, 0);
            ratingLayout.Children.Add(starIcon);

            var ratingLabel = new Label
            {
                FontSize = 12,
                FontAttributes = FontAttributes.Bold
            };
            ratingLabel.SetBinding(Label.TextProperty, "Movie.ImdbScore");
            ratingLabel.SetDynamicResource(Label.TextColorProperty, "Yellow100Accent");
            ratingLayout.Children.Add(ratingLabel);

            ratingBadge.Children.Add(ratingLayout);
            badgesLayout.Children.Add(ratingBadge);

            // Duration badge
            var durationBadge = new StackLayout
            {
                Padding = new Thickness(8, 6, 8, 6)
            };
            durationBadge.SetDynamicResource(VisualElement.BackgroundColorProperty, "TranslucidWhite");
            durationBadge.Effects.Add(new RoundEffect { CornerRadius = 6f });

            var durationLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 4,
                Opacity = 0.8
            };

            var timeIcon = new Path();
            timeIcon.SetDynamicResource(VisualElement.StyleProperty, "BasePathStyle");
            timeIcon.Data = Icons.IconTime;
            // Assigns a Color to the Brush-typed Fill, relying on Xamarin.Forms' implicit
            // Color-to-Brush conversion.
            timeIcon.Fill = (Color)StaticResource("AccentLight");
            timeIcon.HeightRequest = 16;
            timeIcon.WidthRequest = 16;
            timeIcon.Margin = new Thickness(0, 1, 0, 0);
            durationLayout.Children.Add(timeIcon);

            var durationLabel = new Label
            {
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, -1, 0, 0)
            };
            // Binds to Duration on the BindingContext itself, not under Movie like the other
            // header values.
            durationLabel.SetBinding(Label.TextProperty, "Duration");
            durationLayout.Children.Add(durationLabel);

            durationBadge.Children.Add(durationLayout);
            badgesLayout.Children.Add(durationBadge);

            // Year badge
            var yearBadge = new StackLayout
            {
                Padding = new Thickness(8, 6)
            };
            yearBadge.SetDynamicResource(VisualElement.BackgroundColorProperty, "TranslucidWhite");
            yearBadge.Effects.Add(new RoundEffect { CornerRadius = 6f });

            var yearLabel = new Label
            {
                Opacity = 0.8,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 12
            };
            yearLabel.SetBinding(Label.TextProperty, "Movie.Startyear");
            yearBadge.Children.Add(yearLabel);
            badgesLayout.Children.Add(yearBadge);

            infoLayout.Children.Add(badgesLayout);
            headerGrid.Children.Add(infoLayout);
            rootGrid.Children.Add(headerGrid);

            // Description and cast
            var detailsLayout = new StackLayout
            {
                Spacing = 16,
                Padding = new Thickness(16)
            };
            // Row index 3 puts the details after the header row.
            Grid.SetRow(detailsLayout, 3);

            var descriptionSkeleton = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start
            };
            // Each entry in the items source below becomes one item from this template, with that
            // entry as its BindingContext.
            BindableLayout.SetItemTemplate(descriptionSkeleton, (DataTemplate)StaticResource("TitleDetailDescriptionSkeletonDataTemplate"));
            descriptionSkeleton.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("HasDescriptionLoaded", converter: (IValueConverter)StaticResource("BooleanInverseConverter")));
            // Three entries give three placeholder items. Each receives its Thickness as
            // BindingContext, and the last one's right value of 40 is the only difference among
            // them.
            BindableLayout.SetItemsSource(descriptionSkeleton, new[] { new Thickness(0), new Thickness(0), new Thickness(0, 0, 40, 0) });
            detailsLayout.Children.Add(descriptionSkeleton);

            var descriptionLabel = new Label
            {
                FontSize = 14,
                LineBreakMode = LineBreakMode.WordWrap
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, "HasDescriptionLoaded");
            descriptionLabel.SetDynamicResource(Label.TextColorProperty, "TranslucidWhite7");
            detailsLayout.Children.Add(descriptionLabel);

            var castLayout = new StackLayout
            {
                Spacing = 4,
                VerticalOptions = LayoutOptions.Start
            };
            // The whole cast section, header included, is hidden when HasCast is false, whatever
            // the loading state.
            castLayout.SetBinding(VisualElement.IsVisibleProperty, "HasCast");

            // Both labels sit in this grid's single cell. ViewAll is end-aligned, so it appears at
            // the right of the same line as the Actors heading.
            var castHeader = new Grid();

            var actorsLabel = new Label
            {
                FontSize = 16
            };
            // The heading text comes from the Actors resource key, and follows it if that entry
            // changes.
            actorsLabel.SetDynamicResource(Label.TextProperty, "Actors");
            castHeader.Children.Add(actorsLabel);

            var viewAllLabel = new Label
            {
                FontSize = 14,
                TextDecorations = TextDecorations.Underline,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            viewAllLabel.SetDynamicResource(Label.TextProperty, "ViewAll");
            viewAllLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowAllActorsLink");
            viewAllLabel.TextColor = (Color)StaticResource("Blue100Accent");
            // Like the trailer button, the tap resolves its command through the page's
            // BindingContext rather than this label's.
            viewAllLabel.SetBinding(Commands.TapProperty, new Binding("BindingContext.GoToTitleActorsPageCommand", source: this));
            castHeader.Children.Add(viewAllLabel);

            castLayout.Children.Add(castHeader);

            var castGrid = new Grid();

            var actorsFlex = new FlexLayout
            {
                Direction = FlexDirection.Row,
                Wrap = FlexWrap.Wrap,
                VerticalOptions = LayoutOptions.Start,
                JustifyContent = FlexJustify.SpaceEvenly,
                AlignContent = FlexAlignContent.SpaceEvenly,
                AlignItems = FlexAlignItems.Start,
                Padding = new Thickness(10, 10, 10, 5)
            };
            // Visible only when IsCastLoading is false. The skeleton below binds the flag
            // directly, and both share one grid cell, so one replaces the other in place.
            actorsFlex.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsCastLoading", converter: (IValueConverter)StaticResource("BooleanInverseConverter")));
            actorsFlex.SetDynamicResource(VisualElement.BackgroundColorProperty, "AppBackgroundColor");
            actorsFlex.SetBinding(BindableLayout.ItemsSourceProperty, "Actors");
            // The item template is a dynamic resource, while the skeleton's template is read once
            // through StaticResource.
            actorsFlex.SetDynamicResource(BindableLayout.ItemTemplateProperty, "ActorMiniViewDataTemplate");

            // With one or two actors, SpaceEvenly would spread the items across the row. These
            // triggers pack them to the start, and the initializer values return once the count no
            // longer matches.
            actorsFlex.Triggers.Add(new DataTrigger(typeof(FlexLayout))
            {
                Binding = new Binding("Actors.Count"),
                Value = "1",
                Setters =
                {
                    new Setter { Property = FlexLayout.JustifyContentProperty, Value = FlexJustify.Start },
                    new Setter { Property = FlexLayout.AlignContentProperty, Value = FlexAlignContent.Start }
                }
            });
            // Same as the single-actor trigger, for a count of two; three or more keep the
            // SpaceEvenly layout.
            actorsFlex.Triggers.Add(new DataTrigger(typeof(FlexLayout))
            {
                Binding = new Binding("Actors.Count"),
                Value = "2",
                Setters =
                {
                    new Setter { Property = FlexLayout.JustifyContentProperty, Value = FlexJustify.Start },
                    new Setter { Property = FlexLayout.AlignContentProperty, Value = FlexAlignContent.Start }
                }
            });
            castGrid.Children.Add(actorsFlex);

            var castSkeleton = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start
            };
            BindableLayout.SetItemTemplate(castSkeleton, (DataTemplate)StaticResource("ActorMiniSkeletonDataTemplate"));
            castSkeleton.SetBinding(VisualElement.IsVisibleProperty, "IsCastLoading");
            // The integers serve only to produce three placeholder items while the cast loads.
            BindableLayout.SetItemsSource(castSkeleton, new[] { 0, 1, 2 });
            castGrid.Children.Add(castSkeleton);

            castLayout.Children.Add(castGrid);
            detailsLayout.Children.Add(castLayout);
            rootGrid.Children.Add(detailsLayout);

            // Assigning the grid as content completes the tree; bindings resolve once a
            // BindingContext is set on it or inherited from the page.
            scrollView.Content = rootGrid;
            return scrollView;
        }
    }
}
