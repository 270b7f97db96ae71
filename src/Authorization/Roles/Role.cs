/*
 * Role entity built on the library's role base. It adds a Description of at most 5000 characters
 * and a factory for static roles.
 */
using System.ComponentModel.DataAnnotations;
using Abp.Domain.Uow;
using IwbZero.Authorization.Roles;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.Authorization.Roles
{
    /// <summary>
    /// Role entity.
    /// </summary>
    public class Role : IwbSysRole<User>
    {
        /// <summary>
        /// This value is shared with the MaxLength attribute on Description, so changing it also
        /// changes the validation limit.
        /// </summary>
        public const int MaxDescriptionLength = 5000;

        public Role() { }

        public Role(int? tenantId, string displayName)
            : base(tenantId, displayName)
        {
        }
        public Role(int? tenantId, string name, string displayName) 
            : base(tenantId,name,displayName)
        {

        }

        [MaxLength(MaxDescriptionLength)]
        public string Description { get; set; }

        [UnitOfWork]
        public static Role CreateStaticRoles(int tenantId)
        {
            // The role is returned without being saved and without a name or display name. It has
            // only the tenant, the type values and IsStatic set, so the caller fills in the rest.
            var role = new Role
            {
                TenantId = tenantId,
                AccountType = 1,
                RoleType = 0,
                IsStatic = true
            };
            return role;
        }
    }
}
