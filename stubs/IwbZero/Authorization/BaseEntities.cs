// Stand-in for the IwbZero framework's user-role, login, claim, login-attempt and permission-setting rows.
using System;
using System.ComponentModel.DataAnnotations;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace IwbZero.Authorization.Base.Users
{
    public class UserRole : CreationAuditedEntity<long>, IMayHaveTenant
    {
        public UserRole()
        {
        }

        public UserRole(int? tenantId, long userId, int roleId)
        {
            TenantId = tenantId;
            UserId = userId;
            RoleId = roleId;
        }

        public int? TenantId { get; set; }
        public long UserId { get; set; }
        public int RoleId { get; set; }
    }

    public class UserLogin : Entity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }
        public long UserId { get; set; }

        [MaxLength(128)]
        public string LoginProvider { get; set; }

        [MaxLength(256)]
        public string ProviderKey { get; set; }
    }

    public class UserClaim : CreationAuditedEntity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }
        public long UserId { get; set; }
        public string ClaimType { get; set; }
        public string ClaimValue { get; set; }
    }

    public class UserLoginAttempt : Entity<long>, IMayHaveTenant, IHasCreationTime
    {
        public int? TenantId { get; set; }
        public string TenancyName { get; set; }
        public long? UserId { get; set; }
        public string UserNameOrEmailAddress { get; set; }
        public int Result { get; set; }
        public DateTime CreationTime { get; set; }
    }
}

namespace IwbZero.Authorization.Base.Permissions
{
    /// <summary>A grant or prohibition of one permission, for a user (UserId) or a role (RoleId).</summary>
    public class PermissionSetting : CreationAuditedEntity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        [Required, MaxLength(128)]
        public string Name { get; set; }

        public bool IsGranted { get; set; } = true;

        public long? UserId { get; set; }

        public int? RoleId { get; set; }
    }
}
