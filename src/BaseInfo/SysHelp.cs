using IwbZero.BaseSysInfo;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.BaseInfo
{
    /// <summary>
    /// 系统_帮助表
    /// </summary>
    public class SysHelp : IwbSysHelp<User>
    {
    }
}
