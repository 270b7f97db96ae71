/*
 * Lists setting names as constants. IwbSettingProvider reads every field here by reflection and
 * registers each value as a setting, so adding a constant creates a new setting. That setting has
 * a null default and is visible to clients, except the default password.
 */
namespace WeOnlineApp.Configuration
{
    public class CalrivexSettingNames
    {
        public const string RecordIdPrefix = "SystemRecordIdPrefix"; // 记录Id前缀
        public const string WeDataCenterIp = "WEDATACENTERIP"; // 数据中心IP
        public const string WeEngineIp = "WEENGINEIP"; // 引擎IP
        public const string SiGongWuLiTag = "SIGONGWULITAG"; // 四攻五力标签
        public const string ReportTagLevel = "REPORTTAGLEVEL"; // 报告统计级别
        public const string ReportName = "REPORTNAME"; // 报告名称来源
        public const string ReportCompany = "REPORTCOMPANY"; // 报告公司
        public const string EvalCheckRole = "EVALCHECKROLE"; // 总评教官角色
        /// <summary>
        /// This value is also defined explicitly in IwbSettingProvider, so that definition, with
        /// default "red", is kept and the reflected copy is skipped.
        /// </summary>
        public const string UiTheme = "App.UiTheme"; // 主题
        /// <summary>
        /// Also defined explicitly in IwbSettingProvider, so the image path default given there
        /// applies.
        /// </summary>
        public const string LoginPagePath = "LOGINPAGEPATH"; // 系统登录页面
        public const string HomePagePath = "HOMEPAGEPATH"; // 系统首页
        public const string AdminSystemName = "SYSTEMNAME"; //SYSTEMNAME 后台系统名字
        public const string AdminSystemVersion = "SYSTEMVERSION"; //SYSTEMVERSION 系统版本号
        public const string DownloadPath = "SYSTEMDOWNLOADPATH"; // 系统程序下载地址
        public const string UploadFileExt = "SYSTEMUPLOADFILEEXT"; // 系统允许上传文件格式
        public const string UploadFileMaxSize = "SYSTEMUPLOADFILEMAXSIZE"; // 系统允许上传文件最大KB
        /// <summary>
        /// IwbSettingProvider hides this setting from clients by matching this field's name.
        /// </summary>
        public const string UserDefaultPassword = "SYSTEMUSERPASSWORD"; // 系统默认密码
        public const string HtmlPagesFooter = "HTMLPAGEFOOTER"; // 系统后台显示版权信息
        public const string MultiLanguages = "MULTILANGUAGES"; // 系统多语言支持
        public const string ReceiveNotifications = "RECEIVENOTIFICATIONS";
    }
}
