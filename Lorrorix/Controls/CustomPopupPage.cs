using Rg.Plugins.Popup.Pages;

namespace Lorrorix.Controls
{
    /// <summary>
    /// Base of the app's popups.
    /// </summary>
    public class CustomPopupPage : PopupPage
    {
    }
}
