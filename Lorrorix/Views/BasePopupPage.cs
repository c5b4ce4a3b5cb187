/*
 * Empty base for popup pages, adding nothing to CustomPopupPage.
 */
using FFImageLoading.Forms;
using Lorrorix.Controls;

namespace Lorrorix.Views
{
    public class BasePopupPage : CustomPopupPage
    {
        public BasePopupPage()
        {
        }
    }
}
