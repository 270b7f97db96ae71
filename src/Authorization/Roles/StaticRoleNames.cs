/*
 * Role name constants are split into a host set and a tenant set. Both sets use the same two
 * strings, Admin and System, so a role name alone does not show which set it came from.
 */
namespace WeOnlineApp.Authorization.Roles
{
    public static class StaticRoleNames
    {
        public static class Host
        {
            public const string Admin = "Admin";
            public const string System = "System";
        }

        /// <summary>
        /// 下面的是 Tenant角色
        /// </summary>
        public static class Tenants
        {
            /// <summary>
            /// 系统管理员角色
            /// </summary>
            public const string System = "System";

            /// <summary>
            ///管理员角色
            /// </summary>
            public const string Admin = "Admin";

        }

    }
}
