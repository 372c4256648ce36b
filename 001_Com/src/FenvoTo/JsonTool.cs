/*
 * Wraps Newtonsoft.Json to turn objects into JSON text and back, and to flatten one JSON object
 * into a dictionary of plain values.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.FenvoTo
{
    /// <summary>
    /// Json序列化工具
    /// </summary>
    public static class JsonTool
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 空文本返回default(T)
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            // Null or empty input gives default(T) instead of a parse error, so callers get null
            // for reference types and zero for numbers.
            if (string.IsNullOrEmpty(json))
                return default(T);
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Json对象转字典，值为可作参数的普通值
        /// </summary>
        public static Dictionary<string, object> ToDictionary(string json)
        {
            // Scalar properties keep their underlying value, so integers arrive as long, while
            // nested objects and arrays become compact JSON text; for example {"a":1,"b":[2]}
            // gives a = 1L and b = "[2]". Input whose top level is not an object makes
            // JObject.Parse throw.
            return JObject.Parse(json).Properties().ToDictionary(p => p.Name, p => p.Value is JValue ? ((JValue)p.Value).Value : p.Value.ToString(Formatting.None));
        }
    }
}
