/*
 * Names the two user notifications. CanbeSubscriptionName feeds IwbNotificationProvider's
 * definitions, while NameList feeds the select items built by GetNameList.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Abp.Localization;

namespace WeOnlineApp.Configuration
{
    public class CalrivexNotificationName
    {
        public const string WelcomeMsg = "UserWelcomeMsg";
        public const string SendMsg = "UserSendMsg";

        public static List<string> CanbeSubscriptionName = new List<string>()
        {
            WelcomeMsg,
            SendMsg
        };

        public static List<string> NameList = new List<string>()
        {
            WelcomeMsg,
            SendMsg
        };

        public static List<SelectListItem> GetNameList()
        {
            var list = new List<SelectListItem>();
            foreach (var key in NameList)
            {
                // The text key adds a prefix, e.g. "Notification_UserWelcomeMsg", the same key
                // IwbNotificationProvider uses for display names.
                list.Add(new SelectListItem { Value = key, Text = L("Notification_" + key) });
            }

            return list;
        }

        private static string L(string name)
        {
            return LocalizationHelper.GetSource("IwbZero")
                .GetString(name);
        }
    }
}
