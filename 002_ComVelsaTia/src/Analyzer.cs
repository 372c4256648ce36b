/*
 * Turns one line of print markup into calls on an IPrinter. Execute reads the bracketed tag,
 * passes the rest of the line to Parse to get a case-insensitive key/value map, and then reads
 * typed values through Int and Text with defaults that differ per tag. Lines without a leading
 * bracket, and lines with unknown tags, are printed verbatim followed by a line feed. The class
 * holds no state, so one instance serves every printer type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Com.Dalvedex.Data;
using Com.FenvoTo;

namespace Com.VelsaTia
{
    /// <summary>
    /// 解析一行打印内容并调用打印机方法。行首的标签决定动作，参数为key=value，以&amp;连接，
    /// text参数放在最后，取到行尾；无标签的行按普通文字打印后换行。
    /// [text]align=&amp;size=&amp;bold=&amp;text=  [tiaoma]height=&amp;width=&amp;hri=&amp;align=&amp;size=&amp;code=39|128&amp;text=
    /// [qr]align=&amp;times=&amp;size=&amp;text=  [pic]align=&amp;name=  [beep]count=&amp;leap=&amp;type=  [newlines]count=
    /// [labeltext]x=&amp;y=&amp;size=&amp;bold=&amp;font=&amp;text=  [labeltiaoma]x=&amp;y=&amp;height=&amp;narrow=&amp;wide=&amp;text=
    /// [label]count=  [cutpage]  [openqianxiang]
    /// </summary>
    public class Analyzer
    {
        private static readonly Analyzer analyzer = new Analyzer();

        /// <summary>
        /// 各类打印机共用同一解析，差别由打印机实现
        /// </summary>
        public static Analyzer GetAnalyzer(PrintType printType)
        {
            return analyzer;
        }

        /// <summary>
        /// Splits on '&amp;' into key=value pairs. A pair that begins with text= takes the whole
        /// remainder, so the text may itself contain '&amp;' and '='; for example
        /// "align=1&amp;text=a&amp;b" gives align=1 and text=a&amp;b. A later duplicate key
        /// overwrites an earlier one, and a pair without '=' maps its whole text to an empty value.
        /// </summary>
        private static Dictionary<string, string> Parse(string parameters)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            while (parameters.Length > 0)
            {
                int amp = parameters.IndexOf('&');
                string pair = amp < 0 || parameters.StartsWith("text=", StringComparison.OrdinalIgnoreCase) ? parameters : parameters.Substring(0, amp);
                int eq = pair.IndexOf('=');
                result[eq < 0 ? pair : pair.Substring(0, eq)] = eq < 0 ? "" : pair.Substring(eq + 1);
                // Drops the pair and the '&' after it; when the pair was the whole remainder, the
                // loop ends.
                parameters = pair.Length < parameters.Length ? parameters.Substring(pair.Length + 1) : "";
            }
            return result;
        }

        private static int Int(Dictionary<string, string> p, string key, int defaultValue)
        {
            int value;
            // Missing keys and values that are not integers, including empty ones, fall back to
            // the default.
            return p.ContainsKey(key) && int.TryParse(p[key], out value) ? value : defaultValue;
        }

        private static string Text(Dictionary<string, string> p, string key)
        {
            return p.ContainsKey(key) ? p[key] : "";
        }

        public void Execute(IPrinter ip, BasePrinter printerInfo, string line, bool isZhengDa)
        {
            // The IPrinter methods take the dot-matrix flag as an int, where 1 means dot-matrix.
            int zhenDa = isZhengDa ? 1 : 0;
            if (!line.StartsWith("["))
            {
                ip.PrintText(line, 0, 0, 0, zhenDa);
                ip.PrintEnter();
                return;
            }
            int close = line.IndexOf(']');
            // Tags are lowercased, so they match in any case. A line that starts with '[' but has
            // no ']' gets an empty tag and falls to the default branch, which prints the raw line.
            string tag = close < 0 ? "" : line.Substring(1, close - 1).ToLower();
            Dictionary<string, string> p = Parse(close < 0 ? "" : line.Substring(close + 1));
            switch (tag)
            {
                case "cutpage":
                    ip.CutPage(1);
                    break;
                case "openqianxiang":
                    ip.OpenQianXiang();
                    break;
                case "text":
                    ip.PrintText(Text(p, "text"), Int(p, "align", 0), Int(p, "size", 0), Int(p, "bold", 0), zhenDa);
                    ip.PrintEnter();
                    break;
                case "tiaoma":
                    // Any code value other than exactly 128 prints Code 39. The defaults are
                    // height 80, width 2, hri 2 and centred alignment.
                    ip.PrintTiaoMa(Text(p, "text"), Int(p, "height", 80), Int(p, "width", 2), Int(p, "hri", 2), Int(p, "align", 1), Int(p, "size", 0),
                        Text(p, "code") == "128" ? E_TIAOMA_CODE.Code128B : E_TIAOMA_CODE.Code39);
                    break;
                case "qr":
                    // A positive times overrides size as the number of dots per module; see
                    // PrintQrcode.
                    ip.PrintQrcode(Text(p, "text"), Int(p, "times", 0), Int(p, "align", 1), Int(p, "size", 5));
                    break;
                case "pic":
                    // The name is looked up in the image folder under the program directory, with
                    // surrounding spaces trimmed.
                    ip.PrintPic(Settings.ApplicationRootPath + "image" + Path.DirectorySeparatorChar + Text(p, "name").Trim(), Int(p, "align", 1));
                    break;
                case "beep":
                    ip.PrintBeep(Int(p, "count", 1), Int(p, "leap", 1), Int(p, "type", 0));
                    break;
                case "newlines":
                    ip.PrintNewLines(Int(p, "count", 1));
                    break;
                case "labeltext":
                    // bold counts as true only when its value is exactly 1.
                    ip.PrintLabelText(Int(p, "x", 0), Int(p, "y", 0), Int(p, "size", 1), Int(p, "bold", 0) == 1, Text(p, "text"), Text(p, "font"));
                    break;
                case "labeltiaoma":
                    ip.PrintLabelTiaoMa(Int(p, "x", 0), Int(p, "y", 0), Int(p, "height", 50), Int(p, "narrow", 2), Int(p, "wide", 4), Text(p, "text"));
                    break;
                case "label":
                    ip.PrintLabel(Int(p, "count", 1));
                    break;
                default:
                    ip.PrintText(line, 0, 0, 0, zhenDa);
                    ip.PrintEnter();
                    break;
            }
        }
    }
}
