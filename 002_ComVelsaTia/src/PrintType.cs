/*
 * Lists printer kinds, starting at zero, that IPrinterFactory.GetPrinter takes as its argument.
 */
namespace Com.VelsaTia{
    /** 打印机类型 */
    public enum PrintType
    {
        其他打印机 = 0,
        网络打印机, 
        USB打印机, 
        串口打印机,
        蓝牙打印机,
        系统打印机,
        标签打印机
         
    };
}
