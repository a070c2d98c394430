/*
 * Builds a front-elevation axis drawing from an existing axis block reference, inside the caller's
 * transaction. It creates an anonymous block holding one horizontal line and lets the user drag a
 * reference to it into place. It then places a front-style counterpart for each axis entity found
 * within the source block's extents. Each counterpart's attributes point back to its source axis,
 * and the new reference's attributes collect the handles of all counterparts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using ZenleVio.Model;

using FSCommon;


namespace ZenleVio.CAD.DrawingTools
{
    public partial class AxisDrawingTools : MakeDrawingBase
    {
        /// <summary>
        /// 生成轴网 在原轴网的基础上x轴平移生成轴网
        /// </summary>
        /// <param name="trans">事务句柄</param>
        /// <param name="oid">原图id</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MakeOtherFrontAxis(Transaction trans, ObjectId oid)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var editor = doc.Editor;
            var db = doc.Database;

            // The `as` cast yields null when oid is not a block reference, and the method then
            // returns without any change.
            var blk = trans.GetObject(oid, OpenMode.ForRead) as BlockReference;
            if (blk == null)
                return;

            // The line spans the source extents' width less 2400 units; for example, extents from
            // X 0 to 12000 give a 9600-unit line.
            var length = blk.GeometricExtents.MaxPoint.X - blk.GeometricExtents.MinPoint.X - 2400;

            var blockTable = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;

            var newblk = new BlockTableRecord();
            // The name is read back into blockName only after Add, so blockName holds whatever
            // name the database keeps for the block.
            newblk.Name = "*U";

            var line = new Line();
            line.StartPoint = new Point3d(0, 0, 0);
            line.EndPoint = new Point3d(length, 0, 0);
            line.ColorIndex = 7;
            newblk.AppendEntity(line);

            // The block table was opened ForRead, and Add needs it open for write.
            if (!blockTable.IsWriteEnabled)
                blockTable.UpgradeOpen();
            blockTable.Add(newblk);
            trans.AddNewlyCreatedDBObject(newblk, true);
            string blockName = newblk.Name;

            //添加图块参照和修改属性
            var blkRef = new BlockReference(Point3d.Origin, newblk.ObjectId);
            var moveEnts = new EntityList(new Entity[0]);
            moveEnts.Add(blkRef);

            var jig = new EntsMoveJig(moveEnts);
            var result = editor.Drag(jig);
            // Nothing has been added to model space yet if the drag is cancelled; the preview
            // reference and the anonymous block record are dropped.
            if (result.Status != PromptStatus.OK)
            {
                blkRef.Dispose();
                newblk.Erase();
                return;
            }

            var modelSpace = trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            // The drop point is paired with the source insertion point, so each axis keeps its X
            // offset from the source.
            Point3d basePoint = jig.OldPosition;
            Point3d originPosition = blk.Position;

            var newblkId = modelSpace.AppendEntity(jig.EntityList[0]);
            trans.AddNewlyCreatedDBObject(jig.EntityList[0], true);

            //扩展属性
            var attr = (AxisOtherAttr)PropertyTools.GetProperty(oid, trans);
            attr.DrawingStyle = emEntityStyle.Front;
            attr.BlockName = blockName;
            attr.Handle = newblkId.Handle.Value;
            // RefHandle is cleared here and filled with the counterpart handles after the loop.
            attr.RefHandle = "";

            var ents = FilterTools.ExecuteByPolygon(trans, "", blk.GeometricExtents.MinPoint, blk.GeometricExtents.MaxPoint);
            var itemIds = new List<string>();

            foreach (var ent in ents)
            {
                var baseAttr = (BaseAttr)PropertyTools.GetProperty(ent.ObjectId, trans);
                // Entities without attributes or of a type other than Axis are skipped.
                if (baseAttr == null || baseAttr.DrawingType != emEntityType.Axis)
                    continue;

                var groupName = (string)ent.GetAttributeValue("GroupName");
                var position = ent.Position;
                var scale = ent.ScaleFactors;
                // A negative X scale counts as mirrored, and together with the rotation it selects
                // the style suffix for the target block name.
                var isMirrored = scale.X < 0;
                var rotation = ent.Rotation;

                var entAttr = (AxisAttr)baseAttr;
                var offsetY = entAttr.DesignHeight;
                var style = GetFrontElevationFlag(isMirrored, rotation);
                var targetName = groupName + style.ToString();

                // For example, a drop point of (5000,1000), source X 200, axis X 3200 and design
                // height 300 give a target of (8000,1300,0).
                var target = new Point3d(basePoint.X + (position.X - originPosition.X), basePoint.Y + offsetY, 0);
                var setId = PutTargetObject(trans, targetName, groupName, ent, target, 0);

                entAttr.DrawingStyle = emEntityStyle.Front;
                entAttr.Handle = setId.Handle.Value;
                entAttr.BlockName = BlockTools.BlockName(setId);
                // RefHandle links the counterpart back to the source axis by its handle.
                entAttr.RefHandle = ent.ObjectId.Handle.Value.ToString();

                PropertyTools.AddUpdateProperty(setId, entAttr);
                CopyAttributes(setId, ent.ObjectId);
                PropertyTools.AddUpdateProperty(setId, entAttr);

                itemIds.Add(setId.Handle.Value.ToString());
            }

            // The handles are joined by semicolons, for example "301;302", or "" when no axis
            // matched.
            attr.RefHandle = string.Join(";", itemIds);
            PropertyTools.AddUpdateProperty(newblkId, attr);
        }
    }
}
