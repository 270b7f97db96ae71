/*
 * SignalR hub that lets clients join named groups and pushes a scene path to a group. It also
 * keeps a process-wide list that maps user numbers to their latest connection id. RegisterClient
 * adds or refreshes an entry, GetConnectionId looks one up, and Clean drops entries not refreshed
 * for over an hour. All three lock the list itself, and the nested lock from Clean succeeds
 * because Monitor locks are re-entrant.
 */
using Microsoft.AspNet.SignalR;
using System;
using System.Collections.Generic;
using System.Linq;

using Abp.Dependency;
using IwbZero.ToolCommon.StringModel;

namespace WeOnlineApp.Hubs
{
    /// <summary>
    /// 系统服务器推送
    /// </summary>
    public class IwbHub : Hub, ITransientDependency
    {
        /// <summary>
        /// 注册广播数据
        /// </summary>
        /// <param name="name"></param>
        public void RegisterGroup( string name)
        {
            // Adds the calling connection to the named group. SendCurrentScenePath targets groups
            // by this same name.
            Groups.Add(Context.ConnectionId, name);
        }
        public class UserClient
        {
            public UserClient(string userNo,string connectionId)
            {
                this.UserNo = userNo;
                this.ConnectionId = connectionId;
                this.LastDateTime = DateTime.Now;
            }
            public string UserNo { get; set; }
            public string ConnectionId { get; set; }
            public DateTime LastDateTime { get; set; }
        }

        /// <summary>
        /// The list is static because hub instances are transient. It is shared by every connection
        /// handled in this process.
        /// </summary>
        private static readonly List<UserClient> _userList = new List<UserClient>();
        
        /// <summary>
        /// Returns the live list, not a copy. Code reading it outside these methods does not hold
        /// the lock.
        /// </summary>
        public static List<UserClient> UserList
        {
            get {
              
                return _userList;
            }
        }


        /// <summary>
        /// 客户端注册，生存Connectionid
        /// </summary>
        /// <param name="userNo"></param>

        public void RegisterClient(string userNo)
        {
            lock (_userList)
            {
                // There is at most one entry per user number. Registering again replaces the
                // connection id, so only the latest connection is kept.
                var o_s = UserList.FirstOrDefault(a => a.UserNo==userNo);

                if (o_s == null)
                {
                    UserList.Add( new UserClient(userNo,Context.ConnectionId));
                }
                else
                {
                    o_s.ConnectionId = Context.ConnectionId;
                    o_s.LastDateTime = DateTime.Now;
                }

                Clean();
            }
        }


        /// <summary>
        /// 获取ConnectionId
        /// </summary>
        /// <param name="userNo"></param>
        /// <returns></returns>
        public string GetConnectionId(string userNo)
        {
            lock (_userList)
            {
                var user = UserList.FirstOrDefault(a => a.UserNo == userNo);
                // Clean runs after the lookup. An entry last refreshed 61 minutes ago still
                // returns its id on this call and is then removed.
                Clean();
                if(user ==null)
                {
                    return null;
                }
                else
                {
                    return user.ConnectionId;
                }
            }
        }


        /// <summary>
        /// 发送当前场景地址
        /// </summary>
        /// <param name="no"></param>
        /// <param name="path"></param>
        /// <param name="name"></param>
        public void SendCurrentScenePath(string no,string path, string name)
        {
            // Clients in group `no` receive GetCurrentScenePath with a serialized string, in which
            // SceneNo holds `path` and SceneName holds `name`.
            Clients.Group(no).GetCurrentScenePath(new { SceneNo = path ,SceneName = name }.Obj2String());
        }
        /// <summary>
        /// 清理无效客户端连接
        /// </summary>
        public void Clean()
        {
            lock (_userList)
            {
                // An entry refreshed at 09:00 expires after 10:00. At 10:05 it is selected for
                // removal. The comparison uses local time.
                var del = UserList.Where(a => a.LastDateTime.AddHours(1) < DateTime.Now).ToList();

                if (del.Any())
                {
                    // Removal iterates over the ToList snapshot, so the list is not changed while
                    // it is being enumerated.
                    foreach (var item in del)
                    {
                        UserList.Remove(item);
                    }
                }
            }
        }
    }
}
