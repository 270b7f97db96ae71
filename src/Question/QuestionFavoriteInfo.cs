/*
 * Records that a user saved a question: each row links one QuestionInfo by QuestionNo and one User
 * by UserId, with creation audit fields and an int key.
 */
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations.Schema;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.Question
{
    /// <summary>
    /// 问题收藏
    /// 有两种值得思考人应该收藏：
    /// 1、在回答下面的评论，你可以收藏；
    /// 2、接受问题后，团队老师给出回应，此时也可以收藏。
    /// </summary>
    [Table("Train_QuestionFavoriteInfos")]
    public class QuestionFavoriteInfo : CreationAuditedEntity<int, User>
    {
        public string QuestionNo { get; set; }
        [ForeignKey("QuestionNo")]
        public QuestionInfo QuestionInfo { get; set; }
        /// <summary>
        /// UserId is non-nullable, so every favourite must name a user.
        /// </summary>
        public long UserId { get; set; }
        [ForeignKey("UserId")]
        public User UserInfo { get; set; }
        
    }
}
