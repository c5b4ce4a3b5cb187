/*
 * Builds the view for one actor card in code: a rounded, tappable 100 by 100 grid holding a cached
 * profile image, above a bold name label. The image and label bind to the item's ProfilePathF and
 * NameF. A tap runs a command taken from the enclosing page's binding context. Colors come from
 * FindResource, which searches parentValues first and then application resources.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using FFImageLoading.Forms;
using Lorrorix.Effects;
using XamEffects;

namespace Lorrorix.Themes
{
    public partial class DataTemplates
    {
        private sealed partial class ActorTemplate : TemplateBase
        {
            internal object LoadDataTemplate()
            {
                var card = new StackLayout
                {
                    Spacing = 0d,
                    Margin = new Thickness(0d, 0d, 10d, 10d),
                    WidthRequest = 100d,
                    BackgroundColor = Color.Transparent
                };

                var imageGrid = new Grid
                {
                    HeightRequest = 100d,
                    WidthRequest = 100d,
                    BackgroundColor = (Color)FindResource("Primary")
                };
                imageGrid.SetValue(XamEffects.TouchEffect.ColorProperty, (Color)FindResource("TranslucidWhite3"));
                // The command belongs to the page's binding context, not to the item, so the
                // binding climbs to the nearest ContentPage ancestor.
                imageGrid.SetBinding(Commands.TapProperty, new Binding(
                    "BindingContext.GoToActorTitlesPageCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                // The path "." passes the bound item itself as the command parameter.
                imageGrid.SetBinding(Commands.TapParameterProperty, new Binding("."));
                imageGrid.Effects.Add(new RoundEffect { CornerRadius = 4f });

                // Sized like its grid, and AspectFill crops the image to fill the square instead
                // of letterboxing it.
                var image = new CachedImage
                {
                    HeightRequest = 100d,
                    WidthRequest = 100d,
                    Aspect = Aspect.AspectFill,
                    CacheDuration = TimeSpan.FromDays(7),
                    LoadingPlaceholder = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("list_placeholder"),
                    LoadingDelay = 0,
                    FadeAnimationForCachedImages = true
                };
                image.SetBinding(CachedImage.SourceProperty, new Binding("ProfilePathF"));
                imageGrid.Children.Add(image);
                card.Children.Add(imageGrid);

                var nameLayout = new StackLayout
                {
                    Padding = new Thickness(0d, 8d)
                };
                var nameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12d
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("NameF"));
                nameLayout.Children.Add(nameLabel);
                card.Children.Add(nameLayout);

                return card;
            }

            private object FindResource(string key)
            {
                // Entries are searched in order, and the first match wins; a ResourceDictionary is
                // searched directly, while a VisualElement is searched through its Resources.
                foreach (var parent in parentValues)
                {
                    if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var value))
                        return value;
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
                        return value;
                }

                // Application.Current may be null, which skips the application-level lookup.
                var appResources = Application.Current?.Resources;
                if (appResources != null && appResources.TryGetValue(key, out var appValue))
                    return appValue;

                // A missing key throws instead of returning null.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
