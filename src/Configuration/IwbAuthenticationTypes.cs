/*
 * String constants naming the application's authentication types, each prefixed with
 * "WeOnlineApp.". Because they are consts, their values are compiled into any assembly that uses
 * them.
 */
namespace WeOnlineApp.Configuration
{
    public static class IwbAuthenticationTypes
    {
        /// <summary>
        /// Default authentication type for application cookie.
        /// </summary>
        public const string ApplicationCookie = "WeOnlineApp.ApplicationCookie";

        public const string ExternalCookie = "WeOnlineApp.ExternalCookie";

        public const string ExternalBearer = "WeOnlineApp.ExternalBearer";

        public const string TwoFactorCookie = "WeOnlineApp.TwoFactorCookie";

        public const string TwoFactorRememberBrowserCookie = "WeOnlineApp.TwoFactorRememberBrowser";
    }
}
