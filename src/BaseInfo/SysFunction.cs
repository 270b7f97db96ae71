using IwbZero.BaseSysInfo;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.BaseInfo
{
    /// <summary>
    /// 系统菜单
    /// </summary>
    public class SysFunction : IwbSysFunction<User>
    {

    }
}
