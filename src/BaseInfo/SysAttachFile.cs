using IwbZero.BaseSysInfo;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.BaseInfo
{
    /// <summary>
    /// 系统_附件表
    /// </summary>
    public class SysAttachFile : IwbSysAttachFile<User>
    {
    }
}
