/*
 * Single-character strings, each written as a Unicode escape and named for the icon it stands for,
 * for use as glyphs from an icon font on buttons and controls.
 */
using RennoTra.Common.Models;
using Lorrorix.Models;

namespace Lorrorix.Common
{
    #region Fonts

    /// <summary>
    /// A struct holding only constants, so it serves purely as a container for the names and is
    /// never instantiated for data.
    /// </summary>
    public struct FontIcons
    {
        public const string BACKWORD_10 = "\ue059";
        public const string CHECK = "\ue876";
        public const string CHEVRON_RIGHT = "\ue5cc";
        public const string CHEVRON_LEFT = "\ue5cb";
        public const string FORWARD_10 = "\ue056";
        public const string LOCK = "\ue897";
        public const string LOCK_OPEN = "\ue898";
        public const string NAV_NEXT = "\ue409";
        public const string NAV_PREV = "\ue408";
        public const string PLAY = "\ue037";
        public const string PAUSE = "\ue034";
        public const string PAGE_FIT = "\uea10";
        public const string PREFERENCES = "\ue429";
        public const string CLOSE = "\ue5cd";
        public const string SUB_OFF = "\uef72";
        public const string SUB_FORWARD = "\ue23d";
        public const string SUB_BACKWORD = "\ue23e";
    }

    #endregion
}
