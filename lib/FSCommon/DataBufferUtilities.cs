/*
 * Reads base data from the shared database in AppInstance.localdb, either as whole tables for
 * lists and trees or as a single text value. Every query goes through Query, which returns null
 * when the database is not set or the query fails. FirstValue turns that, and an empty result,
 * into an empty string, so the three lookups give an empty string rather than null. Values are
 * passed as named @ parameters, except the language column name, which comes from
 * Internationalize.Language.
 */
using System.Collections.Generic;
using System.Data;
using CZStudio.CommonLibrary.DataBaseService;

namespace FSCommon
{
    /// <summary>
    /// 从本地数据库读取分组、目录、楼层、编码策略等基础数据
    /// </summary>
    public static class DataBufferUtilities
    {
        /// <summary>
        /// 楼层数据字典的编号前缀
        /// </summary>
        private const string FloorDicPrefix = "00904-";

        /// <summary>
        /// 成套组合分组：COMPOSE_GROUP_ID、COMPOSE_GROUP_NO、COMPOSE_GROUP_NAME
        /// </summary>
        public static DataTable LoadComposeGroupData()
        {
            // Only rows with STATUS '0' are read. When localdb is not set, the result is null, not
            // an empty table.
            return Query("SELECT COMPOSE_GROUP_ID, COMPOSE_GROUP_NO, COMPOSE_GROUP_NAME FROM DSBASE_COMPOSE_GROUP WHERE STATUS = '0' ORDER BY COMPOSE_GROUP_NO ASC");
        }

        /// <summary>
        /// 当前版本图例的分组：DRAW_STYLE、GROUP_NAME 和图块名 NAME
        /// </summary>
        public static DataTable LoadImageGroup()
        {
            // IMG_NAME is renamed in the result, so callers read that column as NAME.
            return Query("SELECT DRAW_STYLE, GROUP_NAME, IMG_NAME AS NAME FROM BASE_DRAWING WHERE STATUS = '0' AND ISCURVER = 'Y' ORDER BY GROUP_NAME ASC, IMG_NAME ASC");
        }

        /// <summary>
        /// 可选的物料分组：MAT_GROUP_ID
        /// </summary>
        public static DataTable LoadCatalogGroup()
        {
            return Query("SELECT MAT_GROUP_ID FROM BASE_MAT_GROUP WHERE STATUS = '0'");
        }

        /// <summary>
        /// 由楼层名称（中文）取楼层编号（数据字典00904-xx的DATADIC_NO）；没有时返回空字符串
        /// </summary>
        public static string GetFloorNo(string floorName)
        {
            if (string.IsNullOrEmpty(floorName))
            {
                return string.Empty;
            }
            // Example: for floorName 一层 the prefix parameter becomes 00904-%. If several entries
            // share that name, the smallest DATADIC_NO wins because of the ascending order.
            return FirstValue("SELECT DATADIC_NO FROM BASE_DATADIC WHERE DATADIC_NO LIKE @PREFIX AND ZH_CN = @NAME ORDER BY DATADIC_NO ASC",
                new DBSPParamater { Name = "@PREFIX", Value = FloorDicPrefix + "%" }, new DBSPParamater { Name = "@NAME", Value = floorName });
        }

        /// <summary>
        /// 由目录ID（CATALOG_ID）取目录编码（CATALOG_NO）；没有时返回空字符串
        /// </summary>
        public static string GetCatalogNo(string catalogId)
        {
            if (string.IsNullOrEmpty(catalogId))
            {
                return string.Empty;
            }
            return FirstValue("SELECT CATALOG_NO FROM BASE_CATALOG WHERE CATALOG_ID = @ID", new DBSPParamater { Name = "@ID", Value = catalogId });
        }

        /// <summary>
        /// 由编码策略编号（数据字典DATADIC_NO）取当前语言的策略名称；没有时返回空字符串
        /// </summary>
        public static string GetCodePolicyName(string policyNo)
        {
            if (string.IsNullOrEmpty(policyNo))
            {
                return string.Empty;
            }
            // A column name cannot be a parameter, so it is joined into the SQL. Language returns
            // only ZH_CN or EN_US.
            return FirstValue("SELECT " + Internationalize.Language() + " FROM BASE_DATADIC WHERE DATADIC_NO = @NO", new DBSPParamater { Name = "@NO", Value = policyNo });
        }

        /// <summary>
        /// 执行查询（参数写作@名称），返回第一个结果表；数据库未打开或无结果表时返回null
        /// </summary>
        private static DataTable Query(string sql, params DBSPParamater[] paras)
        {
            if (AppInstance.localdb == null)
            {
                return null;
            }
            // The params array is copied into a list, so queries with and without parameters use
            // the same Execute overload; with no parameters the list is empty.
            DataSet ds = AppInstance.localdb.Execute(sql, new List<DBSPParamater>(paras));
            if (ds == null || ds.Tables.Count == 0)
            {
                return null;
            }
            // Only the first table is used; any further result sets are ignored.
            return ds.Tables[0];
        }

        /// <summary>
        /// 查询结果第一行第一列的文字；没有时返回空字符串
        /// </summary>
        private static string FirstValue(string sql, params DBSPParamater[] paras)
        {
            DataTable dt = Query(sql, paras);
            // A DBNull cell passes this test, and its ToString is an empty string, so a NULL value
            // also gives an empty string.
            if (dt == null || dt.Rows.Count == 0 || dt.Rows[0][0] == null)
            {
                return string.Empty;
            }
            return dt.Rows[0][0].ToString();
        }
    }
}
