/*
 * Maps a question onto Train_QuestionInfos, with a string key and full audit fields, including
 * soft delete. A question belongs to a subject category and a camp through the string keys
 * SubjectCategoryNo and CampNo. It reaches its replies and favourites through the two virtual
 * collections, which those entities match back through QuestionNo. CampName is computed from the
 * loaded Camp, gives an empty string when Camp is not loaded, and has no column.
 */
using System;
using Abp.Domain.Entities.Auditing;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WeOnlineApp.Authorization.Users;
using WeOnlineApp.Basic;
using WeOnlineApp.TrainingCamp;

namespace WeOnlineApp.Question
{
    /// <summary>
    /// 问题信息
    /// </summary>
    [Table("Train_QuestionInfos")]
    public class QuestionInfo : FullAuditedEntity<string, User>
    {
        /// <summary>
        /// These length caps are shared by Title, ContentInfo and Remark through MaxLength, so
        /// changing one changes the length that both the schema and validation use.
        /// </summary>
        public const int TitleLength = 500;
        public const int ContentLength = 1000;
        public const int RemarkLength = 500;
        /// <summary>
        /// 科目类别
        /// </summary>
        [MaxLength(128)]
        public string SubjectCategoryNo { get; set; }
        /// <summary>
        /// 科目类别
        /// </summary>
        [ForeignKey("SubjectCategoryNo")]
        public SubjectCategoryInfo SubjectCategory { get; set; }

        /// <summary>
        /// 所属训练营
        /// </summary>
        [MaxLength(128)]
        public string CampNo { get; set; }
        /// <summary>
        /// 训练营信息
        /// </summary>
        [ForeignKey("CampNo")]
        public CampInfo Camp { get; set; }
        /// <summary>
        /// 训练营名称
        /// </summary>
        [NotMapped]
        public string CampName => Camp?.Name ?? "";
        /// <summary>
        /// 问题标题
        /// </summary>
        [MaxLength(TitleLength)]
        public string Title { get; set; }
        /// <summary>
        /// 问题描述信息
        /// </summary>
        [MaxLength(ContentLength)]
        public string ContentInfo { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int QuestionState { get; set; }
        /// <summary>
        /// 回复日期，如果该问题没有回复，量字段为空，如果有设置一旦发生跟帖回复，该字段会动态更新
        /// </summary>
        public DateTime? AnswerDateTime { get; set; }
        /// <summary>
        /// 回答信息编号
        /// </summary>
        public string AnswerNo { get; set; }
        /// <summary>
        /// 回复信息
        /// </summary>
        public virtual ICollection<QuestionAnswerInfo> AnswerInfos { get; set; }
        /// <summary>
        /// Holds the favourites that point at this question; it is virtual so it can be lazy-loaded
        /// if proxies are enabled.
        /// </summary>
        public virtual ICollection<QuestionFavoriteInfo> Favorites { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(RemarkLength)]
        public string Remark { get; set; }
    }
}
