/*
 * Checks the upgrade tool end to end in a private temp tree. app holds the tool and its libraries,
 * while home and tmp replace HOME and TMPDIR so that backups and temporary files stay inside the
 * tree. One test serves a zip over a local HttpListener, clicks 升级 and checks the installed files,
 * the backup and the restarted program. The other points at an unused port and checks the error
 * dialog, the log and that nothing was installed. Dispose kills the tool and every upgdummy
 * process, then deletes the tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

/// <summary>
/// Runs PreordainUpgradeTool.exe as its users do (mono, under the Xvfb display of the test run)
/// from a folder of its own, and clicks its buttons with xdotool: each control is an X window
/// named by its text.
/// </summary>
public class UpgradeToolTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "upgrade" + Guid.NewGuid().ToString("N"));
    private readonly string app;
    private Process tool;

    public UpgradeToolTests()
    {
        app = Path.Combine(root, "app");
        Directory.CreateDirectory(app);
        Directory.CreateDirectory(Path.Combine(root, "home"));
        Directory.CreateDirectory(Path.Combine(root, "tmp"));
        foreach (string file in new[] { "PreordainUpgradeTool.exe", "Com.dll", "ICSharpCode.SharpZipLib.dll", "Newtonsoft.Json.dll" })
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(app, file));
    }

    public void Dispose()
    {
        if (tool != null && !tool.HasExited)
            tool.Kill();
        foreach (Process p in Process.GetProcessesByName("upgdummy"))
            p.Kill();
        Directory.Delete(root, true);
    }

    private static void Click(string text)
    {
        // Tries up to 150 times with 200 ms pauses, about 30 s, listing visible windows and
        // clicking at 10,10 inside the first whose name equals the text exactly.
        for (int i = 0; i < 150; i++)
        {
            foreach (string id in TestTools.Run("xdotool", "search --onlyvisible --name .").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (TestTools.Run("xdotool", "getwindowname " + id).Trim() == text)
                {
                    TestTools.Run("xdotool", "mousemove --window " + id + " 10 10 click 1");
                    return;
                }
            }
            Thread.Sleep(200);
        }
        throw new TimeoutException("no window " + text);
    }

    private void RunTool(string url)
    {
        // upgdummy is the program the test expects to be stopped and started again, and 2.0.1 is
        // what version.ini must hold afterwards.
        var info = new ProcessStartInfo("mono", "PreordainUpgradeTool.exe upgdummy update.zip " + url + " 2.0.1 2.0.0")
        {
            WorkingDirectory = app,
            UseShellExecute = false,
            // The restarted process inherits this pipe and waits on it.
            RedirectStandardInput = true,
        };
        info.EnvironmentVariables["HOME"] = Path.Combine(root, "home");
        info.EnvironmentVariables["TMPDIR"] = Path.Combine(root, "tmp") + Path.DirectorySeparatorChar;
        tool = Process.Start(info);
    }

    [Fact]
    public void UpgradeDownloadsInstallsAndRestarts()
    {
        var zip = new MemoryStream();
        // Disposing the ZipOutputStream finishes the archive and closes the MemoryStream; ToArray
        // still works on a closed MemoryStream.
        using (var stream = new ZipOutputStream(zip))
        {
            foreach (string name in new[] { "readme.txt", "patch/p.txt" })
            {
                byte[] data = Encoding.UTF8.GetBytes("v2 " + name);
                stream.PutNextEntry(new ZipEntry(name));
                stream.Write(data, 0, data.Length);
            }
        }
        byte[] zipBytes = zip.ToArray();
        int port = TestTools.FreePort();
        var server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // Answers a single request with the whole archive, and then the thread ends.
        new Thread(() =>
        {
            HttpListenerContext ctx = server.GetContext();
            ctx.Response.ContentLength64 = zipBytes.Length;
            ctx.Response.OutputStream.Write(zipBytes, 0, zipBytes.Length);
            ctx.Response.Close();
        }) { IsBackground = true }.Start();

        // The app folder gets a database, two cache files and a running copy of sh named upgdummy.
        // That copy stays alive because read waits on its redirected input.
        File.WriteAllText(Path.Combine(app, "CanYin.db"), "db");
        Directory.CreateDirectory(Path.Combine(app, "cache"));
        File.WriteAllText(Path.Combine(app, "cache", "data_0"), "");
        File.WriteAllText(Path.Combine(app, "cache", "data_7"), "");
        File.Copy("/bin/sh", Path.Combine(app, "upgdummy"));
        TestTools.Run("chmod", "+x " + Path.Combine(app, "upgdummy"));
        var running = Process.Start(new ProcessStartInfo(Path.Combine(app, "upgdummy"), "-c \"read x\"") { UseShellExecute = false, RedirectStandardInput = true });

        RunTool("http://127.0.0.1:" + port + "/update.zip");
        Click("升级");
        Assert.True(tool.WaitForExit(60000));
        server.Stop();

        Assert.Equal("2.0.1", File.ReadAllText(Path.Combine(app, "version.ini")));
        Assert.Equal("v2 readme.txt", File.ReadAllText(Path.Combine(app, "readme.txt")));
        // The patch entry is not extracted into app; data_0 is removed from cache while data_7 is
        // kept.
        Assert.False(Directory.Exists(Path.Combine(app, "patch")));
        Assert.False(File.Exists(Path.Combine(app, "cache", "data_0")));
        Assert.True(File.Exists(Path.Combine(app, "cache", "data_7")));
        // The backup lands under the redirected HOME, in a single folder named BAK plus today's
        // date, which holds the database and the tool itself.
        string bak = Directory.GetDirectories(Path.Combine(root, "home", "dalvedexPreordain")).Single();
        Assert.StartsWith("BAK" + DateTime.Now.ToString("yyyyMMdd"), Path.GetFileName(bak));
        Assert.Equal("db", File.ReadAllText(Path.Combine(bak, "CanYin.db")));
        Assert.True(File.Exists(Path.Combine(bak, "PreordainUpgradeTool.exe")));
        // The old upgdummy was stopped and another one started.
        Assert.True(running.HasExited);
        Assert.Contains(Process.GetProcessesByName("upgdummy"), p => p.Id != running.Id);
    }

    [Fact]
    public void FailedDownloadShowsTheErrorAndCloses()
    {
        // FreePort releases its port again, so nothing listens there and the download cannot
        // connect.
        RunTool("http://127.0.0.1:" + TestTools.FreePort() + "/update.zip");
        Click("升级");
        Click("OK");
        Assert.True(tool.WaitForExit(60000));
        Assert.False(File.Exists(Path.Combine(app, "version.ini")));
        // The single log file names DownLoadFile() in its error.
        Assert.Contains("DownLoadFile()", File.ReadAllText(Directory.GetFiles(Path.Combine(app, "log")).Single()));
    }
}
