// Part of the host stand-in: prints the screen as text (labels, buttons, entries and each list's items
// through its item template) and numbers what a user can act on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using Rg.Plugins.Popup.Pages;
using Sharpnado.Tabs;
using Xamarin.Forms;

namespace Lorrorix.Host
{
    public sealed class Screen
    {
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private StringBuilder _text;
        private string _pendingMark;

        /// <summary>
        /// The elements numbered on the last screen, by number less one.
        /// </summary>
        public List<Element> Targets { get; } = new List<Element>();

        public string Render(Page page, PopupPage popup)
        {
            _text = new StringBuilder();
            Targets.Clear();
            Line($"== {page?.GetType().Name} {(page as Page)?.Title}".TrimEnd());
            Visit(page, "");
            if (popup != null)
            {
                Line($"== popup {popup.GetType().Name}");
                Visit(popup, "");
            }
            return _text.ToString();
        }

        private void Line(string text)
        {
            if (_pendingMark != null)
            {
                text = text.TrimStart().StartsWith("[") ? $"{_pendingMark}\n{text}" : $"{_pendingMark} {text.TrimStart()}";
                _pendingMark = null;
            }
            _text.AppendLine(text);
        }

        private string Mark(Element element)
        {
            Targets.Add(element);
            return $"[{Targets.Count}]";
        }

        private static bool IsTappable(Element element) => XamEffects.Commands.GetTap(element) != null;

        /// <summary>
        /// What a tap runs, by the name of the method behind its command.
        /// </summary>
        private static string Describe(ICommand command)
        {
            for (var type = command?.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    if (field.GetValue(command) is Delegate action)
                        return action.Method.Name.StartsWith("<") ? "tap" : action.Method.Name;
                }
            }
            return "tap";
        }

        private static bool IsSelectedItem(Element element) =>
            element.BindingContext?.GetType().GetProperty("IsSelected")?.GetValue(element.BindingContext) is true;

        private void Visit(Element element, string indent)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
                return;

            string mark = null;
            if (IsTappable(element) && !(element is Button))
            {
                mark = Mark(element);
                _pendingMark = indent + mark;
            }

            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                        Line(indent + text.Trim());
                    break;
                case Button button:
                    Line($"{indent}{Mark(button)} <{(button.Text?.Any(char.IsLetterOrDigit) == true ? button.Text : button.StyleId ?? button.Text)}>{(IsSelectedItem(button) ? " *" : "")}");
                    break;
                case Entry entry:
                    Line($"{indent}{Mark(entry)} entry: {(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "***" : entry.Text)} ({entry.Placeholder})");
                    break;
                case Picker picker:
                    Line($"{indent}{Mark(picker)} picker: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "-")} of {string.Join(", ", picker.Items.Take(12))}{(picker.Items.Count > 12 ? ", ..." : "")}");
                    break;
                case Switch toggle:
                    Line($"{indent}{Mark(toggle)} switch: {(toggle.IsToggled ? "on" : "off")}");
                    break;
                case CheckBox box:
                    Line($"{indent}{Mark(box)} checkbox: {(box.IsChecked ? "on" : "off")}");
                    break;
                case BottomTabItem tab:
                    Line($"{indent}{Mark(tab)} tab {(tab.IconImageSource as FileImageSource)?.File}{(tab.IsSelected ? " *" : "")}");
                    break;
                case Slider slider:
                    Line(FormattableString.Invariant($"{indent}{Mark(slider)} slider: {slider.Value:0.##} of {slider.Minimum:0.##} to {slider.Maximum:0.##}"));
                    break;
                case ListView rows:
                    VisitRows(rows, indent);
                    break;
                case ProgressBar bar:
                    Line($"{indent}progress {bar.Progress:P0}");
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Line(indent + "(loading)");
                    break;
                case MarcTron.Plugin.Controls.MTAdView _:
                    Line(indent + "(ad banner: no ad)");
                    break;
                case ItemsView items:
                    VisitItems(items, indent);
                    break;
            }

            if (!(element is ItemsView || element is ListView))
            {
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    Visit(child, element is Layout || element is ContentView || element is Page || element is ScrollView ? indent : indent + "  ");
            }

            if (_pendingMark != null && mark != null && _pendingMark.EndsWith(mark))
                Line($"({Describe(XamEffects.Commands.GetTap(element))})");
        }

        /// <summary>
        /// A ListView's rows through their cells' views, each row numbered so that a tap on it
        /// reaches the ListView as the platform's does.
        /// </summary>
        private void VisitRows(ListView list, string indent)
        {
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            Line($"{indent}list: {rows.Count} rows");
            for (var i = 0; i < rows.Count; i++)
            {
                var cell = rows[i];
                Line($"{indent}  {Mark(cell)} -");
                Visit((cell as ViewCell)?.View, indent + "    ");
            }
        }

        private void VisitItems(ItemsView items, string indent)
        {
            var list = (items.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            // Only the CurrentItem is printed and numbered, or the first item when none is
            // current. A Xamarin.Forms CarouselView lets a user swipe to every item of its
            // ItemsSource.
            if (items is CarouselView carousel)
                list = carousel.CurrentItem != null ? new List<object> { carousel.CurrentItem } : list.Take(1).ToList();

            Line($"{indent}{Mark(items)} list: {list.Count} items");
            if (list.Count == 0)
            {
                Visit(items.EmptyView as View, indent + "  ");
                return;
            }

            // Xamarin.Forms builds item views in its platform renderers, and this host has none.
            // So views are made here from the ItemTemplate, or from the template a
            // DataTemplateSelector picks, and kept per item in _itemViews, keyed weakly by the
            // ItemsView. Views of items no longer in the source are dropped first. A kept view
            // keeps its state between screens, and a new item gets a new view.
            var views = _itemViews.GetOrCreateValue(items);
            foreach (var stale in views.Keys.Except(list).ToList())
                views.Remove(stale);
            foreach (var item in list)
            {
                if (!views.TryGetValue(item, out var view))
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    view = template?.CreateContent() as View;
                    if (view == null)
                        continue;
                    view.Parent = items;
                    view.BindingContext = item;
                    views[item] = view;
                }
                _text.AppendLine($"{indent}  -");
                Visit(view, indent + "  ");
            }
        }
    }
}
