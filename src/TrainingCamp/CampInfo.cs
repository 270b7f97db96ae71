/*
 * Maps a training camp onto Train_CampInfos, with a string key and full audit fields. Its text
 * columns take their sizes from the constants at the top of the class. Its subject links to
 * SubjectCategoryInfo through the string SubjectType. Questions, plays and scene maps refer back
 * to a camp through their CampNo.
 */
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WeOnlineApp.Authorization.Users;
using WeOnlineApp.Basic;

namespace WeOnlineApp.TrainingCamp
{
    /// <summary>
    /// 训练营信息
    /// </summary>
    [Table("Train_CampInfos")]
    public class CampInfo : FullAuditedEntity<string, User>
    {
        /// <summary>
        /// Name and PackageName both use NameLength, so resizing it changes both columns.
        /// </summary>
        public const int NameLength = 50;
        public const int OrganizerLength = 100;
        public const int ContactInfoLength = 50;
        /// <summary>
        /// VariableLength caps Variable at 1000 characters, the longest bounded text in the class.
        /// </summary>
        public const int VariableLength = 1000;
        /// <summary>
        /// PackageNo is held to 20 characters, far shorter than the 128 used for SubjectType.
        /// </summary>
        public const int PackageNoLength = 20;
        /// <summary>
        /// RoleNamesLength bounds both Purposes and AssessRoleNames, not just role lists.
        /// </summary>
        public const int RoleNamesLength = 500;
        public const int DescLength = 500;
        /// <summary>
        /// TagLength caps EvalBehaviorTags, which is a single string holding the whole tag list.
        /// </summary>
        public const int TagLength = 500;
        /// <summary>
        /// StudyLength is Int32.MaxValue, so a MaxLength check on StudyContent can never fail for
        /// length and the content is effectively unbounded.
        /// </summary>
        public const int StudyLength = Int32.MaxValue;
        public const int RemarkLength = 500;
        /// <summary>
        /// 名称
        /// </summary>
        [MaxLength(NameLength)]
        public string Name { get; set; }
        /// <summary>
        /// 应用模块编号
        /// </summary>
        [MaxLength(PackageNoLength)]
        public string PackageNo { get; set; }
        /// <summary>
        /// 应用模块名称
        /// </summary>
        [MaxLength(NameLength)]
        public string PackageName { get; set; }
        /// <summary>
        /// 机构、组织
        /// </summary>
        [MaxLength(OrganizerLength)]
        public string Organizer { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        [MaxLength(ContactInfoLength)]
        public string ContactInfo { get; set; }
        /// <summary>
        /// 当前状态
        /// </summary>
        public int CampState { get; set; }
        /// <summary>
        /// 目的
        /// </summary>
        [MaxLength(RoleNamesLength)]
        public string Purposes { get; set; }
        /// <summary>
        /// 可参加测评的角色
        /// </summary>
        [MaxLength(RoleNamesLength)]
        public string AssessRoleNames { get; set; }
        /// <summary>
        /// 每轮分数
        /// </summary>
        public decimal RoundScore { get; set; }
        /// <summary>
        /// 变量信息
        /// </summary>
        [MaxLength(VariableLength)]
        public string Variable { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 最大训练分钟数
        /// </summary>
        public decimal MaxTrainingMinute { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [MaxLength(DescLength)]
        public string Description { get; set; }
        /// <summary>
        /// 训练标签列表
        /// </summary>
        [MaxLength(TagLength)]
        public string EvalBehaviorTags { get; set; }
        /// <summary>
        /// 培训学习
        /// </summary>
        [MaxLength(StudyLength)]
        public string StudyContent { get; set; }


        /// <summary>
        /// 训练营科目
        /// </summary>
        [MaxLength(128)]
        public string SubjectType { get; set; }
        /// <summary>
        /// 科目类别
        /// </summary>
        [ForeignKey("SubjectType")]
        public SubjectCategoryInfo Subject { get; set; }
        /// <summary>
        /// 测评点数
        /// </summary>
        public int SubjectPoint { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(RemarkLength)]
        public string Remark { get; set; }
    }
}
