/*
 * Selects which counter GetGuidFromFile reads; the values 0, 1 and 2 are fixed.
 */
namespace WeOnlineApp.BaseInfo
{
    public enum AppGuidType
    {
        UserNo =0,

        Guest =1,

        /// <summary>
        /// 数据交换序号
        /// </summary>
        DataLib = 2,
    }
}
