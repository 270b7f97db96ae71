using IwbZero.BaseSysInfo;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.BaseInfo
{
    /// <summary>
    /// 系统_页面状态表
    /// </summary>
    public class SysState : IwbSysState<User>
    {
    }
}
