/*
 * Enumerations shared across the app: folders files can target, portrait or landscape rotation,
 * short or long toast duration, and the views a bottom bar action can open.
 */
namespace Lorrorix.Common
{
    #region File Handling

    public enum AppDirectory
    {
        ApplicationDirectory,
        DocumentDirectory,
        PrivateDirectory,
        DownloadDirectory
    }

    #endregion

    #region Device

    public enum RotationType
    {
        Portrait,
        Landscape
    }

    public enum ToastLengthType
    {
        Short,
        Long
    }

    #endregion

    #region Bottom Bar

    public enum BottomAction
    {
        TitlesView,
        RecentTitlesView,
        FavoritesView,
        ActorsView,
        SettingsView,
        ChatView
    }

    #endregion
}
