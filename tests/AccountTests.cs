/*
 * Runs login, registration, permission checks, the permission tree and the picker lists against
 * the app that AppFixture holds. Each test gets services through the fixture's Resolve and does
 * its repository and manager work inside awaited InUow calls. Rows a test inserts use names that
 * no other test here uses, so their checks do not collide. The one test that changes shared data,
 * the active flag of tenant 1, sets it back in a finally block.
 */
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.UI;
using IwbZero.Authorization.Base;
using IwbZero.Authorization.Base.Permissions;
using IwbZero.Authorization.Base.Users;
using WeOnlineApp.Authorization;
using WeOnlineApp.Authorization.Roles;
using WeOnlineApp.Authorization.Users;
using WeOnlineApp.BaseInfo;
using WeOnlineApp.Configuration;
using WeOnlineApp.MultiTenancy;
using Xunit;

namespace WeOnlineApp.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another and gives them the same
    /// collection fixture, so the tenant toggle below cannot overlap another test in this
    /// collection.
    /// </summary>
    [Collection("App")]
    public class AccountTests
    {
        private readonly AppFixture _app;

        public AccountTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Each login passes only user name and password to LogInManager; the success case below
        /// shows such a login landing in tenant 1.
        /// </summary>
        private Task<IwbLoginResult<Tenant, User>> Login(string user, string password) => _app.Resolve<LogInManager>().LoginAsync(user, password);

        [Fact]
        public async Task Login_checks_user_password_and_active_flag()
        {
            var success = await Login("admin", User.DefaultAdminUserPassword);
            Assert.Equal(IwbLoginResultType.Success, success.Result);
            Assert.Equal(1, success.Tenant.Id);
            Assert.Equal("WeOnlineApp.ApplicationCookie", success.Identity.AuthenticationType);
            Assert.Equal("admin", success.Identity.Name);
            // A known name with a wrong password and an unknown name must give different result
            // types, so callers can tell the two cases apart.
            Assert.Equal(IwbLoginResultType.InvalidPassword, (await Login("admin", "wrong")).Result);
            Assert.Equal(IwbLoginResultType.InvalidUserNameOrEmailAddress, (await Login("nobody", "x")).Result);

            // Inserted through the repository rather than registration so that IsActive can be
            // false; the password is stored already hashed, and Also runs SetNormalizedNames on
            // the new user before InsertAsync receives it.
            await _app.InUow(() => _app.Resolve<IRepository<User, long>>().InsertAsync(new User
            {
                TenantId = 1, UserName = "inactive", Name = "i", Surname = "i", EmailAddress = "inactive@company.example",
                Password = new Microsoft.AspNet.Identity.PasswordHasher().HashPassword("pw"), IsActive = false
            }.Also(u => u.SetNormalizedNames())));
            // The right password still fails with UserIsNotActive, so the active flag is checked
            // as well as the password.
            Assert.Equal(IwbLoginResultType.UserIsNotActive, (await Login("inactive", "pw")).Result);
        }

        [Fact]
        public async Task Registered_user_can_log_in_and_a_taken_user_name_is_refused()
        {
            var registration = _app.Resolve<UserRegistrationManager>();
            // The new user comes back active in tenant 1 and can log in at once with the plain
            // password given here.
            var user = await _app.InUow(() => registration.RegisterAsync("Reg", "User", "reg@company.example", "reguser", "pass123", false));
            Assert.True(user.IsActive);
            Assert.Equal(1, user.TenantId);
            Assert.Equal(IwbLoginResultType.Success, (await Login("reguser", "pass123")).Result);

            // A second registration reuses the user name but not the email, and Details must name
            // the user name, so the clash is reported on the name.
            var ex = await Assert.ThrowsAsync<UserFriendlyException>(() =>
                _app.InUow(() => registration.RegisterAsync("Reg", "User", "reg2@company.example", "reguser", "pass123", false)));
            Assert.Contains("reguser", ex.Details);
        }

        [Fact]
        public async Task Registration_into_an_inactive_tenant_is_refused_with_its_text()
        {
            var tenants = _app.Resolve<IRepository<Tenant>>();
            // Tenant 1 is switched off in its own InUow call and switched back on in finally,
            // because the other tests log in and register into tenant 1 and would fail if it
            // stayed off.
            await _app.InUow(async () => (await tenants.GetAsync(1)).IsActive = false);
            try
            {
                var ex = await Assert.ThrowsAsync<UserFriendlyException>(() => _app.InUow(() =>
                    _app.Resolve<UserRegistrationManager>().RegisterAsync("A", "B", "ab@company.example", "abuser", "pw", false)));
                // The message text is compared exactly, so any change to that wording in the
                // registration code breaks this assert.
                Assert.Equal("租户1未启用", ex.Message);
            }
            finally
            {
                await _app.InUow(async () => (await tenants.GetAsync(1)).IsActive = true);
            }
        }

        [Fact]
        public async Task Permission_is_granted_through_a_role_and_not_otherwise()
        {
            // The save runs before the user lookup and before role.Id is used, so the new rows
            // have their ids when UserRole and PermissionSetting link them.
            var userId = await _app.InUow(async () =>
            {
                var role = await _app.Resolve<IRepository<Role>>().InsertAsync(new Role(1, "Auditor", "Auditor"));
                await _app.Resolve<IRepository<User, long>>().InsertAsync(new User { TenantId = 1, UserName = "auditor", Name = "a", Surname = "a", IsActive = true });
                await _app.Resolve<Abp.Domain.Uow.IUnitOfWorkManager>().Current.SaveChangesAsync();
                var user = await _app.Resolve<IRepository<User, long>>().FirstOrDefaultAsync(u => u.UserName == "auditor");
                await _app.Resolve<IRepository<UserRole, long>>().InsertAsync(new UserRole(1, user.Id, role.Id));
                // The permission is set on the role only, not on the user, so the first assert
                // below can pass only through the user-role link.
                await _app.Resolve<IRepository<PermissionSetting, long>>().InsertAsync(new PermissionSetting { TenantId = 1, RoleId = role.Id, Name = PermissionNames.PagesSystemMg });
                return user.Id;
            });
            var checker = _app.Resolve<IPermissionChecker>();
            Assert.True(await _app.InUow(() => checker.IsGrantedAsync(new UserIdentifier(1, userId), PermissionNames.PagesSystemMg)));
            // PagesTrainMg has no setting for this role and the user has no other role, so it must
            // be refused.
            Assert.False(await _app.InUow(() => checker.IsGrantedAsync(new UserIdentifier(1, userId), PermissionNames.PagesTrainMg)));
        }

        /// <summary>
        /// An empty subclass, so the test can create a context for SetPermissions to fill.
        /// </summary>
        private class PermissionContext : PermissionDefinitionContextBase
        {
        }

        [Fact]
        public async Task Permission_tree_is_built_from_the_function_rows_under_the_top_function()
        {
            // The deleted row Gone shares SystemMg as parent with UserMg; the asserts below expect
            // it to be left out, so SystemMg ends with a single child.
            await _app.InUow(async () =>
            {
                var functions = _app.Resolve<IRepository<SysFunction>>();
                await functions.InsertAsync(new SysFunction { FunctionNo = "HTSystem", PermissionName = "Pages" });
                await functions.InsertAsync(new SysFunction { FunctionNo = "SystemMg", ParentNo = "HTSystem", PermissionName = PermissionNames.PagesSystemMg });
                await functions.InsertAsync(new SysFunction { FunctionNo = "UserMg", ParentNo = "SystemMg", PermissionName = PermissionNames.PagesSystemMgUserMg, Script = "host" });
                await functions.InsertAsync(new SysFunction { FunctionNo = "Gone", ParentNo = "SystemMg", PermissionName = "Pages.SystemMg.Gone", IsDeleted = true });
            });
            var context = new PermissionContext();
            // SetPermissions is called directly on a fresh context, inside a unit of work, after
            // the rows above were inserted.
            await _app.InUow(() => { new IwbAuthorizationProvider(_app.Bootstrapper.IocManager).SetPermissions(context); return Task.CompletedTask; });

            var root = context.GetPermissionOrNull("Pages");
            var systemMg = Assert.Single(root.Children);
            Assert.Equal(PermissionNames.PagesSystemMg, systemMg.Name);
            var userMg = Assert.Single(systemMg.Children);
            Assert.Equal(PermissionNames.PagesSystemMgUserMg, userMg.Name);
            // UserMg is the only row with Script set to host, and the assert ties that to a
            // Host-only permission.
            Assert.Equal(Abp.MultiTenancy.MultiTenancySides.Host, userMg.MultiTenancySides);
        }

        [Fact]
        public async Task Tenant_list_holds_the_default_tenant()
        {
            // Only checks that tenant 1 named Default is in the list; rows other tests add do not
            // change this.
            var tenants = await _app.InUow(() => _app.Resolve<TenantManager>().GeTenants());
            Assert.Contains(tenants, t => t.Id == 1 && t.TenancyName == "Default");
        }

        [Fact]
        public void Picker_lists_take_their_texts_from_the_source()
        {
            // The list must start with an entry whose Value is empty, then hold the RefreshList
            // names in the same order; two texts are checked against fixed strings.
            var caches = CalrivexCacheNames.GetCacheList();
            Assert.Equal(new[] { "" }.Concat(CalrivexCacheNames.RefreshList), caches.Select(c => c.Value));
            Assert.Equal("全部缓存", caches[0].Text);
            Assert.Equal("演练信息缓存", caches.Single(c => c.Value == CalrivexCacheNames.PlayInfoCache).Text);
            var names = CalrivexNotificationName.GetNameList();
            // Notification names are checked by text only, and in this order.
            Assert.Equal(new[] { "欢迎消息", "用户消息" }, names.Select(n => n.Text));
        }
    }

    internal static class TestExtensions
    {
        /// <summary>
        /// Runs action on value and returns the same value, so a setup step can be chained onto an
        /// object initializer inside one expression, as the inactive-user insert does.
        /// </summary>
        public static T Also<T>(this T value, System.Action<T> action)
        {
            action(value);
            return value;
        }
    }
}
