/*
 * Adapts the library login manager to this application's Tenant, Role and User types. It overrides
 * only the step that turns a user who passed the credential check into a login result. The
 * constructor forwards every dependency to the base class.
 */
using Abp.Authorization;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using IwbZero.Authorization.Users;
using IwbZero.Zero.Configuration;
using WeOnlineApp.Authorization.Roles;
using WeOnlineApp.Authorization.Users;
using System.Threading.Tasks;

using IwbZero.Authorization.Base;
using IwbZero.Authorization.Base.Users;
using WeOnlineApp.MultiTenancy;

namespace WeOnlineApp.Authorization
{
    /// <summary>
    /// 系统登陆管理
    /// </summary>
    public class LogInManager : IwbLogInManager<Tenant, Role, User>
    {

        public LogInManager(UserManager userManager, IMultiTenancyConfig multiTenancyConfig, 
            IRepository<Tenant> tenantRepository, IUnitOfWorkManager unitOfWorkManager, ISettingManager settingManager, 
            IRepository<UserLoginAttempt, long> userLoginAttemptRepository, IUserManagementConfig userManagementConfig, 
            IIocResolver iocResolver, RoleManager roleManager) : base(userManager,
            multiTenancyConfig, tenantRepository, unitOfWorkManager, settingManager, userLoginAttemptRepository,
            userManagementConfig, iocResolver, roleManager)
        {
        
        }
    

        /// <summary>
        /// 登陆设置
        /// </summary>
        /// <param name="user"></param>
        /// <param name="tenant"></param>
        /// <returns></returns>
        protected override async Task<IwbLoginResult<Tenant, User>> CreateLoginResultAsync(User user, Tenant tenant = null)
        {
            // Inactivity is checked first, so an inactive user with an unconfirmed email is
            // reported as not active.
            if (!user.IsActive)
            {
                return new IwbLoginResult<Tenant, User>(IwbLoginResultType.UserIsNotActive);
            }

            // An unconfirmed email blocks login only when the setting for the user's tenant
            // requires confirmation.
            if (await IsEmailConfirmationRequiredForLoginAsync(user.TenantId) && !user.IsEmailConfirmed)
            {
                return new IwbLoginResult<Tenant, User>(IwbLoginResultType.UserEmailIsNotConfirmed);
            }

            // On success, the result carries the tenant, which may be null, the user, and a claims
            // identity created under the authentication type "WeOnlineApp.ApplicationCookie".
            return new IwbLoginResult<Tenant, User>(
                tenant,
                user,
                await UserManager.CreateIdentityAsync(user, "WeOnlineApp.ApplicationCookie")
            );
        }

    }
}
