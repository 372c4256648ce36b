/*
 * Keeps one FIFO queue of print jobs per printer key and drains it on thread-pool threads, sending
 * each job's content line by line to the printer through an analyzer. AddQueue enqueues a job and
 * schedules BeginPrint, which lets only one drain loop run per instance by using the isPrinting
 * flag guarded by a lock on the queue. Each dequeued job is first checked against the clear times
 * recorded by AddClearQueue. It is then printed by PrintIt under a per-printer lock, and label
 * printers share one lock across all instances. A failed job is dropped if IsQianXiang or IsBuDa
 * is set; otherwise it is marked as an error and requeued, unless Printer.JudgeAddBeiDa returns
 * true.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Com.FenvoTo;
using Com.Dalvedex.Data;

namespace Com.VelsaTia
{
    /// <summary>
    /// 打印线程,每个打印机一个打印队列。
    /// 1、从队列中取打印数据并打印。
    /// 2、如果打印错误则标记错误并将数据重新加入队列(补打、签箱数据除外)。
    /// 3、一次只有一个线程处理同一个队列。
    /// </summary>
    public class PrintThread
    {
        protected int dataNum;

        protected int lastPrintDataNum;

        /// <summary>
        /// 打印机key :IP
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Shared by producers and the drain loop; locking on this queue also guards isPrinting and
        /// ClearQueueList.
        /// </summary>
        private ConcurrentQueue<PrintDataStruct> printQueue = new ConcurrentQueue<PrintDataStruct>();

        // 线程本身是否正在打印
        private bool isPrinting = false;

        public bool IsPrinting
        {
            get { return isPrinting; }
        }

        /// <summary>
        /// Per printer ID, the time of the latest clear request. It is created lazily, and while it
        /// is null CanClear never drops anything.
        /// </summary>
        protected SortedList<string, DateTime> ClearQueueList;

        //次数
        protected DateTime recordNumTime = DateTime.Now;

        public PrintThread(string printerkey)
        {
            this.Key = printerkey;
        }
        /// <summary>
        /// 用与得到打印机的key,底层打印机中用到
        /// </summary>
        /// <param name="printerID"></param>
        /// <returns></returns>
        public static string GetPrinterKey(string printerID)
        {
            // Printers whose PrinterType is 1 and that have a non-blank IP address are keyed by
            // the trimmed IP. Unknown printers and all other printers keep their ID as the key.
            BasePrinter bp = Printer.GetPrinterData(printerID);
            if (Object.Equals(null, bp)) return printerID;
            if (bp.PrinterType == 1 && !string.IsNullOrWhiteSpace(bp.IPAddress)) return bp.IPAddress.Trim();
            return printerID;
        }

        /// <summary>
        /// 将PrintConentStruct加入打印队列
        /// </summary>
        /// <param name="data">打印数据</param>
        public void AddQueue(PrintDataStruct data)
        {
            // Jobs with null, empty or whitespace-only content are ignored before any locking.
            if (string.IsNullOrWhiteSpace(data.PrintContent)) return;
            // The lock makes the Contains check and the Enqueue one step, so two concurrent 补打
            // additions of an equal job cannot both get in. Equality is whatever PrintDataStruct's
            // Equals defines.
            lock (printQueue)
            {
                //如果是补打 且 队列有所添加的打印数据。 则不添加到队列
                if (data.IsBuDa && printQueue.Contains(data)) return;
                //添加队列
                printQueue.Enqueue(data);
            }
            try
            {
                // A work item is queued for every addition. BeginPrint returns at once while a
                // loop is already running, so the extra items do nothing.
                ThreadPool.QueueUserWorkItem(new WaitCallback(o => BeginPrint()));
            }
            catch (Exception ex)
            {
                Log.WriteLog("PrintThread AddQueue():\r\n" + ex.ToString());
            }
        }

        public PrintState state { get; set; }

        /// <summary>
        /// 取单个打印机的同步对象，用于区分单个打印机，不至于统一打印机打印混乱
        /// </summary>
        /// <param name="ptinterID"></param>
        /// <returns></returns>
        protected object getLockObj(string ptinterID)
        {
            // Label printers lock on the shared static object, which serialises them across every
            // PrintThread. Unknown printers and other types lock on this instance only.
            IPrinter ip = Printer.GetPrinter(ptinterID);
            if (Object.Equals(null, ip)) return this;
            else if (ip.GetPrinterType() == PrintType.标签打印机) return labelPrinterLockObj;
            return this;
        }

        //用户的清除队列动作,记录清除时间
        public bool AddClearQueue(string printerID)
        {
            try
            {
                lock (printQueue)
                {
                    if (Object.Equals(ClearQueueList, null)) ClearQueueList = new SortedList<string, DateTime>();
                    // A second clear for the same printer overwrites the earlier time, so only the
                    // latest clear counts.
                    ClearQueueList[printerID] = DateTime.Now;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        //判断在清除动作执行后加入队列的非即时打印的打印动作,需要做清除处理吗
        protected bool CanClear(PrintDataStruct data)
        {
            // A job is dropped only if its printer has a recorded clear and its AddTime is
            // strictly earlier. A job added five seconds before the clear is skipped, while one
            // added a second after it still prints.
            if (Object.Equals(ClearQueueList, null) || Object.Equals(data, null)) return false;
            //如果此项已加入打印机清理队列并且其时间小于清理动作的时间则清理,否则应此动作添加时间后于清除动作发生不能清除
            lock (printQueue)
                return ClearQueueList.ContainsKey(data.PrinterID) && (data.AddTime.CompareTo(ClearQueueList[data.PrinterID]) < 0);
        }

        // 线程代码部分
        public void BeginPrint()
        {
            lock (printQueue)
            {// 正在打印则直接返回
                // The check and set happen together under the lock, so at most one caller gets
                // past here until the flag is cleared.
                if (isPrinting) return;
                isPrinting = true;
            }

            try
            {
                while (!printQueue.IsEmpty)
                {
                    // When printing is stopped globally the loop exits, and jobs still queued stay
                    // in the queue.
                    if (!Printer.isRunning)
                    {
                        break;
                    }
                    PrintDataStruct data;
                    bool res = printQueue.TryDequeue(out data);

                    if (res)
                    {
                        if (CanClear(data))
                        {
                            continue;
                        }
                        lock (getLockObj(data.PrinterID))
                        {
                            if (!PrintIt(data))
                            {
                                // These jobs are not retried; a failure simply discards them.
                                if (data.IsQianXiang || data.IsBuDa)
                                {
                                    continue;
                                }
                                if (!Printer.JudgeAddBeiDa(data))
                                {
                                    // 打印失败,标记错误后重新加入打印队列
                                    data.IsPrintError = true;
                                    // The failed job goes to the back of the queue, so jobs queued
                                    // behind it are tried before it retries. While
                                    // Printer.isRunning is false it is discarded instead.
                                    data.LatestPrintTime = DateTime.Now;
                                    if (Printer.isRunning)
                                    {
                                        printQueue.Enqueue(data);
                                    }
                                }
                            }
                        }
                    }
                    try
                    {
                        // Pauses 100 ms after every job, including failed ones, which also paces
                        // the retries of a job that keeps failing.
                        Thread.Sleep(100);
                    }
                    catch
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            finally
            {
                // The flag is cleared before the recheck below so that the recursive call can take
                // it again.
                isPrinting = false;
                // A job added after the loop's last check gets a loop of its own.
                if (!printQueue.IsEmpty && Printer.isRunning)
                    BeginPrint();
            }
        }

        protected bool PrintIt(PrintDataStruct data)
        {
            string count1;
            count1 = data.PrintContent;
            if (count1 == null)
            {
                // Null content counts as printed, so the caller neither retries nor requeues it.
                return true;
            }
            var printerInfo1 = Printer.GetPrinterData(data.PrinterID);
            // Missing printer data or a missing printer object reports failure, which lets
            // BeginPrint retry the job later.
            if (Object.Equals(null, printerInfo1)) return false;
            IPrinter ip = Printer.GetPrinter(data.PrinterID);
            if (Object.Equals(null, ip))
            {
                return false;
            }
            //使用打印控制的打印机,打印前后检查打印机状态
            bool check = false;
            // Status checks before and after the job run only for printers under print control,
            // and only when the content contains a page cut.
            if (Printer.UsePrintController(data.PrinterID) && count1.Contains("[cutpage]"))
            {
                check = true;
            }

            // If opening or starting fails, the try below is never entered, so EndPrint is not
            // called; Close still releases a printer that opened.
            if (!ip.Open() || !ip.BeginPrint())
            {
                ip.PrintState = PrintState.打印异常;
                ip.Close();
                return false;
            }
            // The analyzer is chosen by printer type and receives every line, together with the
            // printer, its data and the IfZhenDa flag.
            Analyzer analyzer = Analyzer.GetAnalyzer(ip.GetPrinterType());
            StringReader strreader = new StringReader(count1);
            int tryCount = 0;
            int qiecount = 1;
            bool isZhengDa = printerInfo1.IfZhenDa;
            try
            {
                String line;
                DeviceStatus devState;
                // The body normally runs once. It runs again only when the 500-line cap below
                // resets tryCount to 0.
                while (tryCount == 0)
                {
                    // Each pass starts with a printer reset and a 5 ms pause.
                    ip.Reset();
                    Thread.Sleep(5);
                    if (check)
                    {
                        //1. 打印前检查
                        devState = ip.PrintReady();
                        if (devState != DeviceStatus.STATUS_OK)
                        {
                            Log.WriteLog("打印机【" + ip.PrinterName + "(" + ip.ShowPrinterName + ")】打印前检查打印机状态异常，" + devState.ToString());
                            ip.PrintState = changeErrorState(devState);
                            System.Threading.Thread.Sleep(500);
                            // Returning from inside the try still runs the finally block, so
                            // EndPrint and Close happen here too.
                            return false;
                        }
                    }

                    // Counts print passes for this job across retries; the log messages report it.
                    data.PrintCount++;
                    line = strreader.ReadLine();
                    tryCount = 1;
                    while (line != null)
                    {
                        // Every line that reaches this point is executed, including [cutpage],
                        // before the system-printer special case is checked.
                        analyzer.Execute(ip, printerInfo1, line, isZhengDa);
                        if ("[cutpage]".Equals(line, StringComparison.CurrentCultureIgnoreCase))
                        {
                            //计数
                            qiecount++;
                        }
                        //尝试解决系统打印机打印图片或条码卡纸现象
                        //如果是系统打印机 并且打印图片或条码，跳过其后的[cutpage]行
                        if ((line.StartsWith("[pic]") || line.StartsWith("[qr]")) && ip.GetPrinterType().Equals(PrintType.系统打印机))
                        {
                            // On a system printer, a [cutpage] directly after a [qr] line is
                            // skipped. For example, with the lines [qr]..., [cutpage], text, the
                            // QR line is executed, the cut is passed over and the text line is
                            // processed next.
                            if (line.StartsWith("[qr]"))
                            {
                                line = strreader.ReadLine();
                                tryCount++;
                                if ("[cutpage]".Equals(line, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    line = strreader.ReadLine();
                                    tryCount++;

                                    continue;
                                }
                                continue;
                            }
                            else if (line.StartsWith("[pic]"))
                            {
                                try
                                {
                                    // Parameters are split on '&' and then '='. For "[pic]name=
                                    // a.bmp &align=center" this gives name " a.bmp " (trimmed
                                    // below) and align "center". A part without exactly one '='
                                    // gets an empty value.
                                    string[] strArray = (line.Replace("[pic]", "")).Split('&');
                                    System.Collections.Specialized.StringDictionary parameters = new System.Collections.Specialized.StringDictionary();
                                    foreach (string strvalue in strArray)
                                    {
                                        string[] paramArray = strvalue.Split('=');
                                        if (paramArray.Length == 2)
                                            parameters.Add(paramArray[0], paramArray[1]);
                                        else
                                            parameters.Add(paramArray[0], "");
                                    }
                                    string align = parameters["align"];
                                    //去掉图片名前后空格
                                    string picName = parameters["name"] != null ? parameters["name"].Trim() : "";
                                    line = strreader.ReadLine();
                                    tryCount++;

                                    if ("[cutpage]".Equals(line, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        //判断图片是否存在，图片存在则跳过分页符
                                        string sPicFullName = Settings.ApplicationRootPath + "image" + System.IO.Path.DirectorySeparatorChar + picName;
                                        if (File.Exists(sPicFullName))
                                        {
                                            line = strreader.ReadLine();
                                            tryCount++;
                                        }
                                        continue;
                                    }
                                    continue;
                                }
                                catch (Exception ex)
                                {
                                    Log.WriteLog("系统打印机 图片切纸问题:" + ex.ToString());
                                    // StringDictionary.Add throws on a repeated key. Reading the
                                    // next line here ensures the [pic] line is not processed a
                                    // second time.
                                    line = strreader.ReadLine();
                                    tryCount++;
                                    continue;
                                }
                            }

                        }
                        //防止死循环
                        if (tryCount >= 500)
                        {
                            // Once the count reaches 500 at this check, the outer loop runs again
                            // after 1 s. It resets the printer, repeats the ready check,
                            // increments PrintCount and continues from the next unread line.
                            tryCount = 0;
                            Thread.Sleep(1000);
                            break;
                        }
                        line = strreader.ReadLine();
                        tryCount++;
                    }
                }

                //2. 执行command后查询是否报错
                if (check)
                {
                    // After the job, only STATUS_PRINT_DONE counts as success; any other status is
                    // mapped to a PrintState and the job fails.
                    devState = ip.CheckPrintJob();
                    if (devState != DeviceStatus.STATUS_PRINT_DONE)
                    {
                        ip.PrintState = changeErrorState(devState);
                        Log.WriteLog("打印机【" + ip.PrinterName + "(" + ip.ShowPrinterName + ")】(第" + data.PrintCount.ToString() + "次打印)打印后检查打印机状态异常，" + devState.ToString() + "\r\n内容：" + count1);
                        System.Threading.Thread.Sleep(500);
                        return false;
                    }
                }
                ip.PrintState = PrintState.打印正常;
            }
            catch (Exception ex)
            {
                // Any exception during the passes, such as one thrown by the analyzer, logs the
                // content and fails the job.
                Log.WriteLog("打印机打印异常，【" + ip.PrinterName + "】(第" + data.PrintCount.ToString() + "次打印)异常信息:" + ex.ToString() + "\r\n内容：" + count1);
                ip.PrintState = PrintState.打印异常;
                return false;
            }
            finally
            {
                // Runs after both success and failure once the printer has opened and started,
                // always ending the job before closing.
                ip.EndPrint();
                ip.Close();
            }
            return true;

        }

        private PrintState changeErrorState(DeviceStatus devState)
        {
            // Statuses not listed below, including any unknown ones, fall back to the general 打印异常
            // state.
            PrintState state = PrintState.打印异常;
            switch (devState)
            {
                case DeviceStatus.STATUS_PAPEREND: state = PrintState.缺纸; break;
                case DeviceStatus.STATUS_PAPERNEAREND: state = PrintState.纸将尽; break;
                case DeviceStatus.STATUS_PAPERJAM: state = PrintState.卡纸; break;
                case DeviceStatus.STATUS_COVEROPEN: state = PrintState.上盖打开; break;
                case DeviceStatus.STATUS_CUTTER_ERROR: state = PrintState.切刀错误; break;
            }
            return state;
        }

        //标签打印机的同步对象
        public static object labelPrinterLockObj = new object();

    }
}
