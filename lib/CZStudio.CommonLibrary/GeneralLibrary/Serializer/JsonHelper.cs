/*
 * Newtonsoft.Json wrappers that share one settings object which skips null values. Serialized
 * output omits null members, and deserialization leaves members untouched where the JSON holds
 * null.
 */
using System;
using Newtonsoft.Json;

namespace CZStudio.CommonLibrary.GeneralLibrary.Serializer
{
    /// <summary>
    /// JSON序列化
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// 忽略值为null的成员
        /// </summary>
        private static readonly JsonSerializerSettings NotNullSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// 序列化为JSON，略去值为null的成员
        /// </summary>
        public static string SerializeNotNull(object obj)
        {
            return JsonConvert.SerializeObject(obj, NotNullSettings);
        }

        /// <summary>
        /// JSON转为对象；空字符串时为null
        /// </summary>
        public static object DeSerialize(string json, Type type)
        {
            // Null or empty text returns null before the serializer is reached.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            return JsonConvert.DeserializeObject(json, type);
        }

        /// <summary>
        /// JSON转为对象，跳过值为null的项；空字符串时为null
        /// </summary>
        public static object DeSerializeNotNull(this string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // With null handling set to ignore, {"A":null} keeps A at whatever the type's
            // constructor or initializer set, instead of overwriting it with null.
            return JsonConvert.DeserializeObject(json, type, NotNullSettings);
        }
    }
}
