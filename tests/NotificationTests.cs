/*
 * Exercises the notification manager against the shared application fixture. Each message test
 * creates its own user in tenant 1, sends through the manager either directly or inside a session
 * scope, then reads back what the notification store holds for that user. NewUser, Received and
 * ReceivedAfterDistribution are the helpers the message tests go through. Received runs inside a
 * unit of work so the store query has a live database context. Named messages reach subscribers
 * through a distribution that can finish after the send returns, which is why that test polls
 * instead of reading once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Repositories;
using Abp.Localization;
using Abp.Notifications;
using IwbZero.Runtime.Session;
using WeOnlineApp.Authorization.Users;
using WeOnlineApp.CommonManager.Notifications;
using Xunit;

namespace WeOnlineApp.Tests
{
    /// <summary>
    /// The App collection shares one AppFixture across test classes, so data written here stays for
    /// later tests; each test uses a distinct user name to keep its notifications apart.
    /// </summary>
    [Collection("App")]
    public class NotificationTests
    {
        private readonly AppFixture _app;

        public NotificationTests(AppFixture app)
        {
            _app = app;
        }

        private INotificationManager Manager => _app.Resolve<INotificationManager>();

        /// <summary>
        /// Inserts the user, saves it so the row gets its id, then reads it back by user name to
        /// learn that id, all in one unit of work. The name must be unused, or FirstOrDefaultAsync
        /// may return an earlier user with the same name.
        /// </summary>
        private async Task<UserIdentifier> NewUser(string name)
        {
            var user = await _app.InUow(async () =>
            {
                var repository = _app.Resolve<IRepository<User, long>>();
                await repository.InsertAsync(new User { TenantId = 1, UserName = name, Name = name, Surname = name, IsActive = true });
                // Saving before the query puts the row in the database and assigns its id; without
                // it the lookup by name would find nothing.
                await _app.Resolve<Abp.Domain.Uow.IUnitOfWorkManager>().Current.SaveChangesAsync();
                return await repository.FirstOrDefaultAsync(u => u.UserName == name);
            });
            return new UserIdentifier(1, user.Id);
        }

        /// <summary>
        /// Reads up to 100 of the user's notifications from offset 0 with no state or date filter,
        /// and turns each stored pair into a UserNotification.
        /// </summary>
        private Task<List<UserNotification>> Received(UserIdentifier user) => _app.InUow(async () =>
            (await _app.Resolve<INotificationStore>().GetUserNotificationsWithNotificationsAsync(user, null, 0, 100, null, null))
            .Select(n => n.ToUserNotification()).ToList());

        /// <summary>
        /// Polls Received every 100 ms until at least count notifications are present or 150 extra
        /// reads, about 15 seconds, have passed, and returns the last read either way; callers
        /// check the count themselves. Example: with count 2 and both notifications stored after
        /// 300 ms, the loop ends after its third sleep.
        /// </summary>
        private async Task<List<UserNotification>> ReceivedAfterDistribution(UserIdentifier user, int count)
        {
            var received = await Received(user);
            for (var i = 0; i < 150 && received.Count < count; i++)
            {
                Thread.Sleep(100);
                received = await Received(user);
            }
            return received;
        }

        [Fact]
        public void Provider_defines_the_user_notifications_with_their_texts()
        {
            var definitions = _app.Resolve<INotificationDefinitionManager>();
            var localization = _app.Resolve<ILocalizationManager>();
            // Display names are localizable strings, so resolving them through the localization
            // manager checks both the definition and its text source.
            Assert.Equal("欢迎消息", definitions.Get("UserWelcomeMsg").DisplayName.Localize(localization));
            Assert.Equal("用户消息", definitions.Get("UserSendMsg").DisplayName.Localize(localization));
        }

        [Fact]
        public async Task Welcome_reaches_the_session_user()
        {
            var user = await NewUser("welcomed");
            // WelcomeToSystemAsync takes its recipient from the session, so the session is pointed
            // at the new user, and the using block limits that to this call.
            using (_app.Resolve<IwbSession>().Use(user.TenantId, user.UserId))
            {
                await Manager.WelcomeToSystemAsync();
            }
            var notification = Assert.Single(await Received(user)).Notification;
            Assert.Equal("UserWelcomeMsg", notification.NotificationName);
            Assert.Equal("欢迎登陆", ((MessageNotificationData)notification.Data).Message);
        }

        [Fact]
        public async Task A_message_to_a_user_carries_its_text_and_severity()
        {
            var user = await NewUser("messaged");
            await Manager.SendMsgAsync(user, "hello");
            await Manager.SendMsgAsync(user, "careful", NotificationSeverity.Warn);
            // Ordering by severity puts the Success message first and the Warn one second, which
            // also shows the overload without a severity sends Success.
            var notifications = (await Received(user)).Select(n => n.Notification).OrderBy(n => n.Severity).ToList();
            Assert.All(notifications, n => Assert.Equal("UserSendMsg", n.NotificationName));
            Assert.Equal(new[] { "hello", "careful" }, notifications.Select(n => ((MessageNotificationData)n.Data).Message));
            Assert.Equal(new[] { NotificationSeverity.Success, NotificationSeverity.Warn }, notifications.Select(n => n.Severity));
        }

        [Fact]
        public async Task A_named_message_reaches_subscribers_only()
        {
            var subscriber = await NewUser("subscriber");
            var other = await NewUser("unsubscribed");
            // Only subscriber is subscribed to CampNews; the subscription is stored, so it runs in
            // a unit of work.
            await _app.InUow(() => _app.Resolve<INotificationSubscriptionManager>().SubscribeAsync(subscriber, "CampNews"));
            await Manager.SendMsgAsync("CampNews", "camp opens");
            await Manager.SendMessageAsync("CampNews", new SendMsgNotificationData("admin", "camp closes"), NotificationSeverity.Success);

            var received = await ReceivedAfterDistribution(subscriber, 2);
            Assert.Equal(2, received.Count);
            Assert.Contains(received, n => n.Notification.Data is MessageNotificationData m && m.Message == "camp opens");
            Assert.Contains(received, n => n.Notification.Data is SendMsgNotificationData d && d.Message == "camp closes" && n.Notification.Severity == NotificationSeverity.Success);
            // The unsubscribed user must hold no notification from either named send.
            Assert.Empty(await Received(other));
        }

        [Fact]
        public async Task A_message_data_to_a_user_carries_sender_and_text()
        {
            var user = await NewUser("dataReceiver");
            // This overload targets the user directly, so the user gets the CampNews message
            // without subscribing, and a single read is enough.
            await Manager.SendMessageAsync(user, "CampNews", new SendMsgNotificationData("trainer", "well done"), NotificationSeverity.Info);
            var data = Assert.IsType<SendMsgNotificationData>(Assert.Single(await Received(user)).Notification.Data);
            Assert.Equal("trainer", data.SenderUserName);
            Assert.Equal("well done", data.Message);
        }
    }
}
