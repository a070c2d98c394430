namespace FSCommon.DB
{
    /// <summary>
    /// 本地 SQLite 数据库句柄（与 AppInstance.localdb 同一文件的另一连接，供后台同步使用）
    /// </summary>
    public class DBHandler_Sqlite : DBHandler
    {
    }
}
