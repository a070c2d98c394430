using System.Data;
using Newtonsoft.Json;

namespace FSConfig.Config
{
    /// <summary>
    /// 产品配置：what the configuration picker exports for one device (prices, power, remarks, the
    /// picked options and special items, the bill of materials), kept as JSON in its ConfigData.
    /// </summary>
    public class ProductConfig
    {
        /// <summary>
        /// 标准销售价：the product's sales price plus the picked special items.
        /// </summary>
        public double SalesPrice { get; set; }

        /// <summary>
        /// 标准内部价：the product's internal price plus the picked special items.
        /// </summary>
        public double InnorPrice { get; set; }

        /// <summary>
        /// 配置销售价：the standard sales price plus the picked options; 0 when the product has no
        /// configuration items.
        /// </summary>
        public double ConfigSalesPrice { get; set; }

        /// <summary>
        /// 配置内部价：the standard internal price plus the picked options; 0 when the product has
        /// no configuration items.
        /// </summary>
        public double ConfigInnorPrice { get; set; }

        /// <summary>
        /// 总功率：the power of the picked options that carry one (e.g. the motor), else the
        /// product's standard power.
        /// </summary>
        public double TotalPower { get; set; }

        /// <summary>
        /// 产品备注：the product's name and model.
        /// </summary>
        public string ProductRemark { get; set; }

        /// <summary>
        /// 配置备注：the picked options in words.
        /// </summary>
        public string ConfigRemark { get; set; }

        /// <summary>
        /// 特殊要求：the names of the picked special items.
        /// </summary>
        public string SpecialRemark { get; set; }

        /// <summary>
        /// 配置项：one row per picked option (CONFIGDATA_ID, CONFIGDATA_MAT_ID, CONFIG_NAME,
        /// VALUE_NAME, PRICE, INIOR_PRICE).
        /// </summary>
        public DataTable ConfigItems { get; set; }

        /// <summary>
        /// 特殊配置：one row per picked special item (SPECIAL_ID, SPECIAL_NAME, PRICE,
        /// INIOR_PRICE).
        /// </summary>
        public DataTable SpecialConfig { get; set; }

        /// <summary>
        /// 物料清单：the product's material and the picked options' materials (MATERIAL_NO,
        /// MATERIAL_NAME, MATERIAL_MODEL, QTY); null until the picker makes it.
        /// </summary>
        public DataTable BOM { get; set; }

        /// <summary>
        /// The configuration as JSON text, without the members that are null.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// The configuration that the JSON text holds; null when the text is empty or not JSON.
        /// </summary>
        public static ProductConfig ToObject(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<ProductConfig>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
