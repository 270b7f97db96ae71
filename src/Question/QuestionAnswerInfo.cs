/*
 * Maps a reply to a question onto the Train_QuestionAnswerInfos table, with a string key and audit
 * fields. A reply points at its question through QuestionNo and at the reply it follows up through
 * AnswerNo, so follow-ups form a tree under one question. A reply whose AnswerNo is null has no
 * Parent and sits at the top of that tree.
 */
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.Question
{
    /// <summary>
    /// 当前问题的回复内容,可以是追问信息
    /// </summary>
    [Table("Train_QuestionAnswerInfos")]
    public class QuestionAnswerInfo : AuditedEntity<string, User>
    {
        /// <summary>
        /// This is the upper bound that MaxLength applies to ContentInfo; Remark uses the 500
        /// below.
        /// </summary>
        public const int ContentLength = 1000;
        public const int RemarkLength = 500;
        /// <summary>
        /// 应答编号，如果有追问信息，此项有动态赋值
        /// </summary>
        public string AnswerNo { get; set; }
        /// <summary>
        /// 上级的回复ID
        /// </summary>
        [ForeignKey("AnswerNo")]
        public QuestionAnswerInfo Parent { get; set; }
        /// <summary>
        /// 问题编编号
        /// </summary>
        [MaxLength(128)]
        public string QuestionNo { get; set; }
        /// <summary>
        /// 问题信息
        /// </summary>
        [ForeignKey("QuestionNo")]
        public QuestionInfo QuestionInfo { get; set; }
        /// <summary>
        /// 答复状态
        /// </summary>
        public int AnswerState { get; set; }
        /// <summary>
        /// 回复内容，对于可以包含图片或文件的信息以数组形式体现
        /// </summary>
        [MaxLength(ContentLength)]
        public string ContentInfo { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(RemarkLength)]
        public string Remark { get; set; }
    }
}
