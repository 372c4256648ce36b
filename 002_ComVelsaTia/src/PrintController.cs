/*
 * Abstract base for printer controllers that each wrap one BasePrinterClass object. Subclasses
 * supply the readiness check, the print-job check and the device-status read. The shared
 * SendCommand overloads route strings or byte arrays out through the printer's Send, and Reset
 * sends a fixed two-char sequence through that same path. State only exposes the protected state
 * field.
 */
using Com.VelsaTia.Printst;

namespace Com.VelsaTia
{
    /// <summary>
    /// 打印机控制器,控制打印机执行特定的命令
    /// </summary>
    public abstract partial class PrintController : IPrintController
    {

        protected BasePrinterClass printer;

        /// <summary>
        /// 控制状态
        /// </summary>
        public ControlState State
        {
            get
            {
                return state;
            }
        }

        /// <summary>
        /// Starts as 不控制 and stays so until a subclass assigns it, since State has no setter.
        /// </summary>
        protected ControlState state = ControlState.不控制;

        public PrintController(BasePrinterClass printer)
        {
            this.printer = printer;
        }

        /// <summary>
        /// 打印前的检查工作(每次只检查一次)
        /// 如钱箱是否打开,打印机状态是否正常等
        /// </summary>
        /// <returns></returns>
        public abstract DeviceStatus PrinterReady();

        /// <summary>
        /// 假打印时的检查项目
        /// </summary>
        /// <returns></returns>
        public abstract DeviceStatus CheckPrintJob();

        /// <summary>
        /// 读取设备状态
        /// </summary>
        /// <returns></returns>
        public abstract DeviceStatus ReadDeviceStatus();

        /// <summary>
        /// 发送打印命令
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        protected int SendCommand(string cmd)
        {
            // A null printer gives -1 rather than an exception; otherwise the caller gets whatever
            // Send returns.
            if (object.Equals(null, printer)) return -1;
            return printer.Send(cmd);
        }

        /// <summary>
        /// 发字节数组打印
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        protected int SendCommand(byte[] bytes)
        {
            string str = "";
            foreach (var b in bytes)
            {
                // Each byte becomes the char with the same code (0–255), so the string keeps one
                // char per byte. An empty array sends an empty string.
                str += (char)b;
            }
            return SendCommand(str);
        }

        /// <summary>
        /// 恢复打印机设定值
        /// </summary>
        public virtual void Reset()
        {
            string cmd = "" + (char)0x1b + '@';
            SendCommand(cmd);
        }
    }
}
