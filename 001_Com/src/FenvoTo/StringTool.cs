/*
 * Provides static text conversions. These are hex and Base64 encodings of text through Chinese
 * code pages, removal of a fixed set of special characters, an integer pattern check, and
 * rendering of numbers as Chinese numerals or money amounts. ConvertNumToChinese finds the runs of
 * digits in a text and rebuilds each one through NumberToChinese. NumberToChinese recurses on the
 * digits after the first and on 10000 or 100000000 segments. No state is kept between calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
namespace Com.FenvoTo
{
    public static class StringTool
    {
        /// <summary>
        /// 将字符串转换成一个16进制数
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ToHex16String(string s)
        {
            // Each byte of the gb2312 encoding becomes two uppercase hex digits, so A gives 41 and
            // a two-byte Chinese character gives four digits. Hex16ToString reverses this with the
            // same code page.
            System.Text.Encoding utf8;
            utf8 = System.Text.Encoding.GetEncoding("gb2312");
            byte[] bytes = utf8.GetBytes(s);
            string h = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                // Two digits a byte, so 0x0A gives "0A".
                h += string.Format("{0:X2}", bytes[i]);
            }
            return h;
        }

        /// <summary>
        /// 将一个16进制的数转换成一个字符串
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static string Hex16ToString(string hex)
        {
            if (hex == null)
                throw new ArgumentNullException("hex");
            if (hex.Length % 2 != 0)//：要把16进制的字符串转成字符串，如果16进制的字符串的长度是奇数就补"20"
            {
                // An odd-length input gets a space (0x20) appended, so the last digit is a byte of
                // its own: "414" gives the bytes 41 and 04.
                hex += " ";
            }
            byte[] ba = new byte[hex.Length / 2];//新建一个只有是原字符串的长度一半的字节数组（因为一个字节包含两个16进制的数据）
            for (int i = 0; i < ba.Length; i++)//用字节数组把16进制的字符串穿起来
            {
                try
                {
                    // Any pair that is not hex, such as zz, is rethrown as an ArgumentException
                    // naming the hex parameter.
                    ba[i] = byte.Parse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber); //截取16进制的字符串，两个长度放到ba字节数组中

                }
                catch
                {
                    throw new ArgumentException("hex is not a valid hex number!", "hex");
                }
            }
            System.Text.Encoding utf8;
            utf8 = System.Text.Encoding.GetEncoding("gb2312");
            return utf8.GetString(ba);
        }


        /// <summary>
        /// 加密Base64
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string EncodeBase64(string code)
        {
            // GB18030 is used both here and in DecodeBase64, so the two round-trip, while Base64
            // made from another encoding decodes to different characters. A null code throws from
            // GetBytes, before the try is reached.
            byte[] b = System.Text.Encoding.GetEncoding("GB18030").GetBytes(code);
            string result;
            try
            {
                result = Convert.ToBase64String(b);
            }
            catch
            {
                result = code;
            }
            return result;
        }

        /// <summary>
        /// 解密Base64
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string DecodeBase64(string code)
        {
            string result;
            // Text that is not valid Base64 falls back to returning the input.
            try
            {
                // A null code is also caught here, and the null is returned unchanged.
                byte[] b = Convert.FromBase64String(code);
                result = System.Text.Encoding.GetEncoding("GB18030").GetString(b);
            }
            catch
            {
                result = code;
            }


            return result;
        }


        /// <summary>
        /// 处理输入的特殊字符  不支持多空格
        /// </summary>
        /// <returns></returns>
        public static string FilterSpecialCharacters(string value)
        {
            // Null and empty input give an empty string. Otherwise each of the nine characters
            // below is removed everywhere it occurs, so a<b>\n becomes ab.
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            return value.Replace("'", "").Replace("\"", "").Replace("<", "").Replace(">", "")
                .Replace("\\", "").Replace("/", "").Replace("\t", "").Replace("\n", "").Replace("\r", "");

        }

        /// <summary>
        /// 传入的字符串可以为int类型
        /// </summary>
        /// <returns></returns>
        public static bool IsInt(string value)
        {
            // At least one digit from 1 to 9 is required and only digits are allowed. So 7 and 007
            // match, while 0, 000, -5, 1.0 and the empty string do not. A null value throws
            // ArgumentNullException from Regex.IsMatch.
            string pattern = @"^[0-9]*[1-9][0-9]*$";
            return Regex.IsMatch(value, pattern);

        }


        /// <summary>
        /// 传入的字符串 消除特殊字符
        /// </summary>
        /// <returns></returns>
        public static string ReplaceSpecialCh(string value)
        {
            // Removes the same nine characters as FilterSpecialCharacters and gives the same empty
            // result for null or empty input.
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            return value.Replace("'", "").Replace("\"", "").Replace("<", "").Replace(">", "")
                .Replace("\\", "").Replace("/", "").Replace("\t", "").Replace("\n", "").Replace("\r", "");

        }

        /// <summary>
        /// 转化为中文
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string ConvertNumToChinese(string content)
        {
            //如果含有元字 那么他就不会处理了
            if (content.Contains("元"))
                return content;
            //取出所有的数字段
            string cmsg = Regex.Replace(content, @"[^\d.\d]", "@^");

            // Every character that is neither a digit nor a dot has been turned into the @^
            // marker, so splitting on it leaves only the runs of digits and dots: 桌12号3.5 gives 12
            // and 3.5.
            string[] carr = cmsg.Split(new string[] { "@^" }, StringSplitOptions.RemoveEmptyEntries);


            // Each run is replaced only where no digit or dot sits directly before or after it.
            // This keeps the run 2 from changing the 2 inside 12.
            foreach (string num in carr)
            {
                decimal numNew;
                // Runs that do not parse as a decimal, such as 1.2.3 or a lone dot, are skipped
                // and stay as they are.
                if (!Decimal.TryParse(num, out numNew))
                {

                    continue;
                }
                // The decimal's own text is split at the dot. Its integer part must fit an int, so
                // larger values are left as digits.
                string[] cms = numNew.ToString().Split('.');
                //满足数据格式要求
                if ((cms.Length == 2 || cms.Length == 1) && !string.IsNullOrEmpty(cms[0]))
                {
                    //满足数量少于数字范围的要求
                    int intPart;
                    if (!Int32.TryParse(cms[0], out intPart)) continue;

                    StringBuilder sb = new StringBuilder();
                    sb.Append(NumberToChinese(intPart));
                    // Fraction digits are converted one at a time, so 3.25 gives 三点二五 and 12.5
                    // gives 一十二点五.
                    if (cms.Length == 2 && !string.IsNullOrEmpty((cms[1])))
                    {
                        sb.Append("点");
                        foreach (var ch in cms[1])
                        {

                            sb.Append(NumberToChinese(int.Parse(ch.ToString())));
                        }

                    }

                    //把字符段全部替换
                    content = Regex.Replace(content, @"(?<![\d.])" + Regex.Escape(num) + @"(?![\d.])", sb.ToString());
                }
            }
            return content;
        }




       


        #region +金额转大写
        /// <summary>
        /// 转换金额到大写
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static string ConvertToMoney(decimal x)
        {
            // The format string places a marker letter beside each digit position. The pattern
            // then drops everything before the first non-zero digit and collapses runs of zeros
            // together with their markers. Each match is replaced by whatever its b and z groups
            // still hold.
            string fmt = x.ToString(@"#L#E#D#C#K#E#D#C#J#E#D#C#I#E#D#C#H#E#D#C#G#E#D#C#F#E#D#C#.0B0A");
            string pattern = @"((?<=-|^)[^1-9]*)|((?'z'0)[0A-E]*((?=[1-9])|(?'-z'(?=[F-L\.]|$))))|((?'b'[F-L])(?'z'0)[0A-L]*((?=[1-9])|(?'-z'(?=[\　.]|$))))";
            string r = Regex.Replace(fmt, pattern, "${b}${z}");
            // Each remaining character is swapped for the character of the lookup string at the
            // index given by its code minus the code of '-'. The order of the lookup string must
            // therefore line up with the characters the earlier steps can emit.
            return Regex.Replace(r, @".", m => "负元空零壹贰叁肆伍陆柒捌玖空空空空空空空分角拾佰仟萬億兆京垓秭穰"[m.Value[0] - '-'].ToString());

        }

        /// <summary>
        /// 将整数转换成中文数字
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static string NumberToChinese(int number)
        {
            string @return;
            string numberstr = number.ToString();
            // 六位以上按万、亿分段: 100000 为 一十万, 100005 为 一十万零五.
            if (numberstr.Length > 5)
            {
                // Nine or more digits split at 100000000, and six to eight at 10000. A 零 is
                // inserted when the low part is shorter than the unit allows: 1000500 splits into
                // 100 and 500, giving 一百万零五百, and 100000005 gives 一亿零五.
                int unit = numberstr.Length > 8 ? 100000000 : 10000;
                int low = number % unit;
                return NumberToChinese(number / unit) + (unit == 10000 ? "万" : "亿") + (low == 0 ? "" : (low < unit / 10 ? "零" : "") + NumberToChinese(low));
            }
            // Only the first digit is mapped here. The number 0 reaches the default branch and
            // gives 零.
            string _first = numberstr.Substring(0, 1);
            switch (_first)
            {
                case "1":
                    @return = "一";
                    break;
                case "2":
                    @return = "二";
                    break;
                case "3":
                    @return = "三";
                    break;
                case "4":
                    @return = "四";
                    break;
                case "5":
                    @return = "五";
                    break;
                case "6":
                    @return = "六";
                    break;
                case "7":
                    @return = "七";
                    break;
                case "8":
                    @return = "八";
                    break;
                case "9":
                    @return = "九";
                    break;
                case ".":
                    @return = "点";
                    break;
                default:
                    @return = "零";
                    break;
            }
            // The leading digit and its unit are emitted, then the rest is handled recursively.
            // For 25, this gives 二 + 十 + NumberToChinese(5) = 二十五; a zero rest adds nothing
            // (10 gives 一十), and inner zeros add one 零 (105 gives 一百零五).
            if (numberstr.Length > 1)
            {
                switch (numberstr.Length)
                {
                    case 2:
                        @return += "十"; break;
                    case 3:
                        @return += "百"; break;
                    case 4:
                        @return += "千"; break;
                    case 5:
                        @return += "万"; break;
                    default:
                        @return += ""; break;

                }
                int rest = int.Parse(numberstr.Substring(1, numberstr.Length - 1));
                if (rest != 0)
                    @return += (numberstr[1] == '0' ? "零" : "") + NumberToChinese(rest);
            }
            return @return;
        }

        #endregion



    }
}
