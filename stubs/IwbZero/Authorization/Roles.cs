// Stand-in for the IwbZero framework's role entity, role store and role manager.
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Runtime.Caching;
using IwbZero.Authorization.Base.Permissions;
using IwbZero.Authorization.Base.Users;
using IwbZero.Authorization.Users;
using IwbZero.Zero.Configuration;

namespace IwbZero.Authorization.Roles
{
    public abstract class IwbSysRole<TUser> : FullAuditedEntity<int, TUser>, IMayHaveTenant
        where TUser : IwbSysUser<TUser>
    {
        protected IwbSysRole()
        {
            Name = Guid.NewGuid().ToString("N");
        }

        protected IwbSysRole(int? tenantId, string displayName) : this()
        {
            TenantId = tenantId;
            DisplayName = displayName;
        }

        protected IwbSysRole(int? tenantId, string name, string displayName) : this(tenantId, displayName)
        {
            Name = name;
        }

        public int? TenantId { get; set; }

        [Required, MaxLength(32)]
        public string Name { get; set; }

        [MaxLength(64)]
        public string DisplayName { get; set; }

        public bool IsStatic { get; set; }

        public bool IsDefault { get; set; }

        public int AccountType { get; set; }

        public int RoleType { get; set; }
    }

    public abstract class IwbRoleStore<TRole, TUser> : ITransientDependency
        where TRole : IwbSysRole<TUser>
        where TUser : IwbSysUser<TUser>
    {
        protected IwbRoleStore(IRepository<TRole> roleRepository, IRepository<UserRole, long> userRoleRepository,
            IRepository<PermissionSetting, long> rolePermissionSettingRepository)
        {
            RoleRepository = roleRepository;
            RolePermissionSettingRepository = rolePermissionSettingRepository;
        }

        public IRepository<TRole> RoleRepository { get; }
        protected IRepository<PermissionSetting, long> RolePermissionSettingRepository { get; }

        public virtual IQueryable<TRole> Roles => RoleRepository.GetAll();

        public virtual Task<PermissionSetting> GetPermissionSettingOrNullAsync(int roleId, string permissionName)
        {
            return RolePermissionSettingRepository.FirstOrDefaultAsync(p => p.RoleId == roleId && p.Name == permissionName);
        }
    }

    public abstract class IwbRoleManager<TRole, TUser> : ITransientDependency
        where TRole : IwbSysRole<TUser>
        where TUser : IwbSysUser<TUser>
    {
        protected IwbRoleManager(IwbRoleStore<TRole, TUser> store, IPermissionManager permissionManager,
            IRoleManagementConfig roleManagementConfig, ICacheManager cacheManager, IUnitOfWorkManager unitOfWorkManager)
        {
            Store = store;
            RoleManagementConfig = roleManagementConfig;
        }

        protected IwbRoleStore<TRole, TUser> Store { get; }
        protected IRoleManagementConfig RoleManagementConfig { get; }

        public virtual IQueryable<TRole> Roles => Store.Roles;

        /// <summary>The role's own setting decides; a static grant-all role grants what it does not prohibit.</summary>
        public virtual async Task<bool> IsGrantedAsync(int roleId, string permissionName)
        {
            var setting = await Store.GetPermissionSettingOrNullAsync(roleId, permissionName);
            if (setting != null)
            {
                return setting.IsGranted;
            }
            var role = await Store.RoleRepository.FirstOrDefaultAsync(roleId);
            if (role == null || !role.IsStatic)
            {
                return false;
            }
            var side = role.TenantId.HasValue ? MultiTenancySides.Tenant : MultiTenancySides.Host;
            var definition = RoleManagementConfig.StaticRoles.FirstOrDefault(r => r.RoleName == role.Name && r.Side == side);
            return definition != null && definition.GrantAllPermissionsByDefault;
        }
    }
}
