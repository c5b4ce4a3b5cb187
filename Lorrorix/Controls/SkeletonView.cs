using Xamarin.Forms;

namespace Lorrorix.Controls
{
    /// <summary>
    /// A rounded placeholder block shown while a list loads.
    /// </summary>
    public class SkeletonView : BoxView
    {
    }
}
