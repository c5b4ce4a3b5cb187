using Xamarin.Forms;

namespace Lorrorix.Controls
{
    /// <summary>
    /// A view that ChildPageControl shows inside MainPage. It is told when it is covered and when
    /// it shows again.
    /// </summary>
    public class ChildView : ContentView
    {
        public virtual void OnViewReAppearing()
        {
        }

        public virtual void OnViewDisappearing()
        {
        }
    }
}
