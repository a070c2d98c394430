namespace FSCommon.DB
{
    /// <summary>
    /// 远程目录数据库（Oracle）句柄：UpdateDBData 从中读取变更的数据
    /// </summary>
    public class DBHandler_Oracle
    {
        /// <summary>
        /// 数据库访问对象
        /// </summary>
        private readonly DBAccess_Oracle m_dbobj = new DBAccess_Oracle();

        /// <summary>
        /// 数据库访问对象
        /// </summary>
        public DBAccess_Oracle dbobj
        {
            get
            {
                return m_dbobj;
            }
        }

        /// <summary>
        /// 连接远程数据库
        /// </summary>
        /// <returns>是否成功；失败时错误在 dbobj.LastDBErrorInfo</returns>
        public bool OpenDataBase()
        {
            return m_dbobj.Open();
        }

        /// <summary>
        /// 断开远程数据库，可重复调用
        /// </summary>
        public void CloseDatabase()
        {
            m_dbobj.Close();
        }
    }
}
