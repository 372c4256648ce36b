/*
 * Reads single values from settings.json in the program directory. The whole file is parsed again
 * on every call, so edits take effect without a restart, but each lookup costs a file read.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.FenvoTo
{
    /// <summary>
    /// 本地设置：程序目录下的 settings.json，键对应值，每次调用时读取
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// 程序所在目录，以分隔符结尾
        /// </summary>
        public static string ApplicationRootPath
        {
            get
            {
                string path = AppDomain.CurrentDomain.BaseDirectory;
                // BaseDirectory may or may not end with a separator, and normalizing it lets
                // callers append a file name directly.
                return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// 读取本地设置，文件或键不存在时返回默认值；对象值在T为string时返回其JSON文本
        /// </summary>
        public static T GetLocalSettings<T>(string key, T defaultValue)
        {
            string file = ApplicationRootPath + "settings.json";
            if (!File.Exists(file))
                return defaultValue;
            // Only a missing file falls back to the default; a malformed file or a top-level value
            // that is not an object makes JObject.Parse throw.
            JToken value = JObject.Parse(File.ReadAllText(file))[key];
            if (value == null || value.Type == JTokenType.Null)
                return defaultValue;
            // Objects and arrays requested as string come back as compact JSON text, where
            // ToObject<string> would fail on a container.
            if (typeof(T) == typeof(string) && value is JContainer)
                return (T)(object)value.ToString(Formatting.None);
            // A value that cannot convert to T throws here rather than returning the default.
            return value.ToObject<T>();
        }
    }
}
