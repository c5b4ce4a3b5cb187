using Xamarin.Forms;

namespace Lorrorix.Controls
{
    /// <summary>
    /// An entry drawn on a rounded background of CurveBackgroundColor.
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty CurveBackgroundColorProperty = BindableProperty.Create(nameof(CurveBackgroundColor), typeof(Color), typeof(CustomEntry), Color.Transparent);

        public Color CurveBackgroundColor
        {
            get => (Color)GetValue(CurveBackgroundColorProperty);
            set => SetValue(CurveBackgroundColorProperty, value);
        }
    }
}
