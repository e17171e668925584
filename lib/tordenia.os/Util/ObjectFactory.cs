/*
 * Keeps one service instance per type, shared by all callers, and wraps Json.NET serialization and
 * deserialization.
 */
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json;

namespace tordenia.os.Util
{
    /// <summary>
    /// 对象工厂: 服务实例 (每个类型一个) 与 JSON 序列化
    /// </summary>
    public static class ObjectFactory
    {
        private static readonly ConcurrentDictionary<Type, object> Services = new ConcurrentDictionary<Type, object>();

        public static T GetService<T>()
        {
            // Under contention GetOrAdd may run the factory more than once, but only one instance
            // per type is kept. T needs a public parameterless constructor, otherwise
            // CreateInstance throws.
            return (T)Services.GetOrAdd(typeof(T), t => Activator.CreateInstance(t));
        }

        public static T JsonDeserialize<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string JsonSerialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// 序列化，时间为 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public static string JsonSerializeWithFormat(this object value)
        {
            // Dates are written as yyyy-MM-dd HH:mm:ss instead of Json.NET's default ISO 8601 form
            // with a T separator.
            return JsonConvert.SerializeObject(value, new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm:ss" });
        }
    }
}
