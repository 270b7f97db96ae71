/*
 * Holds message key strings as constants, so callers refer to a field instead of repeating the
 * text. Most values equal their field names.
 */
namespace WeOnlineApp.Configuration
{
    public class CalrivexLanguageMessage
    {
        public const string PasswordError = "PasswordError";
        public const string InvalidUserType = "InvalidUserType";
        public const string NoPermissionUpdateUser = "NoPermissionUpdateUser";
        public const string NoPermissionUpdateUserType = "NoPermissionUpdateUserType";
        public const string CanNotDeleteUser = "CanNotDeleteUser";
        public const string CanNotUpdateAccountType = "CanNotUpdateAccountType";
        public const string CanNotUpdateAdminPermission = "CanNotUpdateAdminPermission";
        public const string NoPermissionUpdateRoleType = "NoPermissionUpdateRoleType";
        public const string CanNotDeleteRole = "CanNotDeleteRole";
        public const string NoPermissionOperation = "NoPermissionOperation";
        public const string UserSessionTimeout = "UserSessionTimeout";
        public const string KeyExistMessage = "KeyExistMessage";
        public const string KeyExistMessageFormatter = "KeyExistMessageFormatter";
        public const string KeyNotExistMessage = "KeyNotExistMessage";
        public const string KeyNotExistMessageFormatter = "KeyNotExistMessageFormatter";
        public const string NoImageInfo = "NoImageInfo";
        /// <summary>
        /// The value differs from the field name, so any lookup uses "CanNotDeleteRecord" and not
        /// "CanNotDelete".
        /// </summary>
        public const string CanNotDelete = "CanNotDeleteRecord";
        /// <summary>
        /// Here too the stored key is the full sentence-like string, not the field name.
        /// </summary>
        public const string NotificationNotBelong = "ThisNotificationDoesntBelongToYou";
    }
}
