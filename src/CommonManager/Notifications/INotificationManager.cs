using System.Threading.Tasks;
using Abp;
using Abp.Notifications;


namespace WeOnlineApp.CommonManager.Notifications
{
    /// <summary>
    /// 通知管理接口
    /// </summary>
    public interface INotificationManager
    {
        /// <summary>
        /// Welcomes to system asynchronous.
        /// </summary>
        /// <returns></returns>
        Task WelcomeToSystemAsync();

        /// <summary>
        /// 发送消息通知 Success
        /// </summary>
        /// <param name="user"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        Task SendMsgAsync(UserIdentifier user, string message);

        /// <summary>
        ///  发送不同状态消息通知
        /// </summary>
        /// <param name="user"></param>
        /// <param name="message"></param>
        /// <param name="severity"></param>
        /// <returns></returns>
        Task SendMsgAsync(UserIdentifier user, string message, NotificationSeverity severity);

        /// <summary>
        /// 发送消息通知 Success
        /// </summary>
        /// <param name="msgName"></param>
        /// <param name="message"></param>
        /// <returns></returns>
       Task SendMsgAsync(string msgName, string message);

        /// <summary>
        /// 发送不同状态消息通知
        /// </summary>
        /// <param name="msgName">消息名称</param>
        /// <param name="message">消息内容</param>
        /// <param name="severity">消息通知状态：Success=1.Info = 0.Error = 3.</param>
        /// <returns></returns>
       Task SendMsgAsync(string msgName, string message, NotificationSeverity severity);
        /// <summary>
        /// 发送消息消息
        /// </summary>
        /// <param name="user"></param>
        /// <param name="msgName"></param>
        /// <param name="data"></param>
        /// <param name="severity"></param>
        /// <returns></returns>
       Task SendMessageAsync(UserIdentifier user,
            string msgName,
            SendMsgNotificationData data,
            NotificationSeverity severity);

        /// <summary>
        /// 发送消息消息
        /// </summary>
        /// <param name="msgName"></param>
        /// <param name="data"></param>
        /// <param name="severity"></param>
        /// <returns></returns>
       Task SendMessageAsync(string msgName,
            SendMsgNotificationData data,
            NotificationSeverity severity);

    }
}
