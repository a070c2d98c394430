namespace CZStudio.CommonLibrary.DataBaseService
{
    /// <summary>
    /// 数据库参数：参数名与值，NULL用DBNull.Value
    /// </summary>
    public class DBSPParamater
    {
        /// <summary>
        /// 参数名，与SQL中的写法相同（如@MATERIAL_ID）
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 参数值
        /// </summary>
        public object Value { get; set; }
    }
}
