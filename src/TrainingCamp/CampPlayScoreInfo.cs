using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.TrainingCamp
{
    /// <summary>
    /// 训练营得分详情
    /// </summary>
    [Index(nameof(CampNo))][Index(nameof(PlayNo))]
    [Table("Train_CampPlayScores")]
    public class CampPlayScoreInfo : CreationAuditedEntity<int, User>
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
        public string PlayName => CampPlayInfo?.Name?? "";
        /// <summary>
        /// 轮次
        /// </summary>
        public int RoundIndex { get; set; }
        /// <summary>
        /// 系统评分
        /// </summary>
        public decimal SystemScore { get; set; }
        /// <summary>
        /// 训练行为分数
        /// </summary>
        public string BehaviorTagScoreInfo { get; set; }

    }
}
