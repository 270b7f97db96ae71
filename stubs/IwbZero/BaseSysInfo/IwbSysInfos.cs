// Stand-in for the IwbZero framework's system tables: functions (menus), coded states, attachments, help.
using System.ComponentModel.DataAnnotations;
using Abp.Domain.Entities.Auditing;
using IwbZero.Authorization.Users;

namespace IwbZero.BaseSysInfo
{
    public abstract class IwbSysFunction<TUser> : FullAuditedEntity<int, TUser> where TUser : IwbSysUser<TUser>
    {
        [MaxLength(128)]
        public string FunctionNo { get; set; }

        [MaxLength(128)]
        public string ParentNo { get; set; }

        [MaxLength(500)]
        public string PermissionName { get; set; }

        [MaxLength(500)]
        public string Script { get; set; }
    }

    public abstract class IwbSysState<TUser> : FullAuditedEntity<int, TUser> where TUser : IwbSysUser<TUser>
    {
        [MaxLength(50)]
        public string TableName { get; set; }

        [MaxLength(50)]
        public string ColumnName { get; set; }

        [MaxLength(50)]
        public string CodeValue { get; set; }

        [MaxLength(200)]
        public string DisplayValue { get; set; }
    }

    public abstract class IwbSysAttachFile<TUser> : FullAuditedEntity<int, TUser> where TUser : IwbSysUser<TUser>
    {
        [MaxLength(32)]
        public string AttachNo { get; set; }

        [MaxLength(50)]
        public string TableName { get; set; }

        [MaxLength(50)]
        public string ColumnName { get; set; }

        [MaxLength(50)]
        public string SourceKey { get; set; }

        [MaxLength(50)]
        public string FileTitle { get; set; }

        [MaxLength(50)]
        public string FileName { get; set; }

        [MaxLength(500)]
        public string FilePath { get; set; }

        [MaxLength(20)]
        public string FileType { get; set; }

        [MaxLength(10)]
        public string FileExt { get; set; }

        [MaxLength(500)]
        public string Description { get; set; }
    }

    public abstract class IwbSysHelp<TUser> : FullAuditedEntity<int, TUser> where TUser : IwbSysUser<TUser>
    {
    }
}
