// Stand-in for XamEffects: TouchEffect.Color is kept as set; Commands.Tap runs its command, with TapParameter, when RaiseTap taps the element.
using System.Windows.Input;
using Xamarin.Forms;

namespace XamEffects
{
    public static class TouchEffect
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.CreateAttached("Color", typeof(Color), typeof(TouchEffect), Color.Default);

        public static Color GetColor(BindableObject view) => (Color)view.GetValue(ColorProperty);

        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);
    }

    public static class Commands
    {
        public static readonly BindableProperty TapProperty = BindableProperty.CreateAttached("Tap", typeof(ICommand), typeof(Commands), null);

        public static readonly BindableProperty TapParameterProperty = BindableProperty.CreateAttached("TapParameter", typeof(object), typeof(Commands), null);

        public static ICommand GetTap(BindableObject view) => (ICommand)view.GetValue(TapProperty);

        public static object GetTapParameter(BindableObject view) => view.GetValue(TapParameterProperty);

        // A tap on the element: a disabled element ignores it; otherwise the command runs if it can. Returns whether it ran.
        public static bool RaiseTap(BindableObject element)
        {
            if (element is VisualElement visual && !visual.IsEnabled)
            {
                return false;
            }
            ICommand command = GetTap(element);
            object parameter = GetTapParameter(element);
            if (command == null || !command.CanExecute(parameter))
            {
                return false;
            }
            command.Execute(parameter);
            return true;
        }
    }
}
