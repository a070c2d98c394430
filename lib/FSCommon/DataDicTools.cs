/*
 * Lists the dictionary entries under a number prefix from AppInstance.localdb as a DataTable typed
 * as object, which callers cast back to DataTable.
 */
using System.Collections.Generic;
using System.Data;
using CZStudio.CommonLibrary.DataBaseService;

namespace FSCommon
{
    /// <summary>
    /// 本地数据库的数据字典（BASE_DATADIC）
    /// </summary>
    public static class DataDicTools
    {
        /// <summary>
        /// 编号以prefix开头的有效字典项（如楼层"00904-"）：DATADIC_NO、ZH_CN、EN_US，按编号排序；
        /// 数据库未打开或查询失败时返回null
        /// </summary>
        public static object GetDataDic(string prefix)
        {
            if (AppInstance.localdb == null)
            {
                return null;
            }
            List<DBSPParamater> paramList = new List<DBSPParamater>();
            // The % wildcard is added here, so callers pass only the prefix; for example, 00904-
            // matches 00904-01.
            paramList.Add(new DBSPParamater { Name = "@PREFIX", Value = prefix + "%" });
            DataSet ds = AppInstance.localdb.Execute("SELECT DATADIC_NO, ZH_CN, EN_US FROM BASE_DATADIC WHERE DATADIC_NO LIKE @PREFIX AND STATUS = '0' ORDER BY DATADIC_NO ASC", paramList);
            if (ds == null || ds.Tables.Count == 0)
            {
                return null;
            }
            return ds.Tables[0];
        }
    }
}
