// Stand-in for Sharpnado.Tabs: TabHostView holds BottomTabItems in a row; tapping one selects it and runs its TapCommandEffect.Tap command.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]

namespace Sharpnado.Tabs
{
    public static class Initializer
    {
        // Nothing to set up: the stand-in needs no platform renderers.
        public static void Initialize(bool loggerEnable, bool debugLogEnable)
        {
        }
    }

    public enum TabType
    {
        Fixed
    }

    [ContentProperty(nameof(Tabs))]
    public class TabHostView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(TabHostView), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((TabHostView)b).ShowSelection());

        private readonly Grid _row = new Grid { ColumnSpacing = 0, RowSpacing = 0 };

        public TabHostView()
        {
            Content = _row;
            Tabs.CollectionChanged += OnTabsChanged;
        }

        public ObservableCollection<BottomTabItem> Tabs { get; } = new ObservableCollection<BottomTabItem>();

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// CornerRadius, IsSegmented, Orientation, TabType and the two segmented settings are plain
        /// properties that nothing here reads, so the strip is always one row of equal columns; in
        /// Sharpnado.Tabs they change how the strip is drawn.
        /// </summary>
        public double CornerRadius { get; set; }

        public bool IsSegmented { get; set; }

        public StackOrientation Orientation { get; set; }

        public TabType TabType { get; set; }

        public bool SegmentedHasSeparator { get; set; }

        public Color SegmentedOutlineColor { get; set; }

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _row.Children.Clear();
            _row.ColumnDefinitions.Clear();
            for (int i = 0; i < Tabs.Count; i++)
            {
                Tabs[i].Host = this;
                _row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                Grid.SetColumn(Tabs[i], i);
                _row.Children.Add(Tabs[i]);
            }
            ShowSelection();
        }

        private void ShowSelection()
        {
            if (SelectedIndex < 0)
            {
                return;
            }
            for (int i = 0; i < Tabs.Count; i++)
            {
                Tabs[i].IsSelected = i == SelectedIndex;
            }
        }
    }

    public class BottomTabItem : ContentView
    {
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(BottomTabItem));
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(BottomTabItem), false);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(BottomTabItem), Color.Default);
        public static readonly BindableProperty UnselectedIconColorProperty = BindableProperty.Create(nameof(UnselectedIconColor), typeof(Color), typeof(BottomTabItem), Color.Default);
        public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(nameof(IconSize), typeof(double), typeof(BottomTabItem), 24d);
        public static readonly BindableProperty IsTextVisibleProperty = BindableProperty.Create(nameof(IsTextVisible), typeof(bool), typeof(BottomTabItem), true);

        /// <summary>
        /// Only the icon is drawn, at IconSize height. This stub shows no label and never uses
        /// SelectedTabColor, UnselectedIconColor, IsTextVisible or IsSelected for display, whereas
        /// Sharpnado.Tabs shows a label and colours the tab by them.
        /// </summary>
        public BottomTabItem()
        {
            var icon = new Image();
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconImageSource), source: this));
            icon.SetBinding(HeightRequestProperty, new Binding(nameof(IconSize), source: this));
            Content = icon;
        }

        internal TabHostView Host { get; set; }

        public ImageSource IconImageSource
        {
            get => (ImageSource)GetValue(IconImageSourceProperty);
            set => SetValue(IconImageSourceProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public Color SelectedTabColor
        {
            get => (Color)GetValue(SelectedTabColorProperty);
            set => SetValue(SelectedTabColorProperty, value);
        }

        public Color UnselectedIconColor
        {
            get => (Color)GetValue(UnselectedIconColorProperty);
            set => SetValue(UnselectedIconColorProperty, value);
        }

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        public bool IsTextVisible
        {
            get => (bool)GetValue(IsTextVisibleProperty);
            set => SetValue(IsTextVisibleProperty, value);
        }

        // What a finger on the tab does: the host selects this tab, then the tab's Tap command runs.
        public void Tap()
        {
            if (Host != null)
            {
                Host.SelectedIndex = Host.Tabs.IndexOf(this);
            }
            ICommand command = TapCommandEffect.GetTap(this);
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }

    public static class TapCommandEffect
    {
        public static readonly BindableProperty TapProperty = BindableProperty.CreateAttached("Tap", typeof(ICommand), typeof(TapCommandEffect), null);

        public static ICommand GetTap(BindableObject view) => (ICommand)view.GetValue(TapProperty);
    }
}
