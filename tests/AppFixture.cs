/*
 * Builds one shared environment for every class in the "App" collection: a fresh temp folder
 * holding the platform's package, run and client files, a PlatformServer serving that folder, a
 * HubWatcher on the SignalR pipeline, and the host module booted through ABP over a database file
 * in the same folder. Test parallelization is off for the assembly, so the classes take turns on
 * this single instance. The watcher and the connection string are set before Initialize because
 * the module is only started there.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Uow;
using WeOnlineApp.Host;
using WePlatform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeOnlineApp.Tests
{
    /// <summary>
    /// The program as its start module runs it, over a database of its own, with the WePlatform
    /// stand-in on the port that App.config names and the local mosquitto as the broker.
    /// </summary>
    public class AppFixture : IDisposable
    {
        /// <summary>
        /// CacheTests builds its data-centre URL from this same constant, so the two must agree.
        /// </summary>
        public const int PlatformPort = 5181;

        public AppFixture()
        {
            // A new GUID-named folder per fixture keeps the database and platform files apart from
            // those of any earlier run.
            Folder = Path.Combine(Path.GetTempPath(), "weonline-tests-" + Guid.NewGuid().ToString("N"));
            DataPath = Path.Combine(Folder, "platform");
            Directory.CreateDirectory(Path.Combine(DataPath, "packages"));
            Directory.CreateDirectory(Path.Combine(DataPath, "runs"));
            File.WriteAllText(Path.Combine(DataPath, "clients.json"),
                "[{\"AppId\":\"WeOnlineApp\",\"Name\":\"tests\",\"SecretKey\":\"tests\",\"ServerIp\":\"127.0.0.1\",\"ServerPort\":1883}]");
            Platform = new PlatformServer(PlatformPort, DataPath);
            Platform.Start();
            // Added before the module starts, so hub calls made during start-up are recorded too.
            Microsoft.AspNet.SignalR.GlobalHost.HubPipeline.AddModule(new HubWatcher());
            WeOnlineAppHostModule.ConnectionString = "Data Source=" + Path.Combine(Folder, "app.db");
            Bootstrapper = AbpBootstrapper.Create<WeOnlineAppHostModule>();
            Bootstrapper.Initialize();
        }

        public string Folder { get; }
        public string DataPath { get; }
        public PlatformServer Platform { get; }
        public AbpBootstrapper Bootstrapper { get; }

        public T Resolve<T>() => Bootstrapper.IocManager.Resolve<T>();

        /// <summary>
        /// The action runs inside a unit of work that is completed before the result returns, so
        /// its changes are saved; if the action throws, CompleteAsync is skipped and the unit of
        /// work is disposed uncompleted.
        /// </summary>
        public async Task<T> InUow<T>(Func<Task<T>> action)
        {
            using (var uow = Resolve<IUnitOfWorkManager>().Begin())
            {
                var result = await action();
                await uow.CompleteAsync();
                return result;
            }
        }

        /// <summary>
        /// Returns a dummy 0 so the generic overload can be reused.
        /// </summary>
        public Task InUow(Func<Task> action) => InUow(async () => { await action(); return 0; });

        public void Dispose()
        {
            // The application is shut down first, then the platform server.
            Bootstrapper.Dispose();
            Platform.Dispose();
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
