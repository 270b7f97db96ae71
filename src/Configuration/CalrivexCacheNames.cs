/*
 * Supplies the cache names that can be refreshed and turns them into dropdown items. RefreshList
 * gathers the nine constants plus two permission cache names given as literals. GetCacheList then
 * builds the choices: first an entry for all caches, then one entry per name, with its text looked
 * up through L in the IwbZero source.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Abp.Localization;

namespace WeOnlineApp.Configuration
{
    public class CalrivexCacheNames
    {
        public const string PlayReportInfoCache = "PlayReportInfoCache";
        public const string PlayInfoCache = "PlayInfoCache";
        public const string PlayRunningInfoCache = "PlayRunningInfoCache";
        public const string CampInfoCache = "CampInfoCache";
        public const string SceneInfoCache = "SceneInfoCache";
        public const string PackageInfoCache = "PackageInfoCache";
        public const string UserInfoCache = "UserInfoCache";
        public const string FunctionCache = "FunctionCache";
        public const string NavFunctionCache = "NavFunctionCache";

        /// <summary>
        /// The order here sets the dropdown order. The two permission names have no constant, so
        /// they exist only as these literals.
        /// </summary>
        public static readonly List<string> RefreshList = new List<string>()
        {
            PlayReportInfoCache,
            PlayRunningInfoCache,
            PlayInfoCache,
            CampInfoCache,
            SceneInfoCache,
            PackageInfoCache,
            UserInfoCache,
            NavFunctionCache,
            FunctionCache,
            "CalrivexZeroUserPermissions",
            "CalrivexZeroRolePermissions",
        };
        public static List<SelectListItem> GetCacheList()
        {
            // The empty Value is the "all caches" choice, so the 11 names above give 12 items.
            var list = new List<SelectListItem>() { new SelectListItem { Value = "", Text = L("CacheAll") } };
            foreach (var key in RefreshList)
            {
                // Each cache name doubles as its localization key in the IwbZero source, so a
                // new cache also needs a text entry.
                list.Add(new SelectListItem { Value = key, Text = L(key) });
            }

            return list;
        }

        private static string L(string name)
        {
            return LocalizationHelper.GetSource("IwbZero")
                .GetString(name);
        }

    }
}
