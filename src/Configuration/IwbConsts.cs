/*
 * Collects application-wide constants: connection name, client name, localization cookie and
 * default language, version, feature switches, tree root markers, API paths and image locations.
 * Most are compile-time constants. SubjectCategoryRootNo and ClientName are static fields set once
 * when the type is first used.
 */
using System;
using System.Configuration;

namespace WeOnlineApp.Configuration
{
    public class IwbConsts
    {
        public const string ConnectionStringName = "Default";
        /// <summary>
        /// Computed once during type initialization; since IsDebug returns false, this is
        /// "WeOnlineApp".
        /// </summary>
        public static string ClientName = IsDebug ? "WeOnlineApp-TEST" : "WeOnlineApp";
        public static bool IsDebug => false;

        public const string LocalizationCookieName = "WeOnlineApp.Localization.CultureName";
        public const string DefaultLanguage = "zh-Hans";
        /// <summary>
        /// Same value as AppVersionHelper.Version, but both are separate literals, so neither
        /// follows the other.
        /// </summary>
        public const string Version = "2.1.0";
        public const bool MultiTenancyEnabled = false;  //Enable multi-tenancy  
        public const bool MultiLanguageEnabled = false;  //Enable multi-languages
        /// <summary>
        /// Read once from app settings; the literal is used only when the key is absent.
        /// </summary>
        public static readonly string SubjectCategoryRootNo = ConfigurationManager.AppSettings["CONST.SubjectCategoryRootNo"] ?? "JY3003000000010"; // 题库根节点
        public const string ChatNo = "WeOnlineAppGroup";
        public const int PrimaryKey = 128;

        public const string OAuthTokenUrl = "/auth/token";
        public const string AuthPropertiesFunName = "FUN";

        //treeView  
        public const string TreeRootParentNo = null;
        public const string TreeRootNo = "0";

        public const int AnswerTakeCount = 5; // 提交后自动获得员工作答记录数

        public const string ServicePrefix = "app";
        /// <summary>
        /// The "app" segment is typed here, so changing ServicePrefix does not update this path.
        /// </summary>
        public const string ApiAppUrl = "/api/services/app/"; // Api请求地址

        public const string ResourceBasePath = "Resources/"; // 资源路径

        public const string LoginHomeImagePath = "/Content/Image/Upload/";
        public const string LoginImageName = "login";
        public const string HomeImageName = "home";

        public const string LoginHomeImageExt = "png";
    }
}
