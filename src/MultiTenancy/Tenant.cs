/*
 * Binds the app's Tenant entity to the IwbZero base tenant typed by User, and adds a manager whose
 * GeTenants reads every tenant through the repository handed to the base manager.
 */
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using IwbZero.MultiTenancy;
using WeOnlineApp.Authorization.Users;
using System.Collections.Generic;

namespace WeOnlineApp.MultiTenancy
{
    public class Tenant : IwbZero.MultiTenancy.IwbTenant<User>
    {
        /// <summary>
        /// A parameterless constructor lets the ORM create instances when it loads rows.
        /// </summary>
        public Tenant()
        {
            
        }
        public Tenant(string tenancyName, string name)
            : base(tenancyName, name)
        {
            
        }
    }
    public class TenantManager : IwbZero.MultiTenancy.IwbTenantManager<Tenant, User>
    {
        public TenantManager(IRepository<Tenant> tenantRepository)
            : base(tenantRepository)
        {
        }
        public async Task<List<Tenant>> GeTenants()
        {
           return await TenantRepository.GetAllListAsync();
        }
    }
}
