/*
 * Lets shared code restyle the bottom tab bar from three colors given as strings.
 */
namespace Lorrorix.Services
{
    public interface IAppTabBarService
    {
        void UpdateBottomBarAppearance(string backgroundColor, string appPrimaryColor, string appPrimaryFontOrIconColor);
    }
}
