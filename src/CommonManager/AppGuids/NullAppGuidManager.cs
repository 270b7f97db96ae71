/*
 * Implements IAppGuidManager without touching any file: record IDs come back null and counters
 * come back 0, each as a plain value or a completed task, through the single shared Instance.
 */
using System.Threading.Tasks;
using WeOnlineApp.BaseInfo;

namespace WeOnlineApp.CommonManager.AppGuids
{
    public sealed class NullAppGuidManager : IAppGuidManager
    {
        public static NullAppGuidManager Instance { get; } = new NullAppGuidManager();

        public string GetNextRecordId(DataLibType type)
        {
            return null;
        }

        public Task<string> GetNextRecordIdAsync(DataLibType type)
        {
            return Task.FromResult<string>(null);
        }

        public int GetGuidFromFile(AppGuidType type)
        {
            return 0;
        }

        public Task<int> GetGuidFromFileAsync(AppGuidType type)
        {
            return Task.FromResult(0);
        }
    }
}
