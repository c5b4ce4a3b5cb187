/*
 * String constants naming loading, success and failure, so views compare states by value.
 */
namespace Lorrorix.Common
{
    public struct ViewState
    {
        public const string LOADING = "Loading";
        public const string SUCCESS = "Success";
        public const string FAILED = "Failed";
    }
}
