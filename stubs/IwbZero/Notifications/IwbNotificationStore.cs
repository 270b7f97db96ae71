// Stand-in for the IwbZero framework's notification store: keeps ABP's notifications,
// subscriptions, tenant notifications and user notifications in the database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Notifications;
using Abp.Threading;

namespace IwbZero.Notifications
{
    public class IwbNotificationStore : INotificationStore, ITransientDependency
    {
        private readonly IRepository<NotificationInfo, Guid> _notifications;
        private readonly IRepository<UserNotificationInfo, Guid> _userNotifications;
        private readonly IRepository<NotificationSubscriptionInfo, Guid> _subscriptions;
        private readonly IRepository<TenantNotificationInfo, Guid> _tenantNotifications;

        public IwbNotificationStore(IRepository<NotificationInfo, Guid> notifications, IRepository<UserNotificationInfo, Guid> userNotifications,
            IRepository<NotificationSubscriptionInfo, Guid> subscriptions, IRepository<TenantNotificationInfo, Guid> tenantNotifications)
        {
            _notifications = notifications;
            _userNotifications = userNotifications;
            _subscriptions = subscriptions;
            _tenantNotifications = tenantNotifications;
        }

        public Task InsertSubscriptionAsync(NotificationSubscriptionInfo subscription) => _subscriptions.InsertAsync(subscription);
        public void InsertSubscription(NotificationSubscriptionInfo subscription) => _subscriptions.Insert(subscription);

        public Task DeleteSubscriptionAsync(UserIdentifier user, string notificationName, string entityTypeName, string entityId) =>
            _subscriptions.DeleteAsync(s => s.TenantId == user.TenantId && s.UserId == user.UserId && s.NotificationName == notificationName &&
                                            s.EntityTypeName == entityTypeName && s.EntityId == entityId);
        public void DeleteSubscription(UserIdentifier user, string notificationName, string entityTypeName, string entityId) =>
            AsyncHelper.RunSync(() => DeleteSubscriptionAsync(user, notificationName, entityTypeName, entityId));

        public Task InsertNotificationAsync(NotificationInfo notification) => _notifications.InsertAsync(notification);
        public void InsertNotification(NotificationInfo notification) => _notifications.Insert(notification);

        public Task<NotificationInfo> GetNotificationOrNullAsync(Guid notificationId) => _notifications.FirstOrDefaultAsync(notificationId);
        public NotificationInfo GetNotificationOrNull(Guid notificationId) => _notifications.FirstOrDefault(notificationId);

        public Task InsertUserNotificationAsync(UserNotificationInfo userNotification) => _userNotifications.InsertAsync(userNotification);
        public void InsertUserNotification(UserNotificationInfo userNotification) => _userNotifications.Insert(userNotification);

        public Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(string notificationName, string entityTypeName, string entityId, string targetNotifiers) =>
            _subscriptions.GetAllListAsync(s => s.NotificationName == notificationName && s.EntityTypeName == entityTypeName && s.EntityId == entityId &&
                                                (targetNotifiers == null || s.TargetNotifiers == null || s.TargetNotifiers.Contains(targetNotifiers)));
        public List<NotificationSubscriptionInfo> GetSubscriptions(string notificationName, string entityTypeName, string entityId, string targetNotifiers) =>
            AsyncHelper.RunSync(() => GetSubscriptionsAsync(notificationName, entityTypeName, entityId, targetNotifiers));

        public async Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(int?[] tenantIds, string notificationName, string entityTypeName, string entityId, string targetNotifiers) =>
            (await GetSubscriptionsAsync(notificationName, entityTypeName, entityId, targetNotifiers)).Where(s => tenantIds.Contains(s.TenantId)).ToList();
        public List<NotificationSubscriptionInfo> GetSubscriptions(int?[] tenantIds, string notificationName, string entityTypeName, string entityId, string targetNotifiers) =>
            AsyncHelper.RunSync(() => GetSubscriptionsAsync(tenantIds, notificationName, entityTypeName, entityId, targetNotifiers));

        public Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(UserIdentifier user) =>
            _subscriptions.GetAllListAsync(s => s.TenantId == user.TenantId && s.UserId == user.UserId);
        public List<NotificationSubscriptionInfo> GetSubscriptions(UserIdentifier user) => AsyncHelper.RunSync(() => GetSubscriptionsAsync(user));

        public async Task<bool> IsSubscribedAsync(UserIdentifier user, string notificationName, string entityTypeName, string entityId, string targetNotifiers) =>
            (await GetSubscriptionsAsync(notificationName, entityTypeName, entityId, targetNotifiers)).Any(s => s.TenantId == user.TenantId && s.UserId == user.UserId);
        public bool IsSubscribed(UserIdentifier user, string notificationName, string entityTypeName, string entityId, string targetNotifiers) =>
            AsyncHelper.RunSync(() => IsSubscribedAsync(user, notificationName, entityTypeName, entityId, targetNotifiers));

        public async Task UpdateUserNotificationStateAsync(int? tenantId, Guid userNotificationId, UserNotificationState state)
        {
            var userNotification = await _userNotifications.FirstOrDefaultAsync(userNotificationId);
            if (userNotification != null)
            {
                userNotification.State = state;
            }
        }
        public void UpdateUserNotificationState(int? tenantId, Guid userNotificationId, UserNotificationState state) =>
            AsyncHelper.RunSync(() => UpdateUserNotificationStateAsync(tenantId, userNotificationId, state));

        public async Task UpdateAllUserNotificationStatesAsync(UserIdentifier user, UserNotificationState state)
        {
            foreach (var userNotification in await _userNotifications.GetAllListAsync(n => n.TenantId == user.TenantId && n.UserId == user.UserId))
            {
                userNotification.State = state;
            }
        }
        public void UpdateAllUserNotificationStates(UserIdentifier user, UserNotificationState state) =>
            AsyncHelper.RunSync(() => UpdateAllUserNotificationStatesAsync(user, state));

        public Task DeleteUserNotificationAsync(int? tenantId, Guid userNotificationId) => _userNotifications.DeleteAsync(userNotificationId);
        public void DeleteUserNotification(int? tenantId, Guid userNotificationId) => _userNotifications.Delete(userNotificationId);

        public async Task DeleteAllUserNotificationsAsync(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
        {
            foreach (var userNotification in await _userNotifications.GetAllListAsync(Filter(user, state, startDate, endDate)))
            {
                await _userNotifications.DeleteAsync(userNotification);
            }
        }
        public void DeleteAllUserNotifications(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate) =>
            AsyncHelper.RunSync(() => DeleteAllUserNotificationsAsync(user, state, startDate, endDate));

        public async Task<List<UserNotificationInfoWithNotificationInfo>> GetUserNotificationsWithNotificationsAsync(UserIdentifier user, UserNotificationState? state, int skipCount, int maxResultCount, DateTime? startDate, DateTime? endDate)
        {
            var userNotifications = (await _userNotifications.GetAllListAsync(Filter(user, state, startDate, endDate)))
                .OrderByDescending(n => n.CreationTime).Skip(skipCount).Take(maxResultCount).ToList();
            var result = new List<UserNotificationInfoWithNotificationInfo>();
            foreach (var userNotification in userNotifications)
            {
                var tenantNotification = await _tenantNotifications.FirstOrDefaultAsync(userNotification.TenantNotificationId);
                if (tenantNotification != null)
                {
                    result.Add(new UserNotificationInfoWithNotificationInfo(userNotification, tenantNotification));
                }
            }
            return result;
        }
        public List<UserNotificationInfoWithNotificationInfo> GetUserNotificationsWithNotifications(UserIdentifier user, UserNotificationState? state, int skipCount, int maxResultCount, DateTime? startDate, DateTime? endDate) =>
            AsyncHelper.RunSync(() => GetUserNotificationsWithNotificationsAsync(user, state, skipCount, maxResultCount, startDate, endDate));

        public Task<int> GetUserNotificationCountAsync(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate) =>
            _userNotifications.CountAsync(Filter(user, state, startDate, endDate));
        public int GetUserNotificationCount(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate) =>
            AsyncHelper.RunSync(() => GetUserNotificationCountAsync(user, state, startDate, endDate));

        public async Task<UserNotificationInfoWithNotificationInfo> GetUserNotificationWithNotificationOrNullAsync(int? tenantId, Guid userNotificationId)
        {
            var userNotification = await _userNotifications.FirstOrDefaultAsync(userNotificationId);
            var tenantNotification = userNotification == null ? null : await _tenantNotifications.FirstOrDefaultAsync(userNotification.TenantNotificationId);
            return tenantNotification == null ? null : new UserNotificationInfoWithNotificationInfo(userNotification, tenantNotification);
        }
        public UserNotificationInfoWithNotificationInfo GetUserNotificationWithNotificationOrNull(int? tenantId, Guid userNotificationId) =>
            AsyncHelper.RunSync(() => GetUserNotificationWithNotificationOrNullAsync(tenantId, userNotificationId));

        public Task InsertTenantNotificationAsync(TenantNotificationInfo tenantNotificationInfo) => _tenantNotifications.InsertAsync(tenantNotificationInfo);
        public void InsertTenantNotification(TenantNotificationInfo tenantNotificationInfo) => _tenantNotifications.Insert(tenantNotificationInfo);

        public Task DeleteNotificationAsync(NotificationInfo notification) => _notifications.DeleteAsync(notification);
        public void DeleteNotification(NotificationInfo notification) => _notifications.Delete(notification);

        public Task<List<GetNotificationsCreatedByUserOutput>> GetNotificationsPublishedByUserAsync(UserIdentifier user, string notificationName, DateTime? startDate, DateTime? endDate)
        {
            throw new NotSupportedException("This back end publishes notifications in no user's name.");
        }

        /// <summary>One user's notifications, of a state and a time span when given; the database applies it.</summary>
        private static Expression<Func<UserNotificationInfo, bool>> Filter(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
        {
            return n => n.TenantId == user.TenantId && n.UserId == user.UserId && (state == null || n.State == state) &&
                        (startDate == null || n.CreationTime >= startDate) && (endDate == null || n.CreationTime <= endDate);
        }
    }
}
