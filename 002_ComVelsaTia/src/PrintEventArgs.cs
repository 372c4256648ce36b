/*
 * Carries the printers' status text in a change event; PrinterStatus is the record for one
 * printer, with its ID, a normal flag and state text.
 */
using System;

namespace Com.VelsaTia
{
    /// <summary>
    /// 打印机状态改变事件参数，Status为所有打印机状态的Json
    /// </summary>
    public class PrintEventArgs : EventArgs
    {
        public PrintEventArgs(string status)
        {
            Status = status;
        }

        public string Status { get; private set; }
    }

    /// <summary>
    /// 打印机状态
    /// </summary>
    public class PrinterStatus
    {
        public string PrinterID { get; set; }

        public bool IsNormal { get; set; }

        public string State { get; set; }
    }
}
