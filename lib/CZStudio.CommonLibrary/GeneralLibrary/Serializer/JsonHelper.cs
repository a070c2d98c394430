using System;
using Newtonsoft.Json;

namespace CZStudio.CommonLibrary.GeneralLibrary.Serializer
{
    /// <summary>
    /// JSON 序列化：turns objects into JSON text and back (Newtonsoft.Json).
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Settings that leave out members whose value is null, both ways.
        /// </summary>
        private static readonly JsonSerializerSettings NotNullSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// The object as JSON text, without the members whose value is null.
        /// </summary>
        public static string SerializeNotNull(object obj)
        {
            return JsonConvert.SerializeObject(obj, NotNullSettings);
        }

        /// <summary>
        /// The object of the given type that the JSON text describes; null for empty text.
        /// </summary>
        public static object DeSerialize(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            return JsonConvert.DeserializeObject(json, type);
        }

        /// <summary>
        /// The object of the given type that the JSON text describes; null values in the text
        /// are skipped, so those members keep the values that the type gives them. Null for
        /// empty text.
        /// </summary>
        public static object DeSerializeNotNull(this string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            return JsonConvert.DeserializeObject(json, type, NotNullSettings);
        }
    }
}
