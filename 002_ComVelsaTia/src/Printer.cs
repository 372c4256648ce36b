/*
 * Static hub that caches printer objects by ID and keeps one PrintThread per printer key, each
 * guarded by a lock on its own dictionary. PrintContents either hands a job to PrintServer or
 * calls PrintNow. PrintNow casts each content item to a string, and AddToPrintThread wraps it in a
 * PrintDataStruct and queues it on the thread that GetPrinterThread finds or creates. GetPrinter
 * loads printer objects on first use from the local settings, and GetPrintersStatus turns the
 * cached ones into the JSON that OnPrintStatusChanged passes to subscribers.
 */
using Com.FenvoTo;
using Com.Dalvedex.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Com.VelsaTia
{
    /// <summary>
    /// 打印静态类【控制打印机】，保存要打印的打印机对象
    /// ，及 打印机对象 所属IP的 PrintThread。
    /// 打印内容时 ,根据打印机的IP 找到对应的PrintThread并
    /// 将打印任务添加到 PrintThread中
    /// </summary>
    public class Printer
    {
        /// <summary>
        /// 已经创建的打印机对象(用以实行不同打印机的打印类)
        /// </summary>        
        private static Dictionary<string, IPrinter> _printers = new Dictionary<string, IPrinter>();
        /// <summary>
        /// 每个IP的等待打印队列 分别为每个IP创建一个线程/一个线程队列
        /// </summary>
        private static Dictionary<string, PrintThread> printThreads = new Dictionary<string, PrintThread>();

        /// <summary>
        /// 是否开启打印线程
        /// </summary>
        public static bool isRunning = true;

        /// <summary>
        /// 触发打印机状态改变事件的委托定义
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void PrintEventHanler(object sender,PrintEventArgs e);

        /// <summary>
        /// 打印机状态发生改变时的事件订阅 
        /// 引起该事件的常用场合有：
        /// 1.更改打印机数据时(如打印机IP、状态改变...)
        /// 2.打印机脱机或断电后上线时
        /// </summary>
        public static event PrintEventHanler PrintStatusChanged;

        /// <summary>
        /// 判断是否含打印线程
        /// </summary>
        /// <returns></returns>
        public static bool IsPrinting
        {
            get
            {
                bool result = false;
                // This locks the same object as GetPrinterThread and ClearPrintQueue, so threads
                // added meanwhile cannot break the enumeration. With no threads the result is
                // false, and the loop stops at the first thread that reports printing.
                lock (printThreads)
                {
                    foreach (PrintThread thread in printThreads.Values)
                    {
                        if (thread.IsPrinting)
                        {
                            result = true;
                            break;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 是否已经下载了打印机
        /// </summary>
        public static bool HasResumePrinterData { get; set; }

        /// <summary>
        /// 取除保存的打印机对像
        /// </summary>
        public static Dictionary<string, IPrinter> PrinterObjs
        {
            // This returns the live dictionary, not a copy. Code that reads or changes it should
            // lock it, as GetPrinter and GetPrintersStatus do.
            get { return Printer._printers; }
        }

        /// <summary>
        /// 从本机配置文件中 读取出本机打印机
        ///  --连接客户端支持
        /// </summary>
        /// <param name="printerID"></param>
        public static BasePrinter GetPrinterData(string printerID)
        {
            //创建新的打印机
            BasePrinter printerClassObj = null;
            // The stored "localprinter" string is deserialized as it is; when the setting is
            // missing, the null default goes to JsonTool. A record of another printer gives null.
            string printerStr = Settings.GetLocalSettings<string>("localprinter", null);
            printerClassObj = JsonTool.Deserialize<BasePrinter>(printerStr);
            if (!object.Equals(null, printerClassObj) && printerClassObj.PrinterID != printerID)
                return null;
            return printerClassObj;
        }

        /// <summary>
        /// 判断是否要 通过打印服务器 来打印
        /// </summary>
        /// <param name="printId"></param>
        /// <param name="printContents"></param>
        /// <param name="buDaUID"></param>
        /// <returns></returns>
        public static bool PrintContents(string printID, dynamic printContents, string buDaUID = "")
        {
            //是否使用打印服务器来打印
            var useServer = Settings.GetLocalSettings<string>("useprintserver", "");
            // The server path applies only when "useprintserver" is exactly "1". Any other value,
            // including the empty default, goes straight to PrintNow.
            if ("1".Equals(useServer))
            {
                var localPrinters = Settings.GetLocalSettings<string>("localprinter","");
                // printID is compared with the whole "localprinter" setting string. For example,
                // with the server on, a setting of "" and printID "P1", the job goes to
                // PrintServer.
                if (!printID.Equals(localPrinters))
                {
                    PrintServer.Instance.Print(printID, printContents, buDaUID);
                    // The outcome of PrintServer.Print is not checked here. Handing off counts as
                    // success.
                    return true;
                }
            }
            return PrintNow(printID, printContents, buDaUID);
        }

        /// <summary>
        /// 打印 (将出单生一添加到对应的PrintThread中)
        /// </summary>
        /// <param name="printID"></param>
        /// <param name="printContents"></param>
        /// <param name="buDaUID"></param>
        public static bool PrintNow(string printID, dynamic printContents, string buDaUID = "")
        {
            try
            {
                //打印内容为空的判断
                if (object.Equals(printContents, null)) return true;

                // printContents is dynamic and must be enumerable, with every item castable to
                // string. A failure is caught below and logged, and false is returned. Items
                // queued before the failing one stay queued.
                foreach (var item in printContents)
                {
                    var content = (string)item;
                    // The same buDaUID goes with every item. A non-blank UID therefore makes each
                    // item its own reprint entry.
                    AddToPrintThread(printID, content, buDaUID);
                }
                return true;
            }
            catch (Exception ex)
            {
                Com.FenvoTo.Log.WriteLog("Printer PrintNow():" + "printID:" + printID + "\r\n" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 判断是否为结账打印的判断方法
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool JudgeAddBeiDa(PrintDataStruct data)
        {
            return false;
        }

        /// <summary>
        /// 取得打印机数据对象所对应的打印线程
        /// </summary>
        /// <param name="printerID">打印机ID</param>
        public static PrintThread GetPrinterThread(string printerID)
        {
            PrintThread thread;
            string keyStr = PrintThread.GetPrinterKey(printerID);
            // The existence check and the Add run under one lock, so concurrent callers for a key
            // always share a single thread. Threads are keyed by GetPrinterKey's result, not by
            // the raw ID, so IDs that map to the same key share one queue.
            lock (printThreads)
            {
                if (printThreads.ContainsKey(keyStr))
                {
                    thread = printThreads[keyStr];
                }
                else
                {
                    thread = new PrintThread(keyStr);
                    printThreads.Add(keyStr, thread);
                }
            }
            return thread;
        }

        /// <summary>
        /// 通知打印线程清除打印队列
        /// </summary>
        /// <param name="printerID"></param>
        /// <returns></returns>
        public static bool ClearPrintQueue(string printerID)
        {
            string keyStr = PrintThread.GetPrinterKey(printerID);
            PrintThread thread;
            lock (printThreads)
            {
                // When the key has no thread there is nothing to clear, so this reports true and
                // does not create a thread the way GetPrinterThread would. The lock covers only
                // the lookup. AddClearQueue runs outside it.
                if (!printThreads.TryGetValue(keyStr, out thread)) return true;
            }
            return thread.AddClearQueue(printerID);
        }

        /// <summary>
        /// 是否使用打印机控制器
        /// </summary>
        /// <param name="printerID"></param>
        /// <returns></returns>
        public static bool UsePrintController(string printerID)
        {
            return false;
        }

        /// <summary>
        /// 是否需要拆分单据
        /// </summary>
        /// <param name="printerID"></param>
        /// <returns></returns>
        protected static bool NeedChaiFenDanJu(string printerID)
        {
            return false;
        }

        /// <summary>
        /// 将指定打印机的打印内容加入到打印线程中
        /// </summary>
        /// <param name="printerID"></param>
        /// <param name="printContent"></param>
        /// <param name="buDaUID"></param>
        /// <returns>添加成功返回true,打印机不存在则返回false</returns>
        public static bool AddToPrintThread(string printerID, string printContent, string buDaUID = "")
        {
            PrintThread printThread = GetPrinterThread(printerID);
            if (!object.Equals(null, printThread))
            {
                // A non-blank UID makes exactly one reprint entry. It uses the UID constructor and
                // is flagged IsBuDa, and its content is neither split nor checked for blankness.
                if (!String.IsNullOrWhiteSpace(buDaUID))
                {
                    //作为补打来处理(补打需要另外的一个类型，便于特殊处理)
                    PrintDataStruct data = new PrintDataStruct(buDaUID, printerID, printContent, PrintState.未连接);
                    data.IsBuDa = true;
                    printThread.AddQueue(data);
                    return true;
                }
                else
                {
                    string[] contents = new string[] { printContent };
                    if (NeedChaiFenDanJu(printerID))
                        contents = ChaiFenDanJu(printContent);
                    foreach (string content in contents)
                    {
                        //为空串的话就不加入列表
                        if (String.IsNullOrWhiteSpace(content))
                        {
                            // Blank pieces are dropped, yet the method still returns true. For
                            // example, printContent "  " queues nothing and returns true.
                            continue;
                        }
                        // Every new entry starts in the 未连接 state until the thread processes it.
                        PrintDataStruct data = new PrintDataStruct(printerID, content, PrintState.未连接);
                        printThread.AddQueue(data);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 拆分单据
        /// </summary>
        /// <param name="printContent"></param>
        /// <returns></returns>
        private static string[] ChaiFenDanJu(string printContent)
        {
            string[] contents;
            if (printContent.Contains("[cutpage]"))
            {
                // Pieces split on the tag plus "\r\n" and drop empty entries. "A[cutpage]\r\nB"
                // gives "A" and "B", and the loop below appends "[cutpage]\r\n" to each, so every
                // piece ends with its own cut. A piece that still holds the tag, as in
                // "A[cutpage]" with no line break, or that holds "[openqianxiang]", is left
                // unchanged.
                contents = printContent
                    .Split(new[] { "[cutpage]\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < contents.Length; i++)
                {
                    if (!contents[i].Contains("[cutpage]") && !contents[i].Contains("[openqianxiang]"))
                        contents[i] += "[cutpage]\r\n";
                }
            }
            else
                contents = new string[] { printContent };
            return contents;

        }

        /// <summary>
        /// 恢复打印 指定打印机的当前打印任务到此打印机打印任务队列，从头开始打
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool ResumePrint(PrintDataStruct data)
        {
            PrintThread printThread = GetPrinterThread(data.PrinterID);
            if (!object.Equals(printThread, null))
            {
                // The same object is queued again as is, and the method reports true whatever
                // happens here.
                printThread.AddQueue(data);
            }
            return true;
        }

        /// <summary>
        /// 获取打印机名
        /// </summary>
        /// <param name="printerid"></param>
        /// <returns></returns>
        public static string GetPrinterName(string printerid)
        {
            IPrinter printer = GetPrinter(printerid);
            // GetPrinter gives null when data is missing or loading fails; the name is then empty.
            return object.Equals(null, printer) ? "" : printer.ShowPrinterName;
        }

        /// <summary>
        /// 查找指定打印机对象，如果没有加载，根据打印机数据加载后存储在已经创建的打印机对象中
        ///--对应点菜斗 加载本机 服务器 打印机
        /// </summary>
        /// <param name="printerID">ID</param>
        /// <returns></returns>
        public static IPrinter GetPrinter(string printerID)
        {
            IPrinter printer = null;
            // The lock stays held for the whole load, so concurrent first calls for one ID create
            // one printer object. Failed or missing loads are not cached, so the next call tries
            // to load again.
            lock (PrinterObjs)
            {
                if (!PrinterObjs.ContainsKey(printerID))
                {
                    try
                    {
                        //创建新的打印机
                        BasePrinter printerClassObj = GetPrinterData(printerID);
                        if (!object.Equals(null, printerClassObj))
                        {
                            // The stored PrinterType is cast to PrintType to choose the
                            // implementation. A null result is turned into an exception, which the
                            // catch below logs before returning null.
                            printer = PrinterFactory.GetPrinter((PrintType)printerClassObj.PrinterType);
                            if (object.Equals(null, printer))
                            {
                                throw new Exception("未找到该打印机数据【" + printerID + "】");
                            }
                            // The printer is configured from the BasePrinter's own properties as
                            // name/value pairs. A failure in the conversion or in InitParameter is
                            // caught below.
                            printer.InitParameter(CommonTool.ToNameValueCollection((Dictionary<string, object>)printerClassObj.ToDictionary()));
                            // The printer is added only after InitParameter succeeds, so a printer
                            // that fails to initialise never enters the cache.
                            PrinterObjs.Add(printerID, printer);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WriteLog("IPrinter GetPrinter():" + "\r\n" + ex.ToString());
                        return null;
                    }
                }
                else
                {
                    printer = PrinterObjs[printerID];
                }
            }
            return printer;
        }

        /// <summary>
        /// 打印机状态发生改变时触发的事件
        /// 1.打印机暂停打印 
        /// 2.打印完成 
        /// 3.脱机 
        /// 4.打印机出错 
        /// 5.缺纸
        /// 6.开门
        /// </summary>
        public static void OnPrintStatusChanged()
        {
            // The check avoids raising the event with no subscribers, and it also skips building
            // the status JSON. Sender is null because the event is static.
            if (PrintStatusChanged != null)
                PrintStatusChanged(null, new PrintEventArgs(GetPrintersStatus()));

        }

        /// <summary>
        /// 获取所有打印机状态，并以json字符串形式返回
        /// </summary>
        /// <returns></returns>
        public static string GetPrintersStatus()
        {
            ArrayList pss = new ArrayList();
            // The loop walks a copy of the cached printers taken under their lock. Only
            // printers already loaded through GetPrinter appear.
            IPrinter[] printers;
            lock (PrinterObjs) printers = PrinterObjs.Values.ToArray();
            foreach (IPrinter printer in printers)
            {
                // IsNormal is true only for 打印正常, while State carries the enum member's name, so
                // subscribers get both a flag and the exact state.
                pss.Add(new PrinterStatus()
                {
                    PrinterID = printer.PrinterID,
                    IsNormal = printer.PrintState == PrintState.打印正常,
                    State = printer.PrintState.ToString()
                });
            }
            return JsonTool.Serialize(pss);
        }
    }
}
