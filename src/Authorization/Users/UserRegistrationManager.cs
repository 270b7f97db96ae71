/*
 * Registers new users into the tenant of the current session. It rejects host sessions, then loads
 * the tenant and requires it to exist and be active. It builds the user with a hashed password and
 * a link to each default role. It creates the user through UserManager and saves the current unit
 * of work before returning the user.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Abp.Domain.Services;
using IwbZero.IdentityFramework;
using IwbZero.Runtime.Session;
using WeOnlineApp.Authorization.Roles;
using WeOnlineApp.MultiTenancy;

namespace WeOnlineApp.Authorization.Users
{
    public class UserRegistrationManager : DomainService
    {
        /// <summary>
        /// The constructor sets the null session. Unless a real session replaces it, TenantId has
        /// no value and every registration throws.
        /// </summary>
        public IIwbSession AbpSession { get; set; }

        private readonly TenantManager _tenantManager;
        private readonly UserManager _userManager;
        private readonly RoleManager _roleManager;

        public UserRegistrationManager(
            TenantManager tenantManager,
            UserManager userManager,
            RoleManager roleManager)
        {
            _tenantManager = tenantManager;
            _userManager = userManager;
            _roleManager = roleManager;

            AbpSession = NullIwbSession.Instance;
            // This source name is used by L() for the tenant error messages and by the error
            // localization in CheckErrors.
            LocalizationSourceName = "IwbZero";
        }

        public async Task<User> RegisterAsync(string name, string surname, string emailAddress, string userName, string plainPassword, bool isEmailConfirmed)
        {
            // This check runs first, so host sessions throw here. The null branch of
            // GetActiveTenantAsync() is never reached from this method.
            CheckForTenant();
            var tenant = await GetActiveTenantAsync();

            var user = new User
            {
                TenantId = tenant.Id,
                Name = name,
                Surname = surname,
                EmailAddress = emailAddress,
                IsActive = true,
                UserName = userName,
                IsEmailConfirmed = true, //默认确认用户
                Roles = new System.Collections.Generic.List<IwbZero.Authorization.Base.Users.UserRole>()
            };

            user.Password = new PasswordHasher().HashPassword(plainPassword);
            
            // Each role flagged IsDefault gets a UserRole link. The user has not been saved yet at
            // this point.
            foreach (var defaultRole in _roleManager.Roles.Where(r => r.IsDefault).ToList())
            {
                user.Roles.Add(new IwbZero.Authorization.Base.Users.UserRole(tenant.Id,user.Id, defaultRole.Id));
            }

            // The IdentityResult is handed to the library's CheckErrors extension together with
            // the localization manager.
            CheckErrors(await _userManager.CreateAsync(user));
            // Saving within the current unit of work lets generated values, such as the Id, be
            // filled in before the user is returned.
            await CurrentUnitOfWork.SaveChangesAsync();

            return user;
        }

        private void CheckForTenant()
        {
            if (!AbpSession.TenantId.HasValue)
            {
                throw new InvalidOperationException("Can not register host users!");
            }
        }

        private async Task<Tenant> GetActiveTenantAsync()
        {
            if (!AbpSession.TenantId.HasValue)
            {
                return null;
            }

            return await GetActiveTenantAsync(AbpSession.TenantId.Value);
        }

        private async Task<Tenant> GetActiveTenantAsync(int tenantId)
        {
            // A missing tenant and an inactive tenant each raise a UserFriendlyException, with a
            // localized message that includes the tenant id.
            var tenant = await _tenantManager.FindByIdAsync(tenantId);
            if (tenant == null)
            {
                throw new Abp.UI.UserFriendlyException(L("UnknownTenantId{0}", tenantId));
            }

            if (!tenant.IsActive)
            {
                throw new Abp.UI.UserFriendlyException(L("TenantIdIsNotActive{0}", tenantId));
            }

            return tenant;
        }

        protected virtual void CheckErrors(IdentityResult identityResult)
        {
            identityResult.CheckErrors(LocalizationManager);
        }
    }
}
