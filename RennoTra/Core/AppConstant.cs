/*
 * Names and URLs for the app's remote services, ad settings, URI scheme registry keys and endpoint
 * values, gathered in one static class. All members are compile-time constants except BaseUrl,
 * which is the one piece of mutable shared state here.
 */
using RennoTra.Common;

namespace RennoTra.Core
{
    public static class AppConstant
    {
        public const string BASE_API_GETTER_URL = "https://config.example/env/apilist.txt";

        public const string BASE_URL = "https://service.example";
        public const string BASE_URL_IP = "sSE3FhLYUu6vuq4qJpO3YnazTsUFDXSr";
        public const string BASE_STAGING_URL = "https://staging.service.example";
        /// <summary>
        /// Unlike the constants, this static property gets its starting value from
        /// AppCommon.DecryptStream when the class is first used, and any caller can overwrite it
        /// later.
        /// </summary>
        public static string BaseUrl { get; set; } = AppCommon.DecryptStream("");
        public const string ForgotPwdUrl = "/forgot-password";
        public const string SignupUrl = "/signup";
        public const string LoginUrl = "/login?source=app";
        public const string BuyPacketUrl = "/packet";
        public const string MemberSubscribeUrl = "/subscribe";
        public const string ContentRegion = "ContentRegion";

        public const string ADS_JUMDO_ID = "YOUR_ADS_ID";
        /// <summary>
        /// Measured in seconds, as the name says.
        /// </summary>
        public const int ADS_JUMDO_TIMEOUT_SECS = 4;

        public const string APP_URI_SCHEME = "rennotra";
        /// <summary>
        /// Windows looks up custom URI schemes under SOFTWARE\Classes, so this key belongs to the
        /// APP_URI_SCHEME value "rennotra".
        /// </summary>
        public const string APP_URI_SCHEME_PATH = @"SOFTWARE\Classes\rennotra";
        public const string APP_REG_KEY_NAME = "RegValue";
        /// <summary>
        /// Equals APP_URI_SCHEME_PATH plus a backslash and APP_REG_KEY_NAME, so a change to either
        /// must be repeated here.
        /// </summary>
        public const string APP_REG_KEY_PATH = @"SOFTWARE\Classes\rennotra\RegValue";
        public const string OLD_X_ENDPOINT = "66L0/8+SY1z618xE0DYabA==";
        public const string NEW_X_ENDPOINT = "CsYSM1nvBQbfP4Kj04XMKA==";
        public const string SENDGRID_API_KEY = "YOUR_SENDGRID_API_KEY";

    }
}
