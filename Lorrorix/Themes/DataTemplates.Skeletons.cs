/*
 * Builds placeholder views shaped like a poster card and a tag: each is a rounded, colored
 * StackLayout holding a dimmed stack of SkeletonView bars, with colors looked up by
 * GetResourceColor.
 */
using Lorrorix.Controls;
using Lorrorix.Effects;
using Xamarin.Forms;

namespace Lorrorix.Themes {
	public partial class DataTemplates : ResourceDictionary {
		View CreatePosterSkeleton()
		{
			var card = new StackLayout
			{
				BackgroundColor = GetResourceColor("Primary"),
				Margin = new Thickness(0, 0, 8, 0),
				WidthRequest = 100d
			};
			card.Effects.Add(new RoundEffect { CornerRadius = 6f });

			// Opacity sits on this inner stack, so only the bars dim while the card background
			// stays fully opaque.
			var content = new StackLayout
			{
				Spacing = 0d,
				Opacity = 0.5d
			};

			content.Children.Add(new SkeletonView
			{
				CornerRadius = new CornerRadius(6),
				Margin = new Thickness(12, 12, 12, 6),
				HeightRequest = 88d,
				Color = GetResourceColor("TranslucidBlack")
			});

			content.Children.Add(new SkeletonView
			{
				CornerRadius = new CornerRadius(4),
				HeightRequest = 16d,
				Margin = new Thickness(6d),
				Color = GetResourceColor("TranslucidWhite7")
			});

			card.Children.Add(content);
			return card;
		}

		View CreateTagSkeleton()
		{
			var tag = new StackLayout
			{
				BackgroundColor = GetResourceColor("Primary"),
				HeightRequest = 18d
			};
			// The margin comes from the binding context itself, so the bound item supplies each
			// tag's spacing.
			tag.SetBinding(View.MarginProperty, new Binding("."));
			tag.Effects.Add(new RoundEffect { CornerRadius = 4f });

			var content = new StackLayout
			{
				Spacing = 0d,
				Opacity = 0.3d
			};

			content.Children.Add(new SkeletonView
			{
				CornerRadius = new CornerRadius(4),
				HeightRequest = 12d,
				Margin = new Thickness(3d),
				Color = GetResourceColor("TranslucidWhite3")
			});

			tag.Children.Add(content);
			return tag;
		}

		Color GetResourceColor(string key)
		{
			// A key in this dictionary wins over the same key in application resources; a key
			// missing from both fails at the application lookup.
			if (TryGetValue(key, out var value))
				return (Color)value;
			return (Color)Application.Current.Resources[key];
		}
	}
}
