/*
 * Lists the printer states held by IPrinter's PrintState property.
 */
namespace Com.VelsaTia{

    public enum PrintState
    {
        未连接, 打印异常, 打印正常, 中止打印, 缺纸, 纸将尽, 卡纸, 打印头过热, 上盖打开, 切刀错误, 
    }
}
