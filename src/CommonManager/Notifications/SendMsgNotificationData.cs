/*
 * Notification payload built on ABP's NotificationData that carries the sender's user name
 * alongside the message text, and is marked Serializable.
 */
using System;
using Abp.Notifications;

namespace WeOnlineApp.CommonManager.Notifications
{
    [Serializable]
    public class SendMsgNotificationData : NotificationData
    {
        public SendMsgNotificationData(string senderUserName, string message)
        {
            SenderUserName = senderUserName;
            Message = message;
        }

        public string SenderUserName { get; set; }

        public string Message { get; set; }
    }
}
