/*
 * Registers two static role definitions, both named "Admin": one on the host side and one on the
 * tenant side. Each side gets its own definition, and both pass false as the third argument.
 */
using Abp.MultiTenancy;
using IwbZero.Zero.Configuration;

namespace WeOnlineApp.Authorization.Roles
{
    public static class AppRoleConfig
    {
        public static void Configure(IRoleManagementConfig roleManagementConfig)
        {
            roleManagementConfig.StaticRoles.Add(
                new StaticRoleDefinition("Admin", MultiTenancySides.Host, false)
                );
            roleManagementConfig.StaticRoles.Add(
                new StaticRoleDefinition("Admin", MultiTenancySides.Tenant, false)
                );
        }
    }
}
