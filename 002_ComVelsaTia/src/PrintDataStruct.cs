/*
 * Describes one queued print job: the target printer, the markup content, its state, when it was
 * queued, and retry bookkeeping. Identity rests on UID alone, so two instances with the same UID
 * are equal and hash alike in sets and dictionaries whatever their content or state.
 */
using System;

namespace Com.VelsaTia
{
    /// <summary>
    /// 一次打印任务，UID相同即为同一任务
    /// </summary>
    public class PrintDataStruct
    {
        /// <summary>
        /// Generates a new UID of 32 hex digits without dashes.
        /// </summary>
        public PrintDataStruct(string printerID, string content, PrintState state)
            : this(Guid.NewGuid().ToString("N"), printerID, content, state)
        {
        }

        public PrintDataStruct(string uid, string printerID, string content, PrintState state)
        {
            UID = uid;
            PrinterID = printerID;
            PrintContent = content;
            State = state;
            // Both constructors stamp AddTime with the local time at construction.
            AddTime = DateTime.Now;
        }

        public string UID { get; private set; }

        public string PrinterID { get; set; }

        public string PrintContent { get; set; }

        public PrintState State { get; set; }

        /// <summary>
        /// 加入队列的时间
        /// </summary>
        public DateTime AddTime { get; set; }

        /// <summary>
        /// 是否补打
        /// </summary>
        public bool IsBuDa { get; set; }

        /// <summary>
        /// 是否打开钱箱
        /// </summary>
        public bool IsQianXiang
        {
            // Finds the cash drawer tag anywhere in the content, ignoring case; null content
            // counts as no drawer.
            get { return PrintContent != null && PrintContent.IndexOf("[openqianxiang]", StringComparison.OrdinalIgnoreCase) >= 0; }
        }

        public bool IsPrintError { get; set; }

        public DateTime LatestPrintTime { get; set; }

        public int PrintCount { get; set; }

        public override bool Equals(object obj)
        {
            PrintDataStruct other = obj as PrintDataStruct;
            return other != null && other.UID == UID;
        }

        public override int GetHashCode()
        {
            // A null UID hashes to 0, which agrees with Equals treating two null UIDs as equal.
            return UID == null ? 0 : UID.GetHashCode();
        }
    }
}
