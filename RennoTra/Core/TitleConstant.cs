/*
 * Declares an integer constant, six, which is compiled into each caller.
 */
namespace RennoTra.Core
{
    public struct TitleConstant
    {
        public const int DETAIL_MAX_ACTORS = 6;
    }
}
