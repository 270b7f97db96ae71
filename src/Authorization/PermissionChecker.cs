/*
 * Binds the library's generic permission checker to this application's Role and User types. It
 * supplies the UserManager that the base constructor requires.
 */
using Abp.Authorization;
using WeOnlineApp.Authorization.Roles;
using WeOnlineApp.Authorization.Users;
using IwbZero.Authorization.Permissions;

namespace WeOnlineApp.Authorization
{
    /// <summary>
    /// Implements <see cref="PermissionChecker"/>.
    /// </summary>
    public class PermissionChecker : IwbZero.Authorization.Permissions.PermissionChecker<Role, User>
    {
        public PermissionChecker(UserManager userManager)
            : base(userManager)
        {
        }
    }
}
