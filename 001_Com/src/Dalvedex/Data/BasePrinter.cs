namespace Com.Dalvedex.Data
{
    /// <summary>
    /// 打印机
    /// </summary>
    public class BasePrinter : Entity
    {
        public string PrinterID { get; set; }

        public string PrinterName { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string ShowPrinterName { get; set; }

        /// <summary>
        /// 打印机类型，PrintType的值：1网络 3串口 5系统 6标签
        /// </summary>
        public int PrinterType { get; set; }

        public string IPAddress { get; set; }

        /// <summary>
        /// 网络端口，0为9100
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 是否针式打印机
        /// </summary>
        public bool IfZhenDa { get; set; }

        /// <summary>
        /// 检测状态，ControlState的值
        /// </summary>
        public int ControlState { get; set; }

        /// <summary>
        /// 串口名
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// 串口波特率
        /// </summary>
        public int BaudRate { get; set; }
    }
}
