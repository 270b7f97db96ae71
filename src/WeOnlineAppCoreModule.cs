/*
 * Configures the app's core module on top of IwbZeroModule. PreInitialize sets auditing, swaps in
 * the app's own entity types and turns multi-tenancy off. It also registers authorization,
 * notification and setting providers plus two singletons. Initialize registers this assembly's
 * classes by convention. PostInitialize then resolves the message client singleton and announces
 * it. That order matters, because the client must be registered before it is resolved.
 */
using Abp.AutoMapper;
using Abp.Dependency;
using Abp.EntityFramework.Repositories;
using Abp.Modules;
using IwbZero;
using IwbZero.Zero.Configuration;
using System.Reflection;
using WeOnlineApp.Authorization;
using WeOnlineApp.Authorization.Roles;
using WeOnlineApp.Authorization.Users;
using WeOnlineApp.BaseInfo;
using WeOnlineApp.Configuration.Cache;
using WeOnlineApp.MqttClient;
using WeOnlineApp.MultiTenancy;

namespace WeOnlineApp
{
    /// <summary>
    /// DependsOn makes ABP initialize IwbZeroModule first, so the Zero configuration used in
    /// PreInitialize exists.
    /// </summary>
    [DependsOn(typeof(IwbZeroModule))]
    public class WeOnlineAppCoreModule : AbpModule
    {
        public override void PreInitialize()
        {
            //开启审计功能，即匿名用户也开启
            Configuration.Auditing.IsEnabledForAnonymousUsers = true;

            //设置后台加载缓存
            CacheMangerEx.HasLoadPackageCache = true;

            //使用自定义实体类
            Configuration.Modules.Zero().EntityTypes.Tenant = typeof(Tenant);
            Configuration.Modules.Zero().EntityTypes.Role = typeof(Role);
            Configuration.Modules.Zero().EntityTypes.User = typeof(User);
            // Function, State, AttachFile and Help are IwbZero entity slots, filled here with this
            // app's Sys types.
            Configuration.Modules.Zero().EntityTypes.Function = typeof(SysFunction);
            Configuration.Modules.Zero().EntityTypes.State = typeof(SysState);
            Configuration.Modules.Zero().EntityTypes.AttachFile = typeof(SysAttachFile);
            Configuration.Modules.Zero().EntityTypes.Help = typeof(SysHelp);

            //禁用多租户功能
            Configuration.MultiTenancy.IsEnabled = false;
            Configuration.MultiTenancy.TenantIdResolveKey = "IwbZero.TenantId";
            Configuration.MultiTenancy.IgnoreFeatureCheckForHostUsers = true;

            //角色配置
            AppRoleConfig.Configure(Configuration.Modules.Zero().RoleManagement);

            //权限设置
            Configuration.Authorization.Providers.Add<IwbAuthorizationProvider>();

            //通知设置
            Configuration.Notifications.Providers.Add<WeOnlineApp.Configuration.IwbNotificationProvider>();
            //客户端设置
            Configuration.Settings.Providers.Add<WeOnlineApp.Configuration.IwbSettingProvider>();

            //仓储依赖注入

            IocManager.Register<IRepositoryWithDbContext>(DependencyLifeStyle.Singleton);
            // The client is registered as a singleton, so PostInitialize and every other consumer
            // share one client and its ClientId.
            IocManager.Register<WeOnlineAppMsgClientManager>(DependencyLifeStyle.Singleton);

        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(Assembly.GetExecutingAssembly());
        }
        public override void PostInitialize()
        {
            MsgClientRegister();
        }

        private void MsgClientRegister()
        {
            var client = IocManager.Resolve<WeOnlineAppMsgClientManager>();

            // Both messages carry the same text built from ClientId; the first goes to
            // IwbConsts.ClientName and the second to "WeEngine".
            client.SendMessage(WeOnlineApp.Configuration.IwbConsts.ClientName, "客户端" + client.ClientId + "已注册");
            //通过服务端广播客户端状态
            client.SendMessage("WeEngine", "客户端" + client.ClientId + "已注册");
        }

    }
}
