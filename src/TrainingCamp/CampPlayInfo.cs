/*
 * Maps one run of a training camp onto Train_CampPlayInfos, keyed by string with creation audit
 * fields, and indexes CampNo so lookups of a camp's runs can use the index. Each run links to its
 * CampInfo through CampNo and tracks its state, current round and timing. It keeps free-form
 * running data in RunningInfo, whose MaxLength of Int32.MaxValue leaves it unbounded. Logs, scores
 * and participants point back at a run through their PlayNo.
 */
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.TrainingCamp
{
    /// <summary>
    /// 训练营运作信息
    /// </summary>
    [Index(nameof(CampNo))]
    [Table("Train_CampPlayInfos")]
    public class CampPlayInfo : CreationAuditedEntity<string, User>
    {
        /// <summary>
        /// Name is held to 50 characters, the same limit CampInfo uses for its Name, so a run can
        /// take its camp's name unchanged.
        /// </summary>
        public const int NameLength = 50;
        public const int OrganizerLength = 100;
        public const int ContactInfoLength = 50;
        public const int VariableLength = 1000;
        public const int PackageNoLength = 20;
        /// <summary>
        /// PlayRoleNames uses this 500-character cap for its list of participant role names.
        /// </summary>
        public const int RoleNamesLength = 500;
        public const int DescLength = 500;
        public const int TagLength = 500;
        /// <summary>
        /// Remark shares the 500-character cap used by the other remark columns.
        /// </summary>
        public const int RemarkLength = 500;

        /// <summary>
        /// 名称
        /// </summary>
        [MaxLength(NameLength)]
        public string Name { get; set; }
        /// <summary>
        /// 训练营编号
        /// </summary>
        [MaxLength(128)]
        public string CampNo { get; set; }
        /// <summary>
        /// 所属训练营，每个训练营都有自己的标签
        /// </summary>
        [ForeignKey("CampNo")]
        public CampInfo CampInfo { get; set; }
        /// <summary>
        /// 训练营名称
        /// </summary>
        [NotMapped]
        public string CampName => CampInfo?.Name ?? "";
        /// <summary>
        /// 运营模式
        /// </summary>
        public int PlayModel { get; set; }
        /// <summary>
        /// 是否公开
        /// </summary>
        public bool IsPublic { get; set; }
        /// <summary>
        /// 邀请码
        /// </summary>
        public string InvitationCode { get; set; }
        /// <summary>
        /// 当前训练营参与者类型
        /// </summary>
        [MaxLength(RoleNamesLength)]
        public string PlayRoleNames { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int PlayState { get; set; }
        /// <summary>
        /// 当前训练轮次
        /// </summary>
        public int RoundIndex { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 训练分钟数
        /// </summary>
        public decimal TrainingMinute { get; set; }
        /// <summary>
        /// 运行信息
        /// </summary>
        [MaxLength(Int32.MaxValue)]
        public string RunningInfo { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(RemarkLength)]
        public string Remark { get; set; }
    }
}
