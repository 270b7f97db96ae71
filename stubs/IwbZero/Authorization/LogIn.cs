// Stand-in for the IwbZero framework's login manager and login result.
using System.Security.Claims;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using IwbZero.Authorization.Base.Users;
using IwbZero.Authorization.Roles;
using IwbZero.Authorization.Users;
using IwbZero.MultiTenancy;
using IwbZero.Zero.Configuration;
using Microsoft.AspNet.Identity;

namespace IwbZero.Authorization.Base
{
    public enum IwbLoginResultType
    {
        Success = 1,
        InvalidUserNameOrEmailAddress,
        InvalidPassword,
        UserIsNotActive,
        InvalidTenancyName,
        TenantIsNotActive,
        UserEmailIsNotConfirmed
    }

    public class IwbLoginResult<TTenant, TUser>
        where TTenant : class
        where TUser : class
    {
        public IwbLoginResult(IwbLoginResultType result, TTenant tenant = null, TUser user = null)
        {
            Result = result;
            Tenant = tenant;
            User = user;
        }

        public IwbLoginResult(TTenant tenant, TUser user, ClaimsIdentity identity)
            : this(IwbLoginResultType.Success, tenant, user)
        {
            Identity = identity;
        }

        public IwbLoginResultType Result { get; }
        public TTenant Tenant { get; }
        public TUser User { get; }
        public ClaimsIdentity Identity { get; }
    }

    public abstract class IwbLogInManager<TTenant, TRole, TUser> : ITransientDependency
        where TTenant : IwbTenant<TUser>
        where TRole : IwbSysRole<TUser>
        where TUser : IwbSysUser<TUser>
    {
        protected IwbLogInManager(IwbUserManager<TRole, TUser> userManager, IMultiTenancyConfig multiTenancyConfig,
            IRepository<TTenant> tenantRepository, IUnitOfWorkManager unitOfWorkManager, ISettingManager settingManager,
            IRepository<UserLoginAttempt, long> userLoginAttemptRepository, IUserManagementConfig userManagementConfig,
            IIocResolver iocResolver, IwbRoleManager<TRole, TUser> roleManager)
        {
            UserManager = userManager;
            MultiTenancyConfig = multiTenancyConfig;
            TenantRepository = tenantRepository;
            SettingManager = settingManager;
        }

        protected IwbUserManager<TRole, TUser> UserManager { get; }
        protected IMultiTenancyConfig MultiTenancyConfig { get; }
        protected IRepository<TTenant> TenantRepository { get; }
        protected ISettingManager SettingManager { get; }

        [UnitOfWork]
        public virtual async Task<IwbLoginResult<TTenant, TUser>> LoginAsync(string userNameOrEmailAddress, string plainPassword, string tenancyName = null)
        {
            TTenant tenant;
            if (!MultiTenancyConfig.IsEnabled)
            {
                tenant = await TenantRepository.FirstOrDefaultAsync(MultiTenancyConsts.DefaultTenantId);
            }
            else if (string.IsNullOrEmpty(tenancyName))
            {
                tenant = null;
            }
            else
            {
                tenant = await TenantRepository.FirstOrDefaultAsync(t => t.TenancyName == tenancyName);
                if (tenant == null)
                {
                    return new IwbLoginResult<TTenant, TUser>(IwbLoginResultType.InvalidTenancyName);
                }
                if (!tenant.IsActive)
                {
                    return new IwbLoginResult<TTenant, TUser>(IwbLoginResultType.TenantIsNotActive, tenant);
                }
            }

            var user = await UserManager.FindByNameOrEmailAsync(tenant?.Id, userNameOrEmailAddress);
            if (user == null)
            {
                return new IwbLoginResult<TTenant, TUser>(IwbLoginResultType.InvalidUserNameOrEmailAddress, tenant);
            }
            if (new PasswordHasher().VerifyHashedPassword(user.Password, plainPassword) != PasswordVerificationResult.Success)
            {
                return new IwbLoginResult<TTenant, TUser>(IwbLoginResultType.InvalidPassword, tenant, user);
            }
            return await CreateLoginResultAsync(user, tenant);
        }

        protected virtual async Task<IwbLoginResult<TTenant, TUser>> CreateLoginResultAsync(TUser user, TTenant tenant = null)
        {
            if (!user.IsActive)
            {
                return new IwbLoginResult<TTenant, TUser>(IwbLoginResultType.UserIsNotActive);
            }
            return new IwbLoginResult<TTenant, TUser>(tenant, user, await UserManager.CreateIdentityAsync(user, "Identity.Application"));
        }

        protected virtual async Task<bool> IsEmailConfirmationRequiredForLoginAsync(int? tenantId)
        {
            return tenantId.HasValue
                ? await SettingManager.GetSettingValueForTenantAsync<bool>(IwbZeroConsts.IsEmailConfirmationRequiredForLogin, tenantId.Value)
                : await SettingManager.GetSettingValueForApplicationAsync<bool>(IwbZeroConsts.IsEmailConfirmationRequiredForLogin);
        }
    }
}
