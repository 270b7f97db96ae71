// Stand-in for the IwbZero framework's permission checker.
using System.Threading.Tasks;
using Abp;
using Abp.Authorization;
using Abp.Dependency;
using Abp.Runtime.Session;
using Abp.Threading;
using IwbZero.Authorization.Roles;
using IwbZero.Authorization.Users;

namespace IwbZero.Authorization.Permissions
{
    public abstract class PermissionChecker<TRole, TUser> : IPermissionChecker, ITransientDependency
        where TRole : IwbSysRole<TUser>
        where TUser : IwbSysUser<TUser>
    {
        protected PermissionChecker(IwbUserManager<TRole, TUser> userManager)
        {
            UserManager = userManager;
            AbpSession = NullAbpSession.Instance;
        }

        public IAbpSession AbpSession { get; set; }

        protected IwbUserManager<TRole, TUser> UserManager { get; }

        public virtual async Task<bool> IsGrantedAsync(string permissionName)
        {
            return AbpSession.UserId.HasValue && await UserManager.IsGrantedAsync(AbpSession.UserId.Value, permissionName);
        }

        public virtual bool IsGranted(string permissionName)
        {
            return AsyncHelper.RunSync(() => IsGrantedAsync(permissionName));
        }

        public virtual Task<bool> IsGrantedAsync(UserIdentifier user, string permissionName)
        {
            return UserManager.IsGrantedAsync(user.UserId, permissionName);
        }

        public virtual bool IsGranted(UserIdentifier user, string permissionName)
        {
            return AsyncHelper.RunSync(() => IsGrantedAsync(user, permissionName));
        }
    }
}
