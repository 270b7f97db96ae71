/*
 * Groups the integer and string codes for question, answer, camp, play, player, log, setting,
 * user, account, gender, language and function states into small constant classes. Each class is
 * its own code space, so the same number can mean different things in different classes.
 */
namespace WeOnlineApp.Configuration
{
    public class QuestionStateDefinition
    {
        public const int New = 1;
        public const int Answer = 2;
    }

    public class AnswerStateDefinition
    {
        public const int New = 1;
        public const int Answer = 2;
    }

    public class CampStateDefinition
    {
        public const int New = 1;
        public const int Active = 2;
    }

    public class CampPlayStateDefinition
    {
        public const int New = 1;
        public const int Run = 2;
        /// <summary>
        /// Values jump from 2 to 8, so checks should compare against these constants rather than
        /// assume a consecutive range.
        /// </summary>
        public const int OverTime = 8;
        public const int End = 9;
    }

    public class CampPlayerTypeDefinition
    {
        public const int Creator = 1;
        public const int Member = 2;
    }

    public class CampPlayModelDefinition
    {
        public const int Single = 1;
        public const int Team = 2;
    }

    public class CampPlayUserStateDefinition
    {
        public const int New = 1;
        public const int Ready = 2;
        public const int CancelReady = 3;
        public const int Run = 4;
        /// <summary>
        /// 8 and 9 also appear in CampPlayStateDefinition, but 8 means Exit here and OverTime
        /// there. Codes from the two classes must not be compared with each other.
        /// </summary>
        public const int Exit = 8;
        public const int End = 9;
    }

    public class LogCommandDefinition
    {
        /// <summary>
        /// Each value is the display text itself, so editing the wording changes every comparison
        /// made against it.
        /// </summary>
        public const string Start = "开始演练";
        public const string End = "结束演练";
        public const string NextRound = "下一轮次";
        public const string NextNode = "下一节点";
        public const string ConfirmScore = "确认评分";
        public const string SendScore = "发送评分";
        public const string SceneOperation = "角色处置情景";
        public const string SceneOperationCmd = "下达处置情景命令";
        public const string OperationComment = "处置情景评论";
        public const string Warning = "告警信息";
        public const string Chat = "聊天信息";
    }

    public class LogTypeDefinition
    {
        public const int System = 1;
        public const int SceneOperation = 2;
        public const int Warning = 3;
        public const int Comment = 4;
    }

    public class LogStateDefinition
    {
        /// <summary>
        /// Other is 0, the default of an int, so an unset int field already reads as Other.
        /// </summary>
        public const int Other = 0;
        public const int New = 1;
        public const int Submit = 2;
        public const int Send = 3;
        public const int NotSend = 4;
        public const int HasMatch = 5;
    }

    public class SystemSettingTypeDefinition
    {
        /// <summary>
        /// System is 0, so an unset int reads as System.
        /// </summary>
        public const int System = 0;
        public const int Tenant = 1;
        public const int User = 2;
    }

    public class UsersAndRolesTypeDefinition
    {
        /// <summary>
        /// Supper is 0, so an unset int reads as the highest level.
        /// </summary>
        public const int Supper = 0;
        public const int System = 1;
        public const int Advanced = 2;
        public const int Ordinary = 3;
    }

    public class AccountTypeDefinition
    {
        public const int System = 1;
        public const int Student = 2;
    }

    public class GenderTypeDefinition
    {
        public const int Man = 1;
        public const int Women = 2;
    }

    public class MultiLanguagesDefinition
    {
        /// <summary>
        /// These are string flags, matched by their exact characters.
        /// </summary>
        public const string Multi = "Y";
        public const string Single = "N";
    }

    public class FunctionTypeDefinition
    {
        public const int Catalog = 1;//文件夹  
        public const int Menu = 2;//菜单  
        public const int Button = 3;//按钮  
        /// <summary>
        /// 9 sits apart from the 1 to 3 sequence.
        /// </summary>
        public const int NotShow = 9;//不显示 
    }
}
