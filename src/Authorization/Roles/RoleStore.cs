/*
 * Closes the generic role store over this application's Role and User types. It hands the base
 * class the repositories for roles, user-role links and permission settings.
 */
using IwbZero.Authorization.Base.Permissions;
using IwbZero.Authorization.Base.Users;
using IwbZero.Authorization.Roles;
using WeOnlineApp.Authorization.Users;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace WeOnlineApp.Authorization.Roles
{
      /// <summary>
    /// RoleStore类
    /// </summary>
    public class RoleStore : IwbRoleStore<Role, User>
    {
        public RoleStore(IRepository<Role> roleRepository,
            IRepository<UserRole, long> userRoleRepository,
            IRepository<PermissionSetting, long> rolePermissionSettingRepository)
            : base(roleRepository,userRoleRepository,rolePermissionSettingRepository)
        {

        }
    }
}
