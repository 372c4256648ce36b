/*
 * Walks through the library in the order a client would use it: read a setting, write a log line,
 * insert and query a user row, print a sample receipt if a "local" printer is configured, and,
 * when the useLaiDianTong setting is "1", open the caller-ID box. A different mode runs only the
 * print server and waits for Enter.
 */
using System;
using System.Threading;
using Com.Dalvedex.Data;
using Com.Dalvedex.Windows.LaiDianTong;
using Com.FenvoTo;
using Com.VelsaTia;

namespace Example
{
    /// <summary>
    /// Uses the library the way the main client does: settings, log, local database, printing,
    /// the caller-ID box.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Only the exact form "printserver <address>" takes this branch, and it returns before
            // any database or printer work.
            if (args.Length == 2 && args[0] == "printserver")
            {
                // The print server side: jobs sent by clients print on this program's printer.
                PrintServerListener server = PrintServerListener.Start(args[1]);
                Console.WriteLine("print server on " + args[1] + ", Enter stops it");
                Console.ReadLine();
                server.Stop();
                return;
            }
            Console.WriteLine("LoginMode = " + Settings.GetLocalSettings("LoginMode", "-1"));
            Log.WriteLog("example started");
            Console.WriteLine("log written to " + Settings.ApplicationRootPath + "log");

            // The row goes in as JSON; Insert takes an array of serialized objects for the named
            // table.
            var user = new SysGroupUser { UID = CommonTool.GetGuid(), TrueName = "店长", StoreID = 1, IsManager = true, IsEnable = true };
            DataManager.Instance.Insert("SysGroupUser", new string[] { JsonTool.Serialize(user) });
            Console.WriteLine(DataManager.Instance.ExecuteQuery("SELECT UID, TrueName, StoreID FROM SysGroupUser WHERE UID = ?", new object[] { user.UID }));
            // ManagerUser reads the user just inserted, so the manager flag set above matters
            // here.
            Console.WriteLine("manager: " + UserManager.ManagerUser.TrueName);

            if (Printer.GetPrinterData("local") != null)
                PrintReceipt();

            if (Settings.GetLocalSettings("useLaiDianTong", "0") == "1")
            {
                // Each URL the caller-ID handling asks the desktop to load is printed to the
                // console.
                DesktopInterop.OnLoadUrl += url => Console.WriteLine(url);
                LaiDianTongCommon.OpenLaiDianTongDevice();
                Console.WriteLine("caller ID box " + Settings.GetLocalSettings("ldtBand", "海风") + " open, Enter stops it");
                Console.ReadLine();
                LaiDianTongCommon.CloseLaiDianTongDevice();
            }
        }

        /// <summary>
        /// A receipt on the printer of the "localprinter" setting.
        /// </summary>
        static void PrintReceipt()
        {
            // A line starting with a bracketed tag is a printer command with &-joined key=value
            // options, and a line without one prints as plain text.
            string receipt = string.Join("\r\n", new[] {
                "[text]align=1&size=3&bold=1&text=菜么么餐厅",
                "桌号：A3    人数：2",
                "宫保鸡丁 x1          32.00",
                "[text]align=2&size=0&bold=1&text=合计：32.00",
                "[tiaoma]code=39&text=20261213001",
                "[qr]align=1&times=4&text=order:20261213001",
                "[pic]align=1&name=logo.png",
                "[beep]count=2&leap=1&type=0",
                "[cutpage]",
                "[openqianxiang]" });
            Printer.PrintContents("local", new[] { receipt });
            // Polls IsPrinting every 100 ms, at most 100 times, so together with the first pause
            // the wait before reading status is capped near 10.5 seconds.
            Thread.Sleep(500);
            for (int i = 0; i < 100 && Printer.IsPrinting; i++)
                Thread.Sleep(100);
            Console.WriteLine("printers: " + Printer.GetPrintersStatus());
        }
    }
}
