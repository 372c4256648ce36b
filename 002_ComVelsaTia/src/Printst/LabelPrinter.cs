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
            Send(string.Format("TEXT {0},{1},\"{2}\",0,{3},{3},\"{4}\"\r\n", x, y, name, size, text));
            if (isBold)
                Send(string.Format("TEXT {0},{1},\"{2}\",0,{3},{3},\"{4}\"\r\n", x + 1, y, name, size, text));
        }

        public override void PrintLabelTiaoMa(int x, int y, int height, int narrow, int wide, string code)
        {
            Send(string.Format("BARCODE {0},{1},\"128\",{2},1,0,{3},{4},\"{5}\"\r\n", x, y, height, narrow, wide, code));
        }

        public override void PrintLabel(int count)
        {
            Send("PRINT " + count + "\r\n");
        }
    }
}
