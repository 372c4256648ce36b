/*
 * Turns numbers into display strings with fixed decimal places, parses some of them back, and
 * checks unit names. The DecimalFormatter overloads round to a given number of places and then
 * strip an all-zero fraction. The money formatters keep exactly two places. Both families map a
 * negative-zero result to zero. ParseFormattedFloatNum and GetSpecialUnitFormatter reuse these
 * strings to produce rounded values.
 */
using System;

namespace Com.FenvoTo
{
    /// <summary>
    /// 数字格式化处理类
    /// </summary>
    public static class Formatter
    {
        /// <summary>
        /// 按照精度保留小数位
        /// </summary>
        /// <param name="value">原值</param>
        /// <param name="precision">精度</param>
        /// <returns></returns>
        public static string DecimalFormatter(decimal value, int precision)
        {
            // The "F" format rounds to precision places, then the "." padded with precision zeros
            // is removed. With precision 2, 12.001 gives "12.00" and then "12", while 12.5 gives
            // "12.50", which contains no ".00" and stays. With precision 0 the text has no point,
            // so nothing is removed.
            string result = value.ToString("F" + precision.ToString()).Replace(".".PadRight(precision + 1, '0'), "");
            // A small negative value that rounds to zero, such as -0.001 with precision 2, gives
            // "-0.00" and then "-0", which becomes "0".
            if (result == "-0")
                result = "0";

            return result;
        }

        public static string DecimalFormatter(double value, int precision)
        {
            string result = value.ToString("F" + precision.ToString()).Replace(".".PadRight(precision + 1, '0'), "");
            if (result == "-0")
                result = "0";

            return result;
        }

        public static string DecimalFormatter(double value)
        {
            // This is the fixed two-place form of the same rule: 3.0 gives "3" and 3.456 gives
            // "3.46".
            string result = value.ToString("F2").Replace(".00", "");
            if (result == "-0")
                result = "0";

            return result;
        }

        public static string DecimalFormatter(decimal value)
        {
            string result = value.ToString("F2").Replace(".00", "");
            if (result == "-0")
                result = "0";

            return result;
        }

        /// <summary>
        /// 保留两位小数点(用于格式化金额)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string DecimalMoneyFormatter(decimal value)
        {
            // Two decimals are always kept, so 5 gives "5.00". Only the negative-zero text is
            // replaced.
            string result = value.ToString("F2");
            if (result == "-0.00")
                result = "0.00";

            return result;
        }

        /// <summary>
        /// 保留两位小数点(用于格式化金额)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string DecimalMoneyFormatter(float value)
        {
            string result = value.ToString("F2");
            if (result == "-0.00")
                result = "0.00";

            return result;
        }

        /// <summary>
        /// 解析后保留两位小数点
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static decimal ParseFormattedFloatNum(decimal value)
        {
            // The value round-trips through the two-place string, so 3.14159 becomes 3.14.
            return Decimal.Parse(DecimalMoneyFormatter(value));
        }

        /// <summary>
        /// 解析后按指定精度小数点
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static decimal ParseFormattedFloatNum(decimal value, int precision)
        {
            // A fraction that is not all zeros keeps its trailing zeros, so 2.5 with precision 2
            // is parsed back from "2.50".
            return Decimal.Parse(DecimalFormatter(value, precision));
        }

        /// <summary>
        /// 根据单位名称小数位数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetUnitFormatter(decimal value, string unitName)
        {
                return DecimalFormatter(value);
        }

        /// <summary>
        /// 检查指定单位名称是否需要设定重量3位精度
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsSetWeightPrecision(string unitName)
        {
            // This is a plain case-sensitive comparison, so "kg" returns false here although
            // IsWeightUnit accepts it.
            if (unitName == "千克" || unitName == "公斤" || unitName == "斤" || unitName == "KG")
                return true;

            return false;
        }

        /// <summary>
        /// 如果非整数则形如:1.234,否则保留2位小数点
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetSpecialUnitFormatter(decimal value)
        {
            // Rounds to three places first. 5 gives "5.000", which is trimmed to "5". 1.2 gives
            // "1.200", and because decimal.Parse keeps the parsed scale, ToString returns "1.200".
            string result = DecimalFormatter(value, 3);
            return decimal.Parse(result).ToString();
        }


        /// <summary>
        /// 是否是重量单位
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        public static bool  IsWeightUnit(string unitName)
        {
            // Upper-casing lets "kg" and "g" match. A null unitName throws here.
            unitName = unitName.ToUpper();
            if (unitName.Equals("千克")  ||  unitName.Equals("公斤") || unitName.Equals("KG") || unitName.Equals("克")  || unitName.Equals("G")  || unitName.Equals("斤") )
            {
                return true;
            }
            return false;
        }
    }
}
