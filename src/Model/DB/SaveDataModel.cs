using System.Collections.Generic;

namespace ZenleVio.Model.DB
{
    /// <summary>
    /// Request body for a generic save: names the target table, the operation, and the rows; each
    /// row maps column names to string values.
    /// </summary>
    public class SaveDataModel
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string table_name { get; set; }
        /// <summary>
        /// 操作类型（insert update delete）
        /// </summary>
        public string record_status { get; set; }
        /// <summary>
        /// 表结构
        /// </summary>
        public List<Dictionary<string, string>> data_json { get; set; }
    }
}
