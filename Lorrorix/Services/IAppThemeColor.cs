/*
 * Lets shared code set the status bar color through whichever implementation is registered.
 */
using Xamarin.Forms;

namespace Lorrorix.Services
{
    public interface IAppThemeColor
    {
        void SetStatusBarColor(Color color);
    }
}
