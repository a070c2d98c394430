/*
 * Zooms the editor's current view so that one entity's geometric extents fill it.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 视图工具
    /// </summary>
    public static class ViewTableTools
    {
        /// <summary>
        /// 把当前视图缩放到实体的范围（保持视图宽高比）
        /// </summary>
        public static void ZoomObject(Editor ed, ObjectId entId)
        {
            using (Transaction trans = entId.Database.TransactionManager.StartTransaction())
            {
                Extents3d ext = ((Entity)trans.GetObject(entId, OpenMode.ForRead)).GeometricExtents;
                // The transaction only reads the extents; the view is changed through the editor,
                // not the database.
                trans.Commit();
                ViewTableRecord view = ed.GetCurrentView();
                double ratio = view.Width / view.Height;
                // Picks the view width that fits both sides at the current aspect ratio. With
                // ratio 2, extents 100×80 give max(100, 80×2) = 160, so the height becomes 80.
                double width = Math.Max(ext.MaxPoint.X - ext.MinPoint.X, (ext.MaxPoint.Y - ext.MinPoint.Y) * ratio);
                view.CenterPoint = new Point2d((ext.MinPoint.X + ext.MaxPoint.X) / 2, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2);
                // 实体只是一个点时保持原缩放
                if (width > 0)
                {
                    view.Width = width;
                    view.Height = width / ratio;
                }
                ed.SetCurrentView(view);
            }
        }
    }
}
