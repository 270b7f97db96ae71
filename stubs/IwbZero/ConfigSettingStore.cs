// Stand-in for the IwbZero framework's setting store: application settings are the appSettings
// of the program's .config file. ABP's DefaultConfigSettingStore reads one setting at a time but
// lists none, and ABP's setting manager loads application settings as a list (with
// multi-tenancy off, as the default tenant's list).
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Abp.Configuration;

namespace IwbZero.Configuration
{
    public class IwbConfigSettingStore : ISettingStore
    {
        private static readonly ISettingStore ConfigStore = DefaultConfigSettingStore.Instance;

        public List<SettingInfo> GetAllList(int? tenantId, long? userId)
        {
            if (userId.HasValue)
            {
                return new List<SettingInfo>();
            }
            return ConfigurationManager.AppSettings.AllKeys
                .Select(key => new SettingInfo(null, null, key, ConfigurationManager.AppSettings[key]))
                .ToList();
        }

        public Task<List<SettingInfo>> GetAllListAsync(int? tenantId, long? userId)
        {
            return Task.FromResult(GetAllList(tenantId, userId));
        }

        public SettingInfo GetSettingOrNull(int? tenantId, long? userId, string name) => ConfigStore.GetSettingOrNull(tenantId, userId, name);
        public Task<SettingInfo> GetSettingOrNullAsync(int? tenantId, long? userId, string name) => ConfigStore.GetSettingOrNullAsync(tenantId, userId, name);
        public void Delete(SettingInfo setting) => ConfigStore.Delete(setting);
        public Task DeleteAsync(SettingInfo setting) => ConfigStore.DeleteAsync(setting);
        public void Create(SettingInfo setting) => ConfigStore.Create(setting);
        public Task CreateAsync(SettingInfo setting) => ConfigStore.CreateAsync(setting);
        public void Update(SettingInfo setting) => ConfigStore.Update(setting);
        public Task UpdateAsync(SettingInfo setting) => ConfigStore.UpdateAsync(setting);
    }
}
