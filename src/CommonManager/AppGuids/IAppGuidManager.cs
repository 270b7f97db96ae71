using System.Threading.Tasks;

namespace WeOnlineApp.CommonManager.AppGuids
{
    /// <summary>
    /// There are two id sources: string record ids keyed by DataLibType, and integer numbers keyed
    /// by AppGuidType. Each has a sync and an async form.
    /// </summary>
    public interface IAppGuidManager
    {
        /// <summary>
        /// 获取下一个工作内码
        /// </summary>
        /// <returns></returns>
        string GetNextRecordId(DataLibType type);

        Task<string> GetNextRecordIdAsync(DataLibType type);



        /// <summary>
        /// type 0:用户序号 ，1： 访客序号 ，2： 数据交换序号
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        int GetGuidFromFile(BaseInfo.AppGuidType type);
        
        Task<int> GetGuidFromFileAsync(BaseInfo.AppGuidType type);


    }
}
