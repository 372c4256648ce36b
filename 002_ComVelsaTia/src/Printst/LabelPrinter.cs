/*
 * Drives a label printer over the NetPrinter TCP connection with TSPL text commands instead of
 * ESC/POS. Reset clears the label buffer, the text and barcode calls place items at dot
 * coordinates, and PrintLabel prints the built label count times.
 */
namespace Com.VelsaTia.Printst
{
    /// <summary>
    /// 标签打印机：TSPL命令，经TCP发送
    /// </summary>
    public class LabelPrinter : NetPrinter
    {
        public override PrintType GetPrinterType()
        {
            return PrintType.标签打印机;
        }

        /// <summary>
        /// 清空标签缓存
        /// </summary>
        public override void Reset()
        {
            Send("CLS\r\n");
        }

        /// <summary>
        /// 字体为空时用中文字体TSS24.BF2，加粗时右移一点再打一次
        /// </summary>
        public override void PrintLabelText(int x, int y, int fontSize, bool isBold, string text, string font)
        {
            string name = string.IsNullOrEmpty(font) ? "TSS24.BF2" : font;
            int size = fontSize > 0 ? fontSize : 1;
            // Passing the command as text encodes it with GB18030, so Chinese label text arrives
            // intact. Bold is made by drawing a second copy one dot to the right; for example x=10
            // with bold draws at 10 and 11.
            for (int dx = 0; dx <= (isBold ? 1 : 0); dx++)
                Send("", string.Format("TEXT {0},{1},\"{2}\",0,{3},{3},\"{4}\"\r\n", x + dx, y, name, size, text));
        }

        public override void PrintLabelTiaoMa(int x, int y, int height, int narrow, int wide, string code)
        {
            // The barcode type is fixed at 128 whatever the caller wants.
            Send(string.Format("BARCODE {0},{1},\"128\",{2},1,0,{3},{4},\"{5}\"\r\n", x, y, height, narrow, wide, code));
        }

        public override void PrintLabel(int count)
        {
            Send("PRINT " + count + "\r\n");
        }
    }
}
