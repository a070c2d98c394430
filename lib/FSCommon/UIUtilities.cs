/*
 * Builds the picture library catalog menu and catalog tree from the local BASE_CATALOG table, and
 * reports whether AutoCAD has an active document. Both public builders load the table once through
 * LoadCatalogs, then start from the top-level rows and recurse, with ChildRows rescanning the
 * whole table for every item built. A row is top level when its parent number is empty, is not
 * found in the table, or equals its own number; every other row hangs under the row whose
 * CATALOG_NO matches. When the target collection or tree is null, or the local database or query
 * gives no table, nothing is added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace FSCommon
{
    /// <summary>
    /// 界面工具：CAD界面是否可用、图库目录菜单与目录树
    /// </summary>
    public static class UIUtilities
    {
        /// <summary>
        /// 目录树中分组（目录）节点的图片下标
        /// </summary>
        private const int CatalogImageIndex = 10;

        /// <summary>
        /// CAD界面是否可用：有当前活动文档
        /// </summary>
        public static bool CheckValid
        {
            get
            {
                // True only while the DocumentManager has an active MDI document, so it is false
                // when no drawing is open.
                return Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument != null;
            }
        }

        /// <summary>
        /// 按本地目录表（BASE_CATALOG）生成目录菜单：有下级的目录成为子菜单（Tag为空），
        /// 末级目录的Tag为CATALOG_ID并响应单击
        /// </summary>
        public static void InitCatalogMenu(ToolStripItemCollection items, EventHandler onClick)
        {
            // A null collection is left alone and the database is not queried.
            if (items == null)
            {
                return;
            }
            DataTable dt = LoadCatalogs();
            if (dt == null)
            {
                return;
            }
            // An empty parent number makes ChildRows return the top-level rows.
            foreach (DataRow row in ChildRows(dt, string.Empty))
            {
                items.Add(NewMenuItem(dt, row, onClick));
            }
        }

        /// <summary>
        /// 按本地目录表（BASE_CATALOG）生成目录树：节点Name为CATALOG_ID，Tag为CATALOG_NO，
        /// 图片下标为10（目录）
        /// </summary>
        public static void InitCatalogTree(TreeView tree)
        {
            if (tree == null)
            {
                return;
            }
            DataTable dt = LoadCatalogs();
            if (dt == null)
            {
                return;
            }
            // EndUpdate sits in finally so the tree repaints once and is never left suspended if
            // building a node throws.
            tree.BeginUpdate();
            try
            {
                foreach (DataRow row in ChildRows(dt, string.Empty))
                {
                    tree.Nodes.Add(NewTreeNode(dt, row));
                }
            }
            finally
            {
                tree.EndUpdate();
            }
        }

        /// <summary>
        /// 有效目录：CATALOG_ID、CATALOG_NO、ZH_CN、PARENT_CATALOG_NO
        /// </summary>
        private static DataTable LoadCatalogs()
        {
            if (AppInstance.localdb == null)
            {
                return null;
            }
            // Only rows with STATUS '0' are used, and sorting by CATALOG_NO sets sibling order,
            // because ChildRows keeps the table's row order.
            DataSet ds = AppInstance.localdb.Execute("SELECT CATALOG_ID, CATALOG_NO, ZH_CN, PARENT_CATALOG_NO FROM BASE_CATALOG WHERE STATUS = '0' ORDER BY CATALOG_NO ASC");
            if (ds == null || ds.Tables.Count == 0)
            {
                return null;
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// 上级目录编码为parentNo的目录；parentNo为空时取顶级目录（上级编码为空或不在表中）
        /// </summary>
        private static List<DataRow> ChildRows(DataTable dt, string parentNo)
        {
            List<DataRow> rows = new List<DataRow>();
            HashSet<string> allNos = new HashSet<string>();
            // The set of all numbers is only needed for the top-level pass, to spot parents that
            // do not exist in the table.
            if (string.IsNullOrEmpty(parentNo))
            {
                foreach (DataRow row in dt.Rows)
                {
                    allNos.Add(Text(row, "CATALOG_NO"));
                }
            }
            foreach (DataRow row in dt.Rows)
            {
                string parent = Text(row, "PARENT_CATALOG_NO");
                // Example: rows A (parent empty), B (parent A), C (parent Z, which is not in the
                // table), D (parent D). The top-level pass returns A, C and D; the pass for A
                // returns B. A row that is its own parent is kept out of the child pass so it does
                // not become its own child.
                bool isChild = string.IsNullOrEmpty(parentNo)
                    ? (string.IsNullOrEmpty(parent) || !allNos.Contains(parent) || parent == Text(row, "CATALOG_NO"))
                    : (parent == parentNo && parent != Text(row, "CATALOG_NO"));
                if (isChild)
                {
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// 目录的菜单项（含下级目录的子菜单）
        /// </summary>
        private static ToolStripMenuItem NewMenuItem(DataTable dt, DataRow row, EventHandler onClick)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(Text(row, "ZH_CN"));
            item.Name = Text(row, "CATALOG_NO");
            List<DataRow> children = ChildRows(dt, Text(row, "CATALOG_NO"));
            // Leaf catalogs carry CATALOG_ID in Tag and get the click handler; catalogs with
            // children get an empty Tag and no handler, and only hold the submenu.
            if (children.Count == 0)
            {
                item.Tag = Text(row, "CATALOG_ID");
                if (onClick != null)
                {
                    item.Click += onClick;
                }
            }
            else
            {
                item.Tag = string.Empty;
                foreach (DataRow child in children)
                {
                    item.DropDownItems.Add(NewMenuItem(dt, child, onClick));
                }
            }
            return item;
        }

        /// <summary>
        /// 目录的树节点（含下级目录）
        /// </summary>
        private static TreeNode NewTreeNode(DataTable dt, DataRow row)
        {
            // The same image index is used for the normal and the selected image.
            TreeNode node = new TreeNode(Text(row, "ZH_CN"), CatalogImageIndex, CatalogImageIndex);
            node.Name = Text(row, "CATALOG_ID");
            node.Tag = Text(row, "CATALOG_NO");
            foreach (DataRow child in ChildRows(dt, Text(row, "CATALOG_NO")))
            {
                node.Nodes.Add(NewTreeNode(dt, child));
            }
            return node;
        }

        /// <summary>
        /// 列值的文字，空值为空字符串
        /// </summary>
        private static string Text(DataRow row, string column)
        {
            // DBNull becomes an empty string, so callers can compare against empty without null
            // checks.
            return row[column] == DBNull.Value ? string.Empty : row[column].ToString();
        }
    }
}
