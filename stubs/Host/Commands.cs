// Part of the host stand-in: what a user does with the phone, as input lines.
using System;
using System.Globalization;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Sharpnado.Tabs;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Lorrorix.Host
{
    public static class Commands
    {
        public const string Help = "commands: tap N | type N TEXT | pick N INDEX | toggle N | slide N VALUE | more N | swipe N next|prev | outside | back | net on|off | sleep | resume | quit";

        /// <summary>
        /// Does what the line says on the last screen's numbered elements; returns a message for a
        /// line it cannot do, else null.
        /// </summary>
        public static string Execute(AppHost host, string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return null;

            switch (words[0])
            {
                case "back":
                    host.Back();
                    return null;
                case "outside":
                    return host.Loop.Invoke(() =>
                    {
                        var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                        popup?.SendBackgroundClick();
                        return popup == null ? "no popup is open" : null;
                    });
                case "net":
                    host.Loop.Invoke(() => Connectivity.SetNetworkAccess(words.ElementAtOrDefault(1) == "off" ? NetworkAccess.None : NetworkAccess.Internet));
                    return null;
                case "sleep":
                    host.Loop.Invoke(() => host.App.SendSleep());
                    return null;
                case "resume":
                    host.Loop.Invoke(() => host.App.SendResume());
                    return null;
            }

            if (words.Length < 2 || !int.TryParse(words[1], out var number) || number < 1 || number > host.Screen.Targets.Count)
                return Help;
            var target = host.Screen.Targets[number - 1];
            var argument = words.ElementAtOrDefault(2);

            return host.Loop.Invoke(() =>
            {
                // As on Android, a disabled element, or a disabled layout around it, takes the tap.
                if (words[0] == "tap" && !Enabled(target))
                    return "that element is disabled";
                switch (words[0], target)
                {
                    case ("tap", BottomTabItem tab):
                        tab.Tap();
                        return null;
                    case ("tap", Button button):
                        ((IButtonController)button).SendClicked();
                        return null;
                    case ("tap", Cell row) when row.Parent is ListView rows:
                        rows.NotifyRowTapped(((ITemplatedItemsView<Cell>)rows).TemplatedItems.GetGlobalIndexOfItem(row.BindingContext), row);
                        return null;
                    case ("tap", _):
                        return XamEffects.Commands.RaiseTap(target) ? null : "nothing happens";
                    case ("type", Entry entry):
                        // Typing sets the whole text at once and always raises Completed, whereas
                        // on a phone Text changes with each keystroke and Completed comes only
                        // when the user presses the return key.
                        entry.Text = argument ?? string.Empty;
                        entry.SendCompleted();
                        return null;
                    case ("pick", Picker picker) when int.TryParse(argument, out var index):
                        picker.SelectedIndex = index;
                        return null;
                    case ("toggle", Switch toggle):
                        toggle.IsToggled = !toggle.IsToggled;
                        return null;
                    case ("toggle", CheckBox box):
                        box.IsChecked = !box.IsChecked;
                        return null;
                    case ("slide", Slider slider) when double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var value):
                        slider.Value = value;
                        return null;
                    case ("more", ItemsView items):
                        items.SendRemainingItemsThresholdReached();
                        return null;
                    case ("swipe", CarouselView carousel):
                        var shown = carousel.ItemsSource?.Cast<object>().ToList() ?? new System.Collections.Generic.List<object>();
                        carousel.Position = Math.Clamp(shown.IndexOf(carousel.CurrentItem) + (argument == "prev" ? -1 : 1), 0, Math.Max(shown.Count - 1, 0));
                        carousel.CurrentItem = shown.ElementAtOrDefault(carousel.Position);
                        return null;
                }
                return $"cannot {words[0]} element {number}";
            });
        }

        private static bool Enabled(Element element) =>
            element == null || (element is not VisualElement { IsEnabled: false } && Enabled(element.Parent));
    }
}
