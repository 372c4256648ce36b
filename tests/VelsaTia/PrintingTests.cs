using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Com.VelsaTia;
using Xunit;

public class PrintingTests : IDisposable
{
    public PrintingTests()
    {
        Printer.isRunning = true;
    }

    public void Dispose()
    {
        TestSettings.Clear();
    }

    [Fact]
    public void ReceiptPrintsOnANetworkPrinter()
    {
        using (var standIn = new NetPrinterStandIn().Start())
        {
            PrintTest.UsePrinter("{\"PrinterID\":\"net\",\"PrinterType\":1,\"IPAddress\":\"127.0.0.1\",\"Port\":" + standIn.Port + "}");
            // The record is this printer's alone: another ID finds no printer and no name.
            Assert.Null(Printer.GetPrinter("kitchen"));
            Assert.Equal("", Printer.GetPrinterName("kitchen"));
            Assert.True(Printer.PrintContents("net", new[] { PrintTest.Receipt, "[tiaoma]code=128&text=A1" }));
            TestTools.WaitUntil(() => PrintTest.Count(standIn.Received, "\x1dkI\x04{BA1") > 0);
            byte[] data = standIn.Received;
            var cmd = PrintTest.Cmd;
            Assert.Equal(1, PrintTest.Count(data, cmd.CmdTextAlign(1) + cmd.CmdFontSize(3) + cmd.CmdTextBold(1) + "菜么么餐厅\n"));
            Assert.Equal(1, PrintTest.Count(data, cmd.CmdTextAlign(0) + cmd.CmdFontSize(0) + cmd.CmdTextBold(0) + "宫保鸡丁 x1  32.00\n"));
            // ¥ × ° as GB18030 (81 30 84 36, A1 C1, A1 E3), not as single bytes.
            byte[] latin = PrintTest.Bytes(cmd.CmdTextBold(0)).Concat(PrintTest.Gb.GetBytes("单价¥32.00 数量×2 温度30°\n")).ToArray();
            Assert.Equal(1, PrintTest.Count(data, latin));
            Assert.Equal(1, PrintTest.Count(data, "\x1dw\x03" + cmd.CmdTiaoMaWeiZi(2) + cmd.CmdTiaoMaPrint("20261213001")));
            // Code128 data starts with the code set B selector, counted in the length byte.
            Assert.Equal(1, PrintTest.Count(data, "\x1dkI\x04{BA1"));
            // The QR code and the 16x8 picture as GS v 0 raster images.
            Assert.Equal(2, PrintTest.Count(data, cmd.CmdTextAlign(1) + "\x1dv0\0"));
            Assert.Equal(1, PrintTest.Count(data, cmd.CmdTextAlign(1) + "\x1dv0\0\x02\0\x08\0" + new string('\xff', 16)));
            Assert.Equal(1, PrintTest.Count(data, cmd.CmdBeep(2, 1) + cmd.CmdPageGO(4) + cmd.CmdCutPage() + cmd.CmdQianXiang()));
            Assert.Contains("{\"PrinterID\":\"net\",\"IsNormal\":true,\"State\":\"打印正常\"}", Printer.GetPrintersStatus());
        }
    }

    [Fact]
    public void LabelsPrintAsTspl()
    {
        using (var standIn = new NetPrinterStandIn().Start())
        {
            PrintTest.UsePrinter("{\"PrinterID\":\"label\",\"PrinterType\":6,\"IPAddress\":\"127.0.0.1\",\"Port\":" + standIn.Port + "}");
            Printer.PrintContents("label", new[] { "[labeltext]x=10&y=20&size=2&bold=1&text=宫保鸡丁\r\n[labeltiaoma]x=10&y=60&height=50&narrow=2&wide=4&text=6901234567892\r\n[label]count=2" });
            TestTools.WaitUntil(() => PrintTest.Count(standIn.Received, "PRINT 2\r\n") > 0);
            Assert.Equal(PrintTest.Bytes("CLS\r\nTEXT 10,20,\"TSS24.BF2\",0,2,2,\"宫保鸡丁\"\r\nTEXT 11,20,\"TSS24.BF2\",0,2,2,\"宫保鸡丁\"\r\n"
                + "BARCODE 10,60,\"128\",50,1,0,2,4,\"6901234567892\"\r\nPRINT 2\r\n"), standIn.Received);
        }
    }

    [Fact]
    public void ReceiptPrintsOnTheSystemPrinterAsPdf()
    {
        // The cups-pdf queue "PDF" (see .ci/run) writes into the folder named by Out in cups-pdf.conf.
        string outLine = File.ReadAllLines("/etc/cups/cups-pdf.conf").First(l => l.StartsWith("Out "));
        string folder = outLine.Substring(4).Trim().Replace("${HOME}", Environment.GetEnvironmentVariable("HOME"));
        Directory.CreateDirectory(folder);
        var before = Directory.GetFiles(folder, "*.pdf");
        PrintTest.UsePrinter("{\"PrinterID\":\"pdf\",\"PrinterName\":\"PDF\",\"PrinterType\":5}");
        // A picture line with a repeated key still prints and the job goes on.
        Printer.PrintContents("pdf", new[] { PrintTest.Receipt + "\r\n[text]align=2&text=第二页\r\n[pic]align=1&align=1&name=test.png\r\n[text]text=第二页完" });
        string pdf = null;
        TestTools.WaitUntil(() => (pdf = Directory.GetFiles(folder, "*.pdf").Except(before).FirstOrDefault()) != null, 60);
        Assert.NotNull(pdf);
        string text = null;
        TestTools.WaitUntil(() => (text = TestTools.Run("pdftotext", "\"" + pdf + "\" -")).Contains("第二页完"));
        Assert.Matches(new Regex("菜么么餐厅.*宫保鸡丁.*20261213001", RegexOptions.Singleline), text);
        Assert.Matches(new Regex("^Pages: +2$", RegexOptions.Multiline), TestTools.Run("pdfinfo", "\"" + pdf + "\""));
        // Two images on the first page: the QR code and the picture.
        Assert.Equal(2, TestTools.Run("pdfimages", "-list -f 1 -l 1 \"" + pdf + "\"").Split('\n').Count(l => Regex.IsMatch(l, @"^\s+1\s+\d+\s+image")));
    }
}
