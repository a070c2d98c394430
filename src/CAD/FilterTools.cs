using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 通过编辑器选择集过滤查找图纸中的对象（当前空间）
    /// </summary>
    public static class FilterTools
    {
        /// <summary>
        /// 按扩展数据应用程序名（标记键）过滤的条件
        /// </summary>
        public static TypedValue[] FilterByXData(string key)
        {
            // Matches any entity with XData registered under key, whatever values that XData
            // holds.
            return new TypedValue[] { new TypedValue((int)DxfCode.ExtendedDataRegAppName, key) };
        }

        /// <summary>
        /// 按条件选择全部对象；没有结果时返回null
        /// </summary>
        public static List<ObjectId> Execute(Editor ed, TypedValue[] values)
        {
            // Any status other than OK, including an empty selection, becomes null rather than an
            // empty list.
            return ToList(ed.SelectAll(new SelectionFilter(values)));
        }

        /// <summary>
        /// 按块名选择全部块参照；没有结果时返回null
        /// </summary>
        public static List<ObjectId> ExecuteByBlockName(string blockName)
        {
            return Execute(BaseTools.ActiveEditor, new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "INSERT"),
                new TypedValue((int)DxfCode.BlockName, blockName)
            });
        }

        /// <summary>
        /// 与直线相交、带标记tag的块参照（直线两端点的交叉窗口）；没有结果时返回null
        /// </summary>
        public static List<BlockReference> ExecuteByLine(string tag, Line line)
        {
            // The line's end points are opposite corners, so everything crossing the line's
            // bounding rectangle is selected, not only what touches the line.
            PromptSelectionResult result = BaseTools.ActiveEditor.SelectCrossingWindow(line.StartPoint, line.EndPoint, BlockFilter(tag));
            // Ids are opened through GetObject, which needs a transaction the caller has already
            // started.
            return ToList(result)?.Select(id => (BlockReference)id.GetObject(OpenMode.ForRead)).ToList();
        }

        /// <summary>
        /// 完全位于图框范围内的对象（不含图框自身）；没有结果时为空列表
        /// </summary>
        public static List<ObjectId> ExecuteByPolygon(Entity frame)
        {
            Extents3d ext = frame.GeometricExtents;
            List<ObjectId> ids = ToList(BaseTools.ActiveEditor.SelectWindow(ext.MinPoint, ext.MaxPoint)) ?? new List<ObjectId>();
            // The frame lies inside its own extents and would otherwise be in the result.
            ids.Remove(frame.ObjectId);
            return ids;
        }

        /// <summary>
        /// 完全位于两角点窗口内、带标记tag（空时不限）的块参照；没有结果时为空列表
        /// </summary>
        public static List<BlockReference> ExecuteByPolygon(Transaction trans, string tag, Point3d pt1, Point3d pt2)
        {
            return ExecuteBlockReferenceByPolygon(trans, tag, pt1, pt2) ?? new List<BlockReference>();
        }

        /// <summary>
        /// 完全位于两角点窗口内、带标记tag（空时不限）的块参照，按mode打开；没有结果时返回null
        /// </summary>
        public static List<BlockReference> ExecuteBlockReferenceByPolygon(Transaction trans, string tag, Point3d pt1, Point3d pt2, OpenMode mode = OpenMode.ForRead)
        {
            PromptSelectionResult result = BaseTools.ActiveEditor.SelectWindow(pt1, pt2, BlockFilter(tag));
            // Objects are opened in the caller's transaction; with ForWrite the caller must commit
            // for edits to stay.
            return ToList(result)?.Select(id => (BlockReference)trans.GetObject(id, mode)).ToList();
        }

        /// <summary>
        /// 块参照、且带标记tag（空时不限）的过滤器
        /// </summary>
        private static SelectionFilter BlockFilter(string tag)
        {
            List<TypedValue> values = new List<TypedValue> { new TypedValue((int)DxfCode.Start, "INSERT") };
            // A null or empty tag drops the XData condition, so every block reference in the
            // window matches.
            if (!string.IsNullOrEmpty(tag))
            {
                values.AddRange(FilterByXData(tag));
            }
            return new SelectionFilter(values.ToArray());
        }

        /// <summary>
        /// 选择结果的对象ID；未选中时为null
        /// </summary>
        private static List<ObjectId> ToList(PromptSelectionResult result)
        {
            return result.Status == PromptStatus.OK ? result.Value.GetObjectIds().ToList() : null;
        }
    }
}
