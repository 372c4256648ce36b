/*
 * Checks the daily text logs. Plain entries go to log/<yyyyMMdd>.txt, entries with a folder name
 * go to log/<folder>/<yyyyMMdd>.txt, and the operation log is written only when the current user
 * has a store. The files persist for the whole day and across runs, so each assertion looks for a
 * fresh Guid marker instead of exact file content.
 */
using System;
using System.IO;
using System.Threading;
using Com.Dalvedex.Data;
using Com.FenvoTo;
using Xunit;

public class LogTests
{
    private static readonly string LogDir = Settings.ApplicationRootPath + "log" + Path.DirectorySeparatorChar;
    private static readonly string Today = DateTime.Now.ToString("yyyyMMdd") + ".txt";

    [Fact]
    public void LogLinesGoIntoTheDaysFile()
    {
        Log.WriteLog("第一条 " + Guid.NewGuid());
        string marker = Guid.NewGuid().ToString();
        Log.WriteLog("print", "打印 " + marker);
        Log.WriteLine("print", "line " + marker);
        string text = File.ReadAllText(LogDir + "print" + Path.DirectorySeparatorChar + Today);
        // An entry carries the prefix 日志内容为: and is closed by a line starting with =====.
        // WriteLine appends just the text and CRLF, so here it is the tail of the file.
        Assert.Contains("日志内容为:打印 " + marker + "\r\n=====", text);
        Assert.EndsWith("line " + marker + "\r\n", text);
        Assert.Contains("日志内容为:第一条", File.ReadAllText(LogDir + Today));
    }

    [Fact]
    public void OperationLogIsWrittenOnlyForAStore()
    {
        string marker = Guid.NewGuid().ToString();
        string file = LogDir + "Operation" + Path.DirectorySeparatorChar + Today;
        UserManager.CurrentUser = new SysGroupUser { UID = "u1", StoreID = 0 };
        Log.WriteLog(E_LOG_SOURCE.PC, "skipped " + marker);
        UserManager.CurrentUser = new SysGroupUser { UID = "u1", StoreID = 3 };
        Log.WriteLog(E_LOG_SOURCE.Android接口, "结账 " + marker);
        // Polls up to 200 times at 100 ms, about 20 s, because the entry appears later. ReadShared
        // is used because the log may still be open for writing.
        for (int i = 0; i < 200 && !(File.Exists(file) && TestTools.ReadShared(file).Contains(marker)); i++)
            Thread.Sleep(100);
        string text = TestTools.ReadShared(file);
        Assert.Contains("结账 " + marker + "\r\n", text);
        Assert.DoesNotContain("skipped " + marker, text);
        // Resets the static user so that later tests start without one.
        UserManager.CurrentUser = null;
    }

    [Fact]
    public void DeleteLogFileRemovesFilesOlderThanAMonth()
    {
        string dir = LogDir + "old" + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(dir);
        File.WriteAllText(dir + "old.txt", "x");
        File.WriteAllText(dir + "new.txt", "x");
        // Both times are set back two months, so the file counts as old by either one.
        File.SetCreationTime(dir + "old.txt", DateTime.Now.AddMonths(-2));
        File.SetLastWriteTime(dir + "old.txt", DateTime.Now.AddMonths(-2));
        Log.DeleteLogFile();
        Assert.False(File.Exists(dir + "old.txt"));
        Assert.True(File.Exists(dir + "new.txt"));
        // A folder that does not exist must pass without an exception.
        Log.DeleteLogFile(dir + "missing");
    }
}
