/*
 * Builds the EF Core options once in Initialize and hands the same options both to the container
 * and to a short-lived context that creates the schema, so repositories resolved later open the
 * same file. ConnectionString only takes effect if it is set before the bootstrapper initializes.
 * PostInitialize runs after that, once every module has initialized.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Abp.AutoMapper;
using Abp.Configuration;
using Abp.EntityFramework;
using Abp.Modules;
using Abp.MultiTenancy;
using Abp.Runtime.Caching;
using IwbZero.ToolCommon.LogHelpers;
using IwbZero.Zero.Configuration;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using WeOnlineApp.Authorization.Roles;
using WeOnlineApp.Authorization.Users;
using WeOnlineApp.CommonManager.AppGuids;
using WeOnlineApp.Configuration.Cache;
using WeOnlineApp.MultiTenancy;

namespace WeOnlineApp.Host
{
    /// <summary>
    /// The program's start module: the core module over the SQLite database, created and seeded on
    /// first start, with record ids loaded and the package cache filled in the background.
    /// </summary>
    [DependsOn(typeof(WeOnlineAppCoreModule), typeof(AbpAutoMapperModule), typeof(AbpEntityFrameworkModule))]
    public class WeOnlineAppHostModule : AbpModule
    {
        /// <summary>The database's connection string; connection string "Default" of App.config when not set.</summary>
        public static string ConnectionString { get; set; }

        public override void Initialize()
        {
            // A set ConnectionString wins; otherwise App.config must have a "Default" connection
            // string, since a missing entry gives null and the read throws.
            var connection = new SqliteConnectionStringBuilder(ConnectionString ?? ConfigurationManager.ConnectionStrings["Default"].ConnectionString);
            // Path.Combine returns the second part unchanged when it is rooted, so an absolute
            // Data Source is kept. A relative one such as "app.db" becomes that file beside the
            // executable, not in the working directory.
            connection.DataSource = Path.Combine(AppContext.BaseDirectory, connection.DataSource);
            var options = new DbContextOptionsBuilder<WeOnlineAppDbContext>().UseSqlite(connection.ToString()).Options;
            AbpEntityFrameworkModule.RegisterDbContext(IocManager, options);
            using (var dbContext = new WeOnlineAppDbContext(options))
            {
                // EnsureCreated returns true only when it had to create the database, so seeding
                // runs once. It does not migrate an existing database, so entities added later get
                // no table in an old file.
                if (dbContext.Database.EnsureCreated())
                {
                    Seed(dbContext);
                }
            }
        }

        public override void PostInitialize()
        {
            RecordIdManager.LoadDictionary();
            var url = IocManager.Resolve<ISettingManager>().GetSettingValue("WEDATACENTERIP");
            var cacheManager = IocManager.Resolve<ICacheManager>();
            // The task is not awaited, so start-up goes on at once. The continuation runs only
            // when loading throws and logs the innermost exception; the program keeps running with
            // the cache unfilled.
            Task.Run(() => cacheManager.LoadPackageInfos(url)).ContinueWith(
                t => LogHelper.LogError(this, t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
        }

        private void Seed(WeOnlineAppDbContext dbContext)
        {
            dbContext.Tenants.Add(new Tenant("Default", "Default") { Id = MultiTenancyConsts.DefaultTenantId, IsActive = true });
            var users = new[]
            {
                User.CreateHostAdminUser(), User.CreateHostSystemUser(),
                User.CreateTenantAdminUser(MultiTenancyConsts.DefaultTenantId), User.CreateTenantSystemUser(MultiTenancyConsts.DefaultTenantId)
            };
            foreach (var user in users)
            {
                user.IsActive = true;
                dbContext.Users.Add(user);
            }
            // One role is added per static role definition and named after it. Host-side
            // definitions get a null TenantId; all others belong to the default tenant.
            foreach (var definition in Configuration.Modules.Zero().RoleManagement.StaticRoles)
            {
                // The tenant id passed here is overwritten just below.
                var role = Role.CreateStaticRoles(MultiTenancyConsts.DefaultTenantId);
                role.TenantId = definition.Side == MultiTenancySides.Host ? (int?)null : MultiTenancyConsts.DefaultTenantId;
                role.Name = definition.RoleName;
                role.DisplayName = definition.RoleName;
                dbContext.Roles.Add(role);
            }
            // A single SaveChanges writes the tenant, users and roles together; no user is given a
            // role here.
            dbContext.SaveChanges();
        }
    }
}
