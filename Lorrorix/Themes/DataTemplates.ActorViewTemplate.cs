/*
 * Builds, in code, the view for one actor card: a rounded, tappable photo panel above a bold name
 * label, both bound to the item. Tapping the photo runs a command taken from the BindingContext of
 * the nearest enclosing CollectionView, with the tapped item as its parameter. Colours come first
 * from this dictionary, then from the application's resources.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Lorrorix.Common;

namespace Lorrorix.Themes
{
    public partial class DataTemplates : ResourceDictionary
    {
        private View LoadActorTemplate()
        {
            var root = new StackLayout
            {
                Spacing = 0d,
                BackgroundColor = Color.Transparent
            };

            var photoGrid = new Grid
            {
                HeightRequest = 180d,
                BackgroundColor = (Color)FindStaticResource("Primary"),
                Margin = new Thickness(0d, 0d)
            };
            XamEffects.TouchEffect.SetColor(photoGrid, (Color)FindStaticResource("TranslucidWhite3"));
            // The command sits on the list's view model, not on the item, so the binding walks up
            // to the ancestor CollectionView instead of using the item context.
            photoGrid.SetBinding(XamEffects.Commands.TapProperty, new Binding(
                "BindingContext.GoToActorTitlesPageCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CollectionView))));
            // The path "." passes the whole bound item as the command parameter.
            photoGrid.SetBinding(XamEffects.Commands.TapParameterProperty, new Binding("."));
            photoGrid.Effects.Add(new Lorrorix.Effects.RoundEffect { CornerRadius = 6f });

            var photo = new CachedImage
            {
                HeightRequest = 180d,
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(7),
                LoadingPlaceholder = "list_placeholder",
                LoadingDelay = 0,
                FadeAnimationForCachedImages = true
            };
            // The image Source is bound to the item's "ProfilePathF" property.
            photo.SetBinding(CachedImage.SourceProperty, "ProfilePathF");
            photoGrid.Children.Add(photo);
            root.Children.Add(photoGrid);

            var nameLayout = new StackLayout
            {
                Padding = new Thickness(0d, 8d, 0d, 2d)
            };
            var nameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold
            };
            nameLabel.SetBinding(Label.TextProperty, "NameF");
            nameLayout.Children.Add(nameLabel);
            root.Children.Add(nameLayout);

            return root;
        }

        /// <summary>
        /// Keys missing here fall back to the application dictionary; with no current Application
        /// the result is null.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (TryGetValue(key, out var value))
                return value;
            return Application.Current?.Resources[key];
        }
    }
}
