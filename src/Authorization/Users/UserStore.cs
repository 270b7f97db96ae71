/*
 * Closes the generic user store over this application's Role and User types. It hands the base
 * class the repositories for users, logins, role links, roles, permission settings and claims,
 * plus the unit-of-work manager.
 */
using IwbZero.Authorization.Base.Permissions;
using IwbZero.Authorization.Base.Users;
using IwbZero.Authorization.Users;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using WeOnlineApp.Authorization.Roles;

namespace WeOnlineApp.Authorization.Users
{
 /// <summary>
    /// UserStore类
    /// </summary>
    public class UserStore : IwbUserStore<Role, User>
    {
        public UserStore(
            IRepository<User, long> userRepository,
            IRepository<UserLogin, long> userLoginRepository,
            IRepository<UserRole, long> userRoleRepository,
            IRepository<Role> roleRepository,
            IRepository<PermissionSetting, long> userPermissionSettingRepository,
            IUnitOfWorkManager unitOfWorkManager,
            IRepository<UserClaim, long> userClaimStore)
            :base(userRepository,userLoginRepository, userRoleRepository, roleRepository, userPermissionSettingRepository, unitOfWorkManager,
                  userClaimStore)
        {

        }
    }
}
