/*
 * Checks that the application starts as a whole. The shared fixture must hold the core module and
 * its managers. The host program, run as a separate dotnet process, must seed a fresh SQLite
 * database once and stop on SIGTERM, and its database file is then opened directly. Record ids and
 * file-backed guids must step up and be written back, raw SQL must round-trip with parameters, and
 * configured settings must take effect.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Abp.Configuration;
using Abp.Modules;
using Microsoft.EntityFrameworkCore;
using WeOnlineApp.Authorization;
using WeOnlineApp.Authorization.Users;
using WeOnlineApp.CommonManager.AppGuids;
using WeOnlineApp.CommonManager.AttachFiles;
using WeOnlineApp.CommonManager.Notifications;
using WeOnlineApp.CommonManager.Sqls;
using WeOnlineApp.CommonManager.States;
using WeOnlineApp.Configuration;
using WeOnlineApp.Host;
using WeOnlineApp.MqttClient;
using WeOnlineApp.MultiTenancy;
using Xunit;

namespace WeOnlineApp.Tests
{
    [Collection("App")]
    public class StartTests
    {
        private readonly AppFixture _app;

        public StartTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void Start_module_boots_the_core_module_and_resolves_its_managers()
        {
            Assert.Contains(_app.Resolve<IAbpModuleManager>().Modules, m => m.Type == typeof(WeOnlineAppCoreModule));
            Assert.NotNull(_app.Resolve<LogInManager>());
            Assert.NotNull(_app.Resolve<UserRegistrationManager>());
            Assert.NotNull(_app.Resolve<TenantManager>());
            Assert.IsType<StatesManager>(_app.Resolve<IStatesManager>());
            Assert.IsType<AttachFileManager>(_app.Resolve<IAttachFileManager>());
            Assert.IsType<AppGuidManager>(_app.Resolve<IAppGuidManager>());
            Assert.IsType<SqlManager>(_app.Resolve<ISqlManager>());
            Assert.IsType<NotificationManager>(_app.Resolve<INotificationManager>());
            Assert.IsAssignableFrom<PermissionChecker>(_app.Resolve<Abp.Authorization.IPermissionChecker>());
            // Two resolves giving the same instance shows the message client manager is registered
            // as a singleton.
            Assert.Same(_app.Resolve<WeOnlineAppMsgClientManager>(), _app.Resolve<WeOnlineAppMsgClientManager>());
        }

        [Fact]
        public void Program_seeds_a_fresh_database_keeps_running_and_seeds_nothing_on_a_second_start()
        {
            // Deleting the file first makes the first pass seed an empty database; the second pass
            // must leave the same single active tenant, four users and two static Admin roles,
            // which shows seeding adds nothing when data is present.
            var file = Path.Combine(AppContext.BaseDirectory, "WeOnlineApp.db");
            File.Delete(file);
            for (var start = 0; start < 2; start++)
            {
                var output = RunProgramUntilStarted();
                Assert.Contains("WeOnlineApp back end stopping.", output);
                // A fresh context on the program's own file reads exactly what the host process
                // wrote.
                using (var db = new WeOnlineAppDbContext(new DbContextOptionsBuilder<WeOnlineAppDbContext>().UseSqlite("Data Source=" + file).Options))
                {
                    Assert.Equal(1, db.Tenants.Single(t => t.IsActive).Id);
                    Assert.Equal(new[] { "admin", "administrator", "system", "systemHost" }, db.Users.Where(u => u.IsActive).Select(u => u.UserName).OrderBy(n => n).ToArray());
                    Assert.Equal(2, db.Roles.Count(r => r.IsStatic && r.Name == "Admin"));
                }
            }
        }

        /// <summary>Starts the program as the README does, waits for it to come up, then stops it with SIGTERM.</summary>
        private static string RunProgramUntilStarted()
        {
            // Runs the built host from the test output directory and reads its standard output
            // line by line.
            var info = new ProcessStartInfo("dotnet", "WeOnlineApp.Host.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            using (var process = Process.Start(info))
            {
                var output = new StringBuilder();
                string line;
                // Lines before the started line are collected and the started line itself is not;
                // a null line means output ended before startup, which the next assertion fails
                // on.
                while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("WeOnlineApp back end started"))
                {
                    output.AppendLine(line);
                }
                Assert.NotNull(line);
                // Pausing half a second and then checking HasExited shows the host stays up after
                // starting instead of exiting at once.
                Thread.Sleep(500);
                Assert.False(process.HasExited);
                // kill -TERM needs a Unix-like system; reading the rest of the output before
                // waiting captures the stopping message and keeps a full output pipe from blocking
                // the exit.
                Process.Start("kill", "-TERM " + process.Id).WaitForExit();
                output.Append(process.StandardOutput.ReadToEnd());
                Assert.True(process.WaitForExit(20000));
                return output.ToString();
            }
        }

        [Fact]
        public void Record_ids_step_up_and_are_written_back_to_the_guid_file()
        {
            var manager = _app.Resolve<IAppGuidManager>();
            // Ids are JY001 followed by nine digits, each one above the last. Example:
            // JY001000000041 then JY001000000042, after which the file's last-id is expected to
            // read 43, without leading zeros.
            var first = manager.GetNextRecordId(DataLibType.Camp);
            var second = manager.GetNextRecordId(DataLibType.Camp);
            Assert.Matches("^JY001[0-9]{9}$", first);
            Assert.Equal(long.Parse(first.Substring(5)) + 1, long.Parse(second.Substring(5)));

            var file = Path.Combine(AppContext.BaseDirectory, "Resources", "Guids.iwbx");
            var expected = (int.Parse(second.Substring(5)) + 1).ToString();
            string lastId = null;
            // The file is written in the background, so it is reread up to 50 times, 100 ms apart;
            // a load that fails mid-write is ignored and retried.
            for (var i = 0; i < 50 && lastId != expected; i++)
            {
                Thread.Sleep(100);
                try
                {
                    var xml = new XmlDocument();
                    xml.Load(file);
                    lastId = xml.SelectSingleNode("/Guids/Guid[@type='DataLib']/@last-id")?.Value;
                }
                catch (Exception)
                {
                    // the timer is writing the file
                }
            }
            Assert.Equal(expected, lastId);

            var ids = new System.Collections.Concurrent.ConcurrentBag<int>();
            // One hundred thousand concurrent calls must all return distinct values, so
            // GetGuidFromFile must hand out each value once under contention.
            System.Threading.Tasks.Parallel.For(0, 100000, i => ids.Add(manager.GetGuidFromFile(BaseInfo.AppGuidType.DataLib)));
            Assert.Equal(ids.Count, ids.Distinct().Count());
        }

        [Fact]
        public void A_missing_guid_file_fails_loading_with_its_own_message()
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", "Guids.iwbx");
            var moved = file + ".moved";
            // Moving the file away, overwriting any leftover .moved copy, makes loading fail.
            File.Move(file, moved, true);
            try
            {
                // The exact message is checked, so a generic file-not-found exception would fail
                // the test.
                var ex = Assert.Throws<Exception>(() => RecordIdManager.LoadDictionary());
                Assert.Equal("未查询到Guid文件，请检查配置！", ex.Message);
            }
            finally
            {
                File.Move(moved, file, true);
                // Reloading after the file is back leaves the dictionary usable for later tests.
                RecordIdManager.LoadDictionary();
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task Raw_sql_changes_rows_with_parameters_and_reads_them_back()
        {
            var sql = _app.Resolve<ISqlManager>();
            // All four statements run in one unit of work; the {0}-style placeholders are filled
            // from the trailing arguments, and the 1 from Execute and ExecuteAsync is the affected
            // row count.
            await _app.InUow(async () =>
            {
                Assert.Equal(1, sql.Execute("INSERT INTO SysStates (TableName, ColumnName, CodeValue, DisplayValue, CreationTime, IsDeleted) VALUES ({0}, {1}, {2}, {3}, {4}, 0)",
                    "SqlTest", "State", "1", "Open", DateTime.Now));
                Assert.Equal(1, await sql.ExecuteAsync("UPDATE SysStates SET DisplayValue = {0} WHERE TableName = {1}", "Closed", "SqlTest"));
                // The column is aliased Value for the string query, and the sync and async reads
                // must agree.
                Assert.Equal(new[] { "Closed" }, sql.SqlQuery<string>("SELECT DisplayValue AS Value FROM SysStates WHERE TableName = {0}", "SqlTest").ToArray());
                Assert.Equal(new[] { "Closed" }, (await sql.SqlQueryAsync<string>("SELECT DisplayValue AS Value FROM SysStates WHERE TableName = {0}", "SqlTest")).ToArray());
            });
        }

        [Fact]
        public void Setting_definitions_and_app_config_values_are_in_force()
        {
            var settings = _app.Resolve<ISettingManager>();
            var definitions = _app.Resolve<ISettingDefinitionManager>();
            // The theme and the two page path keys show values from configuration and constants in
            // force.
            Assert.Equal("red", settings.GetSettingValue("App.UiTheme"));
            Assert.Equal(IwbConsts.LoginHomeImagePath, settings.GetSettingValue("LOGINPAGEPATH"));
            Assert.Equal(IwbConsts.LoginHomeImagePath, settings.GetSettingValue("HOMEPAGEPATH"));
            foreach (var field in typeof(CalrivexSettingNames).GetFields())
            {
                // GetRawConstantValue reads each public constant's string and would throw on a
                // non-constant field, so every public field of the class must be a constant with a
                // definition.
                Assert.NotNull(definitions.GetSettingDefinition((string)field.GetRawConstantValue()));
            }
            Assert.Equal("jpg,png,txt", settings.GetSettingValue(CalrivexSettingNames.UploadFileExt));
            // The default password definition is hidden from clients while the upload extensions
            // are visible to them.
            Assert.IsType<HiddenSettingClientVisibilityProvider>(definitions.GetSettingDefinition(CalrivexSettingNames.UserDefaultPassword).ClientVisibilityProvider);
            Assert.IsType<VisibleSettingClientVisibilityProvider>(definitions.GetSettingDefinition(CalrivexSettingNames.UploadFileExt).ClientVisibilityProvider);
        }
    }
}
