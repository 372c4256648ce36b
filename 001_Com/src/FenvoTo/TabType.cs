/*
 * 未知 has value zero, so it is what default(TabType) yields.
 */
namespace Com.FenvoTo
{
    // 在程序中使用Tab标记打开的窗体
    public enum TabType
    {
        // 默认
        未知,
        菜么么预订
    }
}
