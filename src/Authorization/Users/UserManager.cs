/*
 * Closes the generic user manager over this application's Role and User types. The constructor
 * forwards the store, role manager, permission, unit-of-work, cache, localization, email, setting
 * and token-provider services to the base class.
 */
using IwbZero.Authorization.Users;
using WeOnlineApp.Authorization.Roles;
using WeOnlineApp.Authorization.Users;
using IwbZero.IdentityFramework;



namespace WeOnlineApp.Authorization.Users
{
	/// <summary>
    /// UserManager类
    /// </summary>
    public class UserManager : IwbUserManager<Role,User > 
    {
        /// <summary>
        /// The base call passes emailService before settingManager, which is the reverse of this
        /// constructor's parameter order. Keep the arguments matched to the base signature when you
        /// edit this call.
        /// </summary>
        public UserManager(
            UserStore userStore,
            RoleManager roleManager,
            Abp.Authorization.IPermissionManager permissionManager,
            Abp.Domain.Uow.IUnitOfWorkManager unitOfWorkManager,
            Abp.Runtime.Caching.ICacheManager cacheManager,
            Abp.Localization.ILocalizationManager localizationManager,
            Abp.Configuration.ISettingManager settingManager,
	        IdentityEmailMessageService emailService,
            IUserTokenProviderAccessor userTokenProviderAccessor)
            : base(userStore,
                roleManager, 
                permissionManager, 
                unitOfWorkManager, 
                cacheManager, 
                localizationManager,
                emailService, 
                settingManager,
                userTokenProviderAccessor) 
        {
        }
    }
}
