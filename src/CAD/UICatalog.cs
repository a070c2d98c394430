/*
 * Reads the command groups and commands from ConfigHelper.Config into one DataTable per group and
 * looks up a single command by its number. It also resolves a number to a display name: first the
 * command's name, then a BASE_CATALOG row in the local database, and finally the number itself.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CZStudio.CommonLibrary.DataBaseService;
using FSCommon;
using FSCommon.DB;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 界面命令目录：bar.dat中的命令组与命令（Cmds），以及图库目录的名称
    /// </summary>
    public static class UICatalog
    {
        /// <summary>
        /// An extension property on DBHandler. It ignores the handler instance and builds a fresh
        /// set of tables on every access.
        /// </summary>
        extension(DBHandler db)
        {
            /// <summary>
            /// 命令表，见GetCommandTable
            /// </summary>
            public Dictionary<string, DataTable> DBCommand => GetCommandTable();
        }

        /// <summary>
        /// 命令表：每个命令组（CmdGroups）一张表，列为命令的no、name、cmd、help；没有配置时为空
        /// </summary>
        public static Dictionary<string, DataTable> GetCommandTable()
        {
            Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>();
            ConfigItem config = ConfigHelper.Config;
            // Missing configuration yields an empty dictionary rather than null.
            if (config == null || config.CmdGroups == null || config.Cmds == null)
            {
                return tables;
            }
            foreach (CmdGroup group in config.CmdGroups)
            {
                DataTable dt = new DataTable(group.name);
                dt.Columns.Add("no");
                dt.Columns.Add("name");
                dt.Columns.Add("cmd");
                dt.Columns.Add("help");
                // Commands join their group when group_no equals the group's no. A command whose
                // group_no matches no group appears in no table.
                foreach (CmdCfg cmd in config.Cmds.Where(c => c.group_no == group.no))
                {
                    dt.Rows.Add(cmd.no, cmd.name, cmd.cmd, cmd.help);
                }
                // Keyed by group name, so a later group with the same name replaces the earlier
                // table.
                tables[group.name] = dt;
            }
            return tables;
        }

        /// <summary>
        /// 编号对应的命令（bar.dat的Cmds）；没有时返回null
        /// </summary>
        public static CmdCfg GetNavItem(string no)
        {
            ConfigItem config = ConfigHelper.Config;
            if (config == null || config.Cmds == null)
            {
                return null;
            }
            // With duplicate numbers, the first command in the list wins.
            return config.Cmds.FirstOrDefault(c => c.no == no);
        }

        /// <summary>
        /// 编号对应的名称：命令的名称，否则是该目录ID（CATALOG_ID）的目录名称，都没有时为编号本身
        /// </summary>
        public static string GetCatalogName(string no)
        {
            CmdCfg cmd = GetNavItem(no);
            if (cmd != null)
            {
                return cmd.name;
            }
            List<DBSPParamater> paras = new List<DBSPParamater>();
            // The number is passed as the @ID parameter, not spliced into the SQL text.
            paras.Add(new DBSPParamater { Name = "@ID", Value = no });
            DataSet ds = AppInstance.localdb.Execute("SELECT ZH_CN FROM BASE_CATALOG WHERE CATALOG_ID = @ID", paras);
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return no;
            }
            return ds.Tables[0].Rows[0]["ZH_CN"].ToString();
        }
    }
}
