/*
 * Declares a controller reporting printer readiness and job status, and a factory supplying
 * printers by PrintType plus a bitmap parser.
 */
namespace Com.VelsaTia {
    
    public interface IPrintController {
        ControlState State { get; }

        DeviceStatus PrinterReady() ;
        /// <summary>
        /// 查询打印状态
        /// </summary>
        /// <returns></returns>
        DeviceStatus CheckPrintJob();
    }
    public interface IPrinterFactory
    {
        IPrinter GetPrinter(PrintType printType);
        IPrintBitmapParser BitmapParser { get; }
    }
}
