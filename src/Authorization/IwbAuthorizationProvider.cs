/*
 * Builds the application's permission tree from stored function records. It loads every
 * non-deleted SysFunction row once and picks the top node by the configured function number, which
 * defaults to "HTSystem". It makes sure a root permission exists, then walks down the rows by
 * matching each row's ParentNo to its parent's FunctionNo. Every permission created stores its
 * function row under the "FUN" property. A node becomes host-only once an ancestor is host-only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Abp.Application.Features;
using Abp.Authorization;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Localization;
using System.Configuration;
using System.Linq;
using WeOnlineApp.BaseInfo;
namespace WeOnlineApp.Authorization
{
    /// <summary>
    /// Application's authorization provider.
    /// Defines permissions for the application.
    /// See <see cref="Permission"/> and <see cref="PermissionDefinitionContext"/> for detailed info.
    /// Only <see cref="Permission"/>s defined here are available in the application.
    /// </summary>
    public class IwbAuthorizationProvider : AuthorizationProvider
    {
        protected readonly IIocManager IocManager;

        public IwbAuthorizationProvider(IIocManager iocManager)
        {
            this.IocManager = iocManager;
        }
        public override void SetPermissions(IPermissionDefinitionContext context)
        {
            // The repository is resolved as disposable, so it is released at the end of the block.
            // The loaded list is reused by the whole recursion, so there is only one query.
            using (var _function = IocManager.ResolveAsDisposable<IRepository<SysFunction>>())
            {
                var list = _function.Object.GetAllList(a => a.IsDeleted == false);
                var topFunNo = ConfigurationManager.AppSettings["SystemFunction.Top.FunctionNo"] ?? "HTSystem";
                var topFun = list.FirstOrDefault(a=>a.FunctionNo == topFunNo);
                // If no row matches the top function number, the root permission is named "Pages"
                // and its "FUN" property holds null.
                var topPer = topFun?.PermissionName ?? "Pages";

                Permission _rootPermission = context.GetPermissionOrNull(topPer);
                if (_rootPermission == null)
                {
                    // The root is created only when the context has no permission with that name
                    // yet. An existing root is reused as it is.
                    _rootPermission = context.CreatePermission(topPer, null, null, Abp.MultiTenancy.MultiTenancySides.Tenant | Abp.MultiTenancy.MultiTenancySides.Host, null,
                        new Dictionary<string, object>() { { "FUN", topFun } });
                }

                SetChildPermissions(_rootPermission, list, topFunNo, Abp.MultiTenancy.MultiTenancySides.Tenant | Abp.MultiTenancy.MultiTenancySides.Host);
            }
        }


        private void SetChildPermissions(Permission permission, IList<SysFunction> list, string parentNo, Abp.MultiTenancy.MultiTenancySides parentMultiTenancySide = Abp.MultiTenancy.MultiTenancySides.Tenant | Abp.MultiTenancy.MultiTenancySides.Host)
        {
            var childList = list.Where(a => a.ParentNo == parentNo).ToList();

            if (childList.Any())
            {
                foreach (SysFunction function in childList)
                {
                    // Any existing child with the same name is removed before it is recreated, so
                    // the parent ends up with only one child for each permission name.
                    permission.RemoveChildPermission(function.PermissionName);
                    // A host-only parent forces host-only. Otherwise, a Script starting with
                    // "host" or "_host" in any case gives Host, and anything else, including a
                    // null Script, gives Host|Tenant. For example, Script "HostMenu" under a
                    // Host|Tenant parent gives Host.
                    var multiTenancySide = parentMultiTenancySide == Abp.MultiTenancy.MultiTenancySides.Host
                        ? Abp.MultiTenancy.MultiTenancySides.Host
                        : function.Script != null && (function.Script.ToLower().StartsWith("host") || function.Script.ToLower().StartsWith("_host"))
                        ? Abp.MultiTenancy.MultiTenancySides.Host
                        : Abp.MultiTenancy.MultiTenancySides.Host | Abp.MultiTenancy.MultiTenancySides.Tenant;

                    // The display-name key is the permission name with its dots removed, looked up
                    // in the "IwbZero" source. For example, "Pages.Users" becomes the key
                    // "PagesUsers".
                    var perNew = permission.CreateChildPermission(function.PermissionName, L(function.PermissionName.Replace(".", "")),
                        multiTenancySides: multiTenancySide, properties: new Dictionary<string, object>() { { "FUN", function } });

                    // The child's side is passed down, so everything under a host-only node stays
                    // host-only.
                    SetChildPermissions(perNew, list, function.FunctionNo, multiTenancySide);
                }
            }
        }
        private static ILocalizableString L(string name)
        {
            return new LocalizableString(name, "IwbZero");
        }
    }
}
