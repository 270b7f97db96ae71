// Stand-in for the IwbZero framework module that WeOnlineAppCoreModule depends on: it holds the
// Zero configuration, the "IwbZero" text source, the framework's settings and its services.
using Abp.Configuration;
using Abp.Dependency;
using Abp.Localization.Dictionaries;
using Abp.Localization.Dictionaries.Xml;
using Abp.Modules;
using System.Collections.Generic;
using IwbZero.Zero.Configuration;

namespace IwbZero
{
    public static class IwbZeroConsts
    {
        public const string LocalizationSourceName = "IwbZero";
        public const string IsEmailConfirmationRequiredForLogin = "Abp.Zero.UserManagement.IsEmailConfirmationRequiredForLogin";
    }

    public class IwbZeroSettingProvider : SettingProvider
    {
        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context)
        {
            return new[]
            {
                new SettingDefinition(IwbZeroConsts.IsEmailConfirmationRequiredForLogin, "false", scopes: SettingScopes.All)
            };
        }
    }

    public class IwbZeroModule : AbpModule
    {
        public override void PreInitialize()
        {
            IocManager.Register<IRoleManagementConfig, RoleManagementConfig>();
            IocManager.Register<IUserManagementConfig, UserManagementConfig>();
            IocManager.Register<IwbZeroConfig>();
            IocManager.Register<ISettingStore, IwbZero.Configuration.IwbConfigSettingStore>();
            Configuration.Settings.Providers.Add<IwbZeroSettingProvider>();
            Configuration.Localization.Sources.Add(new DictionaryBasedLocalizationSource(IwbZeroConsts.LocalizationSourceName,
                new XmlEmbeddedFileLocalizationDictionaryProvider(typeof(IwbZeroModule).Assembly, "IwbZero.Localization")));
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(IwbZeroModule).Assembly);
        }
    }
}
