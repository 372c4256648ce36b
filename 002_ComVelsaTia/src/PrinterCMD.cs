namespace Com.VelsaTia
{
    /// <summary>
    /// Builds raw ESC/POS-style command strings in which each char carries one byte value, so
    /// numeric arguments are meant to fit in 0–255.
    /// </summary>
    public class PrinterCMD
    {
        //设置打印机，初始化
        public string CmdSetPos()
        {
            // The leading "" makes the whole expression string concatenation; without it,
            // (char)0x1b + '@' would add two chars as integers. The same holds for every builder
            // below. ESC @ resets the printer to its power-on settings.
            return "" + (char)0x1b + '@';
        }

        //设置打印机的默认行距3.75mm
        public string CmdNormalLineSpacing()
        {
            return "" + (char)0x1b + '2';
        }

        //设置打印机的自定义行间距
        public string CmdSetLineSpacing(int spacing)
        {
            // spacing is sent as a single raw byte after ESC 3.
            return "" + (char)0x1b + '3' + (char)spacing;
        }

        //回车换行
        public string CmdEnter()
        {
            return '\x0A'.ToString();
        }

        //设置字符对齐方式
        public string CmdTextAlign(int align)
        {
            // align is sent as a raw value; ESC a uses 0 for left, 1 for center and 2 for right.
            return "" + (char)0x1b + 'a' + (char)align;
        }

        /// <summary>
        /// 设置打印字体加粗
        /// </summary>
        /// <param name="bold">1:粗体 0:常规</param>
        /// <returns></returns>
        public string CmdTextBold(int bold)
        {
            return "" + (char)0x1b + 'E' + (char)bold;
        }

        /// <summary>
        /// 蜂鸣调用(订单打印机都不带蜂鸣器
        /// </summary>
        /// <param name="count">蜂鸣次数</param>
        /// <param name="leep"> 蜂鸣时间 (1-9)</param>
        /// <returns></returns>
        public string CmdBeep(int count, int leep)
        {

            return "" + (char)0x1b + 'B' + (char)count + (char)leep;
        }

        public string CmdBeepForYPT(int count, int leep)
        {
            return "" + (char)0x1d + (char)0x07 + (char)count + (char)0x01 + (char)0x01;
        }

        public string CmdBeepForXBY(int count)
        {
            return "" + (char)27 + (char)7 + (char)5 + (char)27 + (char)7 + (char)0;
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public string CmdColor(int color)
        {
            return "" + (char)0x1b + 'r' + (char)color;  //0黑  1红
        }

        /// <summary>
        /// 调整字体大小
        /// </summary>
        public string CmdFontSize(int nfontsize)
        {
            string cmdStr = "";
            // GS ! packs width into the high nibble and height into the low nibble, each as
            // multiplier minus one. Example: 0x11 gives double width and double height, 0x30 gives
            // 4x width at normal height, and 0x44 gives 5x both ways.
            switch (nfontsize)
            {
                case -1:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x00;  //0000 0000 
                    break;
                case 0:
                    //常规
                    cmdStr = "" + (char)0x1d + '!' + (char)0x00;  //0000 0000 
                    break;
                case 1:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x01;  //0000 0001
                    break;
                case 2:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x10;  //0001 0000
                    break;
                case 3:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x11;  //0001 0001
                    break;
                case 4:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x02;  //0000 0010
                    break;
                case 5:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x20;  //0010 0000
                    break;
                case 6:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x22;  //0010 0010
                    break;
                case 7:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x03;  //0000 0011
                    break;
                case 8:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x30;  //0011 0000
                    break;
                case 9:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x33;  //0011 0011
                    break;
                case 10:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x04;  //0000 0100
                    break;
                case 11:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x40;  //0100 0000
                    break;
                case 12:
                    cmdStr = "" + (char)0x1d + '!' + (char)0x44;  //0100 0100
                    break;
                // Sizes outside -1..12 return an empty string, leaving the current size unchanged.
                default:
                    break;
            }
            return cmdStr;
        }


        #region 原厂家的加粗等命令
        /// <summary>
        /// 调整字体大小
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public string CmdFontSizeBTPM280(int size)
        {
            string str = "";
            switch (size)
            {
                case 1:
                    str = "" + (char)0x1c + '!' + (char)0x08;
                    break;
                case 2:
                    str = "" + (char)0x1c + '!' + (char)0x04;
                    break;
                case 3:
                    str = "" + (char)0x1c + '!' + (char)0x0c;
                    break;
                default:
                    // Any size other than 1–3, including 0, sends FS ! with 0x00.
                    str = "" + (char)0x1c + '!' + (char)0x00;
                    break;
            }
            return str;
        }

        public string CmdFontSizeBTPM2801(int size)
        {
            string str = "";
            switch (size)
            {
                case 1:
                    str = "" + (char)0x1B + '!' + (char)0x11;
                    break;
                case 2:
                    str = "" + (char)0x1B + '!' + (char)0x21;
                    break;
                case 3:
                    str = "" + (char)0x1B + '!' + (char)0x31;
                    break;
                default:
                    // Under ESC !, bit 0 selects the smaller font, bit 4 double height and bit 5
                    // double width. 0x31 sets all three, and the default keeps only bit 0.
                    str = "" + (char)0x1B + '!' + (char)0x01;
                    break;
            }
            return str;
        } 
        #endregion

        //控制打印机走纸
        public string CmdPageGO(int line)
        {
            // ESC d feeds the given number of lines, sent as one raw byte.
            return "" + (char)0x1B + 'd' + (char)line;
        }

        /// <summary>
        /// 切纸
        /// </summary>
        /// <returns></returns>
        public string CmdCutPage()
        {
            return "" + (char)0x1B + 'm';

        }

        /// <summary>
        /// 半切
        /// </summary>
        /// <returns></returns>
        public string CmdHalfCutPage()
        {
            // GS V 1 requests a partial cut.
            return "" + (char)0x1d + 'V' + (char)1;
        }

        //查询打印机状态
        public string CmdReturnStatus(int num)
        {
            // DLE EOT n is a real-time status request; the printer answers with one status byte
            // for the chosen n.
            return "" + (char)0x10 + (char)0x04 + (char)num;
        }

        /// <summary>
        /// 查打印机状态
        /// </summary>
        /// <returns></returns>
        public string CmdReturnStatus()
        {
            return "" + (char)0x10 + (char)0x09;
        }

        /// <summary>
        /// //设置条形码高度
        /// </summary>
        /// <param name="num"></param>
        public string CmdTiaoMaHeight(int num)
        {
            // num is the bar code height in dots, sent as one raw byte.
            return "" + (char)0x1d + 'h' + (char)num;
        }

        // 设置条形码宽度
        public string CmdTiaoMaWidth(int num)
        {
            return "" + (char)0x1d + 'w' + (char)num;
        }

        //设置HRI字符打印的位置 num 0  1  2 3
        public string CmdTiaoMaWeiZi(int num)
        {
            // (char) + "H" is already a string, so no leading "" is needed here. GS H selects
            // where the human-readable text prints.
            return (char)0x1d + "H" + (char)num;
        }

        public string CmdTiaoMaStringPosition(int num)
        {
            return "" + (char)0x1d + 'H' + (char)num;
        }

        ///打印条形码编码系统A
        ///打印条形码
        /// Chr$(0) +
        /// Chr$(20) +
        /// Chr$(&H5C) +
        /// Chr$(&H19) +
        /// Chr$(&H9D) +
        /// Chr$(89) +
        /// Chr$(4) +
        /// Chr$(0);
        /// 2.条码的打印
        /// 
        /// 采用Code39 编码系统的条码打印格式为：
        /// 
        /// GS k m d1 ・・・・dk NUL
        /// 
        /// –(4<=m<=12)
        /// 
        /// Code128 编码系统A的条码打印格式为：
        /// 
        /// GS k m N d1 ・・・・dN
        /// 
        /// –(3<=m<=1 1 1, 1<=N<=1 1 0)
        /// –(64<=d<=95)
        /// 
        /// 如欲打印字母.数字或符号,则n的范围为4到1 2.(n就是Hex: 48+ANSI ASCII)
        /// 
        /// 如: 打印"dz@CG#XD"的格式为
        /// 
        /// GS k d z @ C G # X D NUL

        //打印条形码 汉华特殊的一种打印方式
        /// 打印条形码
        /// Chr$(0) + Chr$(20) + Chr$(&H5C) + Chr$(&H19) + Chr$(&H9D) + Chr$(89) + Chr$(4) + Chr$(0);
        /// 
        /// 2.条码的打印
        /// 
        /// 采用Code39 编码系统的条码打印格式为：
        /// 
        /// GS k m d1 ・・・・dk NUL
        ///  
        /// –(4<=m<=12) 
        /// 
        /// Code128 编码系统A的条码打印格式为：
        /// 
        /// GS k m N d1 ・・・・dN 
        ///  
        /// –(3<=m<=1 1 1, 1<=N<=1 1 0) 
        /// –(64<=d<=95) 
        /// 
        /// 如欲打印字母.数字或符号,则n的范围为4到1 2.(n就是Hex: 48+ANSI ASCII) 
        /// 
        /// 如: 打印"dz@CG#XD"的格式为
        /// 
        /// GS k d z @ C G # X D NUL
        /// GS k mN d1 ・・・・dN(NUL) 建议用此条码打印
        /// 
        /// //(3<=m<=111,l<=N<=110)
        /// 
        /// //(64<=d<=95)
        public string CmdTiaoMaPrint(string numstr, E_TIAOMA_CODE code = E_TIAOMA_CODE.Code39)
        {
            // The Code39 form is NUL-terminated, so numstr must not contain a NUL char. The
            // Code128 form starts its data with the code set B selector "{B", counted in the
            // length byte, and each char must stand for one data byte. Any other code falls back
            // to Code39.
            if (code == E_TIAOMA_CODE.Code39)
                return "" + (char)0x1d + 'k' + (char)0x04 + numstr + (char)0;
            else if (code == E_TIAOMA_CODE.Code128B)
                return "" + (char)0x1d + 'k' + (char)0x49 + (char)(numstr.Length + 2) + "{B" + numstr;
            else
                return "" + (char)0x1d + 'k' + (char)0x04 + numstr + (char)0;
        }

        /// <summary>
        /// 打开钱箱
        /// </summary>
        /// <returns></returns>
        public string CmdQianXiang()
        {
            return "" + (char)27 + (char)112 + (char)0 + (char)60 +
                   (char)255;
        }
    }
}
