/*
 * Declares every application setting for ABP. Four definitions with fixed defaults come first.
 * Then each field of CalrivexSettingNames is read by reflection, and its constant value becomes a
 * setting name. A reflected name already present is skipped, so the explicit defaults win, and all
 * settings apply to every scope.
 */
using System.Collections.Generic;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Localization;
using System.Reflection;

namespace WeOnlineApp.Configuration
{
    public class IwbSettingProvider : SettingProvider
    {
        protected readonly IIocManager IocManager;

        public IwbSettingProvider(IIocManager iocManager)
        {
            IocManager = iocManager;
        }

        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context)
        {
            // These come before the reflection loop so their defaults survive when a reflected
            // field has the same name.
            var results = new List<SettingDefinition>
            {
                new SettingDefinition("Abp.Localization.DefaultLanguageName", IwbConsts.DefaultLanguage, scopes: SettingScopes.All, isVisibleToClients: true),
                new SettingDefinition("App.UiTheme", "red", scopes: SettingScopes.All, isVisibleToClients: true),
                new SettingDefinition("LOGINPAGEPATH", IwbConsts.LoginHomeImagePath, scopes: SettingScopes.All, isVisibleToClients: true), // 系统登录页面
                new SettingDefinition("HOMEPAGEPATH", IwbConsts.LoginHomeImagePath, scopes: SettingScopes.All, isVisibleToClients: true) // 系统首页
            };
            // GetRawConstantValue only works on constant fields, so every field in
            // CalrivexSettingNames must stay const.
            var fields = typeof(CalrivexSettingNames).GetFields();
            foreach (var item in fields)
            {
                // Settings found by reflection have no default value, so reads return null until a
                // value is stored. The default user password stays on the server.
                var definition = new SettingDefinition(item.GetRawConstantValue().ToString(), null, scopes: SettingScopes.All, isVisibleToClients: item.Name != nameof(CalrivexSettingNames.UserDefaultPassword));
                // With 20 constants, 3 of which (App.UiTheme, LOGINPAGEPATH, HOMEPAGEPATH) are
                // already listed, the result holds 4 + 17 = 21 definitions.
                if (!results.Exists(r => r.Name == definition.Name))
                {
                    results.Add(definition);
                }
            }
            return results;
        }
    }
}
