using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using FSCommon;

namespace ZenleVio.CAD
{
    public class CADUtilities
    {
        /// <summary>
        /// 打印警告语句
        /// </summary>
        /// <param name="msg"></param>
        public static void CADMsgBox(string msg)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(msg);
        }


        /// <summary>
        /// 计算文字高度
        /// </summary>
        /// <param name="f"></param>
        /// <param name="width"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static double MeasureTextHeight(Font f, int width, string text)
        {
            // The 200x200 bitmap only supplies a Graphics to measure with. Its size does not limit
            // the result, because wrapping comes from width.
            Image image = new Bitmap(200, 200);
            //确定当前系统句柄
            Graphics g = Graphics.FromImage(image);
            SizeF sizef;
            //设置g的度量单位
            g.PageUnit = GraphicsUnit.Pixel;
            //计算字体客户区域
            sizef = g.MeasureString(text, f, width);
            //确定控件高度
            double height = sizef.Height - 2;
            return height;
        }

        /// <summary>
        /// 判断鼠标是否位于CAD控件内部
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static bool CursorIsInArea(Document doc)
        {
            bool flag = true;

            System.Drawing.Point point = new System.Drawing.Point();
            FSCommon.API.GetCursorPos(ref point);
            FSCommon.API.RECT lpRect = new FSCommon.API.RECT();
            System.IntPtr windowhandle = doc.Window.Handle;
            // The window handle is narrowed to 32 bits before the call. Without a window rectangle
            // (no native window) the cursor is not tested.
            bool hasRect = FSCommon.API.GetWindowRect(windowhandle.ToInt32(), ref lpRect);
            // The test adds Left to Right and Top to Bottom, so Right and Bottom are used as if
            // they were width and height. A cursor exactly on an edge counts as outside.
            if (hasRect && (point.X <= lpRect.Left || point.Y <= lpRect.Top || point.X >= lpRect.Left + lpRect.Right || point.Y >= lpRect.Top + lpRect.Bottom))
                flag = false;

            return flag;

        }

        /// <summary>
        /// 将Point3D转为Point2D
        /// </summary>
        /// <param name="point3d"></param>
        /// <returns></returns>
        public static Point2d TransPoint(Point3d point3d)
        {
            return new Point2d(point3d.X, point3d.Y);
        }

        /// <summary>
        /// 获取本地已经加载图块路径（已经加载返回，没有加载返回网络地址）
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="drawStyle"></param>
        /// <returns></returns>
        public static string GetImagePathForGroupName(string groupName, string drawStyle)
        {
            string fileName = null;
            DataTable dt = DataBufferUtilities.LoadImageGroup();
            if (dt != null && dt.Rows.Count > 0)
            {
                // 从产品类型组中获取品牌信息
                DataRow[] drList = dt.Select("DRAW_STYLE = '" + EscapeQuotedValue(drawStyle) + "' AND GROUP_NAME = '" + EscapeQuotedValue(groupName) + "'");
                if (drList != null && drList.Length != 0)
                {
                    // Only the first matching row is used. The value comes from the NAME column,
                    // which is used here as a file name rather than an address.
                    fileName = drList[0]["NAME"].ToString();
                }
            }
            return fileName;
        }

        /// <summary>
        /// 获取图块数据行
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="drawStyle"></param>
        /// <returns></returns>
        public static DataRow GetImageRowForGroupName(string groupName, string drawStyle)
        {
            // Only current rows (ISCURVER = 'Y') with status '0' in the drawing and the price
            // policy are returned. LIMIT 1 keeps a single row.
            string sql = "select b.CATALOG_NO, b.ZH_CN CATALOG_NAME,b.PRICEPOLICY_NO, c.ZH_CN PRICEPOLICY_NAME, b.CODE_PREFIX, b.D_SEARCHPOLICY_NO, b.D_SEARCHPOLICY_NAME, a.* FROM BASE_DRAWING a, BASE_CATALOG b, BASE_PRICEPOLICY c WHERE a.CATALOG_ID = b.CATALOG_ID AND b.PRICEPOLICY_NO = c.PRICEPOLICY_NO AND c.STATUS = '0' AND a.STATUS = '0' AND GROUP_NAME = '{0}' AND DRAW_STYLE = '{1}' AND ISCURVER = 'Y' LIMIT 1";

            string strSql = string.Format(sql, EscapeQuotedValue(groupName), EscapeQuotedValue(drawStyle));

            DataSet ds = FSCommon.AppInstance.localdb.Execute(strSql);
            DataRow dr = null;
            // Tables[0] is read without checking that the DataSet has any tables.
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                dr = ds.Tables[0].Rows[0];
            }

            return dr;
        }

        /// <summary>
        /// 从当前图库中查找
        /// </summary>
        /// <param name="imgID"></param>
        /// <returns></returns>
        public static DataRow GetImageRow(string imgID)
        {
            string sql = "select b.CATALOG_NO, b.ZH_CN CATALOG_NAME, b.PRICEPOLICY_NO, c.ZH_CN PRICEPOLICY_NAME, b.CODE_PREFIX, b.D_SEARCHPOLICY_NO, b.D_SEARCHPOLICY_NAME, a.* FROM BASE_DRAWING a, BASE_CATALOG b, BASE_PRICEPOLICY c WHERE a.CATALOG_ID = b.CATALOG_ID AND b.PRICEPOLICY_NO = c.PRICEPOLICY_NO AND c.STATUS = '0' AND a.STATUS = '0' AND DRAWING_ID = '{0}'";

            string strSql = string.Format(sql, EscapeQuotedValue(imgID));

            DataSet ds = FSCommon.AppInstance.localdb.Execute(strSql);
            DataRow dr = null;
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                dr = ds.Tables[0].Rows[0];
            }

            return dr;
        }

        /// <summary>
        /// 获取图块存储路径
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public static string GetDrawingFolder(emEntityStyle style)
        {
            // The style name becomes a subfolder of the CAD root, e.g. "<root>Door\". The folder
            // is created on first use.
            string folderPath = Constant.con_cadrootpath + style.ToString() + "\\";

            if (!System.IO.Directory.Exists(folderPath))            // 创建存储目录
            {
                System.IO.Directory.CreateDirectory(folderPath);
            };

            return folderPath;
        }

        /// <summary>
        /// 获取本地图块存储文件路径
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="drawStyle"></param>
        /// <returns></returns>
        public static string GetImagePathForLocalFile(string groupName, string drawStyle)
        {
            // 获取网络地址
            string imgPath = GetImagePathForGroupName(groupName, drawStyle);

            if (string.IsNullOrEmpty(imgPath))
                return null;

            // 获取云库图块样式
            FSCommon.emEntityStyle emStyle = (emEntityStyle)Enum.Parse(typeof(emEntityStyle), drawStyle);

            // 获取图块客户端保存路径
            string folder = GetDrawingFolder(emStyle);

            // 从本地数据库获取图块并保存
            DataRow drawingRow = GetImageRowForGroupName(groupName, drawStyle);
            if (drawingRow == null)
                return null;

            // The cache file carries the drawing's version, "<IMG_NAME>_<version>.dwg", the same
            // name SaveImageFromDB writes, so a cached copy of the current version is reused.
            string filePath = folder + imgPath + "_" + drawingRow["DRAWING_VERSION"].ToString() + ".dwg";

            if (System.IO.File.Exists(filePath))
                return filePath;

            // This is reached when the current version is not cached. SaveImageFromDB removes an
            // older version and writes this one.
            return SaveImageFromDB(drawingRow);

        }

        /// <summary>
        /// 保存图块到本地文件夹
        /// </summary>
        /// <param name="drawingRow"></param>
        /// <returns></returns>
        public static string SaveImageFromDB(DataRow drawingRow)
        {
            // 获取图块名称、类型
            string imgName = drawingRow["IMG_NAME"].ToString();
            FSCommon.emEntityStyle emStyle = (emEntityStyle)Enum.Parse(typeof(emEntityStyle), drawingRow["DRAW_STYLE"].ToString());
            string folder = CADUtilities.GetDrawingFolder(emStyle);

            // 获取关联文件名称列表
            string filter = imgName + "_*.dwg";
            string[] fileList = System.IO.Directory.GetFiles(folder, filter);

            // 获取对应版本文件路径
            string filePath = string.Empty;
            if (fileList.Length > 0)
            {
                // The names differ only in the version, so a longer name holds a larger number and
                // the newest version comes first ("Box_10.dwg" before "Box_9.dwg"). The version
                // read below comes from this first entry.
                var orderedList = fileList.OrderByDescending(a => a.Length).ThenByDescending(a => a);

                int startIndex = orderedList.First().LastIndexOf('_');
                int endIndex = orderedList.First().LastIndexOf('.');
                // The version is the text between the last '_' and the last '.', e.g. "Box_12.dwg"
                // gives 12. int.Parse throws if that text is not a whole number.
                int fileVersion = int.Parse(orderedList.First().Substring(startIndex + 1, endIndex - startIndex - 1));

                int dbVersion = int.Parse(drawingRow["DRAWING_VERSION"].ToString());

                if (fileVersion != dbVersion)
                {
                    filePath = folder + imgName + "_" + drawingRow["DRAWING_VERSION"].ToString() + ".dwg";

                    // 删除旧数据
                    if (System.IO.File.Exists(orderedList.First()))
                        System.IO.File.Delete(orderedList.First());
                }
                else
                {
                    // The file returned is the one whose version was read.
                    return orderedList.First();
                }

            }
            else
            {
                filePath = folder + imgName + "_" + drawingRow["DRAWING_VERSION"].ToString() + ".dwg";
            }

            // 保存新图块数据
            byte[] drawingByte = FSCommon.Utilities.UnCompressed(drawingRow["FILE_CONTENT"] as byte[]);
            // FileMode.Create overwrites any file already at this versioned path.
            using (System.IO.FileStream fStream = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                fStream.Write(drawingByte, 0, drawingByte.Length);
            }

            return filePath;
        }

        /// <summary>
        /// 转义查询条件中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeQuotedValue(string value)
        {
            // Doubling single quotes keeps a value inside the quoted literal in both the SQL text
            // and the DataTable filters.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
