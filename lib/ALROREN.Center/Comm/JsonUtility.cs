using System.Collections.Generic;
using System.Dynamic;
using Newtonsoft.Json.Linq;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// JSON 与对象的转换
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>
        /// 把 JSON 对象的各个属性转为动态对象 (IDictionary&lt;string, object&gt;) 的成员: 简单值为其 .NET 值，
        /// 对象与数组为其 JSON 文本，null 为 null
        /// </summary>
        public static object ConvertTo(JObject json)
        {
            IDictionary<string, object> obj = new ExpandoObject();
            foreach (var p in json.Properties())
            {
                if (p.Value == null || p.Value.Type == JTokenType.Null || p.Value.Type == JTokenType.Undefined)
                    obj[p.Name] = null;
                else if (p.Value is JValue)
                    obj[p.Name] = ((JValue)p.Value).Value;
                else
                    obj[p.Name] = p.Value.ToString(Newtonsoft.Json.Formatting.None);
            }
            return obj;
        }
    }
}
