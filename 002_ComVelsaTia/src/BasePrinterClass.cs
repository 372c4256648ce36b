/*
 * Implements IPrinter for ESC/POS-style receipt printers. Each print call builds a command string
 * with PrinterCMD, Send converts it to bytes, and the subclass's Write pushes the bytes to the
 * device. Subclasses supply Open, Close, Write and ReadStatus and may override single print steps;
 * the label methods do nothing here. InitParameter must run first, because it sets the identity
 * and ControlState that PrintReady and CheckPrintJob pass to PrinterControllerFactory. QR codes
 * and pictures are rasterized through PrinterFactory.BitmapParser and sent as GS v 0 raster
 * images.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace Com.VelsaTia
{
    /// <summary>
    /// 打印机驱动基类：按PrinterCMD的ESC/POS命令打印，子类负责收发字节
    /// </summary>
    public abstract class BasePrinterClass : IPrinter
    {
        /// <summary>
        /// The command builder for every ESC/POS step here; it is protected so subclasses can use
        /// it too.
        /// </summary>
        protected PrinterCMD cmd = new PrinterCMD();

        /// <summary>
        /// Kept so that IsInited can tell whether InitParameter has run.
        /// </summary>
        private NameValueCollection parameters;

        public string PrinterID { get; set; }

        public string PrinterName { get; set; }

        public string ShowPrinterName { get; set; }

        private PrintState printState;

        /// <summary>
        /// 状态改变时触发Printer.PrintStatusChanged
        /// </summary>
        public PrintState PrintState
        {
            get { return printState; }
            set
            {
                // Equal values return early, so the change notification fires only on a real
                // transition.
                if (printState == value) return;
                printState = value;
                Printer.OnPrintStatusChanged();
            }
        }

        /// <summary>
        /// 检测状态，决定使用的打印机控制器
        /// </summary>
        public ControlState ControlState { get; set; }

        public bool UsePrintController
        {
            get { return ControlState != ControlState.不控制; }
        }

        public abstract PrintType GetPrinterType();

        public virtual void InitParameter(NameValueCollection paramJson)
        {
            parameters = paramJson;
            PrinterID = paramJson["PrinterID"];
            PrinterName = paramJson["PrinterName"];
            ShowPrinterName = paramJson["ShowPrinterName"];
            int state;
            // A missing or non-numeric ControlState turns status checking off.
            ControlState = int.TryParse(paramJson["ControlState"], out state) ? (ControlState)state : ControlState.不控制;
        }

        public bool IsInited()
        {
            return parameters != null;
        }

        public abstract bool Open();

        public abstract void Close();

        /// <summary>
        /// 写出字节
        /// </summary>
        protected abstract void Write(byte[] bytes);

        /// <summary>
        /// 读取打印机回传的字节，返回字节数
        /// </summary>
        public abstract int ReadStatus(out byte[] buffer);

        /// <summary>
        /// 发送命令和文字，返回发送的字节数：命令中小于256的字符为一个字节，其余按GB18030编码；文字整体按GB18030编码
        /// </summary>
        public int Send(string data, string text = "")
        {
            byte[] bytes = ToBytes(data, text);
            Write(bytes);
            // The count is taken after conversion, so it is larger than the string length when
            // GB18030 multi-byte characters are present.
            return bytes.Length;
        }

        private static readonly Encoding gb18030 = Encoding.GetEncoding("GB18030");

        /// <summary>
        /// Characters below 256 are written as single raw bytes, so command strings can carry any
        /// byte value as a char. Consecutive characters at 256 or above are encoded together as
        /// GB18030; for example data "\x1b\x61\x01中" gives 1B 61 01 followed by the GB18030 bytes
        /// for 中. The text argument is always encoded as a whole, so a character such as é in it
        /// becomes a GB18030 sequence instead of one raw byte.
        /// </summary>
        private static byte[] ToBytes(string data, string text)
        {
            var bytes = new System.Collections.Generic.List<byte>();
            int start = 0;
            while (start < data.Length)
            {
                if (data[start] < 256)
                {
                    bytes.Add((byte)data[start++]);
                    continue;
                }
                int end = start;
                while (end < data.Length && data[end] >= 256) end++;
                bytes.AddRange(gb18030.GetBytes(data.Substring(start, end - start)));
                start = end;
            }
            bytes.AddRange(gb18030.GetBytes(text));
            return bytes.ToArray();
        }

        public virtual void Reset()
        {
            Send(cmd.CmdSetPos());
        }

        public virtual void PrintText(string pszString, int nFontAlign, int nFontSize, int nFontStyle, int ifzhenda)
        {
            // Dot-matrix printers get the two BTPM280 size commands in place of the ordinary
            // font-size command.
            string size = ifzhenda == 1 ? cmd.CmdFontSizeBTPM280(nFontSize) + cmd.CmdFontSizeBTPM2801(nFontSize) : cmd.CmdFontSize(nFontSize);
            // Alignment, size and bold go out as commands and the text as GB18030, all in one
            // write.
            Send(cmd.CmdTextAlign(nFontAlign) + size + cmd.CmdTextBold(nFontStyle), pszString);
        }

        public virtual void PrintEnter()
        {
            Send(cmd.CmdEnter());
        }

        /// <summary>
        /// 走纸4行后切纸
        /// </summary>
        public virtual void CutPage(int pagenum)
        {
            Send(cmd.CmdPageGO(4) + cmd.CmdCutPage());
        }

        public virtual void PrintNewLines(int lines)
        {
            Send(cmd.CmdPageGO(lines));
        }

        /// <summary>
        /// Receipt printers have no label mode, so these three steps do nothing unless a subclass
        /// such as LabelPrinter overrides them.
        /// </summary>
        public virtual void PrintLabel(int count)
        {
        }

        public virtual void PrintLabelText(int x, int y, int fontSize, bool isBold, string text, string font)
        {
        }

        public virtual void PrintLabelTiaoMa(int x, int y, int height, int narrow, int wide, string code)
        {
        }

        /// <summary>
        /// times为每个模块的点数，为0时取size
        /// </summary>
        public void PrintQrcode(string content, int times, int align, int size = 5)
        {
            // The last argument is the scale; for example times 0 with size 5 draws each module as
            // a 5x5 block of dots.
            PrintRaster(PrinterFactory.BitmapParser.ParseQRCode(content), align, times > 0 ? times : size);
        }

        public void PrintPic(string fileName, int align)
        {
            // Pictures print at one dot per pixel.
            PrintRaster(PrinterFactory.BitmapParser.ParseImage(fileName), align, 1);
        }

        public virtual void OpenQianXiang()
        {
            Send(cmd.CmdQianXiang());
        }

        public void PrintTiaoMa(string numstr, int height, int width, int numweizi, int fontalign, int fontsize)
        {
            PrintTiaoMa(numstr, height, width, numweizi, fontalign, fontsize, E_TIAOMA_CODE.Code39);
        }

        public virtual void PrintTiaoMa(string numstr, int height, int width, int numweizi, int fontalign, int fontsize, E_TIAOMA_CODE code)
        {
            // All the barcode settings and the data go out in a single write.
            Send(cmd.CmdTextAlign(fontalign) + cmd.CmdFontSize(fontsize) + cmd.CmdTiaoMaHeight(height) + cmd.CmdTiaoMaWidth(width)
                + cmd.CmdTiaoMaWeiZi(numweizi) + cmd.CmdTiaoMaPrint(numstr, code));
        }

        /// <summary>
        /// printerType为BeepPrinterType的值
        /// </summary>
        public virtual void PrintBeep(int count, int leap, int printerType)
        {
            // A type value that matches no listed printer sends the generic beep command.
            switch ((BeepPrinterType)printerType)
            {
                case BeepPrinterType.莹浦通:
                    Send(cmd.CmdBeepForYPT(count, leap));
                    break;
                case BeepPrinterType.新北洋:
                    Send(cmd.CmdBeepForXBY(count));
                    break;
                default:
                    Send(cmd.CmdBeep(count, leap));
                    break;
            }
        }

        public virtual bool BeginPrint()
        {
            return true;
        }

        public virtual void EndPrint()
        {
        }

        public DeviceStatus PrintReady()
        {
            // With a null controller no check is made, and the printer reports OK at once;
            // CheckPrintJob likewise reports done at once.
            PrintController controller = PrinterControllerFactory.getInstance(this);
            return object.Equals(null, controller) ? DeviceStatus.STATUS_OK : controller.PrinterReady();
        }

        public DeviceStatus CheckPrintJob()
        {
            PrintController controller = PrinterControllerFactory.getInstance(this);
            return object.Equals(null, controller) ? DeviceStatus.STATUS_PRINT_DONE : controller.CheckPrintJob();
        }

        /// <summary>
        /// 以GS v 0光栅位图打印，scale为每个像素的点数
        /// </summary>
        protected virtual void PrintRaster(PrintBitmap bitmap, int align, int scale)
        {
            // Each source pixel becomes a scale-by-scale block, and rows are padded to whole
            // bytes. For example, a 21-pixel QR code at scale 5 is 105 dots wide, giving (105+7)/8
            // = 14 bytes per row and 105 rows.
            int width = bitmap.Width * scale;
            int height = bitmap.Height * scale;
            int bytesPerRow = (width + 7) / 8;
            StringBuilder sb = new StringBuilder(cmd.CmdTextAlign(align));
            // The GS v 0 header with mode 0, followed by the width in bytes and the height in
            // dots, each written low byte first.
            sb.Append((char)0x1d).Append('v').Append('0').Append((char)0)
                .Append((char)(bytesPerRow % 256)).Append((char)(bytesPerRow / 256))
                .Append((char)(height % 256)).Append((char)(height / 256));
            for (int y = 0; y < height; y++)
            {
                for (int b = 0; b < bytesPerRow; b++)
                {
                    int value = 0;
                    for (int bit = 0; bit < 8; bit++)
                    {
                        int x = b * 8 + bit;
                        // Bits fill from the most significant end, so the leftmost dot is bit 7.
                        // Dots beyond width stay 0 as padding, and dividing by scale maps each dot
                        // back to its source pixel.
                        if (x < width && bitmap.IsBlack(x / scale, y / scale)) value |= 0x80 >> bit;
                    }
                    // Each value is below 256, so ToBytes sends it as one raw byte.
                    sb.Append((char)value);
                }
            }
            Send(sb.ToString());
        }
    }
}
