/*
 * Closes the generic role manager over this application's Role and User types. The constructor
 * only forwards the concrete RoleStore, the permission manager, the static-role configuration, the
 * cache manager and the unit-of-work manager to the base class.
 */
using IwbZero.Authorization.Roles;
using IwbZero.Zero.Configuration;
using WeOnlineApp.Authorization.Users;
using Abp.MultiTenancy;
using Abp.Authorization;
using Abp.Runtime.Caching;
using Abp.Domain.Uow;
using Abp.Configuration;

namespace WeOnlineApp.Authorization.Roles
{
  /// <summary>
    /// RoleManager类
    /// </summary>
    public class RoleManager: IwbRoleManager<Role, User>
    {
        public RoleManager(    
             RoleStore store,
             IPermissionManager permissionManager,
             IRoleManagementConfig roleManagementConfig,
             ICacheManager cacheManager,
             IUnitOfWorkManager unitOfWorkManager)
            :base(store,permissionManager,roleManagementConfig,cacheManager,unitOfWorkManager)
        {

        }
    }
}
