/*
 * Lists the control modes an IPrintController reports through its State property.
 */
namespace Com.VelsaTia {
    /// <summary>
    ///  检测状态
    /// </summary>
    public enum ControlState {
        不控制,

        通用,

        新北洋,

        爱印,
        芯烨,
    }
}
