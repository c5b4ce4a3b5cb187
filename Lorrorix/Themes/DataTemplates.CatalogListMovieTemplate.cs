/*
 * Builds in code the cell for one movie in a catalog list. Each cell is a rounded two-row card.
 * The top row shows a wide thumbnail with a score badge and a play-progress bar. The bottom row
 * shows the title and either a remove-from-recent button or a favourite toggle. Text, images,
 * visibility and opacity bind to the item, while tap commands and the recent-view flag come from
 * the binding context of the nearest enclosing CollectionView. An ad grid spans both rows and is
 * added last, so it covers the card when the item's IsAd is true.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lorrorix.Effects;
using Lorrorix.Models;
using Lorrorix.Controls;
using Lorrorix.Common;

namespace Lorrorix.Themes
{
    public partial class DataTemplates : ResourceDictionary
    {
        /// <summary>
        /// Resources are looked up in Application.Current.Resources inside the lambda, so they are
        /// read each time the template creates content, not when this factory runs. Keys such as
        /// Primary, TranslucidWhite3, QuicksandBold, Red100Accent and BooleanInverseConverter must
        /// be present by then, or content creation throws.
        /// </summary>
        private static DataTemplate CreateCatalogListMovieDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // The transparent wrapper lets the outer grid's 16-unit side and top margins act
                // as spacing between cards and from the list edges.
                var rootStack = new StackLayout { BackgroundColor = Color.Transparent };

                // Row 0 is Auto and sizes to the 200-high thumbnail grid, and row 1 is a fixed 50
                // for the title bar. So a normal card is 200 + 50 = 250 high.
                var outerGrid = new Grid
                {
                    BackgroundColor = (Color)Application.Current.Resources["Primary"],
                    RowSpacing = 0,
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = 50 } },
                    Margin = new Thickness(16, 16, 16, 0),
                    Effects =
                    {
                        new Lorrorix.Effects.RoundEffect() { CornerRadius = 8 }
                    }
                };

                var innerGrid = new Grid
                {
                    HeightRequest = 200
                };
                innerGrid.SetValue(XamEffects.TouchEffect.ColorProperty, (Color)Application.Current.Resources["TranslucidWhite3"]);
                // The relative source walks up to the CollectionView, so the command is read from
                // the list's view model rather than the item. Outside a CollectionView no source
                // is found and tapping does nothing.
                innerGrid.SetBinding(XamEffects.Commands.TapProperty, new Binding("BindingContext.GoToTitleDetailCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CollectionView))));
                // The "." path passes the item itself as the command parameter, and the same
                // pattern is used for every tap target below.
                innerGrid.SetBinding(XamEffects.Commands.TapParameterProperty, ".");
                // Thumbnail and title bar share NonAdContentOpacity, so the item can dim or hide
                // its normal content, for example while an ad overlays it.
                innerGrid.SetBinding(VisualElement.OpacityProperty, "NonAdContentOpacity");

                // Thumbnails stay in the image cache for seven days, and list_placeholder shows
                // until the bound source has loaded.
                var movieImage = new FFImageLoading.Forms.CachedImage
                {
                    HeightRequest = 150,
                    Aspect = Aspect.AspectFill,
                    CacheDuration = TimeSpan.FromDays(7),
                    LoadingPlaceholder = "list_placeholder",
                    FadeAnimationForCachedImages = true,
                    LoadingDelay = 0
                };
                movieImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "WideThumbnailImage");

                // End/End alignment with a 4-unit right and bottom margin pins the fixed 66-wide
                // badge to the bottom-right corner of the thumbnail area.
                var imdbScoreLabel = new Label
                {
                    BackgroundColor = (Color)Application.Current.Resources["Yellow100Accent"],
                    FontFamily = (string)Application.Current.Resources["QuicksandBold"],
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    Margin = new Thickness(0, 0, 4, 4),
                    Padding = new Thickness(4, 2),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    WidthRequest = 66,
                    FontSize = 12,
                    Effects =
                    {
                        new RoundEffect(){ CornerRadius = 4}
                    }
                };
                imdbScoreLabel.SetBinding(Label.TextProperty, "ImdbScoreF");
                imdbScoreLabel.SetBinding(VisualElement.OpacityProperty, "MovieRatingOpacity");

                // Disabled and only 2 high, the bar sits on the bottom edge of the thumbnail area
                // as a read-only indicator.
                var titleProgressBar = new ProgressBar
                {
                    IsEnabled = false,
                    HeightRequest = 2,
                    VerticalOptions = LayoutOptions.End,
                    ProgressColor = (Color)Application.Current.Resources["Red100Accent"]
                };
                // Xamarin coerces ProgressBar.Progress into the range 0 to 1, so PlayProgress is
                // treated as a fraction. For example, 0.25 fills a quarter and 1.5 shows as full.
                titleProgressBar.SetBinding(ProgressBar.ProgressProperty, "PlayProgress");
                titleProgressBar.SetBinding(VisualElement.IsVisibleProperty, "HasPlayProgress");

                // All three children share the single cell, and later children draw on top. The
                // badge and progress bar therefore overlay the image.
                innerGrid.Children.Add(movieImage);
                innerGrid.Children.Add(imdbScoreLabel);
                innerGrid.Children.Add(titleProgressBar);

                // With no row set, the thumbnail grid lands in row 0.
                outerGrid.Children.Add(innerGrid);

                var titleTextGrid = new Grid
                {
                    BackgroundColor = (Color)Application.Current.Resources["Primary"],
                    HeightRequest = 50
                };
                titleTextGrid.SetBinding(VisualElement.OpacityProperty, "NonAdContentOpacity");
                // Places the title bar in the 50-high second row of the outer grid.
                Grid.SetRow(titleTextGrid, 1);

                // The 48 right padding keeps the title clear of the 34-wide icon button and its 8
                // margin (34 + 8 = 42) at the right edge. Tail truncation keeps long titles on one
                // line.
                var titleLabelInner = new StackLayout { Spacing = 2, Padding = new Thickness(16, 16, 48, 16) };
                titleLabelInner.SetValue(XamEffects.TouchEffect.ColorProperty, (Color)Application.Current.Resources["TranslucidWhite3"]);
                // Binds the same detail command as the thumbnail, so tapping either the image or
                // the title opens the title's detail.
                titleLabelInner.SetBinding(XamEffects.Commands.TapProperty, new Binding("BindingContext.GoToTitleDetailCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CollectionView))));
                titleLabelInner.SetBinding(XamEffects.Commands.TapParameterProperty, ".");

                var titleLabel = new Label
                {
                    FontSize = 16,
                    FontFamily = (string)Application.Current.Resources["QuicksandBold"],
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                titleLabel.SetBinding(Label.TextProperty, "Title");

                titleLabelInner.Children.Add(titleLabel);
                titleTextGrid.Children.Add(titleLabelInner);

                // Added to the title grid after the label stack, so it lies on top at the right
                // edge and receives taps in its own area.
                var titleTextStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };

                var removeFromRecentButton = new Grid
                {
                    Padding = new Thickness(0, 8),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 8, 8, 8),
                    HeightRequest = 34,
                    WidthRequest = 34,
                    Effects =
                    {
                        new RoundEffect(){ CornerRadius = 4}
                    }
                };
                removeFromRecentButton.SetValue(XamEffects.TouchEffect.ColorProperty, (Color)Application.Current.Resources["TranslucidWhite3"]);
                removeFromRecentButton.SetBinding(XamEffects.Commands.TapProperty, new Binding("BindingContext.RemoveFromRecentCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CollectionView))));
                removeFromRecentButton.SetBinding(XamEffects.Commands.TapParameterProperty, ".");
                // Shown only while the list's IsRecentTitleView is true. The favourite button
                // binds the same flag through BooleanInverseConverter.
                removeFromRecentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsRecentTitleView", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CollectionView))));

                var titleRemoveFromRecentPath = new Xamarin.Forms.Shapes.Path();
                // The style is a dynamic resource, so theme changes reapply it. The properties set
                // directly below are local values and take precedence over matching style setters.
                titleRemoveFromRecentPath.SetDynamicResource(VisualElement.StyleProperty, "BasePathStyle");
                titleRemoveFromRecentPath.Data = Lorrorix.Common.Icons.IconDelete;
                // A transparent fill with a red stroke draws the delete icon as an outline only.
                titleRemoveFromRecentPath.Fill = (Brush)new BrushTypeConverter().ConvertFromInvariantString("Transparent");
                titleRemoveFromRecentPath.Stroke = new SolidColorBrush((Color)Application.Current.Resources["Red100Accent"]);
                titleRemoveFromRecentPath.StrokeThickness = 1d;
                titleRemoveFromRecentPath.HeightRequest = 18;
                titleRemoveFromRecentPath.WidthRequest = 18;

                removeFromRecentButton.Children.Add(titleRemoveFromRecentPath);
                titleTextStack.Children.Add(removeFromRecentButton);

                var favouriteButton = new Grid
                {
                    Padding = new Thickness(0, 8),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 8, 8, 8),
                    HeightRequest = 34,
                    WidthRequest = 34,
                    Effects =
                    {
                        new RoundEffect(){ CornerRadius = 4}
                    }
                };
                favouriteButton.SetValue(XamEffects.TouchEffect.ColorProperty, (Color)Application.Current.Resources["TranslucidWhite3"]);
                favouriteButton.SetBinding(XamEffects.Commands.TapProperty, new Binding("BindingContext.ToggleFavoriteCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CollectionView))));
                favouriteButton.SetBinding(XamEffects.Commands.TapParameterProperty, ".");
                // Same flag as the remove button, passed through the inverse converter.
                favouriteButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsRecentTitleView", converter: (IValueConverter)Application.Current.Resources["BooleanInverseConverter"], source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CollectionView))));

                var titleFavPath = new Xamarin.Forms.Shapes.Path();
                titleFavPath.SetDynamicResource(VisualElement.StyleProperty, "BasePathStyle");
                titleFavPath.Data = Lorrorix.Common.Icons.IconHeart;
                titleFavPath.Fill = (Brush)new BrushTypeConverter().ConvertFromInvariantString("Transparent");
                titleFavPath.Stroke = new SolidColorBrush((Color)Application.Current.Resources["Red100Accent"]);
                titleFavPath.StrokeThickness = 1d;
                titleFavPath.HeightRequest = 18;
                titleFavPath.WidthRequest = 18;
                // The outline heart shows when IsFavourite passes the inverse converter. The
                // filled heart below binds IsFavourite directly, so the toggle swaps icons by
                // visibility rather than by changing one path's fill.
                titleFavPath.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFavourite", converter: (IValueConverter)Application.Current.Resources["BooleanInverseConverter"]));

                // Second heart, same geometry and size but filled with the accent color. It sits
                // in the same cell as the outline heart.
                var titleFavSelectPath = new Xamarin.Forms.Shapes.Path();
                titleFavSelectPath.SetDynamicResource(VisualElement.StyleProperty, "BasePathStyle");
                titleFavSelectPath.Data = Lorrorix.Common.Icons.IconHeart;
                titleFavSelectPath.Fill = new SolidColorBrush((Color)Application.Current.Resources["Red100Accent"]);
                titleFavSelectPath.Stroke = new SolidColorBrush((Color)Application.Current.Resources["Red100Accent"]);
                titleFavSelectPath.SetBinding(VisualElement.IsVisibleProperty, "IsFavourite");
                titleFavSelectPath.StrokeThickness = 1d;
                titleFavSelectPath.HeightRequest = 18;
                titleFavSelectPath.WidthRequest = 18;

                favouriteButton.Children.Add(titleFavPath);
                favouriteButton.Children.Add(titleFavSelectPath);

                titleTextStack.Children.Add(favouriteButton);

                titleTextGrid.Children.Add(titleTextStack);

                outerGrid.Children.Add(titleTextGrid);

                // Spans both rows with a height of 250, matching the card's 200 + 50. Because it
                // is added last, it draws over the thumbnail and title when visible.
                var adTemplateGrid = new Grid
                {
                    HeightRequest = 250
                };
                adTemplateGrid.SetBinding(VisualElement.IsVisibleProperty, "IsAd");
                Grid.SetRowSpan(adTemplateGrid, 2);
                // A dynamic resource follows later changes to Primary, unlike the one-time Primary
                // lookups on the outer grid and title bar.
                adTemplateGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");

                var adView = new AdBannerView
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center,
                };
                // The banner binds IsAd on its own as well, so it is hidden whenever the item is
                // not an ad, independent of its container.
                adView.SetBinding(VisualElement.IsVisibleProperty, "IsAd");

                adTemplateGrid.Children.Add(adView);

                outerGrid.Children.Add(adTemplateGrid);

                rootStack.Children.Add(outerGrid);

                // The wrapper is the template's root, and the whole tree is rebuilt each time the
                // template creates content.
                return rootStack;
            });
        }
    }
}
