/*
 * Runs the example program against a serial printer built from a socat pty pair and checks the
 * bytes it sends. A second test checks that FastReportSettingUtil reads report settings from
 * fastReportPrint.config in the working folder. Each test makes its own temp folder and deletes it
 * in finally, and the report test restores the previous working folder first.
 */
using System;
using System.Diagnostics;
using System.IO;
using Com.VelsaTia.Templete;
using Xunit;

public class ExampleAndReportTests
{
    private static Process Start(string file, string args, string dir = null)
    {
        var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
        if (dir != null) info.WorkingDirectory = dir;
        return Process.Start(info);
    }

    /// <summary>
    /// The example, run from a copy of its build folder, prints its receipt on a serial printer:
    /// a socat pty pair, opened by Mono through the modem-line stand-in stubs/ptyshim.c.
    /// </summary>
    [Fact]
    public void ExamplePrintsAReceiptOnTheSerialPrinterOfItsSettings()
    {
        string dir = PrintTest.CopyExample();
        Process socat = null, reader = null;
        try
        {
            // Two linked ptys: the example writes to ttyA, and what it writes comes out of ttyB.
            socat = Start("socat", "pty,raw,echo=0,link=" + dir + "/ttyA pty,raw,echo=0,link=" + dir + "/ttyB");
            TestTools.WaitUntil(() => File.Exists(dir + "/ttyB"));
            // exec makes sh become cat, so killing this process stops the copy into serial.bin.
            reader = Start("sh", "-c \"exec cat ttyB > serial.bin\"", dir);
            File.WriteAllText(dir + "/settings.json", "{\"localprinter\":{\"PrinterID\":\"local\",\"PrinterType\":3,\"PortName\":\"" + dir + "/ttyA\",\"BaudRate\":9600}}");

            var info = new ProcessStartInfo("mono", "Example.exe") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir };
            info.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libptyshim.so");
            Process example = Process.Start(info);
            // Reading all output before waiting keeps a full pipe from blocking the example.
            string output = example.StandardOutput.ReadToEnd();
            Assert.True(example.WaitForExit(60000));

            Assert.Contains("\"TrueName\":\"店长\"", output);
            Assert.Contains("printers: [{\"PrinterID\":\"local\",\"IsNormal\":true,\"State\":\"打印正常\"}]", output);
            // The CmdQianXiang bytes are expected after the cut, so once they appear serial.bin
            // holds the whole receipt.
            TestTools.WaitUntil(() => PrintTest.Count(File.ReadAllBytes(dir + "/serial.bin"), PrintTest.Cmd.CmdQianXiang()) > 0);
            byte[] data = File.ReadAllBytes(dir + "/serial.bin");
            // The title, and the cut followed by CmdQianXiang, each appear once, so the receipt
            // was sent exactly once.
            Assert.Equal(1, PrintTest.Count(data, "菜么么餐厅\n"));
            Assert.Equal(1, PrintTest.Count(data, PrintTest.Cmd.CmdCutPage() + PrintTest.Cmd.CmdQianXiang()));
        }
        finally
        {
            // The reader is killed first, before its pty disappears.
            foreach (Process p in new[] { reader, socat })
                if (p != null && !p.HasExited) p.Kill();
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ReportSettingsAreReadFromTheConfigInTheWorkingFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "report" + Guid.NewGuid().ToString("N"));
        string old = Directory.GetCurrentDirectory();
        Directory.CreateDirectory(dir);
        Directory.SetCurrentDirectory(dir);
        try
        {
            // 结账单 has two properties, 空单 exists with none, and 没有 is absent.
            File.WriteAllText("fastReportPrint.config", "<config><结账单><property key=\"copies\" value=\"2\"/><property key=\"preview\" value=\"False\"/></结账单><空单/></config>");
            ReadSettings();
        }
        finally
        {
            Directory.SetCurrentDirectory(old);
            Directory.Delete(dir, true);
        }
    }

    // Kept apart so that FastReportSettingUtil's path is taken after the working folder is set.
    private static void ReadSettings()
    {
        var table = FastReportSettingUtil.GetReportSetting("结账单");
        Assert.Equal("2", table.Rows[0]["copies"]);
        // copies stays text, while preview is typed as bool.
        Assert.Equal(false, table.Rows[0]["preview"]);
        Assert.Equal(typeof(bool), table.Columns["preview"].DataType);
        Assert.Equal(0, FastReportSettingUtil.GetReportSetting("空单").Columns.Count);
        Assert.Equal(0, FastReportSettingUtil.GetReportSetting("没有").Columns.Count);
        File.Delete("fastReportPrint.config");
        // Once the file is gone the result is an empty table, not an exception.
        Assert.Equal(0, FastReportSettingUtil.GetReportSetting("结账单").Columns.Count);
    }
}
