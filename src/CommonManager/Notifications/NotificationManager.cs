/*
 * Publishes ABP notifications as messages. Overloads that take a UserIdentifier send to that one
 * user. Overloads that take only a notification name pass no user list, which in ABP targets the
 * users subscribed to that name. Overloads without a severity default to Success.
 */
using Abp;
using Abp.Dependency;
using Abp.Notifications;
using Abp.Runtime.Session;
using IwbZero.Runtime.Session;
using System.Threading.Tasks;

namespace WeOnlineApp.CommonManager.Notifications
{
    public class NotificationManager : INotificationManager, ISingletonDependency
    {
        private readonly INotificationPublisher _notificationPublisher;
        private readonly IwbSession _abpSession;

        public NotificationManager(INotificationPublisher notificationPublisher, IwbSession abpSession)
        {
            _notificationPublisher = notificationPublisher;
            _abpSession = abpSession;
        }

        /// <summary>
        /// Sends "欢迎登陆" under UserWelcomeMsg to the user of the current session, so it needs a
        /// logged-in session.
        /// </summary>
        public async Task WelcomeToSystemAsync()
        {
            await _notificationPublisher.PublishAsync(
                "UserWelcomeMsg",
                new MessageNotificationData("欢迎登陆"),
                severity: NotificationSeverity.Success,
                userIds: new[] {_abpSession.ToUserIdentifier()}
            );
        }

        /// <summary>
        /// Message text goes out under the fixed name UserSendMsg.
        /// </summary>
        public async Task SendMsgAsync(UserIdentifier user, string message)
        {
            await SendMsgAsync(user, message, NotificationSeverity.Success);
        }

        public async Task SendMsgAsync(UserIdentifier user, string message, NotificationSeverity severity)
        {
            await _notificationPublisher.PublishAsync(
                "UserSendMsg",
                new MessageNotificationData(message),
                severity: severity,
                userIds: new[] {user}
            );
        }

        /// <summary>
        /// Here msgName is the notification name, not a recipient.
        /// </summary>
        public async Task SendMsgAsync(string msgName, string message)
        {
            await SendMsgAsync(msgName, message, NotificationSeverity.Success);
        }

        public async Task SendMsgAsync(string msgName, string message, NotificationSeverity severity)
        {
            await _notificationPublisher.PublishAsync(
                msgName,
                new MessageNotificationData(message),
                severity: severity
            );
        }

        /// <summary>
        /// Sends the sender-aware payload, rather than MessageNotificationData, under any
        /// caller-chosen name.
        /// </summary>
        public async Task SendMessageAsync(UserIdentifier user, string msgName, SendMsgNotificationData data, NotificationSeverity severity)
        {
            await _notificationPublisher.PublishAsync(msgName, data, severity: severity, userIds: new[] {user});
        }

        public async Task SendMessageAsync(string msgName, SendMsgNotificationData data, NotificationSeverity severity)
        {
            await _notificationPublisher.PublishAsync(msgName, data, severity: severity);
        }
    }
}
