using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Com.Dalvedex.Windows.LaiDianTong;
using Com.FenvoTo;
using Xunit;

/// <summary>
/// The caller-ID boxes, opened from the settings in the tests' folder, which is also the working
/// folder: Genius.exe (stubs/Genius.c) and CID.txt for 海风, callerid.txt for the BriSDKLib stand-in.
/// </summary>
public class CallerIdTests : IDisposable
{
    /// <summary>
    /// Filled from whatever thread raises OnLoadUrl, so every access locks it, and readers get a
    /// copy through Urls.
    /// </summary>
    private readonly List<string> urls = new List<string>();
    /// <summary>
    /// Kept in a field because removing the handler needs the same delegate instance.
    /// </summary>
    private readonly DesktopInterop.MethodCallOneParamStringDelegate onLoadUrl;

    public CallerIdTests()
    {
        onLoadUrl = url => { lock (urls) urls.Add(url); };
        DesktopInterop.OnLoadUrl += onLoadUrl;
    }

    public void Dispose()
    {
        LaiDianTongCommon.CloseLaiDianTongDevice();
        DesktopInterop.OnLoadUrl -= onLoadUrl;
        TestSettings.Clear();
    }

    private string[] Urls()
    {
        lock (urls) return urls.ToArray();
    }

    private static string Call(string number)
    {
        return "javascript:InsertPhoneCallRecord('" + number + "')";
    }

    private static string LogText()
    {
        // This is the main daily log, read shared because the box may be writing to it.
        string log = Settings.ApplicationRootPath + "log" + Path.DirectorySeparatorChar + DateTime.Now.ToString("yyyyMMdd") + ".txt";
        return File.Exists(log) ? TestTools.ReadShared(log) : "";
    }

    [Fact]
    public void HaiFengPassesTheNumberGeniusWritesToCidTxt()
    {
        TestSettings.Write("{\"useLaiDianTong\":\"1\",\"ldtBand\":\"海风\"}");
        LaiDianTongCommon.OpenLaiDianTongDevice();
        Assert.Single(Process.GetProcessesByName("Genius"));
        string cid = Path.Combine(Environment.CurrentDirectory, "CID.txt");

        // Each line holds a date, a number and a flag; the number is taken from the second field.
        File.AppendAllText(cid, "2026-12-13 10:00,13800138000,1\r\n");
        TestTools.WaitUntil(() => Urls().Length > 0);
        Assert.Equal(new[] { Call("13800138000") }, Urls());
        // Another change event for the same last line passes no second call.
        File.SetLastWriteTime(cid, DateTime.Now.AddMinutes(1));
        Thread.Sleep(2000);
        Assert.Equal(new[] { Call("13800138000") }, Urls());

        // The random marker is only logged, never passed as a call, as the final assertion shows.
        // Waiting for its log line makes sure it has been handled before the next line is added.
        string marker = "2026-12-13 10:01," + Guid.NewGuid().ToString("N").Substring(0, 9) + ",1";
        File.AppendAllText(cid, marker + "\r\n");
        TestTools.WaitUntil(() => LogText().Contains("来电通电话:" + marker.Split(',')[1]));
        File.AppendAllText(cid, "2026-12-13 10:02,010-12345678,1\r\n");
        TestTools.WaitUntil(() => Urls().Length > 1);
        Assert.Equal(new[] { Call("13800138000"), Call("010-12345678") }, Urls());

        LaiDianTongCommon.CloseLaiDianTongDevice();
        // The process may take a moment to end, hence the wait before asserting that none is left.
        TestTools.WaitUntil(() => Process.GetProcessesByName("Genius").Length == 0);
        Assert.Empty(Process.GetProcessesByName("Genius"));
    }

    [Fact]
    public void UsbBoxPassesANumberOnceWithinTwoMinutes()
    {
        TestSettings.Write("{\"useLaiDianTong\":\"1\",\"ldtBand\":\"菜么么来电通\"}");
        LaiDianTongCommon.OpenLaiDianTongDevice();
        string calls = Path.Combine(Environment.CurrentDirectory, BriSDKLib.CallsFile);
        // A leading 0 before the mobile number is dropped, so 013912345678 becomes 13912345678,
        // while 0755-87654321 keeps its 0.
        File.AppendAllText(calls, "013912345678\n");
        TestTools.WaitUntil(() => Urls().Length > 0);
        // The repeat comes within two minutes of the first and so passes nothing; only the new
        // number adds a second call.
        File.AppendAllText(calls, "013912345678\n0755-87654321\n");
        TestTools.WaitUntil(() => Urls().Length > 1);
        Assert.Equal(new[] { Call("13912345678"), Call("0755-87654321") }, Urls());
    }

    [Fact]
    public void CallRestoresTheMinimizedMainWindow()
    {
        TestSettings.Write("{\"autoBounced\":\"1\"}");
        // A window manager, so that the window can be minimized at all.
        Process windowManager = Process.Start(new ProcessStartInfo("openbox") { UseShellExecute = false });
        Thread.Sleep(1000);
        // The form runs its message loop on its own STA thread, and the test thread reads and sets
        // its state only through Invoke.
        var form = new Form();
        var ui = new Thread(() => Application.Run(form));
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        TestTools.WaitUntil(() => form.IsHandleCreated);
        // Set only after the handle exists, so the call handler finds a live form. It is cleared
        // in finally before the form closes.
        DesktopInterop.FormInstance = form;
        try
        {
            Func<FormWindowState> state = () => (FormWindowState)form.Invoke((Func<FormWindowState>)(() => form.WindowState));
            form.Invoke((Action)(() => form.WindowState = FormWindowState.Minimized));
            TestTools.WaitUntil(() => state() == FormWindowState.Minimized);
            Assert.Equal(FormWindowState.Minimized, state());
            LaiDianTongCommon.getLaiDianTongPhone("13600000000");
            // The code asks for Maximized; from the iconic state Mono and openbox give a normal window.
            TestTools.WaitUntil(() => state() != FormWindowState.Minimized);
            Assert.NotEqual(FormWindowState.Minimized, state());
            Assert.Equal(new[] { Call("13600000000") }, Urls());
        }
        finally
        {
            DesktopInterop.FormInstance = null;
            form.Invoke((Action)form.Close);
            ui.Join();
            // openbox is killed last, after the form's thread has ended.
            windowManager.Kill();
        }
    }

    [Fact]
    public void ExamplePrintsEachNumberUntilEnter()
    {
        string dir = PrintTest.CopyExample();
        try
        {
            File.WriteAllText(Path.Combine(dir, "settings.json"), "{\"useLaiDianTong\":\"1\",\"ldtBand\":\"菜么么来电通\"}");
            Process example = Process.Start(new ProcessStartInfo("mono", "Example.exe")
            {
                UseShellExecute = false, WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true,
            });
            string line;
            // Skips output until the box reports open, so the number is added only after the box
            // is open.
            while ((line = example.StandardOutput.ReadLine()) != null && !line.StartsWith("caller ID box 菜么么来电通 open"))
            {
            }
            File.AppendAllText(Path.Combine(dir, BriSDKLib.CallsFile), "13700000000\n");
            Assert.Equal(Call("13700000000"), example.StandardOutput.ReadLine());
            // An empty line on standard input ends the example, which must exit within 20 s.
            example.StandardInput.WriteLine();
            Assert.True(example.WaitForExit(20000));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
