using System;
using Com.VelsaTia;
using Xunit;

/// <summary>
/// Each ControlState's controller asks the network printer stand-in for its status through the
/// driver that Printer.GetPrinter makes from the "localprinter" record.
/// </summary>
public class ControllerTests : IDisposable
{
    public void Dispose()
    {
        TestSettings.Clear();
    }

    private static void Check(ControlState state, string printerState, DeviceStatus ready, DeviceStatus done)
    {
        using (var standIn = new NetPrinterStandIn().Start(printerState))
        {
            // The ID joins the state, the printer state and a Guid, so each case gets a record of
            // its own.
            string id = state + printerState + Guid.NewGuid().ToString("N");
            // PrinterType 1 with an address and port, and ControlState stored as its number.
            PrintTest.UsePrinter("{\"PrinterID\":\"" + id + "\",\"PrinterType\":1,\"IPAddress\":\"127.0.0.1\",\"Port\":" + standIn.Port + ",\"ControlState\":" + (int)state + "}");
            IPrinter printer = Printer.GetPrinter(id);
            Assert.True(printer.Open());
            try
            {
                // Only 不控制 turns the print controller off.
                Assert.Equal(state != ControlState.不控制, printer.UsePrintController);
                Assert.Equal(ready, printer.PrintReady());
                Assert.Equal(done, printer.CheckPrintJob());
            }
            finally
            {
                printer.Close();
            }
        }
    }

    [Theory]
    [InlineData(ControlState.通用)]
    [InlineData(ControlState.爱印)]
    [InlineData(ControlState.新北洋)]
    [InlineData(ControlState.芯烨)]
    [InlineData(ControlState.不控制)]
    public void NormalPrinterIsReadyAndDone(ControlState state)
    {
        // A normal printer gives STATUS_OK before printing and STATUS_PRINT_DONE after, whatever
        // the controller.
        Check(state, "normal", DeviceStatus.STATUS_OK, DeviceStatus.STATUS_PRINT_DONE);
    }

    [Theory]
    [InlineData(ControlState.通用, "paperout", DeviceStatus.STATUS_PAPEREND, DeviceStatus.STATUS_PAPEREND)]
    [InlineData(ControlState.爱印, "paperout", DeviceStatus.STATUS_PAPEREND, DeviceStatus.STATUS_PAPEREND)]
    [InlineData(ControlState.新北洋, "paperout", DeviceStatus.STATUS_PAPEREND, DeviceStatus.STATUS_PAPEREND)]
    [InlineData(ControlState.芯烨, "paperout", DeviceStatus.STATUS_PAPEREND, DeviceStatus.STATUS_PAPEREND)]
    [InlineData(ControlState.爱印, "coveropen", DeviceStatus.STATUS_COVEROPEN, DeviceStatus.STATUS_COVEROPEN)]
    [InlineData(ControlState.新北洋, "coveropen", DeviceStatus.STATUS_COVEROPEN, DeviceStatus.STATUS_COVEROPEN)]
    [InlineData(ControlState.芯烨, "coveropen", DeviceStatus.STATUS_COVEROPEN, DeviceStatus.STATUS_COVEROPEN)]
    // 通用 reads only the paper sensor, so an open cover passes.
    [InlineData(ControlState.通用, "coveropen", DeviceStatus.STATUS_OK, DeviceStatus.STATUS_PRINT_DONE)]
    [InlineData(ControlState.通用, "offline", DeviceStatus.STATUS_OFFLINE, DeviceStatus.STATUS_DEVTIMEOUT)]
    [InlineData(ControlState.爱印, "offline", DeviceStatus.STATUS_OFFLINE, DeviceStatus.STATUS_OFFLINE)]
    [InlineData(ControlState.新北洋, "offline", DeviceStatus.STATUS_OFFLINE, DeviceStatus.STATUS_DEVTIMEOUT)]
    [InlineData(ControlState.芯烨, "offline", DeviceStatus.STATUS_OFFLINE, DeviceStatus.STATUS_DEVTIMEOUT)]
    [InlineData(ControlState.新北洋, "error", DeviceStatus.STATUS_ABNORMAL, DeviceStatus.STATUS_ABNORMAL)]
    [InlineData(ControlState.芯烨, "error", DeviceStatus.STATUS_ABNORMAL, DeviceStatus.STATUS_ABNORMAL)]
    // 新北洋 clears an undone job and an ended clear-stop-print with DLE 06 07 08 n, then is ready.
    [InlineData(ControlState.新北洋, "undone", DeviceStatus.STATUS_OK, DeviceStatus.STATUS_PRINT_DONE)]
    [InlineData(ControlState.新北洋, "stopend", DeviceStatus.STATUS_OK, DeviceStatus.STATUS_PRINT_DONE)]
    public void StatusFollowsThePrintersAnswer(ControlState state, string printerState, DeviceStatus ready, DeviceStatus done)
    {
        Check(state, printerState, ready, done);
    }
}
