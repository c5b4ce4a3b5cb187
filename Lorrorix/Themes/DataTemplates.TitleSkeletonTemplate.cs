/*
 * Builds the view tree for a skeleton placeholder: a rounded card holding a large block, plus a
 * footer with two bars and a square block. Colours come from GetColor, which searches the
 * dictionaries in parentValues in order and falls back to the application's resources.
 */
using Lorrorix.Controls;
using Lorrorix.Effects;
using Xamarin.Forms;

namespace Lorrorix.Themes {
	public partial class DataTemplates : Xamarin.Forms.ResourceDictionary {
		private sealed partial class TitleSkeletonTemplate : TemplateBase {
			internal object LoadDataTemplate() {
				var container = new StackLayout {
					BackgroundColor = GetColor("Primary"),
					Margin = new Thickness(16, 16, 16, 0),
					Spacing = 10
				};
				container.Effects.Add(new RoundEffect { CornerRadius = 8f });

				container.Children.Add(new SkeletonView {
					CornerRadius = 8,
					Margin = new Thickness(12, 12, 12, 0),
					HeightRequest = 150,
					Color = GetColor("TranslucidWhite")
				});

				// The star column holds the bars and takes the remaining width, while the auto
				// column fits the 44-wide block.
				var footer = new Grid {
					ColumnDefinitions = new ColumnDefinitionCollection {
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Auto }
					},
					ColumnSpacing = 8,
					Margin = new Thickness(10, 0, 10, 10)
				};

				var lines = new StackLayout {
					Spacing = 4,
					VerticalOptions = LayoutOptions.Center
				};
				lines.Children.Add(new SkeletonView {
					CornerRadius = 4,
					HeightRequest = 22,
					Margin = new Thickness(0, 0, 30, 0),
					Color = GetColor("TranslucidWhite4")
				});
				// The right margin is 80 rather than 30, so this bar ends up shorter than the one
				// above.
				lines.Children.Add(new SkeletonView {
					CornerRadius = 4,
					HeightRequest = 18,
					Margin = new Thickness(0, 0, 80, 0),
					Color = GetColor("TranslucidWhite3")
				});
				footer.Children.Add(lines);

				var button = new SkeletonView {
					CornerRadius = 6,
					HeightRequest = 44,
					WidthRequest = 44,
					Color = GetColor("TranslucidWhite5")
				};
				// This is column 1, the auto column.
				Grid.SetColumn(button, 1);
				footer.Children.Add(button);

				container.Children.Add(footer);
				return container;
			}

			private Color GetColor(string key) {
				// The first dictionary holding the key wins, so the order of parentValues matters;
				// entries that are not dictionaries are skipped.
				foreach (var parent in parentValues) {
					if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var value))
						return (Color)value;
				}
				return (Color)Application.Current.Resources[key];
			}
		}

		private partial class TemplateBase {
			internal object[] parentValues;
			internal DataTemplates root;

			public TemplateBase() {
			}
		}
	}
}
