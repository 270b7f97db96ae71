// Stand-in for the IwbZero framework's Zero configuration: entity types, static roles, user management.
using System;
using System.Collections.Generic;
using Abp.Configuration.Startup;
using Abp.MultiTenancy;

namespace IwbZero.Zero.Configuration
{
    public class IwbZeroEntityTypes
    {
        public Type Tenant { get; set; }
        public Type Role { get; set; }
        public Type User { get; set; }
        public Type Function { get; set; }
        public Type State { get; set; }
        public Type AttachFile { get; set; }
        public Type Help { get; set; }
    }

    public class StaticRoleDefinition
    {
        public StaticRoleDefinition(string roleName, MultiTenancySides side, bool grantAllPermissionsByDefault = false)
        {
            RoleName = roleName;
            Side = side;
            GrantAllPermissionsByDefault = grantAllPermissionsByDefault;
        }

        public string RoleName { get; }
        public MultiTenancySides Side { get; }
        public bool GrantAllPermissionsByDefault { get; }
    }

    public interface IRoleManagementConfig
    {
        List<StaticRoleDefinition> StaticRoles { get; }
    }

    public class RoleManagementConfig : IRoleManagementConfig
    {
        public List<StaticRoleDefinition> StaticRoles { get; } = new List<StaticRoleDefinition>();
    }

    public interface IUserManagementConfig
    {
    }

    public class UserManagementConfig : IUserManagementConfig
    {
    }

    public class IwbZeroConfig
    {
        public IwbZeroEntityTypes EntityTypes { get; } = new IwbZeroEntityTypes();
        public IRoleManagementConfig RoleManagement { get; }
        public IUserManagementConfig UserManagement { get; }

        public IwbZeroConfig(IRoleManagementConfig roleManagement, IUserManagementConfig userManagement)
        {
            RoleManagement = roleManagement;
            UserManagement = userManagement;
        }
    }

    public static class IwbZeroConfigExtensions
    {
        public static IwbZeroConfig Zero(this IModuleConfigurations configurations)
        {
            return configurations.AbpConfiguration.Get<IwbZeroConfig>();
        }
    }
}
