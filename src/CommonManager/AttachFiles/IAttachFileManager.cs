using System.Threading.Tasks;

namespace WeOnlineApp.CommonManager.AttachFiles
{
    /// <summary>
    /// Both overloads return only Task and hand back nothing about the stored file, so a failed
    /// upload can surface only as a faulted task.
    /// </summary>
    public interface IAttachFileManager
    {
        /// <summary>
        /// 提交附件，并进行WeBase的关联，文件上传到工作流附件文件夹
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task FileUpload(AttachFileCreateDto input);


        /// <summary>
        /// 文件上传到工作流
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <param name="fileExt"></param>
        /// <returns></returns>
        Task FileUpload(string fileInfo, string filePath, string fileName, string fileExt);
    }
}
