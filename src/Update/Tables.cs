using System.Data;

namespace ZenleVio.Update
{
    /// <summary>
    /// 同步的一张表：表名和从服务器取得的变更行
    /// </summary>
    public class Tables
    {
        /// <summary>
        /// 表名（服务器和本地相同）
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 服务器上时间戳晚于上次同步时间的行
        /// </summary>
        public DataTable Table { get; set; }
    }
}
