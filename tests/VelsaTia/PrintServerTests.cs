/*
 * These tests print through a print server, which is the example program run under mono from its
 * own copy of the build folder. Two NetPrinterStandIns are started. One is the client's local
 * printer in the test settings, and the other is the server's, so the place where the bytes land
 * shows which side printed. The constructor turns on useprintserver and points serveraddr at a
 * free port. A test must call StartServer before anything listens there. A test that never calls
 * it exercises the unreachable case. Post sends a BinaryFormatter-serialized argument array
 * straight to the server's printremote endpoint, bypassing Printer. Dispose kills the server and
 * deletes its folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using Com.VelsaTia;
using Xunit;

/// <summary>
/// The client is this test process; the print server is the example run with "printserver" from a
/// folder of its own, whose "localprinter" is another network printer stand-in.
/// </summary>
public class PrintServerTests : IDisposable
{
    private readonly NetPrinterStandIn clientPrinter = new NetPrinterStandIn().Start();
    private readonly NetPrinterStandIn serverPrinter = new NetPrinterStandIn().Start();
    /// <summary>
    /// The port is only picked here; nothing binds it until StartServer runs.
    /// </summary>
    private readonly int serverPort = TestTools.FreePort();
    private readonly string id = "client" + Guid.NewGuid().ToString("N");
    private string serverDir;
    private Process server;

    public PrintServerTests()
    {
        // The client's record carries the same ID as the server's but the port of clientPrinter.
        TestSettings.Write("{\"useprintserver\":\"1\",\"serveraddr\":\"127.0.0.1:" + serverPort + "\",\"localprinter\":"
            + "{\"PrinterID\":\"" + id + "\",\"PrinterType\":1,\"IPAddress\":\"127.0.0.1\",\"Port\":" + clientPrinter.Port + "}}");
    }

    public void Dispose()
    {
        if (server != null && !server.HasExited) server.Kill();
        if (serverDir != null) Directory.Delete(serverDir, true);
        clientPrinter.Dispose();
        serverPrinter.Dispose();
        TestSettings.Clear();
    }

    private void StartServer()
    {
        serverDir = PrintTest.CopyExample();
        // The server's own settings map the same printer ID to serverPrinter, so one ID resolves
        // to a different printer on each side.
        File.WriteAllText(Path.Combine(serverDir, "settings.json"), "{\"localprinter\":{\"PrinterID\":\"" + id + "\",\"PrinterType\":1,\"IPAddress\":\"127.0.0.1\",\"Port\":" + serverPrinter.Port + "}}");
        // Standard output is redirected so that the startup line can be read below.
        server = Process.Start(new ProcessStartInfo("mono", "Example.exe printserver http://127.0.0.1:" + serverPort + "/")
        {
            UseShellExecute = false, WorkingDirectory = serverDir, RedirectStandardInput = true, RedirectStandardOutput = true,
        });
        // ReadLine blocks until the server writes its first line, so no request is sent before
        // that announcement.
        Assert.StartsWith("print server on", server.StandardOutput.ReadLine());
    }

    private string Post(object[] parameters)
    {
        // The method query parameter names the server call, here ReceiveToPrint.
        var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + serverPort + "/printremote?method=ReceiveToPrint");
        request.Method = "POST";
        // The request body is the serialized object array, and the response body is read back as
        // text, such as "True".
        using (Stream stream = request.GetRequestStream())
            new BinaryFormatter().Serialize(stream, parameters);
        using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
            return reader.ReadToEnd();
    }

    [Fact]
    public void JobPrintsOnTheServersPrinterOncePerMark()
    {
        StartServer();
        Assert.True(Printer.PrintContents(id, new[] { "服务器单" }));
        TestTools.WaitUntil(() => PrintTest.Count(serverPrinter.Received, "服务器单") > 0);

        // The arguments are the ID, the contents, a mark and an empty fourth value. A repeated
        // mark still answers True.
        Assert.Equal("True", Post(new object[] { id, new[] { "同一单" }, "mark-1", "" }));
        Assert.Equal("True", Post(new object[] { id, new[] { "同一单" }, "mark-1", "" }));
        Assert.Equal("True", Post(new object[] { id, new[] { "下一单" }, "mark-2", "" }));
        // Waiting for the mark-2 job gives any second copy of "同一单" time to arrive before the
        // count is taken.
        TestTools.WaitUntil(() => PrintTest.Count(serverPrinter.Received, "下一单") > 0);

        byte[] printed = serverPrinter.Received;
        Assert.Equal(1, PrintTest.Count(printed, "服务器单"));
        Assert.Equal(1, PrintTest.Count(printed, "同一单"));
        // Nothing reaches the client's printer while the server is up.
        Assert.Empty(clientPrinter.Received);
    }

    [Fact]
    public void ServerForgetsItsOldestMarks()
    {
        // Contents that are no list fail to print, so each new mark answers false and a
        // remembered one true.
        var printServer = new PrintServer();
        // An in-process PrintServer is used here, with no HTTP involved.
        Assert.False(printServer.ReceiveToPrint(id, 0, "m0"));
        Assert.True(printServer.ReceiveToPrint(id, 0, "m0"));
        // Together with m0 this makes 202 distinct marks, so fewer than 202 can be held once m0 is
        // forgotten.
        for (int i = 1; i <= 201; i++)
            printServer.ReceiveToPrint(id, 0, "m" + i);
        // False shows that m0 was dropped and taken as new, and this call records it again.
        Assert.False(printServer.ReceiveToPrint(id, 0, "m0"));
        // The newest mark is still remembered after m0 was re-added.
        Assert.True(printServer.ReceiveToPrint(id, 0, "m201"));
    }

    [Fact]
    public void JobPrintsOnTheClientsPrinterWhenTheServerIsDown()
    {
        // This is the day's log file under the application root.
        string log = Com.FenvoTo.Settings.ApplicationRootPath + "log/" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
        // Counts the logged PrintServerSync WebException entries, each counted as one failed
        // attempt to reach the server.
        Func<int> tries = () => File.Exists(log) ? PrintTest.Count(File.ReadAllBytes(log), "PrintServer PrintServerSync():\r\nSystem.Net.WebException") : 0;
        // Earlier runs that day may already have logged entries, so only the increase is checked.
        int before = tries();
        // StartServer is never called, so nothing answers on serverPort.
        Assert.True(Printer.PrintContents(id, new[] { "本机单" }));
        TestTools.WaitUntil(() => PrintTest.Count(clientPrinter.Received, "本机单") > 0);
        Assert.Equal(1, PrintTest.Count(clientPrinter.Received, "本机单"));
        // Three failed attempts are expected before the job prints on the local printer.
        Assert.Equal(3, tries() - before);
    }
}
