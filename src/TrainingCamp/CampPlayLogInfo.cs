using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.TrainingCamp
{
    /// <summary>
    /// 训练营运行日志
    /// </summary>
    [Index(nameof(CampNo))][Index(nameof(PlayNo))]
    [Table("Train_CampPlayLogs")]
    public class CampPlayLogInfo : CreationAuditedEntity<int, User>
    {
        /// <summary>
        /// Column sizes for the log fields; values longer than these fail validation on save.
        /// </summary>
        public const int CommandLength = 30;
        public const int MsgLength = 500;
        public const int RoleNameLength = 50;
        /// <summary>
        /// ScenePath is limited to 100 characters, so deep scene paths must fit within that length.
        /// </summary>
        public const int ScenePathLength = 100;
        /// <summary>
        /// 所属训练营
        /// </summary>
        [MaxLength(128)]
        public string CampNo { get; set; }
        /// <summary>
        /// 运行编号
        /// </summary>
        [MaxLength(128)]
        public string PlayNo { get; set; }
        /// <summary>
        /// 训练营运作信息
        /// </summary>
        [ForeignKey("PlayNo")]
        public CampPlayInfo CampPlayInfo { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 轮次
        /// </summary>
        public int RoundIndex { get; set; }
        /// <summary>
        /// 日志类型
        /// </summary>
        public int LogType { get; set; }
        /// <summary>
        /// 场景路径
        /// </summary>
        [MaxLength(ScenePathLength)]
        public string ScenePath { get; set; }
        /// <summary>
        /// 指令
        /// </summary>
        [MaxLength(CommandLength)]
        public string LogCommand { get; set; }
        /// <summary>
        /// 日志消息
        /// </summary>
        [MaxLength(MsgLength)]
        public string LogMessage { get; set; }
        /// <summary>
        /// 角色名
        /// </summary>
        [MaxLength(RoleNameLength)]
        public string RoleName { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int LogState { get; set; }
        /// <summary>
        /// 日志分数
        /// </summary>
        public decimal LogScore { get; set; }
        /// <summary>
        /// 上级编号
        /// </summary>
        [MaxLength(128)]
        public string ParentNo { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public long UserId { get; set; }
    }
}
