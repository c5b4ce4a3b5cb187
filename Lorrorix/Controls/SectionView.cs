/*
 * The constructor builds the whole layout: a grid with the header label in its first column and
 * the right panel in an auto-width second column, stacked above the body. SectionContent is the
 * content property, so child markup lands in the body.
 */
using Xamarin.Forms;

namespace Lorrorix.Controls
{
    /// <summary>
    /// A settings section: a header with an optional panel on its right, and the section's
    /// content below.
    /// </summary>
    [ContentProperty(nameof(SectionContent))]
    public class SectionView : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(string), typeof(SectionView));

        private readonly ContentView _rightPanel = new ContentView { HorizontalOptions = LayoutOptions.End };
        private readonly ContentView _body = new ContentView();

        public SectionView()
        {
            var header = new Label { VerticalOptions = LayoutOptions.Center };
            // The binding's source is this control, so Header works whatever BindingContext the
            // label inherits.
            header.SetBinding(Label.TextProperty, new Binding(nameof(Header), source: this));
            header.SetDynamicResource(StyleProperty, "FormGroupLabelStyle");

            var top = new Grid { ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition { Width = GridLength.Auto } } };
            top.Children.Add(header);
            // The panel goes in column 1, row 0; the header takes column 0 by default.
            top.Children.Add(_rightPanel, 1, 0);

            Content = new StackLayout { Spacing = 6, Children = { top, _body } };
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View RightPanelContent
        {
            get => _rightPanel.Content;
            set => _rightPanel.Content = value;
        }

        public View SectionContent
        {
            get => _body.Content;
            set => _body.Content = value;
        }
    }
}
