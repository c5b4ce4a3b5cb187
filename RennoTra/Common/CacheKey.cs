/*
 * Provides compile-time string keys for cached and settings values, the hub method names used by
 * the chat connection, and small enums for download progress, media kinds and message kinds.
 * Because these are const fields, each caller has the literal value compiled in, so a changed
 * value only takes effect in code that is rebuilt. Keys that were already written under an old
 * value are not found under a new one.
 */
namespace RennoTra.Common
{
	public struct CacheKey
	{
		public const string APP_PIN = "AppPin";
		public const string ACCOUNT = "Account";		
        public const string BLOCKED_ENDPOINT_IPS = "BlockedEndpointIPs";
		
		public const string COUNTRIES_MAKERS = "CountriesMakers";
		public const string GENRES = "Genres";
		public const string FAVORITES = "Favorites";
		/// <summary>
		/// Unlike the other keys, this value contains a space, so any code that builds or compares
		/// the key by hand must keep that space.
		/// </summary>
		public const string RECENT_TITLES = "Recent Titles";
		public const string LANGUAGES = "Languages";
		public const string MOVIE_HISTORY = "MovieHistory";
		public const string TOKEN = "Token";
		public const string PLAYLIST = "Playlist";
        public const string SETTINGS = "Settings";

        public const string API_URL = "ApiUrl";

        public const string CHAT = "Chat";
        ///Settings
        public const string ENABLE_SOUND = "EnableSound";
		public const string ENABLE_NOTIFICATION_SOUND = "EnableNotificationSound";
		public const string DOWNLOAD_DIRECTORY = "DownloadDirectory";
		public const string DURATION = "Duration";
		public const string HAS_ASKED_FOR_DOWNLOAD_LOCATION = "HasAskedForDownloadLocation";
		public const string IS_API_DISCLAIMER_SHOWN = "IsApiDisclaimerShown";
		public const string IS_DETAIL_RIGHT_PANE_SHOWN = "IsDetailRightPaneShown";
		public const string IS_FIRST_TIME = "IsFirstTime";
		public const string IS_REGISTERED = "IsRegistered";
		public const string LANGUAGE = "Language";
		public const string LOAD_ON_STARTUP = "LoadOnStartup";
		public const string MOVIE_DETAIL_COVER_ON_RIGHT = "MovieDetailCoverOnRight";
		public const string LORRORIX_AD_SHOWN_COUNT = "LorrorixAdShownCount";
		/// <summary>
		/// The stored value is "SubLanguage", not the constant's name.
		/// </summary>
		public const string SUBTITLE_LANGUAGE = "SubLanguage";
		/// <summary>
		/// The stored value is the short "Url", so it must not be confused with URLS, whose value
		/// is "Urls".
		/// </summary>
		public const string MOVIE_URL = "Url";
		public const string URLS = "Urls";
		public const string VOLUME = "Volume";
        public const string CHATS = "Chats";
        public const string CLIENT_CHAT_ID = "ClientChatId";
	}
    /// <summary>
    /// The RECEIVED_ values equal the method names that AttachChatEvents removes and registers.
    /// That method uses its own literals, so changing a value here does not change the handler it
    /// registers.
    /// </summary>
    public struct ChatEventType
    {
        public const string RECEIVED_USER_LOGIN = "ReceiveUserLogin";
        public const string RECEIVED_USER_STATUS = "ReceiveUserLoginStatus";
        public const string RECEIVED_ADMIN = "ReceiveOnlineDefaultAdmin";
        public const string RECEIVED_GROUP_ID = "ReceiveGroupId";
        /// <summary>
        /// This value does not follow the Receive prefix. Its handler binds a Guid and a string.
        /// </summary>
        public const string RECEIVED_ADMIN_LOGIN = "SetAdminLogin";
        public const string RECEIVED_MESSAGE = "ReceiveMessage";
        public const string RECEIVED_MESSAGE_DELETED = "ReceiveDeleteMessage";
        public const string RECEIVED_HISTORY = "ReceiveHistories";
        public const string RECEIVED_ONLINE_USERS = "ReceiveOnlineUsers";
        public const string RECEIVED_ADMIN_ONLINE = "ReceiveOnlineAdmin";

        public const string SEND_ADMIN_LOGIN_REQUEST = "RequestAdminLogIn";
        public const string SEND_FILE = "SendFileMessage";
        public const string SEND_HISTORY_REQUEST = "RequestHistories";
        public const string SEND_LOGOUT_REQUEST = "RequestLogOut";
        public const string SEND_MESSAGE_DELETE = "DeleteMessage";
        public const string SEND_ONLINE_USERS_REQUEST = "RequestOnlineUsers";
        public const string SEND_TEXT = "SendTextMessage";
        public const string SEND_USER_LOGIN_REQUEST = "RequestLogIn";
    }
    /// <summary>
    /// No values are set explicitly, so the members are numbered 0 to 3 in declaration order, and
    /// reordering them changes those numbers.
    /// </summary>
    public enum ExpressProgressState
    {
        Paused,
        AutoPaused,
        Downloading,
        Completed
    }
    /// <summary>
    /// The enum is stored as a byte. Doc through Text take 0 to 5, and File is fixed at 99, so a
    /// member added after Text continues from 6.
    /// </summary>
    public enum MediaType : byte
    {
        Doc,
        Img,
        Audio,
        Video,
        Pdf,
        Text,
        File = 99,
    }
    public enum MessageType
    {
        Text,Media
    }

}
