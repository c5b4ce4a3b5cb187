/*
 * Builds a list-row template for tracks with a check button, shown only for selected tracks, and
 * the track name, all styled from this dictionary.
 */
using Xamarin.Forms;

namespace Lorrorix.Themes
{
    public partial class PlayerStyles : ResourceDictionary
    {
        private DataTemplate CreateTrackTemplate()
        {
            // The factory runs for each created cell, so the style lookups happen at that point
            // and each cell gets its own views.
            return new DataTemplate(() =>
            {
                var trackLayout = new StackLayout
                {
                    Style = (Style)this["TrackViewCellStyle"]
                };

                var checkedButton = new Button
                {
                    Style = (Style)this["CheckedTrackStyle"],
                    VerticalOptions = LayoutOptions.Center
                };
                // Binds to the cell's binding context, so the button shows only while the item's
                // Selected value is true.
                checkedButton.SetBinding(VisualElement.IsVisibleProperty, "Selected");
                trackLayout.Children.Add(checkedButton);

                var nameLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var nameLabel = new Label
                {
                    Style = (Style)this["TrackNameLabelStyle"]
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLayout.Children.Add(nameLabel);

                trackLayout.Children.Add(nameLayout);

                // The children were added with the button first, then the name row.
                return new ViewCell { View = trackLayout };
            });
        }
    }
}
