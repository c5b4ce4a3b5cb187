using System;
using Lorrorix.Helpers;
using Lorrorix.Models;
using Lorrorix.Models.Abstractions;
using Lorrorix.Views.Pages;
using Xamarin.Forms;

namespace Lorrorix.Themes
{
    public partial class DataTemplates : ResourceDictionary
    {
        private static async void OpenMoviePage( IMovieItemModel movieDataModel )
        {
            await NavigationService.NavigateToMovieModel( new MovieModel( movieDataModel ) );
        }

        /// <summary>
        /// Any exception here is swallowed so a failed image load never crashes the view.
        /// </summary>
        private static void OnWideMovieImageLoadingResult( ImageSourceBinding obj )
        {
            try
            {
                if( obj.BindingContext is not MovieDataModel movieDataModel || obj.Source is not UriImageSource imageSource || imageSource.Uri == null )
                {
                    return;
                }

                // Only clear the thumbnail if the failed URI is still the model's current one, so
                // a late failure from an older image can't wipe a newer value.
                if( string.Equals( movieDataModel.WideThumbnailImage, imageSource.Uri.ToString() ) )
                {
                    // An empty string rather than null marks the wide image as unavailable.
                    movieDataModel.WideThumbnailImage = "";
                }
            }
            catch( Exception )
            {
                // ignored
            }
        }

        // This is an awful hack. We don't have another way to get the parent data that's not in strings.
        private void AddToFavHack( object sender, EventArgs eventArgs )
        {
            if( sender is not ImageButton image )
            {
                return;
            }

            var parentValues = new[]
            {
                image.GetValue<MovieDataModel>( v => v.BindingContext ), image.GetValue<ScrollView>( v => v.Parent.Parent )
            };

            var root = this;

            // The second argument false and the callback let the page receive the scroll view and
            // this dictionary before it is shown.
            NavigationService.NavigateToMovieModel( new MovieModel( ( MovieDataModel )parentValues[0] ), false, ( _, p ) =>
            {
                p.SetValue(
                    MainPage.AlreadyPlayingNavProperty,
                    new Tuple<ScrollView, ResourceDictionary>( ( ScrollView )parentValues[1],
                        root ) );
            } );
        }

        // This is also another awful hack. We don't have another way to get the parent data that's not in strings.
        private async void Hack( object sender, EventArgs e )
        {
            var image = ( FFImageLoading.Forms.CachedImage )sender;

            image.IsVisible = false;
            image.Source = null;

            // Keep the model before detaching it so the same one can be restored.
            var (val, _) = image
                .GetValue<MovieDataModel>( v => v.BindingContext );

            // Clearing then restoring the binding context after half a second makes the bindings
            // re-run and reload the image.
            image.SetValue( v => v.BindingContext = null );
            await System.Threading.Tasks.Task.Delay( 500 );
            image.SetValue( v => v.BindingContext = val );
        }
    }
}
