/*
 * Supplies string keys shared by code that puts a value under a key and code that reads it back.
 * Both sides must use the same constant for the lookup to match.
 */
namespace RennoTra.Common
{
	public struct ParamKey
	{
		public const string ACTOR = "Actor";
		public const string DATA = "Data";
		public const string DO_REFRESH = "DoRefresh";
		/// <summary>
		/// The value "ChildViewNavigationKey" differs from the constant's name.
		/// </summary>
		public const string CHILD_VIEW_NAV_KEY = "ChildViewNavigationKey";
		public const string FROM = "From";
		public const string IS_BACK = "IsBack";
		public const string IS_PACKET_STREAMING = "IsPacketStreaming";
		public const string MOVIE_DETAIL = "MovieDetail";
		public const string MOVIE_DATA = "MovieData";
		public const string MOVIE_TRAILER_URL = "MovieTrailerUrl";
		/// <summary>
		/// The value is the bare "Hash", so any other key with that text would collide with it.
		/// </summary>
		public const string MOVIE_HASH = "Hash";
		public const string REFRESH_TITLES = "RefreshTitles";
		public const string POP_FROM_PAGE = "PopFromPage";
		public const string SHOW_TITLES_COUNT = "ShowTitlesCount";
		public const string SHOW_ALL_ACTORS = "ShowAllActors";
		public const string SELECTED_CATEGORY = "SelectedCategory";
		public const string SELECTED_PLAN = "SelectedPlan";
		public const string SELECTED_FILTERS = "SelectedFilters";
		public const string TITLE = "Title";
		public const string USE_MODAL_NAVIGATION = "UseModalNavigation";
	}
}
