/*
 * A reusable title bar view that exposes a back-button flag and a title colour as bindable
 * properties, and hosts caller-supplied content in a right-hand panel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TitleBar : ContentView
	{
        /// <summary>
        /// Defaults to true and binds two-way unless a binding says otherwise.
        /// </summary>
        public static readonly BindableProperty ShowBackButtonProperty = BindableProperty.Create(nameof(ShowBackButton), typeof(bool), typeof(TitleBar), true, BindingMode.TwoWay);
        /// <summary>
        /// Defaults to white.
        /// </summary>
        public static readonly BindableProperty TextTitleColorProperty = BindableProperty.Create(nameof(TextTitleColor), typeof(Color), typeof(TitleBar), Color.White, BindingMode.TwoWay);

        public TitleBar()
		{
			// Must run first, because RightPanelContent reads and writes ContentArea.
			InitializeComponent();
		}

        public bool ShowBackButton
        {
            get => (bool)this.GetValue(ShowBackButtonProperty);
            set => this.SetValue(ShowBackButtonProperty, value);
        }

        /// <summary>
        /// A plain property, not bindable, so it cannot be the target of a XAML binding.
        /// </summary>
        public View RightPanelContent
        {
            get => ContentArea.Content;
            set => ContentArea.Content = value;
        }

        public Color TextTitleColor
        {
            get => (Color)this.GetValue(TextTitleColorProperty);
            set => this.SetValue(TextTitleColorProperty, value);
        }
    }
}
