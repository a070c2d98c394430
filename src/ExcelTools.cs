/*
 * Reads a comma-separated UTF-8 text file into a DataTable, with one row per non-blank line and
 * every cell kept as a trimmed string.
 */
using System.Data;
using System.IO;
using System.Text;

namespace ZenleVio
{
    /// <summary>
    /// 表格文件读取
    /// </summary>
    public static class ExcelTools
    {
        /// <summary>
        /// 读取逗号分隔的表格文件（UTF-8，Excel可另存为此格式）为DataTable；文件不存在时返回null
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <param name="isFirstRowColumn">第一行是否为列名；否则列名为Column1、Column2…</param>
        public static DataTable ExcelToDataTable(string fileName, bool isFirstRowColumn)
        {
            // A missing file gives null, not an empty table.
            if (!File.Exists(fileName))
                return null;
            DataTable dt = new DataTable();
            string[] lines = File.ReadAllLines(fileName, Encoding.UTF8);
            for (int i = 0; i < lines.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(lines[i]))
                    continue;
                string[] cells = lines[i].Split(',');
                // Columns grow to fit the widest line seen so far. A 3-cell line after 2-cell
                // lines adds Column3, and the earlier rows hold DBNull there.
                while (dt.Columns.Count < cells.Length)
                    dt.Columns.Add("Column" + (dt.Columns.Count + 1));
                // Only the first physical line is taken as the header, and only when
                // isFirstRowColumn is set.
                if (i == 0 && isFirstRowColumn)
                {
                    for (int c = 0; c < cells.Length; c++)
                        dt.Columns[c].ColumnName = cells[c].Trim();
                    continue;
                }
                DataRow row = dt.NewRow();
                for (int c = 0; c < cells.Length; c++)
                    row[c] = cells[c].Trim();
                dt.Rows.Add(row);
            }
            return dt;
        }
    }
}
