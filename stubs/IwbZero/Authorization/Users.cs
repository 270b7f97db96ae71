// Stand-in for the IwbZero framework's user entity, user store and user manager.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Localization;
using Abp.Runtime.Caching;
using Abp.Runtime.Security;
using IwbZero.Authorization.Base.Permissions;
using IwbZero.Authorization.Base.Users;
using IwbZero.Authorization.Roles;
using IwbZero.IdentityFramework;
using Microsoft.AspNet.Identity;

namespace IwbZero.Authorization.Users
{
    public abstract class IwbSysUser<TUser> : FullAuditedEntity<long, TUser>, IMayHaveTenant, IPassivable
        where TUser : IwbSysUser<TUser>
    {
        public int? TenantId { get; set; }

        [Required, MaxLength(256)]
        public string UserName { get; set; }

        [MaxLength(256)]
        public string NormalizedUserName { get; set; }

        [MaxLength(64)]
        public string Name { get; set; }

        [MaxLength(64)]
        public string Surname { get; set; }

        [MaxLength(256)]
        public string EmailAddress { get; set; }

        [MaxLength(256)]
        public string NormalizedEmailAddress { get; set; }

        [MaxLength(128)]
        public string Password { get; set; }

        [MaxLength(32)]
        public string PhoneNumber { get; set; }

        public bool IsActive { get; set; }

        public bool IsEmailConfirmed { get; set; }

        public int UserType { get; set; }

        public int AccountType { get; set; }

        [ForeignKey("UserId")]
        public virtual ICollection<UserRole> Roles { get; set; }

        public virtual void SetNormalizedNames()
        {
            NormalizedUserName = UserName?.ToUpperInvariant();
            NormalizedEmailAddress = EmailAddress?.ToUpperInvariant();
        }
    }

    public abstract class IwbUserStore<TRole, TUser> : ITransientDependency
        where TRole : IwbSysRole<TUser>
        where TUser : IwbSysUser<TUser>
    {
        protected IwbUserStore(
            IRepository<TUser, long> userRepository,
            IRepository<UserLogin, long> userLoginRepository,
            IRepository<UserRole, long> userRoleRepository,
            IRepository<TRole> roleRepository,
            IRepository<PermissionSetting, long> userPermissionSettingRepository,
            IUnitOfWorkManager unitOfWorkManager,
            IRepository<UserClaim, long> userClaimRepository)
        {
            UserRepository = userRepository;
            UserRoleRepository = userRoleRepository;
            UserPermissionSettingRepository = userPermissionSettingRepository;
        }

        public IRepository<TUser, long> UserRepository { get; }
        protected IRepository<UserRole, long> UserRoleRepository { get; }
        protected IRepository<PermissionSetting, long> UserPermissionSettingRepository { get; }

        public virtual Task CreateAsync(TUser user)
        {
            return UserRepository.InsertAsync(user);
        }

        public virtual Task<TUser> FindByNameOrEmailAsync(int? tenantId, string userNameOrEmailAddress)
        {
            var normalized = userNameOrEmailAddress?.ToUpperInvariant();
            return UserRepository.FirstOrDefaultAsync(u => u.TenantId == tenantId &&
                (u.NormalizedUserName == normalized || u.NormalizedEmailAddress == normalized));
        }

        public virtual async Task<List<int>> GetRoleIdsAsync(long userId)
        {
            return (await UserRoleRepository.GetAllListAsync(r => r.UserId == userId)).Select(r => r.RoleId).ToList();
        }

        public virtual Task<PermissionSetting> GetPermissionSettingOrNullAsync(long userId, string permissionName)
        {
            return UserPermissionSettingRepository.FirstOrDefaultAsync(p => p.UserId == userId && p.Name == permissionName);
        }
    }

    public abstract class IwbUserManager<TRole, TUser> : ITransientDependency
        where TRole : IwbSysRole<TUser>
        where TUser : IwbSysUser<TUser>
    {
        protected IwbUserManager(
            IwbUserStore<TRole, TUser> userStore,
            IwbRoleManager<TRole, TUser> roleManager,
            IPermissionManager permissionManager,
            IUnitOfWorkManager unitOfWorkManager,
            ICacheManager cacheManager,
            ILocalizationManager localizationManager,
            IdentityEmailMessageService emailService,
            ISettingManager settingManager,
            IUserTokenProviderAccessor userTokenProviderAccessor)
        {
            Store = userStore;
            RoleManager = roleManager;
            LocalizationManager = localizationManager;
        }

        protected IwbUserStore<TRole, TUser> Store { get; }
        protected IwbRoleManager<TRole, TUser> RoleManager { get; }
        protected ILocalizationManager LocalizationManager { get; }

        /// <summary>Saves a new user; a user name already taken in the tenant is refused.</summary>
        public virtual async Task<IdentityResult> CreateAsync(TUser user)
        {
            user.SetNormalizedNames();
            var existing = await Store.UserRepository.FirstOrDefaultAsync(u => u.TenantId == user.TenantId && u.NormalizedUserName == user.NormalizedUserName);
            if (existing != null)
            {
                return IdentityResult.Failed(string.Format(LocalizationManager.GetString(IwbZeroConsts.LocalizationSourceName, "Identity.DuplicateUserName"), user.UserName));
            }
            await Store.CreateAsync(user);
            return IdentityResult.Success;
        }

        public virtual Task<TUser> FindByNameOrEmailAsync(int? tenantId, string userNameOrEmailAddress)
        {
            return Store.FindByNameOrEmailAsync(tenantId, userNameOrEmailAddress);
        }

        public virtual Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            var identity = new ClaimsIdentity(authenticationType);
            identity.AddClaim(new Claim(AbpClaimTypes.UserId, user.Id.ToString()));
            identity.AddClaim(new Claim(AbpClaimTypes.UserName, user.UserName));
            if (user.TenantId.HasValue)
            {
                identity.AddClaim(new Claim(AbpClaimTypes.TenantId, user.TenantId.Value.ToString()));
            }
            return Task.FromResult(identity);
        }

        /// <summary>The user's own setting decides; otherwise any of the user's roles that grants it.</summary>
        public virtual async Task<bool> IsGrantedAsync(long userId, string permissionName)
        {
            var setting = await Store.GetPermissionSettingOrNullAsync(userId, permissionName);
            if (setting != null)
            {
                return setting.IsGranted;
            }
            foreach (var roleId in await Store.GetRoleIdsAsync(userId))
            {
                if (await RoleManager.IsGrantedAsync(roleId, permissionName))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
