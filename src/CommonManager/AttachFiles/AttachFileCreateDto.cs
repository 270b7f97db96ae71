/*
 * Carries an upload request that AttachFileManager saves to disk and maps onto a SysAttachFile
 * row. FileInfo holds the base64 file content, and AllowExt optionally narrows which extensions
 * are accepted. The StringLength attributes bound each stored column.
 */
using System.ComponentModel.DataAnnotations;
using Abp.AutoMapper;
using AutoMapper;
using WeOnlineApp.BaseInfo;

namespace WeOnlineApp.CommonManager.AttachFiles
{
    [AutoMapTo(typeof(SysAttachFile))]
    public class AttachFileCreateDto
    {
        /// <summary>
        /// TableName, ColumnName and SourceKey together identify the record slot that
        /// AttachFileManager uses to find an existing attachment to update.
        /// </summary>
        public AttachFileCreateDto(string tableName, string columnName, string sourceKey)
        {
            TableName = tableName;
            ColumnName = columnName;
            SourceKey = sourceKey;
        }

        /// <summary>
        /// allowExt is a comma-separated list of extensions without dots. Leaving it null makes
        /// validation use the system upload list instead.
        /// </summary>
        public AttachFileCreateDto(string tableName, string columnName, string sourceKey, string fileInfo, string fileName, string fileExt, string allowExt = null)
            : this(tableName, columnName, sourceKey)
        {
            FileInfo = fileInfo;
            FileName = fileName;
            FileExt = fileExt;
            AllowExt = allowExt;
        }

        public AttachFileCreateDto()
        {
        }

        [StringLength(32)]
        public string AttachNo { get; set; }

        [StringLength(50)]
        public string TableName { get; set; }

        [StringLength(50)]
        public string ColumnName { get; set; }

        [StringLength(50)]
        public string SourceKey { get; set; }

        [StringLength(50)]
        public string FileTitle { get; set; }

        [StringLength(50)]
        public string FileName { get; set; }

        [StringLength(500)]
        public string FilePath { get; set; }

        [StringLength(20)]
        public string FileType { get; set; }

        [StringLength(10)]
        public string FileExt { get; set; }

        [StringLength(500)]
        public string Description { get; set; }

        /// <summary>
        /// 文件资料
        /// </summary>
        public string FileInfo { get; set; }
        /// <summary>
        /// 允许的上传类型
        /// </summary>
        [AutoMapper.Configuration.Annotations.Ignore]
        public string AllowExt { get; set; }
    }
}
