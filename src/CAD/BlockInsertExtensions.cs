/*
 * Places a block reference in a given space record, loading the block definition from a drawing
 * file when the drawing lacks it. The work runs in one transaction on the space's own database,
 * committed only when the block exists.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 从图块文件插入块参照的扩展方法
    /// </summary>
    public static class BlockInsertExtensions
    {
        /// <summary>
        /// 在空间spaceId中插入块参照并返回其ID：块未载入时从图块文件path导入；比例为0时按1:1；
        /// colorIndex为颜色号（256随层）；块定义的非常量属性按默认值加入
        /// </summary>
        public static ObjectId InsertBlockReference(this ObjectId spaceId, string path, string blockName, Point3d position, Scale3d scale, double rotateAngle, int colorIndex)
        {
            Database db = spaceId.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                if (!blockTable.Has(blockName))
                {
                    // 先按块导入（块名加文件名后缀），文件中没有该块时把整个文件作为块插入
                    db.ImportBlocksFromDwg(path);
                    if (!blockTable.Has(blockName))
                    {
                        db.ImportFileFromDwg(path, blockName);
                    }
                }
                // Still missing after both imports: returning here leaves the transaction
                // uncommitted, so it is aborted on dispose.
                if (!blockTable.Has(blockName))
                {
                    return ObjectId.Null;
                }

                BlockTableRecord record = (BlockTableRecord)trans.GetObject(blockTable[blockName], OpenMode.ForRead);
                BlockReference blockRef = new BlockReference(position, record.ObjectId);
                // Only an all-zero scale, as a default Scale3d has, becomes 1:1; any other value
                // is kept as given.
                blockRef.ScaleFactors = scale.X == 0 && scale.Y == 0 && scale.Z == 0 ? new Scale3d(1) : scale;
                blockRef.Rotation = rotateAngle;
                blockRef.ColorIndex = colorIndex;
                BlockTableRecord space = (BlockTableRecord)trans.GetObject(spaceId, OpenMode.ForWrite);
                // The reference is appended and registered first, so the attributes below attach
                // to an object already in the database.
                ObjectId id = space.AppendEntity(blockRef);
                trans.AddNewlyCreatedDBObject(blockRef, true);
                foreach (ObjectId entId in record)
                {
                    AttributeDefinition definition = trans.GetObject(entId, OpenMode.ForRead) as AttributeDefinition;
                    // Entities that are not attribute definitions, and constant attributes, get no
                    // per-reference copy.
                    if (definition == null || definition.Constant)
                    {
                        continue;
                    }
                    AttributeReference attribute = new AttributeReference();
                    // BlockTransform moves, scales and rotates the attribute with the reference;
                    // its text starts as the definition's default.
                    attribute.SetAttributeFromBlock(definition, blockRef.BlockTransform);
                    blockRef.AttributeCollection.AppendAttribute(attribute);
                    trans.AddNewlyCreatedDBObject(attribute, true);
                }
                trans.Commit();
                return id;
            }
        }
    }
}
