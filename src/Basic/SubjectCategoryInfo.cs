using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.Basic
{
    /// <summary>
    /// 科目_类别表
    /// </summary>
    [Table("Base_SubjectCategories")]
    public class SubjectCategoryInfo : AuditedEntity<string, User>
    {
        #region Fields
        /// <summary>
        /// 类别编号 长度
        /// </summary>
        public const int NoLength = 128;

        /// <summary>
        /// 类别名称 长度
        /// </summary>
        public const int NameLength = 50;

        /// <summary>
        /// 类别路径 长度
        /// </summary>
        public const int PathLength = 500;

        /// <summary>
        /// 说明 长度
        /// </summary>
        public const int DescLength = 500;

        /// <summary>
        /// 备注 长度
        /// </summary>
        public const int RemarkLength = 500;
        #endregion


        /// <summary>
        /// 上级类别编号
        /// </summary>
        [MaxLength(128)]
        public string ParentNo { get; set; }

        /// <summary>
        /// 上级类别
        /// </summary>
        [ForeignKey("ParentNo")]
        public SubjectCategoryInfo Parent { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        [MaxLength(50)]
        public string CategoryName { get; set; }

        /// <summary>
        /// 类别路径,形如：[1次元,2次元]
        /// </summary>
        [MaxLength(500)]
        public string CategoryPath { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// 类别层级=类别路径逗号个数,只读
        /// </summary>
        [NotMapped]
        public int Depth { get { return (CategoryPath.Split(new[] { ',' })).Length - 1; } }

        /// <summary>
        /// 说明
        /// </summary>
        [MaxLength(500)]
        public string Description { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(500)]
        public string Remark { get; set; }
    }
}
