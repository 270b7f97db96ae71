/*
 * Registers the user notifications with ABP. SetNotifications asks GetCommonDefinitions for one
 * definition per name in CalrivexNotificationName.CanbeSubscriptionName and adds each to the
 * manager. Each definition takes its display name from the key "Notification_" plus the name, and
 * depends on the "Pages" permission.
 */
using System.Collections.Generic;
using Abp.Authorization;
using Abp.Localization;
using Abp.Notifications;

namespace WeOnlineApp.Configuration
{
    public class IwbNotificationProvider : NotificationProvider
    {
        public override void SetNotifications(INotificationDefinitionContext context)
        {
            var results = GetCommonDefinitions();
            foreach (var item in results)
            {
                context.Manager.Add(item);
            }
        }

        public List<NotificationDefinition> GetCommonDefinitions()
        {
            var results = new List<NotificationDefinition>();
            foreach (var item in CalrivexNotificationName.CanbeSubscriptionName)
            {
                var definition = new NotificationDefinition
                        (item,
                        displayName: L("Notification_"+ item),
                        permissionDependency: new SimplePermissionDependency("Pages"));

                if (!results.Contains(definition))
                {
                    results.Add(definition);
                }
            }

            return results;
        }

        private static ILocalizableString L(string name)
        {
            // Returns a deferred LocalizableString, unlike the L helpers that call GetString right
            // away. The text is resolved when it is displayed.
            return new LocalizableString(name, "IwbZero");
        }
    }
}
