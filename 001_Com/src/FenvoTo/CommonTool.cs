/*
 * Gathers independent static helpers. They cover deep copies by serialization, and writing,
 * copying and unzipping files relative to the working directory. They also handle decimal
 * rounding, GB2312 hex text, character filtering, local machine details, weight-unit checks and
 * millisecond timestamps. To16 and To32 are inverses, as are ConvertDateTimeToInt and
 * ConvertStringToDateTime, which GetTimeStamp wraps. The only shared state is the constants used
 * by LocalConnectionStatus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Net;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Microsoft.VisualBasic;
using System.Collections.Specialized;

namespace Com.FenvoTo
{
    public static class CommonTool
    {


        /// <summary>
        /// Win32 call into wininet that reports whether a connection exists and fills dwFlag with
        /// bits that LocalConnectionStatus tests against the two constants below.
        /// </summary>
        [DllImport("winInet.dll")]
        static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);
        private const int INTERNET_CONNECTION_MODEM = 1;//本地系统使用调制解调器连接到因特网，  
        private const int INTERNET_CONNECTION_LAN = 2;//本地系统使用局域网连接到因特网。  


        /// <summary>
        /// Format "N" gives 32 hex digits without hyphens or braces.
        /// </summary>
        public static string GetGuid()
        {
            return Guid.NewGuid().ToString("N");
        }
        #region --深度复制对象--

        /// <summary>
        /// Makes a deep copy through an in-memory BinaryFormatter round trip, so every key and
        /// value must be serializable or Serialize throws. The result is typed object, and callers
        /// cast it back.
        /// </summary>
        public static object CloneObject(Dictionary<string, object> obj)
        {
            if (object.Equals(null, obj))
                return null;

            BinaryFormatter bf = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.Clone));
            MemoryStream ms = new MemoryStream();

            bf.Serialize(ms, obj);
            // Rewinds so Deserialize reads from the start of what was just written.
            ms.Position = 0;

            object objTo = bf.Deserialize(ms);
            ms.Close();

            return objTo;
        }

       /// <summary>
       /// Makes a deep copy through XML serialization, so T needs a public parameterless
       /// constructor and only public read/write members survive. Null input returns default(T).
       /// </summary>
       public static T Clone<T>(T obj)
        {
            T returnValue = default(T);
            if (obj != null)
            {
                XmlSerializer x = new XmlSerializer(typeof(T));
                MemoryStream ms = new MemoryStream();
                x.Serialize(ms, obj);
                ms.Seek(0, SeekOrigin.Begin);
                returnValue = (T)x.Deserialize(ms);
            }
            return returnValue;
        }
        #endregion

        /// <summary>
        /// 获取本机计算机名
        /// </summary>
        /// <returns></returns>
        public static string GetHostName()
        {
            // DNS host name with surrounding white space trimmed.
            return System.Net.Dns.GetHostName().Trim();
        }
        #region --转换布尔类型--
        /// <summary>
        /// Returns true only for a bool true, or for text that trims to "1" or to "true" in any
        /// case. Null, other text and any exception from ToString give false.
        /// </summary>
        public static bool ConvertToBool(object o)
        {
            try
            {
                if (object.Equals(o, null))
                    return false;

                if (o is bool)
                    return (bool)o;

                if (o.ToString().Trim().Equals("1") || o.ToString().Trim().ToUpper().Equals("TRUE"))
                    return true;
            }
            catch
            { }

            return false;
        }
        #endregion

        #region --保存错误日志--
        public static bool WriteFile(string fileName, string content)
        {
            return WriteFile(fileName, content, false);
        }

        /// <summary>
        /// The target path is the current working directory joined with fileName, so fileName may
        /// name subfolders, which are created. Any failure returns false instead of throwing.
        /// </summary>
        public static bool WriteFile(string fileName, string content, bool isAppend)
        {
            try
            {
                var baseFolder = System.IO.Directory.GetCurrentDirectory();
                FileInfo fi = new FileInfo(baseFolder + System.IO.Path.DirectorySeparatorChar + fileName);
                if (!Directory.Exists(fi.DirectoryName)) Directory.CreateDirectory(fi.DirectoryName);
                // Without isAppend the file is emptied first; with it the text goes at its end.
                using (FileStream fs = new FileStream(fi.FullName, isAppend ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    StreamWriter writer = new StreamWriter(fs);
                    // OpenOrCreate leaves the position at 0, so without this seek the text would
                    // overwrite the start of the file.
                    if (isAppend)
                        writer.BaseStream.Seek(0, SeekOrigin.End);
                    writer.WriteLine(content);
                    writer.Flush();
                    writer.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies fileName between folders, creating the target folder and overwriting any existing
        /// target. It returns false when the source is missing, and when the copy throws it logs
        /// the exception and returns false.
        /// </summary>
        public static bool CopyFile(string sourceFolder, string targerFolder, string fileName)
        {
            if (!Directory.Exists(targerFolder))
            {
                Directory.CreateDirectory(targerFolder);
            }
            if (!Directory.Exists(targerFolder))
                return false;

            // A separator is added only when the folder lacks a trailing one, so "C:\a" and
            // "C:\a\" give the same path.
            string sourcePath = sourceFolder + (sourceFolder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? "" : System.IO.Path.DirectorySeparatorChar.ToString()) + fileName;
            string targetPath = targerFolder + (targerFolder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? "" : System.IO.Path.DirectorySeparatorChar.ToString()) + fileName;
            if (!File.Exists(sourcePath))
                return false;

            try
            {
                File.Copy(sourcePath, targetPath, true);
                return true;
            }
            catch (Exception ex)
            {
                FenvoTo.Log.WriteLog("Common CopyFile():\r\n" + ex.ToString());
                return false;
            }
        }
        #endregion
        #region 四舍五入与截取
        /// <summary>
        /// 保留小数点后
        /// </summary>
        /// <param name="value">原始值</param>
        /// <param name="precision">保留小数点后几位</param>
        /// <param name="mode">1=四舍五入，2=截取</param>
        /// <returns></returns>
        public static decimal HandleNum(decimal value, int precision, int mode)
        {
            // With value 2.345 and precision 2, mode 1 gives 2.35, because midpoints round away
            // from zero.
            if (mode == 1)
            {
                return Math.Round(value, precision, MidpointRounding.AwayFromZero);
            }
            else
            {
                // Any other mode truncates by scaling: 2.345 × 100 = 234.5 floors to 234, then
                // divided back gives 2.34. Floor moves toward negative infinity, so -2.345 becomes
                // -2.35.
                decimal tmp = (decimal)Math.Pow(10, precision);
                return Math.Floor(value * tmp) / tmp;
            }
        }
        #endregion

        #region --加解密相关--
        /// <summary>
        /// Hex digits of the GB2312 bytes of s, two a byte (0x0A becomes "0A").
        /// </summary>
        public static string To16(string s)
        {
            // Each byte yields exactly two uppercase digits, so output length is twice the byte
            // count; "A" gives "41".
            System.Text.Encoding gb = System.Text.Encoding.GetEncoding("gb2312");
            byte[] jj = gb.GetBytes(s);
            string outStr = "";
            for (int i = 0; i < jj.Length; ++i)
            {
                outStr += string.Format("{0:X2}", jj[i]);
            }
            return outStr;
        }

        /// <summary> 
        /// 以16进制方式解释原字符串
        /// </summary> 
        /// <param name="hex">原字符串</param>        
        public static string To32(string hex)
        {
            if (hex == null)
                throw new ArgumentNullException("hex");

            // NumberStyles.HexNumber allows trailing white space, so the padded last pair reads as
            // a single digit: "414" becomes "414 " and then bytes 0x41 and 0x04.
            if (hex.Length % 2 != 0)
            {
                hex += " ";//空格
            }

            // 需要将 hex 转换成 byte 数组。     
            byte[] bytes = new byte[hex.Length / 2];

            // Any pair that is not hex, such as "ZZ", surfaces as an ArgumentException naming hex.
            for (int i = 0; i < bytes.Length; i++)
            {
                try
                {
                    // 每两个字符是一个 byte。 
                    bytes[i] = byte.Parse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
                }
                catch
                {
                    // Rethrow an exception with custom message.        
                    throw new ArgumentException("hex is not a valid hex number!", "hex");
                }
            }

            System.Text.Encoding gb = System.Text.Encoding.GetEncoding("gb2312");
            return gb.GetString(bytes);
        }
        #endregion

        /// <summary>
        /// Removes single and double quotes, angle brackets and backslashes; null or empty input
        /// gives an empty string.
        /// </summary>
        public static string ReplaceSpecialCh(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            return value.Replace("'", "").Replace("\"", "").Replace("<", "").Replace(">", "").Replace(@"\", "");
        }

        /// <summary>
        /// 去除字符串中的特殊字符，只留：中文，数字，字母，【-】及常用标点
        /// </summary>
        /// <param name="ch">要去除的字符</param>
        /// <returns>返回只剩：中文，数字，字母，【-】及常用标点组成</returns>
        public static string CharacterRemoval(string ch)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The gate needs at least one letter, digit, Chinese character or hyphen, so text made
            // only of punctuation returns empty even though the second pattern would keep it.
            if (Regex.IsMatch(ch, "[A-Za-z0-9一-龥-]+"))
            {
                // Keeps each run of allowed characters and joins the runs, so "a,b#c" gives
                // "a,bc".
                MatchCollection mc = Regex.Matches(ch, "[A-Za-z0-9,，.。!！?？《》一-龥-]+");
                for (int i = 0; i < mc.Count; i++)
                {
                    sb.Append(mc[i].Value);
                }
            }
            return sb.ToString();
        }

        #region --文件解压，压缩--
        /// <summary>
        /// Extracts every entry under savePath, or under the current folder when savePath is empty.
        /// A missing archive prints a message and returns without throwing.
        /// </summary>
        public static void UnZipFile(string zipFilePath, string savePath)
        {
            if (!File.Exists(zipFilePath))
            {
                Console.WriteLine("Cannot find file '{0}'", zipFilePath);
                return;
            }

            string rootPath = Path.GetFullPath(string.IsNullOrEmpty(savePath) ? "." + Path.DirectorySeparatorChar : savePath);

            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFilePath)))
            {

                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {

                    // Entry names are appended directly to savePath, so savePath needs its own
                    // trailing separator to act as a folder.
                    string directoryName = savePath + theEntry.Name;
                    // Entries whose full path falls outside rootPath, such as names climbing out
                    // with "..", are skipped instead of written.
                    if (!Path.GetFullPath(directoryName).StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine("Skipping entry outside target folder '{0}'", theEntry.Name);
                        continue;
                    }
                    // fileName holds the folder part and unzipFilename the file part; a folder
                    // entry has no file part and only creates its folder.
                    string fileName = Path.GetDirectoryName(directoryName);
                    var unzipFilename = Path.GetFileName(directoryName);

                    // create directory 
                    if (fileName.Length > 0)
                    {
                        Directory.CreateDirectory(fileName);
                    }

                    if (!String.IsNullOrEmpty(unzipFilename))
                    {
                        using (FileStream streamWriter = File.Create(directoryName))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];

                            // Copies the current entry in 2048-byte chunks until Read returns 0,
                            // which marks the end of that entry.
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }

                }
            }
        }

        #endregion

        /// <summary>
        /// 获取本机的IPv4地址
        /// </summary>
        /// <returns></returns>
        public static string GetLocalIP()
        {
            // Returns the first IPv4 address listed by the DNS lookup of this host, or an empty
            // string when there is none; IPv6 addresses are passed over.
            string ip = "";
            IPHostEntry iphostentry = Dns.GetHostEntry(Dns.GetHostName());
            for (int i = 0; i < iphostentry.AddressList.Length; i++)
            {
                if (iphostentry.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                {
                    ip = iphostentry.AddressList[i].ToString();
                    break;
                }
            }
            return ip;
        }


        /// <summary>
        /// 获取本地程序版本
        /// </summary>
        /// <returns></returns>
        public static string GetLocalVersion()
        {
            // version.ini is resolved against the current working directory and returned as raw
            // text, including any line break it ends with.
            if (File.Exists("version.ini"))
            {
                string version = File.ReadAllText("version.ini");
                return version;
            }
            else
                return "";
        }

        /// <summary>
        /// 端简体转换为繁体
        /// </summary>
        /// <param name="content">含简体中</param>
        /// <returns>返回繁体中文</returns>
        public static string ConvertToTraditionalChinese(string content)
        {
            // Uses the Visual Basic StrConv conversion, with locale id 0 selecting the default.
            return Strings.StrConv(content, VbStrConv.TraditionalChinese, 0);
        }


        /// <summary>
        /// 将 IDictionary 转换为 NameValueCollection
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dict"></param>
        /// <returns></returns>
        public static NameValueCollection ToNameValueCollection<TKey, TValue>(this IDictionary<TKey, TValue> dict)
        {
            // Extension method: keys and non-null values become their ToString text, and a null
            // value is stored as null rather than skipped.
            NameValueCollection nameValue = new NameValueCollection();
            foreach (KeyValuePair<TKey, TValue> item in dict)
            {
                string value = null;
                if (item.Value != null) value = item.Value.ToString();
                nameValue.Add(item.Key.ToString(), value);
            }
            return nameValue;
        }

        /// <summary>
        /// Defers entirely to WindowsVersionDetector.
        /// </summary>
        public static string GetOSVersion()
        {
            return WindowsVersionDetector.GetVersion();
        }
        /// <summary>
        /// 获取本机计算机的名称
        /// </summary>
        /// <returns></returns>
        public static string GetMachineName()
        {
            // Unlike GetHostName, this reads Environment.MachineName instead of asking DNS.
            return System.Environment.MachineName;
        }

        /// <summary>
        /// 硬件编码
        /// </summary>
        /// <returns></returns>
        public static string GetHardwareID()
        {
            string hardwareId = "";
            try
            {
                // Reads ProcessorId of the first processor WMI reports, and the break stops after
                // that one. Any WMI error, or a null ProcessorId whose ToString throws, leaves the
                // result empty.
                ManagementClass cimobject = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = cimobject.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    hardwareId += mo.Properties["ProcessorId"].Value.ToString();
                    break;
                }
            }
            catch
            { }
            return hardwareId;
        }

        /// <summary>
        /// 判断本地是否连接外网成功
        /// </summary>
        /// <returns></returns>
        public static bool LocalConnectionStatus()
        {
            // Returns true for a modem or LAN connection. No connection, or flags without either
            // bit, gives false. An exception is logged and counted as connected.
            try
            {
                int dwFlag = 0;
                if (!InternetGetConnectedState(ref dwFlag, 0))
                {
                    Console.WriteLine("LocalConnectionStatus--未连网!");
                    return false;
                }
                if ((dwFlag & INTERNET_CONNECTION_MODEM) != 0)
                {
                    Console.WriteLine("LocalConnectionStatus--采用调制解调器上网。");
                    return true;
                }
                if ((dwFlag & INTERNET_CONNECTION_LAN) != 0)
                {
                    Console.WriteLine("LocalConnectionStatus--采用网卡上网。");
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.WriteLog("LocalConnectionStatus():\r\n" + ex.ToString());
                return true;
            }
        }      

        public static bool IsSetWeightPrecision(string unitName)
        {
            // Exact, case-sensitive match on four unit names; unlike IsWeightUnit it leaves out
            // grams and rejects lower-case "kg".
            if (object.Equals(unitName, "千克") || object.Equals(unitName, "公斤") || object.Equals(unitName, "斤") || object.Equals(unitName, "KG"))
                return true;

            return false;
        }

        public static bool IsWeightUnit(string unitName)
        {
            // Upper-casing lets "kg" and "g" match; a null unitName throws here.
            unitName = unitName.ToUpper();
            if (unitName.Equals("千克") || unitName.Equals("公斤") || unitName.Equals("KG") || unitName.Equals("克") || unitName.Equals("G") || unitName.Equals("斤"))
                return true;

            return false;
        }

        /// <summary>
        /// 时间戳
        /// </summary>
        /// <param name="time">DataTime</param>
        /// <returns></returns>
        public static string GetTimeStamp(DateTime time)
        {
            // Same millisecond count as ConvertDateTimeToInt, as decimal text that
            // ConvertStringToDateTime can read back.
            return ConvertDateTimeToInt(time).ToString();
        }

        /// <summary>
        /// DateTime时间格式转换为Unix时间戳格式
        /// </summary>
        /// <param name="time"> DateTime时间格式</param>
        /// <returns>Unix时间戳格式</returns>
        public static long ConvertDateTimeToInt(DateTime time)
        {
            // The Unix epoch is shifted into local time, so the count is measured from the
            // local-time epoch.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            // A tick is 100 ns, so dividing by 10000 gives milliseconds; one second after the
            // epoch yields 1000.
            long t = (time.Ticks - startTime.Ticks) / 10000;            //除10000调整为13位      

            return t;
        }

        /// <summary>
        /// 时间戳转为C#格式时间
        /// </summary>
        /// <param name="timeStamp">Unix时间戳格式</param>
        /// <returns>C#格式时间</returns>
        public static DateTime ConvertStringToDateTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Appending "0000" multiplies the milliseconds by 10000 to get ticks, the inverse of
            // ConvertDateTimeToInt: "1500" becomes 15000000 ticks, or 1.5 seconds. Non-numeric
            // text makes long.Parse throw.
            long lTime = long.Parse(timeStamp + "0000");
            TimeSpan toNow = new TimeSpan(lTime);

            return dtStart.Add(toNow);
        }
    }
}
