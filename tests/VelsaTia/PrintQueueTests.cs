/*
 * These tests drive Printer's job queue against a NetPrinterStandIn on a free port. Each test uses
 * a fresh printer ID, written as the only local printer in the settings. The constructor registers
 * that printer before anything listens, so each test chooses when the printer comes online by
 * calling standIn.Start. HoldQueue and ReleaseQueueAndPrint flip the static Printer.isRunning flag
 * so that jobs pile up and then go out. The test then waits for a final marker job's bytes before
 * reading what was received.
 */
using System;
using System.Threading;
using Com.VelsaTia;
using Xunit;

public class PrintQueueTests : IDisposable
{
    /// <summary>
    /// Not started here, so a job sent before Start finds no listener on Port.
    /// </summary>
    private readonly NetPrinterStandIn standIn = new NetPrinterStandIn();
    /// <summary>
    /// Each test instance gets a unique ID, so status entries and queued jobs from one test never
    /// match text looked for by another.
    /// </summary>
    private readonly string id = "queue" + Guid.NewGuid().ToString("N");

    public PrintQueueTests()
    {
        PrintTest.UsePrinter("{\"PrinterID\":\"" + id + "\",\"PrinterType\":1,\"IPAddress\":\"127.0.0.1\",\"Port\":" + standIn.Port + "}");
    }

    public void Dispose()
    {
        // isRunning is static and shared with the other test classes, so it is switched back on
        // even when a test failed while holding the queue.
        Printer.isRunning = true;
        TestTools.WaitUntil(() => !Printer.IsPrinting);
        standIn.Dispose();
        TestSettings.Clear();
    }

    private void HoldQueue()
    {
        // With the flag off and the current job finished, the jobs added next are expected to wait
        // in the queue.
        Printer.isRunning = false;
        TestTools.WaitUntil(() => !Printer.IsPrinting);
    }

    private void ReleaseQueueAndPrint(string last)
    {
        Printer.isRunning = true;
        Printer.PrintContents(id, new[] { last });
        // All assertions on Received come after this wait, so they see at least everything up to
        // the marker.
        TestTools.WaitUntil(() => PrintTest.Count(standIn.Received, last) > 0);
    }

    [Fact]
    public void ReprintIsQueuedOnceAndClearedJobsAreDropped()
    {
        standIn.Start();
        HoldQueue();
        Printer.PrintContents(id, new[] { "清除前" });
        Assert.True(Printer.ClearPrintQueue(id));
        Thread.Sleep(20);
        Printer.PrintContents(id, new[] { "清除后" });
        Printer.PrintContents(id, new[] { "补打一号" }, "reprint-1");
        Printer.PrintContents(id, new[] { "补打一号" }, "reprint-1");
        // ResumePrint takes a job whose state is 未连接 and is expected to print it once.
        Assert.True(Printer.ResumePrint(new PrintDataStruct(id, "续打", PrintState.未连接)));
        ReleaseQueueAndPrint("最后");
        byte[] data = standIn.Received;
        Assert.Equal(1, PrintTest.Count(data, "补打一号"));
        Assert.Equal(0, PrintTest.Count(data, "清除前"));
        Assert.Equal(1, PrintTest.Count(data, "清除后"));
        Assert.Equal(1, PrintTest.Count(data, "续打"));
        // Clearing an unknown printer ID still answers true.
        Assert.True(Printer.ClearPrintQueue("no such printer"));
    }

    [Fact]
    public void JobForAnOfflinePrinterIsRetriedUntilItIsBack()
    {
        // Gathers each event's Status in order, so Assert.Collection can check both the sequence
        // and the count.
        var seen = new System.Collections.Concurrent.ConcurrentQueue<string>();
        Printer.PrintEventHanler handler = (sender, e) => seen.Enqueue(e.Status);
        Printer.PrintStatusChanged += handler;
        try
        {
            // Nothing listens yet, so this job fails and stays pending.
            Printer.PrintContents(id, new[] { "离线单" });
            TestTools.WaitUntil(() => Printer.GetPrintersStatus().Contains("打印异常"), 10);
            // Printing is still true because the failed job is retried rather than dropped.
            Assert.True(Printer.IsPrinting);
            Assert.Contains("{\"PrinterID\":\"" + id + "\",\"IsNormal\":false,\"State\":\"打印异常\"}", Printer.GetPrintersStatus());
            // The retries set 打印异常 again, which raises nothing more.
            Thread.Sleep(500);

            // The next retry then reaches the listener.
            standIn.Start();
            TestTools.WaitUntil(() => !Printer.IsPrinting);
            Assert.Equal(1, PrintTest.Count(standIn.Received, "离线单"));
            Assert.Contains("{\"PrinterID\":\"" + id + "\",\"IsNormal\":true,\"State\":\"打印正常\"}", Printer.GetPrintersStatus());
            // Exactly two events are expected, even though the job failed several times before it
            // printed.
            Assert.Collection(seen,
                status => Assert.Contains("{\"PrinterID\":\"" + id + "\",\"IsNormal\":false,\"State\":\"打印异常\"}", status),
                status => Assert.Contains("{\"PrinterID\":\"" + id + "\",\"IsNormal\":true,\"State\":\"打印正常\"}", status));
        }
        finally
        {
            // The event is static, so the handler is removed to keep it from firing during later
            // tests.
            Printer.PrintStatusChanged -= handler;
        }
    }

    [Fact]
    public void FailedReprintIsNotRetried()
    {
        Printer.PrintContents(id, new[] { "补打失败" }, "reprint-2");
        // The reprint fails because no listener is running.
        TestTools.WaitUntil(() => Printer.GetPrintersStatus().Contains("{\"PrinterID\":\"" + id + "\",\"IsNormal\":false"), 10);
        // Unlike the plain job in the offline test, this marked reprint is expected to leave the
        // queue without a retry.
        TestTools.WaitUntil(() => !Printer.IsPrinting);
        standIn.Start();
        ReleaseQueueAndPrint("之后");
        // Zero copies arrive even after the printer comes up, so the job was not kept for later.
        Assert.Equal(0, PrintTest.Count(standIn.Received, "补打失败"));
    }
}
