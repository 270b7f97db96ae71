/*
 * User entity with factories for the seed accounts: host administrator, host system user, tenant
 * admin and tenant system user. The default passwords are read from appSettings when the type is
 * first used, and a built-in fallback applies when a key is absent. Each factory hashes its
 * password with the ASP.NET Identity PasswordHasher and normalizes the names before returning.
 * Nothing is saved here.
 */
using System;
using System.Configuration;
using WeOnlineApp.Authorization.Roles;
using Microsoft.AspNet.Identity;
using Abp.Extensions;
using IwbZero.Authorization.Base.Users;
using IwbZero.Authorization.Users;

namespace WeOnlineApp.Authorization.Users
{
    /// <summary>
    /// Represents a user in the system.
    /// </summary>
    public class User : IwbSysUser<User>
    {
        /// <summary>
        /// These are public mutable static fields. A value assigned at runtime changes the password
        /// used by every later factory call in the process.
        /// </summary>
        public static string DefaultSystemUserPassword = ConfigurationManager.AppSettings["DefaultPassword.SystemUser"] ?? "system";
        public static string DefaultAdminUserPassword =ConfigurationManager.AppSettings["DefaultPassword.AdminUser"]?? "123admin";
        public static string DefaultSystemHostPassword = ConfigurationManager.AppSettings["DefaultPassword.SystemHostUser"] ?? "system123host";
        public static  string DefaultAdminHostPassword = ConfigurationManager.AppSettings["DefaultPassword.AdminHostUser"] ?? "admin123host";

        public static User CreateHostAdminUser()
        {
            var user = new User
            {
                TenantId = null,
                UserName = "administrator",
                Name = "administrator",
                Surname = "administrator",
                UserType = 0,
                AccountType = 1,
                EmailAddress = "administrator@company.example",
                Password = new PasswordHasher().HashPassword(DefaultAdminHostPassword),
                PhoneNumber="13123456789"
            };

            // This runs after the initializer, so the normalized values come from the final user
            // name and email.
            user.SetNormalizedNames();

            return user;
        }
        public static User CreateHostSystemUser()
        {
            var user = new User
            {
                TenantId = null,
                UserName = "systemHost",
                Name = "systemHost",
                Surname = "systemHost",
                UserType = 0,
                AccountType = 1,
                EmailAddress = "systemHost@company.example",
                Password = new PasswordHasher().HashPassword(DefaultSystemHostPassword),
                PhoneNumber = "13123456789"
            };

            user.SetNormalizedNames();

            return user;
        }
        public static User CreateTenantAdminUser(int tenantId)
        {
            var user = new User
            {
                TenantId = tenantId,
                UserName = "admin",
                Name = "admin",
                Surname = "admin",
                UserType = 0,
                AccountType = 1,
                EmailAddress = string.Format("{0}_{1}@company.example", "admin",tenantId),
                Password =new PasswordHasher().HashPassword(DefaultAdminUserPassword),
                PhoneNumber = "13012345678"
            };

            user.SetNormalizedNames();

            return user;
        }
        public static User CreateTenantSystemUser(int tenantId)
        {
            var user = new User
            {
                TenantId = tenantId,
                UserName = "system",
                Name = "system",
                Surname = "system",
                UserType = 0,
                AccountType = 1,
                EmailAddress = "system@company.example",
                Password = new PasswordHasher().HashPassword(DefaultSystemUserPassword),
                PhoneNumber = "13023456789"
            };

            user.SetNormalizedNames();

            return user;
        }

        /// <summary>
        /// A GUID in "N" format is 32 hex digits with no hyphens. Truncate(16) keeps the first 16,
        /// so the result is 16 hex characters.
        /// </summary>
        public static string CreateRandomPassword()
        {
            return Guid.NewGuid().ToString("N").Truncate(16);
        }
    }
}
