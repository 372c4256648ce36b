/*
 * Adapts the printer interface to a Windows printer driver. Instead of sending bytes, calls
 * between BeginPrint and EndPrint build pages in memory, each holding lines of styled text runs
 * and bitmap pictures. PrintText adds a run to the current line, PrintEnter closes the line,
 * CutPage starts a new page, and PrintRaster turns QR codes and pictures into Bitmaps. EndPrint
 * drops empty pages and prints the rest through PrintDocument, drawing each page with DrawPage.
 * Barcodes print as their digits only, and the label, beep and cash drawer calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;

namespace Com.VelsaTia.Printst
{
    /// <summary>
    /// 系统打印机：BeginPrint与EndPrint之间记下文字、条码号、图片和二维码，CutPage结束一页，
    /// EndPrint时由PrintDocument打印到名为PrinterName的打印机
    /// </summary>
    public class SystemPrinter : BasePrinterClass
    {
        /// <summary>
        /// One piece of text with its own font; the runs of a line are drawn side by side.
        /// </summary>
        private class Run
        {
            public string Text;
            public Font Font;
            public int Align;
        }

        /// <summary>
        /// A rendered QR code or picture that occupies its own vertical space on the page.
        /// </summary>
        private class Picture
        {
            public Image Image;
            public int Align;
        }

        /// <summary>
        /// 每页的内容：List&lt;Run&gt;为一行，Picture为一张图
        /// </summary>
        private List<List<object>> pages;
        /// <summary>
        /// The runs of the line still being built; the line joins the current page at PrintEnter.
        /// </summary>
        private List<Run> line;

        public override PrintType GetPrinterType()
        {
            return PrintType.系统打印机;
        }

        public override bool Open()
        {
            // Succeeds only when PrinterName exactly matches the name of an installed printer;
            // nothing is held open.
            return PrinterSettings.InstalledPrinters.Cast<string>().Contains(PrinterName);
        }

        public override void Close()
        {
        }

        /// <summary>
        /// 系统打印机不接受原始命令
        /// </summary>
        protected override void Write(byte[] bytes)
        {
            // Every inherited step that would call Send is overridden in this class, so none of
            // them reaches this method.
            throw new NotSupportedException("系统打印机不接受原始命令");
        }

        public override int ReadStatus(out byte[] buffer)
        {
            buffer = new byte[0];
            return 0;
        }

        public override bool BeginPrint()
        {
            // Starts with one empty page. BeginPrint must run before any print call, because the
            // lists are null until then.
            pages = new List<List<object>> { new List<object>() };
            line = new List<Run>();
            return true;
        }

        public override void Reset()
        {
        }

        public override void PrintText(string pszString, int nFontAlign, int nFontSize, int nFontStyle, int ifzhenda)
        {
            // E_PRINT_FONT 0-12 对应 1-5 倍
            float size = 9f * ((nFontSize + 2) / 3 + 1);
            // The size formula above gives 9pt for size 0, 18pt for sizes 1-3, 27pt for 4-6 and
            // 45pt for 12. Only style 1 is bold, and each run gets a new Font.
            line.Add(new Run { Text = pszString, Font = new Font("SimSun", size, nFontStyle == 1 ? FontStyle.Bold : FontStyle.Regular), Align = nFontAlign });
        }

        public override void PrintEnter()
        {
            // An empty line still gets one empty run, so DrawPage has a font to measure and a
            // runs[0] to read its alignment from.
            if (line.Count == 0) PrintText("", 0, 0, 0, 0);
            pages[pages.Count - 1].Add(line);
            line = new List<Run>();
        }

        public override void CutPage(int pagenum)
        {
            // Flushes a pending line so it stays on the page being ended.
            if (line.Count > 0) PrintEnter();
            pages.Add(new List<object>());
        }

        public override void PrintNewLines(int lines)
        {
            // Each blank line is an empty run, so its height follows the default 9pt font.
            for (int i = 0; i < lines; i++) PrintEnter();
        }

        /// <summary>
        /// 打印条码号
        /// </summary>
        public override void PrintTiaoMa(string numstr, int height, int width, int numweizi, int fontalign, int fontsize, E_TIAOMA_CODE code)
        {
            // Only the digits are printed, as text, in the given alignment and size.
            PrintText(numstr, fontalign, fontsize, 0, 0);
            PrintEnter();
        }

        /// <summary>
        /// 二维码和图片作为一张图记在当前页
        /// </summary>
        protected override void PrintRaster(PrintBitmap bitmap, int align, int scale)
        {
            // A picture starts on its own line, after any pending text.
            if (line.Count > 0) PrintEnter();
            Bitmap image = new Bitmap(bitmap.Width * scale, bitmap.Height * scale);
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                    image.SetPixel(x, y, bitmap.IsBlack(x / scale, y / scale) ? Color.Black : Color.White);
            pages[pages.Count - 1].Add(new Picture { Image = image, Align = align });
        }

        /// <summary>
        /// 无钱箱
        /// </summary>
        public override void OpenQianXiang()
        {
        }

        /// <summary>
        /// 无蜂鸣器
        /// </summary>
        public override void PrintBeep(int count, int leap, int printerType)
        {
        }

        public override void EndPrint()
        {
            // EndPrint without BeginPrint, or a second EndPrint, does nothing.
            if (pages == null) return;
            if (line.Count > 0) PrintEnter();
            // Empty pages, such as the one CutPage leaves after the last cut, are skipped; pages
            // is then set to null, so a later EndPrint without BeginPrint returns early.
            List<List<object>> toPrint = pages.Where(p => p.Count > 0).ToList();
            pages = null;
            if (toPrint.Count == 0) return;
            using (PrintDocument doc = new PrintDocument())
            {
                doc.PrinterSettings.PrinterName = PrinterName;
                // StandardPrintController prints without the progress dialog that the default
                // controller shows.
                doc.PrintController = new StandardPrintController();
                int index = 0;
                // index counts the pages drawn, and HasMorePages stays true until the last
                // non-empty page is done.
                doc.PrintPage += (sender, e) =>
                {
                    DrawPage(e.Graphics, e.MarginBounds, toPrint[index++]);
                    e.HasMorePages = index < toPrint.Count;
                };
                doc.Print();
            }
        }

        /// <summary>
        /// Align 1 centres, 2 right-aligns, and any other value left-aligns. For example, with
        /// bounds from 0 to 500 and a width of 100, the result is 200 for centre and 400 for right.
        /// </summary>
        private static float X(RectangleF bounds, float width, int align)
        {
            if (align == 1) return bounds.Left + (bounds.Width - width) / 2;
            if (align == 2) return bounds.Right - width;
            return bounds.Left;
        }

        /// <summary>
        /// 以磅为单位绘制，margin为百分之一英寸
        /// </summary>
        private static void DrawPage(Graphics g, Rectangle margin, List<object> items)
        {
            g.PageUnit = GraphicsUnit.Point;
            // Margin bounds come in hundredths of an inch, and 0.72 converts them to points at 72
            // per inch; for example 100 becomes 72pt.
            RectangleF bounds = new RectangleF(margin.X * 0.72f, margin.Y * 0.72f, margin.Width * 0.72f, margin.Height * 0.72f);
            float y = bounds.Top;
            foreach (object item in items)
            {
                Picture picture = item as Picture;
                if (picture != null)
                {
                    // Pixel width and height are drawn as points, so a 105-pixel QR code is 105pt
                    // wide.
                    g.DrawImage(picture.Image, X(bounds, picture.Image.Width, picture.Align), y, picture.Image.Width, picture.Image.Height);
                    y += picture.Image.Height;
                    continue;
                }
                List<Run> runs = (List<Run>)item;
                SizeF[] sizes = runs.Select(r => g.MeasureString(r.Text, r.Font)).ToArray();
                // A line's alignment comes from its first run, and the total measured width
                // positions the whole line as one block.
                float x = X(bounds, sizes.Sum(s => s.Width), runs[0].Align);
                for (int i = 0; i < runs.Count; i++)
                {
                    g.DrawString(runs[i].Text, runs[i].Font, Brushes.Black, x, y);
                    x += sizes[i].Width;
                }
                // The tallest run sets how far the next line moves down.
                y += sizes.Max(s => s.Height);
            }
        }
    }
}
