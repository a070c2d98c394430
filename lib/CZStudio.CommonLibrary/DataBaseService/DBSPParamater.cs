namespace CZStudio.CommonLibrary.DataBaseService
{
    /// <summary>
    /// 数据库参数：one named parameter of an SQL statement (Name as written in the SQL, e.g.
    /// "@MATERIAL_ID", and its value; DBNull.Value for NULL).
    /// </summary>
    public class DBSPParamater
    {
        /// <summary>
        /// The parameter's name as it stands in the SQL text.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The parameter's value.
        /// </summary>
        public object Value { get; set; }
    }
}
