namespace ZenleVio.Update
{
    /// <summary>
    /// 本地表的一列（取自 pragma table_info）
    /// </summary>
    public class Field
    {
        /// <summary>
        /// 列名
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 声明的类型，如 VARCHAR(32)、INTEGER、DOUBLE、BLOB、TEXT
        /// </summary>
        public string FieldType { get; set; }

        /// <summary>
        /// 是否主键列
        /// </summary>
        public bool IsKey { get; set; }
    }
}
