using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.TrainingCamp
{
    /// <summary>
    /// 训练营参与者列表
    /// </summary>
    [Index(nameof(CampNo))][Index(nameof(PlayNo))]
    [Table("Train_CampPlayUsers")]
    public class CampPlayUserInfo : CreationAuditedEntity<int, User>
    {
        /// <summary>
        /// 所属训练营编号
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
        /// 训练营名称
        /// </summary>
        [NotMapped]
        public string PlayName => CampPlayInfo?.Name ?? "";
        /// <summary>
        /// 参与者用户ID
        /// </summary>
        public long PlayUserId { get; set; }
        /// <summary>
        /// 测评者
        /// </summary>
        [ForeignKey("PlayUserId")]
        public User Player { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        [NotMapped]
        public string UserName => Player?.UserName ?? "";
        /// <summary>
        /// 参与者名称
        /// </summary>
        [NotMapped]
        public string PlayerName => Player?.Name ??"";
        /// <summary>
        /// 参与者类型
        /// </summary>
        public int PlayerType { get; set; }
        /// <summary>
        /// 参与者状态
        /// </summary>
        public int PlayerState { get; set; }
        /// <summary>
        /// 参与者角色，需要训练营支持
        /// </summary>
        [MaxLength(50)]
        public string Role { get; set; }
    }
}
