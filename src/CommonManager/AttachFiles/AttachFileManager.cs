/*
 * Saves base64-encoded uploads as files under the application base directory, after checking the
 * extension against an allowed list. The DTO overload then inserts or updates one SysAttachFile
 * row per table, column and source key. The string overload only writes the file. Base64ToFile
 * reports its outcome as a string: a relative path on success, or "error@" followed by a message
 * on failure, which both callers turn into a UserFriendlyException.
 */
using System.IO;
using Abp;
using Abp.Auditing;
using Abp.AutoMapper;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Localization;
using Abp.Localization.Sources;
using Abp.ObjectMapping;
using Abp.UI;
using IwbZero.ToolCommon.LogHelpers;
using System;
using System.Linq;
using System.Threading.Tasks;
using WeOnlineApp.BaseInfo;

namespace WeOnlineApp.CommonManager.AttachFiles
{
    public class AttachFileManager : IAttachFileManager, ISingletonDependency
    {
        public AttachFileManager(ISettingManager settingManager, IRepository<SysAttachFile> repository)
        {
            SettingManager = settingManager;
            Repository = repository;
            // The mapper is taken from the AutoMapper singleton rather than from the constructor.
            ObjectMapper = SingletonDependency<AutoMapperObjectMapper>.Instance;
        }

        private ISettingManager SettingManager { get; }

        private IRepository<SysAttachFile> Repository { get; }

        private IObjectMapper ObjectMapper { get; }

        [DisableAuditing]
        public async Task FileUpload(AttachFileCreateDto input)
        {
            if (await IsValidFileType(input))
            {
                // Without an explicit FilePath, the folder is the SYSTEMDOWNLOADPATH setting
                // followed by the table and column names, one folder each.
                var filepath = string.IsNullOrEmpty(input.FilePath)
                    ? SettingManager.GetSettingValue("SYSTEMDOWNLOADPATH") + "/" + input.TableName + "/" + input.ColumnName
                    : input.FilePath;

                // A timestamp down to milliseconds is appended to the name, so repeated uploads
                // with the same name land in separate files.
                var lcRetVal = Base64ToFile(input.FileInfo,
                    $"{input.FileName}-{DateTime.Now:yyMMddHHmmssfff}",
                    input.FileExt,
                    filepath);

                //根据错误进行相关的提示
                if (lcRetVal.StartsWith("error@"))
                {
                    // The text after the @ is the user-facing message. For
                    // "error@FileUploadException", index 1 is FileUploadException.
                    throw new UserFriendlyException(lcRetVal.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries)[1]);
                }

                input.FilePath = lcRetVal;

                // At most one row is matched per table, column and source key. A new upload
                // replaces that row's file fields, and the earlier file is not deleted here.
                var attachFile = await Repository.FirstOrDefaultAsync(a =>
                    a.TableName == input.TableName && a.ColumnName == input.ColumnName && a.SourceKey == input.SourceKey);

                if (attachFile == null)
                {
                    attachFile = ObjectMapper.Map<SysAttachFile>(input);
                    await Repository.InsertAsync(attachFile);
                }
                else
                {
                    // Only the file fields are overwritten; AttachNo, Description and the key
                    // columns keep their stored values.
                    attachFile.FileExt = input.FileExt;
                    attachFile.FileName = input.FileName;
                    attachFile.FileTitle = input.FileTitle;
                    attachFile.FilePath = lcRetVal;
                    attachFile.FileType = input.FileType;
                    await Repository.UpdateAsync(attachFile);
                }
                return;
            }
            // The error lists the request's own extensions when it gave any, otherwise the system
            // list.
            var exts = string.IsNullOrEmpty(input.AllowExt) ? await SettingManager.GetSettingValueAsync("SYSTEMUPLOADFILEEXT") : input.AllowExt;
            throw new UserFriendlyException(string.Format(L("FileUploadFileTypeInvalidFormatter"),
                input.FileName + "." + input.FileExt, exts));
        }

        /// <summary>
        /// 文件上传
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <param name="fileExt"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task FileUpload(string fileInfo, string filePath, string fileName, string fileExt)
        {
            // With no custom list and checkAll set, only the SYSTEMUPLOADFILEEXT extensions are
            // accepted.
            if (await IsValidFileType(fileExt, allowExts: null, isName: false, checkAll: true))
            {
                // A null name becomes empty, giving a file named only by the dot and the
                // extension.
                var lcRetVal = Base64ToFile(fileInfo, fileName ?? "", fileExt, filePath);

                //根据错误进行相关的提示
                if (lcRetVal.StartsWith("error@"))
                {
                    throw new UserFriendlyException(lcRetVal.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries)[1]);
                }
            }
            else
            {
                var exts = await SettingManager.GetSettingValueAsync("SYSTEMUPLOADFILEEXT");
                throw new UserFriendlyException(string.Format(L("FileUploadFileTypeInvalidFormatter"),
                    fileName + "." + fileExt, exts));
            }
        }

        private async Task<bool> IsValidFileType(AttachFileCreateDto input)
        {
            // A non-empty AllowExt is checked alone; an empty one switches to the system list.
            return await IsValidFileType(input.FileExt, input.AllowExt, false, string.IsNullOrEmpty(input.AllowExt));
        }

        private async Task<bool> IsValidFileType(string fileName, string allowExts = null, bool isName = false,
            bool checkAll = false)
        {
            //获取文件后缀名
            var ext = isName ? GetFileExt(fileName) : fileName;
            //checkAll为真则自定义的后缀+系统的后缀  否则只有自定义的后缀
            allowExts = checkAll
                ? allowExts + "," + await SettingManager.GetSettingValueAsync("SYSTEMUPLOADFILEEXT")
                : allowExts;
            // An empty list accepts any extension. With checkAll and an empty system setting the
            // string is a single comma, which passes this check yet splits into nothing, so every
            // extension is rejected.
            if (string.IsNullOrEmpty(allowExts))
            {
                return true;
            }

            // Example: allowExts "pdf" with a system setting "jpg,png" and checkAll gives
            // "pdf,jpg,png". A null allowExts gives ",jpg,png", whose leading empty entry is
            // dropped here.
            var exts = allowExts.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            //查找是否存在允许的后缀
            foreach (var r in exts)
            {
                // The comparison ignores case, and entries hold no dot, so "PDF" matches "pdf" but
                // ".pdf" would not.
                if (ext.ToLower() == r.ToLower())
                    return true;
            }

            LogHelper.LogError(this, "上传的文件非法:" + fileName);
            return false;
        }

        /// <summary>
        /// 获取文件后缀
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string GetFileExt(string fileName)
        {
            // Takes the text after the last dot: "a.tar.gz" gives "gz". With no dot, LastIndexOf
            // returns -1 and the whole name comes back lower-cased.
            return fileName.Substring(fileName.LastIndexOf(".", StringComparison.Ordinal) + 1,
                fileName.Length - fileName.LastIndexOf(".", StringComparison.Ordinal) - 1).ToLower();
        }

        /// <summary>
        /// base64编码转换文件并保存至文件路径
        /// </summary>
        /// <param name="base64Str">base64编码</param>
        /// <param name="fileName">文件名</param>
        /// <param name="fileExt">文件后缀</param>
        /// <param name="filePath">保存路径(根目录下的相对路径)</param>
        /// <returns></returns>
        private string Base64ToFile(string base64Str, string fileName, string fileExt, string filePath)
        {
            //方法执行结果
            string msg = "error@";
            // Any exception, including invalid base64 or a refused path, ends as
            // "error@FileUploadException" after being logged.
            try
            {
                fileName = fileName + "." + fileExt;
                // The folder is normalised to start and end with a slash, so "up/img" becomes
                // "/up/img/" before it is appended to the base directory.
                filePath = filePath.StartsWith("/") ? filePath : "/" + filePath;
                filePath = filePath.EndsWith("/") ? filePath : filePath + "/";
                string path = AppDomain.CurrentDomain.BaseDirectory + filePath;
                // Both the folder and the full file path are resolved and must stay under the base
                // directory. A name or folder with ".." segments that climbs out of it is refused
                // before anything is created.
                if (!IsUnderBaseDirectory(path) || !IsUnderBaseDirectory(path + fileName))
                {
                    throw new UnauthorizedAccessException("Upload path is outside the application directory: " + filePath + fileName);
                }
                //查找路径是否存在 不存在则创建
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }


                // The content is decoded before the file is opened, so invalid base64 creates no
                // file, though the folder may already exist.
                byte[] arr = Convert.FromBase64String(base64Str);
                // FileMode.Create overwrites a file that already has the same name.
                using (FileStream fs = new FileStream(path + fileName, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(arr, 0, arr.Length);
                    fs.Close();
                }

                //文件保存成功后记录保存路径以便记录到数据库
                msg = filePath + fileName;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(this, ex);
                msg += "FileUploadException";
            }

            return msg;
        }

        private static bool IsUnderBaseDirectory(string path)
        {
            // The root gets a trailing separator so that a sibling folder sharing its prefix, such
            // as app2 next to app, does not count as inside. The match ignores case.
            var root = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private string L(string name, params object[] args)
        {
            // Texts come from the IwbZero localization source.
            return LocalizationHelper.GetSource("IwbZero").GetString(name, args);
        }
    }
}
