using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 模型空间的添加与按类型选择
    /// </summary>
    public static class LinqToCAD
    {
        /// <summary>
        /// 把实体加入模型空间
        /// </summary>
        public static ObjectId AddToModelSpace(Database db, Entity ent)
        {
            // The entity gets its own transaction, committed before the id is returned.
            return AddToModelSpace(db, new Entity[] { ent })[0];
        }

        /// <summary>
        /// 把一组实体加入模型空间
        /// </summary>
        public static ObjectIdCollection AddToModelSpace(Database db, Entity[] ents)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            // If an append throws, the transaction is disposed without Commit and none of the
            // entities are added.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                foreach (Entity ent in ents)
                {
                    ids.Add(modelSpace.AppendEntity(ent));
                    // The transaction takes charge of the new object and closes it on commit.
                    trans.AddNewlyCreatedDBObject(ent, true);
                }
                trans.Commit();
            }
            return ids;
        }

        /// <summary>
        /// 与两角点窗口交叉的T类型实体（经图纸的编辑器选择，在调用方事务中打开）
        /// </summary>
        public static List<T> SelectCrossingWindow<T>(Database db, Point3d pt1, Point3d pt2) where T : Entity
        {
            // The filter uses T's DXF name, e.g. LINE for Line, so only entities with that exact
            // DXF name pass.
            SelectionFilter filter = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.Start, RXObject.GetClass(typeof(T)).DxfName) });
            // db must belong to an open document, since selection goes through that document's
            // editor.
            PromptSelectionResult result = Application.DocumentManager.GetDocument(db).Editor.SelectCrossingWindow(pt1, pt2, filter);
            if (result.Status != PromptStatus.OK)
            {
                return new List<T>();
            }
            // The transaction manager's GetObject needs a transaction started by the caller;
            // OfType drops anything that is not a T.
            return result.Value.GetObjectIds().Select(id => db.TransactionManager.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
        }
    }
}
