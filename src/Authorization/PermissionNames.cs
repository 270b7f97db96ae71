/*
 * Defines the permission name tree as dot-separated string constants. Each name is its parent's
 * name plus one more segment, so "Pages" is the root, the second level holds modules such as
 * TrainMg, BasicMg and SystemMg, the third holds pages, and the fourth holds actions on a page.
 * Each field name is the same segments joined without dots, so a value can be found from its field
 * name. Because these are consts, each value is compiled into every assembly that references it,
 * and changing a value means rebuilding those assemblies. A new name should keep the prefix of an
 * existing parent.
 */
namespace WeOnlineApp.Authorization
{
    public static class PermissionNames
    {
        #region Permission

        /// <summary>
        /// Root segment; every other constant below begins with "Pages.".
        /// </summary>
        public const string Pages = "Pages";

        public const string PagesTrainMg = "Pages.TrainMg";
        /// <summary>
        /// A page under TrainMg that has the usual Query, Create, Update and Delete actions plus
        /// four more: Attach, Tag, DetailMg and ChangeState.
        /// </summary>
        public const string PagesTrainMgCampMg = "Pages.TrainMg.CampMg";
        public const string PagesTrainMgCampMgQuery = "Pages.TrainMg.CampMg.Query";
        public const string PagesTrainMgCampMgCreate = "Pages.TrainMg.CampMg.Create";
        public const string PagesTrainMgCampMgUpdate = "Pages.TrainMg.CampMg.Update";
        public const string PagesTrainMgCampMgDelete = "Pages.TrainMg.CampMg.Delete";
        public const string PagesTrainMgCampMgAttach = "Pages.TrainMg.CampMg.Attach";
        public const string PagesTrainMgCampMgTag = "Pages.TrainMg.CampMg.Tag";
        public const string PagesTrainMgCampMgDetailMg = "Pages.TrainMg.CampMg.DetailMg";
        public const string PagesTrainMgCampMgChangeState = "Pages.TrainMg.CampMg.ChangeState";

        /// <summary>
        /// BasicMg holds one page, SubjectCategoryMg, with the four standard actions.
        /// </summary>
        public const string PagesBasicMg = "Pages.BasicMg";
        public const string PagesBasicMgSubjectCategoryMg = "Pages.BasicMg.SubjectCategoryMg";
        public const string PagesBasicMgSubjectCategoryMgQuery = "Pages.BasicMg.SubjectCategoryMg.Query";
        public const string PagesBasicMgSubjectCategoryMgCreate = "Pages.BasicMg.SubjectCategoryMg.Create";
        public const string PagesBasicMgSubjectCategoryMgUpdate = "Pages.BasicMg.SubjectCategoryMg.Update";
        public const string PagesBasicMgSubjectCategoryMgDelete = "Pages.BasicMg.SubjectCategoryMg.Delete";

        /// <summary>
        /// SystemMg groups eight pages and has no action leaves of its own.
        /// </summary>
        public const string PagesSystemMg = "Pages.SystemMg";

        /// <summary>
        /// TenantMg follows the common pattern of Query, Create, Update and Delete leaves.
        /// </summary>
        public const string PagesSystemMgTenantMg = "Pages.SystemMg.TenantMg";
        public const string PagesSystemMgTenantMgQuery = "Pages.SystemMg.TenantMg.Query";
        public const string PagesSystemMgTenantMgCreate = "Pages.SystemMg.TenantMg.Create";
        public const string PagesSystemMgTenantMgUpdate = "Pages.SystemMg.TenantMg.Update";
        public const string PagesSystemMgTenantMgDelete = "Pages.SystemMg.TenantMg.Delete";

        public const string PagesSystemMgRoleMg = "Pages.SystemMg.RoleMg";
        public const string PagesSystemMgRoleMgQuery = "Pages.SystemMg.RoleMg.Query";
        public const string PagesSystemMgRoleMgCreate = "Pages.SystemMg.RoleMg.Create";
        public const string PagesSystemMgRoleMgUpdate = "Pages.SystemMg.RoleMg.Update";
        public const string PagesSystemMgRoleMgDelete = "Pages.SystemMg.RoleMg.Delete";
        /// <summary>
        /// Auth is an extra action that only RoleMg and UserMg have.
        /// </summary>
        public const string PagesSystemMgRoleMgAuth = "Pages.SystemMg.RoleMg.Auth";

        public const string PagesSystemMgUserMg = "Pages.SystemMg.UserMg";
        public const string PagesSystemMgUserMgQuery = "Pages.SystemMg.UserMg.Query";
        public const string PagesSystemMgUserMgCreate = "Pages.SystemMg.UserMg.Create";
        public const string PagesSystemMgUserMgUpdate = "Pages.SystemMg.UserMg.Update";
        public const string PagesSystemMgUserMgDelete = "Pages.SystemMg.UserMg.Delete";
        public const string PagesSystemMgUserMgAuth = "Pages.SystemMg.UserMg.Auth";
        /// <summary>
        /// ResetPassword and ResetLock exist only under UserMg.
        /// </summary>
        public const string PagesSystemMgUserMgResetPassword = "Pages.SystemMg.UserMg.ResetPassword";
        public const string PagesSystemMgUserMgResetLock = "Pages.SystemMg.UserMg.ResetLock";

        /// <summary>
        /// StateMg follows the same four-action pattern.
        /// </summary>
        public const string PagesSystemMgStateMg = "Pages.SystemMg.StateMg";
        public const string PagesSystemMgStateMgQuery = "Pages.SystemMg.StateMg.Query";
        public const string PagesSystemMgStateMgCreate = "Pages.SystemMg.StateMg.Create";
        public const string PagesSystemMgStateMgUpdate = "Pages.SystemMg.StateMg.Update";
        public const string PagesSystemMgStateMgDelete = "Pages.SystemMg.StateMg.Delete";

        public const string PagesSystemMgSettingMg = "Pages.SystemMg.SettingMg";
        /// <summary>
        /// SettingMg has only Query and Update, with no Create or Delete.
        /// </summary>
        public const string PagesSystemMgSettingMgQuery = "Pages.SystemMg.SettingMg.Query";
        public const string PagesSystemMgSettingMgUpdate = "Pages.SystemMg.SettingMg.Update";

        public const string PagesSystemMgHelpMg = "Pages.SystemMg.HelpMg";
        public const string PagesSystemMgHelpMgQuery = "Pages.SystemMg.HelpMg.Query";
        public const string PagesSystemMgHelpMgCreate = "Pages.SystemMg.HelpMg.Create";
        public const string PagesSystemMgHelpMgUpdate = "Pages.SystemMg.HelpMg.Update";
        public const string PagesSystemMgHelpMgDelete = "Pages.SystemMg.HelpMg.Delete";

        public const string PagesSystemMgFunctionMg = "Pages.SystemMg.FunctionMg";
        public const string PagesSystemMgFunctionMgQuery = "Pages.SystemMg.FunctionMg.Query";
        public const string PagesSystemMgFunctionMgCreate = "Pages.SystemMg.FunctionMg.Create";
        public const string PagesSystemMgFunctionMgUpdate = "Pages.SystemMg.FunctionMg.Update";
        public const string PagesSystemMgFunctionMgDelete = "Pages.SystemMg.FunctionMg.Delete";
        /// <summary>
        /// MoveUp, MoveDown and Refresh extend FunctionMg beyond the four standard actions.
        /// </summary>
        public const string PagesSystemMgFunctionMgMoveUp = "Pages.SystemMg.FunctionMg.MoveUp";
        public const string PagesSystemMgFunctionMgMoveDown = "Pages.SystemMg.FunctionMg.MoveDown";
        public const string PagesSystemMgFunctionMgRefresh = "Pages.SystemMg.FunctionMg.Refresh";

        public const string PagesSystemMgLogMg = "Pages.SystemMg.LogMg";
        /// <summary>
        /// LogMg offers Query alone, with no actions that change data.
        /// </summary>
        public const string PagesSystemMgLogMgQuery = "Pages.SystemMg.LogMg.Query";

        /// <summary>
        /// A second-level entry with no children, sitting directly under the root.
        /// </summary>
        public const string PagesUserHelpInfo = "Pages.UserHelpInfo";


        /// <summary>
        /// UserSysSetting's children are named actions such as LoginImage and RefreshLang, not the
        /// Query/Create/Update/Delete pattern used elsewhere.
        /// </summary>
        public const string PagesUserSysSetting = "Pages.UserSysSetting";
        public const string PagesUserSysSettingLoginImage = "Pages.UserSysSetting.LoginImage";
        public const string PagesUserSysSettingHomeImage = "Pages.UserSysSetting.HomeImage";
        public const string PagesUserSysSettingRefreshCache = "Pages.UserSysSetting.RefreshCache";
        public const string PagesUserSysSettingRefreshLang = "Pages.UserSysSetting.RefreshLang";

        #endregion

    }
}
