/*
 * These are helpers shared by the print tests. NetPrinterStandIn launches a python3 script with a
 * free port and a temporary output file. It polls with TCP connects, so Start returns only once
 * the port accepts connections. Received rereads that file on every call. PrintTest's static
 * constructor draws the black test.png that the Receipt's [pic] line names, before any PrintTest
 * member is used. Bytes and Count turn expected text into the bytes a printer receives and count
 * every occurrence, overlapping ones included.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Com.FenvoTo;
using Com.VelsaTia;

/// <summary>Runs stubs/netprinter.py on a free port and reads what it received; stopped by its PID.</summary>
sealed class NetPrinterStandIn : IDisposable
{
    /// <summary>
    /// Picked at construction, so callers can write Port into settings before calling Start.
    /// </summary>
    public readonly int Port = TestTools.FreePort();
    /// <summary>
    /// GetTempFileName creates an empty file, so Received gives an empty array rather than throwing
    /// when nothing has arrived or Start was never called.
    /// </summary>
    private readonly string outFile = Path.GetTempFileName();
    private Process process;

    public NetPrinterStandIn Start(params string[] args)
    {
        string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs", "netprinter.py");
        // Any extra arguments follow the port and the output path.
        process = Process.Start(new ProcessStartInfo("python3", script + " " + Port + " " + outFile + " " + string.Join(" ", args)) { UseShellExecute = false });
        // Each probe connection is closed at once; a SocketException means the script is not yet
        // listening.
        TestTools.WaitUntil(() => { try { new TcpClient("127.0.0.1", Port).Close(); return true; } catch (SocketException) { return false; } });
        // Returning this allows calls like new NetPrinterStandIn().Start() in field initializers.
        return this;
    }

    public byte[] Received { get { return File.ReadAllBytes(outFile); } }

    public void Dispose()
    {
        // The process is killed only if Start ran and it is still alive; the output file is
        // deleted either way.
        if (process != null && !process.HasExited) process.Kill();
        File.Delete(outFile);
    }
}

static class PrintTest
{
    public static readonly Encoding Gb = Encoding.GetEncoding("GB18030");
    /// <summary>
    /// Used to build expected command sequences for comparison with received bytes.
    /// </summary>
    public static readonly PrinterCMD Cmd = new PrinterCMD();

    /// <summary>A receipt with every kind of line.</summary>
    public static readonly string Receipt = string.Join("\r\n", new[] {
        "[text]align=1&size=3&bold=1&text=菜么么餐厅",
        "宫保鸡丁 x1  32.00",
        "单价¥32.00 数量×2 温度30°",
        "[tiaoma]code=39&width=3&text=20261213001",
        "[qr]align=1&times=4&text=order:20261213001",
        "[pic]align=1&name=test.png",
        "[beep]count=2&leap=1&type=0",
        "[cutpage]",
        "[openqianxiang]" });

    static PrintTest()
    {
        string dir = Settings.ApplicationRootPath + "image";
        Directory.CreateDirectory(dir);
        // A 16×8 picture gives 2 bytes per raster row and 8 rows. Every pixel is black, so all 16
        // bytes are 0xFF.
        using (var bitmap = new Bitmap(16, 8))
        {
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(Color.Black);
            bitmap.Save(Path.Combine(dir, "test.png"));
        }
    }

    public static void UsePrinter(string record)
    {
        // Replaces the whole settings with a single localprinter record.
        TestSettings.Write("{\"localprinter\":" + record + "}");
    }

    /// <summary>The bytes of a string as the printer gets them: chars below 256 one byte each, the rest GB18030.</summary>
    public static byte[] Bytes(string text)
    {
        // For example, "\x1dkI" stays 1D 6B 49, and each Chinese character becomes its GB18030
        // bytes. Note that ¥ (below 256) becomes the single byte A5, so GB18030 text containing it
        // must be built with Gb directly.
        return text.SelectMany(c => c < 256 ? new[] { (byte)c } : Gb.GetBytes(c.ToString())).ToArray();
    }

    /// <summary>A copy of the example's build folder, to run it with settings of its own.</summary>
    public static string CopyExample()
    {
        string sep = Path.DirectorySeparatorChar.ToString();
        // Replace swaps every "/tests/" segment of the path for "/example/", giving the example's
        // build folder.
        string built = AppDomain.CurrentDomain.BaseDirectory.Replace(sep + "tests" + sep, sep + "example" + sep);
        string dir = Path.Combine(Path.GetTempPath(), "example" + Guid.NewGuid().ToString("N"));
        // The target folder does not exist yet, so cp -r creates it as a copy of the build
        // folder's contents.
        Process.Start("cp", "-r \"" + built + "\" \"" + dir + "\"").WaitForExit();
        return dir;
    }

    public static int Count(byte[] data, string text)
    {
        return Count(data, Bytes(text));
    }

    public static int Count(byte[] data, byte[] pattern)
    {
        int count = 0;
        // Every start position is tried, so overlapping matches count: "aa" in "aaa" gives 2.
        for (int i = 0; i + pattern.Length <= data.Length; i++)
            if (data.Skip(i).Take(pattern.Length).SequenceEqual(pattern)) count++;
        return count;
    }
}
