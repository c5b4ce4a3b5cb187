/*
 * Builds the player's styles, converters and templates in code and registers each in this resource
 * dictionary under a string key, so every style here is explicit and applies only to controls that
 * reference its key. A shared transparent icon-button style is created first, and the play/pause,
 * rewind, seek, exit, subtitle, tracks and aspect-ratio styles derive from it through BasedOn.
 * Many setters bind to the templated parent, so they only resolve inside the playback
 * ControlTemplate registered last. Because ResourceDictionary.Add throws when a key is already
 * present, InitializeStyles can run only once per instance.
 */
using System.Collections.Generic;
using Lorrorix.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Themes
{
    public partial class PlayerStyles : ResourceDictionary
    {
        /// <summary>
        /// Order matters only where one object references another: buttonStyle must be built before
        /// every style that names it in BasedOn.
        /// </summary>
        private void InitializeStyles()
        {
            // Each converter is one shared instance, used by every binding that looks it up by
            // key.
            Add("BufferingProgressToBoolConverter", new BufferingProgressToBoolConverter());
            Add("ObjectToBoolConverter", new ObjectToBoolConverter());

            var trackTypeLabelStyle = new Style(typeof(Label));
            trackTypeLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
            trackTypeLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            Add("TrackTypeLabelStyle", trackTypeLabelStyle);

            var trackNameLabelStyle = new Style(typeof(Label));
            trackNameLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            trackNameLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End });
            Add("TrackNameLabelStyle", trackNameLabelStyle);

            var messageStyle = new Style(typeof(Label));
            // The label is hidden, has zero size and opacity, and has no margin or padding, so it
            // takes no layout space. A label using it must set local values to appear, because
            // local values take precedence over style setters.
            messageStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            messageStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 0d });
            messageStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 0d });
            messageStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0d });
            messageStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
            messageStyle.Setters.Add(new Setter { Property = Label.PaddingProperty, Value = new Thickness(0d) });
            Add("MessageStyle1", messageStyle);

            // The 40 by 40 size with zero padding and margin matches the height and width of the
            // base button style below.
            var checkedTrackStyle = new Style(typeof(Button));
            checkedTrackStyle.Setters.Add(new Setter { Property = Button.TextProperty, Value = "•" });
            checkedTrackStyle.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
            checkedTrackStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.FromHex("#FE8A03") });
            checkedTrackStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            checkedTrackStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 40d });
            checkedTrackStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            checkedTrackStyle.Setters.Add(new Setter { Property = Button.PaddingProperty, Value = new Thickness(0d) });
            checkedTrackStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
            checkedTrackStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = 12d });
            Add("CheckedTrackStyle", checkedTrackStyle);

            var trackViewCellStyle = new Style(typeof(StackLayout));
            trackViewCellStyle.Setters.Add(new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal });
            trackViewCellStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand });
            trackViewCellStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            Add("TrackViewCellStyle", trackViewCellStyle);

            // The item template comes from CreateTrackTemplate and is stored as a resource like
            // the styles.
            Add("TrackViewCellDataTemplate", CreateTrackTemplate());

            var tracksListViewStyle = new Style(typeof(ListView));
            tracksListViewStyle.Setters.Add(new Setter { Property = ListView.SeparatorColorProperty, Value = Color.Transparent });
            tracksListViewStyle.Setters.Add(new Setter { Property = ListView.SeparatorVisibilityProperty, Value = SeparatorVisibility.None });
            // Only iOS gets an entry, so on every other platform the background falls back to the
            // OnPlatform default, which is not set here.
            var listBackground = new OnPlatform<Color>();
            listBackground.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = Color.FromHex("#7F000000") });
            tracksListViewStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = listBackground });
            // Rows are 40 high on Android and 50 on iOS. Because HasUnevenRows is false below,
            // every row uses this single height.
            var rowHeight = new OnPlatform<int>();
            rowHeight.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = 40 });
            rowHeight.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = 50 });
            tracksListViewStyle.Setters.Add(new Setter { Property = ListView.RowHeightProperty, Value = rowHeight });
            tracksListViewStyle.Setters.Add(new Setter { Property = ListView.HasUnevenRowsProperty, Value = false });
            // With selection mode None, tapping a row highlights nothing and sets no SelectedItem.
            tracksListViewStyle.Setters.Add(new Setter { Property = ListView.SelectionModeProperty, Value = ListViewSelectionMode.None });
            Add("TracksListViewStyle", tracksListViewStyle);

            var buttonStyle = new Style(typeof(Button));
            // Trigger setters take precedence over the style's own setters, so a disabled button
            // shows DarkGray text. When IsEnabled becomes true again, the text color returns to
            // the Foreground binding.
            var disabledTrigger = new Trigger(typeof(Button)) { Property = VisualElement.IsEnabledProperty, Value = false };
            disabledTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.DarkGray });
            buttonStyle.Triggers.Add(disabledTrigger);
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            buttonStyle.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.Transparent });
            // DynamicResource looks up the key at runtime through the element's resource chain and
            // follows later changes to that resource. If no resource has the key, the font family
            // stays unset.
            buttonStyle.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = new DynamicResource("MaterialIconRound") });
            buttonStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = 24d });
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 40d });
            buttonStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            buttonStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
            buttonStyle.Setters.Add(new Setter { Property = Button.PaddingProperty, Value = new Thickness(0d) });
            // The text color follows the templated parent's Foreground, so one property on the
            // player control recolors every derived button.
            buttonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = TemplatedBinding("Foreground") });
            buttonStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            Add("ButtonStyle", buttonStyle);

            var bufferingProgressBarStyle = new Style(typeof(ProgressBar));
            bufferingProgressBarStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 2d });
            // Thickness takes left, top, right, bottom, so the two-unit-high bar sits 10 units
            // below whatever is above it.
            bufferingProgressBarStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d, 10d, 0d, 0d) });
            bufferingProgressBarStyle.Setters.Add(new Setter { Property = ProgressBar.ProgressColorProperty, Value = Color.FromHex("#f06611") });
            Add("BufferingProgressBarStyle1", bufferingProgressBarStyle);

            // For properties set in both styles, the derived setters win: font size 36 replaces
            // 24, and the 54 by 54 size replaces 40 by 40. Transparent colors, the font family,
            // margin, padding, the Foreground binding and the disabled trigger are inherited.
            var playPauseButtonStyle = new Style(typeof(Button)) { BasedOn = buttonStyle };
            // A corner radius of 27 is half of the 54 width and height, so the button renders as a
            // circle.
            playPauseButtonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 27 });
            playPauseButtonStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = 36d });
            playPauseButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 54d });
            playPauseButtonStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 54d });
            playPauseButtonStyle.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uE037" });
            // PlayState has no setters, so entering it removes the PauseState text and the style's
            // base text is shown again.
            var playPauseStates = new VisualStateGroup { Name = "PlayPauseStates" };
            playPauseStates.States.Add(new VisualState { Name = "PlayState" });
            var pauseState = new VisualState { Name = "PauseState" };
            pauseState.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uE034" });
            playPauseStates.States.Add(pauseState);
            // This group is independent of PlayPauseStates, so the button can be in PauseState and
            // PauseUnavailable at once. PauseUnavailable hides the button whatever its text is.
            var pauseAvailabilityStates = new VisualStateGroup { Name = "PauseAvailabilityStates" };
            pauseAvailabilityStates.States.Add(new VisualState { Name = "PauseAvailable" });
            var pauseUnavailable = new VisualState { Name = "PauseUnavailable" };
            pauseUnavailable.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            pauseAvailabilityStates.States.Add(pauseUnavailable);
            var visualStateGroups = new VisualStateGroupList { playPauseStates, pauseAvailabilityStates };
            playPauseButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = visualStateGroups });
            Add("PlayPauseButtonStyle1", playPauseButtonStyle);

            var rewindButtonStyle = new Style(typeof(Button)) { BasedOn = buttonStyle };
            // Visibility tracks IsRewindButtonVisible on the templated parent. Outside a templated
            // control the binding has no source and the property keeps its default.
            rewindButtonStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = TemplatedBinding("IsRewindButtonVisible") });
            rewindButtonStyle.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uE059" });
            Add("RewindButtonStyle1", rewindButtonStyle);

            var seekButtonStyle = new Style(typeof(Button)) { BasedOn = buttonStyle };
            seekButtonStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = TemplatedBinding("IsSeekButtonVisible") });
            seekButtonStyle.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uE056" });
            Add("SeekButtonStyle1", seekButtonStyle);

            var exitButtonStyle = new Style(typeof(Button)) { BasedOn = buttonStyle };
            exitButtonStyle.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uE5CD" });
            Add("ExitButtonStyle1", exitButtonStyle);

            var subForwardButtonStyle = new Style(typeof(Button)) { BasedOn = buttonStyle };
            subForwardButtonStyle.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uE23D" });
            // The 32-unit left margin separates this button from the control before it. The
            // backward style mirrors it on the right side.
            subForwardButtonStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(32d, 0d, 0d, 0d) });
            Add("SubForwardButtonStyle1", subForwardButtonStyle);

            var subBackwardButtonStyle = new Style(typeof(Button)) { BasedOn = buttonStyle };
            subBackwardButtonStyle.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uE23E" });
            subBackwardButtonStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d, 0d, 32d, 0d) });
            Add("SubBackwardButtonStyle1", subBackwardButtonStyle);

            var tracksButtonStyle = new Style(typeof(Button)) { BasedOn = buttonStyle };
            tracksButtonStyle.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uE429" });
            tracksButtonStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = TemplatedBinding("IsTracksButtonVisible") });
            Add("TracksButtonStyle", tracksButtonStyle);

            var aspectRatioButtonStyle = new Style(typeof(Button)) { BasedOn = buttonStyle };
            aspectRatioButtonStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = TemplatedBinding("IsAspectRatioButtonVisible") });
            aspectRatioButtonStyle.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uEA10" });
            Add("AspectRatioButtonStyle1", aspectRatioButtonStyle);

            // ControlTemplate calls this factory each time the template is applied, so each
            // templated control gets its own content tree. Before LoadDataTemplate builds the
            // content, the new PlaybackControlsTemplate receives this dictionary in parentValues.
            Add("PlaybackControlsTemplate", new ControlTemplate(() => new PlaybackControlsTemplate { parentValues = new object[] { this } }.LoadDataTemplate()));
        }

        /// <summary>
        /// Returns a new Binding on each call, so every setter owns its own instance. The
        /// TemplatedParent source means the path is resolved on the control the ControlTemplate is
        /// applied to, and that control must expose a property with that name for the value to
        /// arrive.
        /// </summary>
        private static Binding TemplatedBinding(string path)
        {
            return new Binding(path, source: RelativeBindingSource.TemplatedParent);
        }
    }
}
