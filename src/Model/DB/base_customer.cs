/*
 * Carries one customer row as string properties for identifiers, location, address and contact
 * details, inheriting from base_dbtable.
 */
namespace ZenleVio.Model.DB
{
    public class base_customer:base_dbtable
    {
        /// <summary>
        /// All fields, IDs included, are unchecked strings; nothing here enforces format or
        /// uniqueness.
        /// </summary>
        public string CUSTOMER_ID { get; set; }
        public string CUSTOMER_NO { get; set; }
        public string CUSTOMER_NAME { get; set; }
        public string COUNTRY_ID { get; set; }
        public string PROVINCE_ID { get; set; }
        public string CITY_ID { get; set; }
        public string ADDRESS { get; set; }
        public string CONTACTS { get; set; }
        public string TEL { get; set; }
        public string MOBILE { get; set; }
        public string QQ { get; set; }
        public string WECHAT { get; set; }
    }
}
