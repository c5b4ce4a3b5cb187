/*
 * Builds a media player's playback controls template in code and returns a root Grid. The Grid
 * holds a stacked panel (messages, buffering bar, time labels, seek bar and button bar) and, on
 * top of it, a hidden semi-transparent overlay listing audio, video and subtitle tracks. Most
 * visual properties are TemplateBindings to properties of the templated parent. Converters, fixed
 * button styles and the track item template are looked up by key through FindResource, which
 * searches parentValues before the application resources. Named parts go into a NameScope attached
 * to the root, so they can be looked up by name in that scope.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Lorrorix.Themes {
    public partial class PlayerStyles : ResourceDictionary {

        private sealed partial class PlaybackControlsTemplate {
            /// <summary>
            /// Resource sources that FindResource searches in order, before the application
            /// resources. Entries that are neither a ResourceDictionary nor a VisualElement are
            /// skipped. When this is null, only application resources are searched, so it must be
            /// set before LoadDataTemplate runs for keys from enclosing dictionaries to resolve.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call builds a new tree and a new name scope. Nothing is cached, so controls are
            /// never shared between templated instances. Throws InvalidOperationException as soon
            /// as any keyed resource is missing.
            /// </summary>
            internal object LoadDataTemplate() {
                var root = new Grid();
                // The scope is attached to the root, so every name registered below resolves
                // within this template's tree.
                var nameScope = new NameScope();
                NameScope.SetNameScope(root, nameScope);

                var mainPanel = new StackLayout { Spacing = 0 };
                // Visibility of the whole stacked panel depends on the MediaPlayer property as
                // passed through ObjectToBoolConverter. The overlay added later is not governed by
                // this binding.
                mainPanel.SetBinding(VisualElement.IsVisibleProperty,
                    new TemplateBinding("MediaPlayer", converter: (IValueConverter)FindResource("ObjectToBoolConverter")));

                var errorMessageLabel = new Label();
                errorMessageLabel.SetBinding(Label.TextProperty, new TemplateBinding("ErrorMessage"));
                errorMessageLabel.SetBinding(VisualElement.StyleProperty, new TemplateBinding("MessageStyle"));
                // The label's text and its visibility both come from ErrorMessage, the visibility
                // through the same converter used for MediaPlayer.
                errorMessageLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new TemplateBinding("ErrorMessage", converter: (IValueConverter)FindResource("ObjectToBoolConverter")));
                mainPanel.Children.Add(errorMessageLabel);

                var bufferingProgressBar = new ProgressBar();
                bufferingProgressBar.SetBinding(VisualElement.StyleProperty, new TemplateBinding("BufferingProgressBarStyle1"));
                bufferingProgressBar.SetBinding(ProgressBar.ProgressProperty, new TemplateBinding("BufferingProgress"));
                // ErrorMessage and BufferingProgress each drive both a displayed value and a
                // visibility, but the progress bar's visibility uses its own converter.
                bufferingProgressBar.SetBinding(VisualElement.IsVisibleProperty,
                    new TemplateBinding("BufferingProgress", converter: (IValueConverter)FindResource("BufferingProgressToBoolConverter")));
                mainPanel.Children.Add(bufferingProgressBar);

                var aspectRatioLabel = new Label();
                // Only a style is bound here. No text is assigned to this label in this method.
                aspectRatioLabel.SetBinding(VisualElement.StyleProperty, new TemplateBinding("MessageStyle"));
                mainPanel.Children.Add(aspectRatioLabel);
                RegisterName(nameScope, "AspectRatioLabel", aspectRatioLabel);

                var controlsPanel = new StackLayout();
                controlsPanel.SetBinding(VisualElement.StyleProperty, new TemplateBinding("ControlsPanelStyle"));
                RegisterName(nameScope, "ControlsPanel", controlsPanel);

                // In this horizontal row, EndAndExpand lets the remaining-time panel take the
                // spare width and sit at the far end, while the elapsed-time panel stays at the
                // start.
                var timePanel = new StackLayout { Orientation = StackOrientation.Horizontal };

                var elapsedTimePanel = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start
                };
                var elapsedTimeLabel = new Label();
                elapsedTimeLabel.SetBinding(VisualElement.StyleProperty, new TemplateBinding("ElapsedTimeLabelStyle"));
                elapsedTimePanel.Children.Add(elapsedTimeLabel);
                timePanel.Children.Add(elapsedTimePanel);
                RegisterName(nameScope, "ElapsedTimeLabel", elapsedTimeLabel);

                var remainingTimePanel = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                var remainingTimeLabel = new Label();
                remainingTimeLabel.SetBinding(VisualElement.StyleProperty, new TemplateBinding("RemainingTimeLabelStyle"));
                remainingTimePanel.Children.Add(remainingTimeLabel);
                timePanel.Children.Add(remainingTimePanel);
                RegisterName(nameScope, "RemainingTimeLabel", remainingTimeLabel);

                controlsPanel.Children.Add(timePanel);

                var seekBarPanel = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };
                // Hiding this panel also hides the slider inside it.
                seekBarPanel.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("IsSeekBarVisible"));
                var seekBar = new Slider();
                seekBar.SetBinding(VisualElement.StyleProperty, new TemplateBinding("SeekBarStyle"));
                seekBarPanel.Children.Add(seekBar);
                controlsPanel.Children.Add(seekBarPanel);
                RegisterName(nameScope, "SeekBar", seekBar);

                // Children are added in this order: tracks button, start slot, playback group, end
                // slot, aspect ratio button. CenterAndExpand on the playback group lets it absorb
                // the spare width and centre itself within it.
                var buttonBar = new StackLayout { Orientation = StackOrientation.Horizontal };
                buttonBar.SetBinding(VisualElement.StyleProperty, new TemplateBinding("ButtonBarStyle"));
                RegisterName(nameScope, "ButtonBar", buttonBar);

                var tracksPanel = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                var tracksButton = new Button { Style = (Style)FindResource("TracksButtonStyle") };
                tracksPanel.Children.Add(tracksButton);
                buttonBar.Children.Add(tracksPanel);
                RegisterName(nameScope, "TracksButton", tracksButton);

                var startArea = new ContentPresenter {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                // The start slot shows whatever view the templated parent supplies through
                // ButtonBarStartArea. The end slot below works the same way through
                // ButtonBarEndArea.
                startArea.SetBinding(ContentPresenter.ContentProperty, new TemplateBinding("ButtonBarStartArea"));
                buttonBar.Children.Add(startArea);

                var playbackPanel = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                var rewindButton = new Button { Style = (Style)FindResource("RewindButtonStyle1") };
                playbackPanel.Children.Add(rewindButton);
                RegisterName(nameScope, "RewindButton", rewindButton);
                var playPauseButton = new Button { Style = (Style)FindResource("PlayPauseButtonStyle1") };
                playbackPanel.Children.Add(playPauseButton);
                RegisterName(nameScope, "PlayPauseButton", playPauseButton);
                var seekButton = new Button { Style = (Style)FindResource("SeekButtonStyle1") };
                playbackPanel.Children.Add(seekButton);
                RegisterName(nameScope, "SeekButton", seekButton);
                buttonBar.Children.Add(playbackPanel);

                var endArea = new ContentPresenter {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };
                endArea.SetBinding(ContentPresenter.ContentProperty, new TemplateBinding("ButtonBarEndArea"));
                buttonBar.Children.Add(endArea);

                var aspectRatioPanel = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };
                var aspectRatioButton = new Button { Style = (Style)FindResource("AspectRatioButtonStyle1") };
                aspectRatioPanel.Children.Add(aspectRatioButton);
                buttonBar.Children.Add(aspectRatioPanel);
                RegisterName(nameScope, "AspectRatioButton", aspectRatioButton);

                controlsPanel.Children.Add(buttonBar);
                mainPanel.Children.Add(controlsPanel);
                // Both children share the root Grid's single cell. The overlay is added
                // afterwards, so it is drawn above the controls when it is shown.
                root.Children.Add(mainPanel);

                // The overlay starts hidden with an alpha just under 0.5, so when shown it darkens
                // the controls behind it without fully covering them.
                var tracksOverlayView = new ContentView {
                    HeightRequest = 300,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    IsVisible = false,
                    BackgroundColor = new Color(0, 0, 0, 0.49803921580314636)
                };
                // With AbsoluteLayoutFlags.All, the bounds 0,0,1,1 are proportional and mean full
                // width and height inside an AbsoluteLayout parent.
                AbsoluteLayout.SetLayoutBounds(tracksOverlayView, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(tracksOverlayView, AbsoluteLayoutFlags.All);
                RegisterName(nameScope, "TracksOverlayView", tracksOverlayView);

                var tracksScrollView = new ScrollView {
                    VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    Orientation = ScrollOrientation.Vertical
                };

                // Three auto-height rows, one per track section. The row index passed to
                // CreateTrackSection must stay within 0 to 2 to land in a defined row.
                var tracksGrid = new Grid();
                tracksGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                tracksGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                tracksGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // The label and list names passed here are the registration keys, so lookups must
                // use exactly these strings.
                tracksGrid.Children.Add(CreateTrackSection(nameScope, 0, "AudioTracksLabel", "AudioTracksListView"));
                tracksGrid.Children.Add(CreateTrackSection(nameScope, 1, "VideoTracksLabel", "VideoTracksListView"));
                tracksGrid.Children.Add(CreateTrackSection(nameScope, 2, "SubtileTracksLabel", "SubtitlesTracksListView"));

                tracksScrollView.Content = tracksGrid;
                tracksOverlayView.Content = tracksScrollView;
                root.Children.Add(tracksOverlayView);

                return root;
            }

            /// <summary>
            /// Builds one label-plus-list section, places it in the given Grid row through the
            /// attached Row property, and registers both controls. Each call therefore needs names
            /// not already used in the scope.
            /// </summary>
            private StackLayout CreateTrackSection(INameScope nameScope, int row, string labelName, string listViewName) {
                var section = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(section, row);

                var label = new Label { Style = (Style)FindResource("TrackTypeLabelStyle") };
                section.Children.Add(label);
                RegisterName(nameScope, labelName, label);

                // All three sections resolve the same keys, so they use whatever single template
                // and style objects those keys map to.
                var listView = new ListView {
                    ItemTemplate = (DataTemplate)FindResource("TrackViewCellDataTemplate"),
                    Style = (Style)FindResource("TracksListViewStyle")
                };
                section.Children.Add(listView);
                RegisterName(nameScope, listViewName, listView);

                return section;
            }

            /// <summary>
            /// Registers the element, then copies the name into StyleId only when StyleId is unset,
            /// so an existing StyleId is kept. For example, the tracks button with a null StyleId
            /// ends up with StyleId "TracksButton".
            /// </summary>
            private static void RegisterName(INameScope nameScope, string name, Element element) {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null) {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// Returns the first match found. For each parentValues entry in order, a
            /// ResourceDictionary is searched directly and a VisualElement through its Resources.
            /// Application.Current.Resources is searched only after all entries miss. A key defined
            /// both in the first entry and in the application resolves to the first entry's value.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue)) {
                            return dictionaryValue;
                        }
                        // The null check skips elements that have no resource dictionary instead
                        // of failing on them.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var elementValue)) {
                            return elementValue;
                        }
                    }
                }
                // If there is no current Application, this search is skipped and the key is
                // treated as not found.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue)) {
                    return applicationValue;
                }
                // Any unresolved key stops template construction, and the exception message names
                // the key.
                throw new InvalidOperationException($"StaticResource not found for key {key}");
            }
        }
    }
}
