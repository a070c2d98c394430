/*
 * Builds a left-side copy of an axis block: the user drags a new horizontal line into place, then
 * each axis-number entity inside the source block's extents is copied beside that line, and the
 * line and the copies are linked through handles stored in their properties. MakeOtherLeftAxis
 * works in the caller's transaction: it creates an anonymous block record, drags a reference to
 * it, then fills AxisOtherAttr and each copy's EntityAttr, while CopyAttributes moves an
 * original's XData onto its copy in its own transaction.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using ZenleVio.Model;
using System.Collections.Generic;
using FSCommon;

namespace ZenleVio.CAD.DrawingTools
{
    public partial class AxisDrawingTools : MakeDrawingBase
    {
        /// <summary>
        /// 绘制一层其他轴号
        /// </summary>
        public static void MakeOtherLeftAxis(Transaction trans, ObjectId oid)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var editor = doc.Editor;
            var db = doc.Database;
            var blkref = trans.GetObject(oid, OpenMode.ForRead) as BlockReference;
            if (blkref == null) return;
            // The line is 2400 shorter than the source block's height: extents from Y=0 to Y=12000
            // give a length of 9600, so the line runs from x=-9600 to the block origin.
            double length = blkref.GeometricExtents.MaxPoint.Y - blkref.GeometricExtents.MinPoint.Y - 2400;
            //打开图块表，读取
            var bt = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead);
            //定义图块表记录，用于放置图块表记录的ID
            var blkrec = new BlockTableRecord();
            //构造图块的名称
            blkrec.Name = "*U";

            var line = new Line();
            line.StartPoint = new Point3d(-length, 0, 0);
            line.EndPoint = new Point3d(0, 0, 0);
            line.ColorIndex = 7;

            blkrec.AppendEntity(line);

            //向图块表添加图块表记录并且将其添加到事务中
            if (!bt.IsWriteEnabled)
            {
                // Add needs the block table open for write, and it was opened for read above.
                bt.UpgradeOpen();
            }
            bt.Add(blkrec);
            trans.AddNewlyCreatedDBObject(blkrec, true);
            // Read after the record is added to the table, so it is the name the record carries in
            // the database.
            var blockName = blkrec.Name;

            var br = new BlockReference(Point3d.Origin, blkrec.ObjectId);

            //将移动对象放入列表
            var entList = new EntityList(new Entity[0]);
            entList.Add(br);
            var jig = new EntsMoveJig(entList);
            var result = editor.Drag(jig);
            // A cancelled drag returns before anything reaches model space; the preview reference
            // and the new block definition, already in the table, are dropped.
            if (result.Status != PromptStatus.OK)
            {
                br.Dispose();
                blkrec.Erase();
                return;
            }

            //打开模型空间
            var btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

            // The jig's OldPosition is the reference point for placing every copy, and the source
            // block's position is the reference for measuring the originals.
            var bgPoint = jig.OldPosition;
            var basePoint = blkref.Position;
            var newId = btr.AppendEntity(jig.EntityList[0]);
            trans.AddNewlyCreatedDBObject(jig.EntityList[0], true);

            // The source block's properties are retargeted to describe the new line: left style,
            // the anonymous block's name and the appended reference's handle; RefHandle is cleared
            // here and filled after the loop.
            var otherAttr = (AxisOtherAttr)PropertyTools.GetProperty(oid, trans);
            otherAttr.DrawingStyle = emEntityStyle.Left;
            otherAttr.BlockName = blockName;
            otherAttr.Handle = newId.Handle.Value;
            otherAttr.RefHandle = "";

            // Candidates come from the rectangle spanned by the source block's extents; anything
            // without properties or not an axis number is skipped below.
            var ents = FilterTools.ExecuteByPolygon(trans, "", blkref.GeometricExtents.MinPoint, blkref.GeometricExtents.MaxPoint);
            var itemIds = new List<string>();
            foreach (var ent in ents)
            {
                var baseAttr = (BaseAttr)PropertyTools.GetProperty(ent.ObjectId, trans);
                if (baseAttr == null || baseAttr.DrawingType != emEntityType.AxisNum)
                {
                    continue;
                }
                var groupName = ent.GetAttributeStringValue("GroupName");
                var position = ent.Position;
                var mirrored = ent.ScaleFactors.X < 0;
                var rotation = ent.Rotation;
                var entityAttr = (EntityAttr)baseAttr;
                var offset = entityAttr.OffsetHeight;
                // Mirroring (negative X scale) and rotation choose the style, whose text is
                // appended to the group name to name the target block.
                var style = GetLeftElevationFlag(mirrored, rotation);
                var targetName = groupName + style.ToString();
                // Height above the source block becomes distance to the left of the dragged point,
                // and OffsetHeight lifts the copy: an original 3000 above the base with offset
                // 200, dragged to (10000, 500), lands at (7000, 700).
                var insertPoint = new Point3d(bgPoint.X - (position.Y - basePoint.Y), bgPoint.Y + offset, 0);

                var copyId = PutTargetObject(trans, targetName, groupName, ent, insertPoint, 0);
                entityAttr.DrawingStyle = emEntityStyle.Left;
                entityAttr.Handle = copyId.Handle.Value;
                entityAttr.BlockName = BlockTools.BlockName(copyId);
                // Each copy stores its original's handle, and the new line's RefHandle lists the copies'
                // handles, separated by semicolons.
                entityAttr.RefHandle = ent.ObjectId.Handle.Value.ToString();
                PropertyTools.AddUpdateProperty(copyId, entityAttr);
                CopyAttributes(copyId, ent.ObjectId);
                // CopyAttributes replaces the copy's whole XData with the original's, so writing
                // entityAttr again afterwards makes it the last write on the copy.
                PropertyTools.AddUpdateProperty(copyId, entityAttr);
                itemIds.Add(copyId.Handle.Value.ToString());
            }

            // With no axis numbers found, RefHandle becomes an empty string.
            otherAttr.RefHandle = string.Join(";", itemIds);
            PropertyTools.AddUpdateProperty(newId, otherAttr);
        }

        /// <summary>
        /// 把源对象的全部扩展数据复制到目标对象（同名的应用程序数据被覆盖）
        /// </summary>
        private static void CopyAttributes(ObjectId target, ObjectId source)
        {
            using (Transaction trans = source.Database.TransactionManager.StartTransaction())
            {
                // If the source has no XData the target is left unchanged; the transaction is
                // still committed.
                ResultBuffer xdata = trans.GetObject(source, OpenMode.ForRead).XData;
                if (xdata != null)
                    trans.GetObject(target, OpenMode.ForWrite).XData = xdata;
                trans.Commit();
            }
        }
    }
}
