using Newtonsoft.Json;

namespace FSConfig.Config
{
    /// <summary>
    /// 价格信息：the standard and configured prices of a device, kept as JSON in its ConfigInfo.
    /// </summary>
    public class PriceConfig
    {
        /// <summary>
        /// 标准销售价
        /// </summary>
        public double StandardPrice { get; set; }

        /// <summary>
        /// 标准内部价
        /// </summary>
        public double StandardIniorPrice { get; set; }

        /// <summary>
        /// 配置销售价 (0: not configured)
        /// </summary>
        public double ConfigPrice { get; set; }

        /// <summary>
        /// 配置内部价 (0: not configured)
        /// </summary>
        public double ConfigIniorPrice { get; set; }

        /// <summary>
        /// The prices as JSON text.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// The prices that the JSON text holds; null when the text is empty or not JSON.
        /// </summary>
        public static PriceConfig ToObject(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<PriceConfig>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
