// Stand-in for AutoCAD's own plain commands that the plug-in reacts to: SELECT, MOVE, COPY, ERASE and LIST.
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>The host's built-in commands; a document runs one when no [CommandMethod] has its name.</summary>
    internal static class HostCommands
    {
        internal static Action<Document> Find(string globalName)
        {
            switch (globalName)
            {
                case "SELECT":
                    return doc => doc.Editor.SetImpliedSelection(Asked(doc.Editor.GetSelection()));
                case "MOVE":
                    return doc => Transform(doc, false);
                case "COPY":
                    // COPY here makes one copy and then ends, whereas AutoCAD's COPY by default
                    // keeps asking for further second points until the user stops.
                    return doc => Transform(doc, true);
                case "ERASE":
                    return doc => Edit(doc, Objects(doc), (tr, entity) => entity.Erase());
                case "LIST":
                    // LIST here prints every entity of the current space without asking for a
                    // selection, while AutoCAD's LIST asks the user for objects and lists only
                    // those.
                    return List;
            }
            return null;
        }

        /// <summary>The pick-first selection, else the objects the user selects.</summary>
        private static ObjectId[] Objects(Document doc)
        {
            PromptSelectionResult implied = doc.Editor.SelectImplied();
            return implied.Status == PromptStatus.OK ? implied.Value.GetObjectIds() : Asked(doc.Editor.GetSelection());
        }

        private static ObjectId[] Asked(PromptSelectionResult result)
        {
            if (result.Status != PromptStatus.OK)
            {
                throw new OperationCanceledException("*Cancel*");
            }
            return result.Value.GetObjectIds();
        }

        private static Point3d AskPoint(Document doc, string message)
        {
            PromptPointResult result = doc.Editor.GetPoint(message);
            if (result.Status != PromptStatus.OK)
            {
                throw new OperationCanceledException("*Cancel*");
            }
            return result.Value;
        }

        /// <summary>MOVE transforms the objects by base point to second point; COPY appends transformed clones beside them.</summary>
        private static void Transform(Document doc, bool copy)
        {
            ObjectId[] ids = Objects(doc);
            Point3d basePoint = AskPoint(doc, "\nSpecify base point: ");
            Matrix3d displacement = Matrix3d.Displacement(AskPoint(doc, "\nSpecify second point: ") - basePoint);
            Edit(doc, ids, (tr, entity) =>
            {
                if (copy)
                {
                    BlockTableRecord owner = (BlockTableRecord)tr.GetObject(entity.OwnerId, OpenMode.ForWrite);
                    entity = (Entity)entity.Clone();
                    owner.AppendEntity(entity);
                    tr.AddNewlyCreatedDBObject(entity, true);
                }
                entity.TransformBy(displacement);
            });
        }

        private static void Edit(Document doc, ObjectId[] ids, Action<Transaction, Entity> edit)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in ids)
                {
                    edit(tr, (Entity)tr.GetObject(id, OpenMode.ForWrite));
                }
                tr.Commit();
            }
        }

        /// <summary>Prints each entity of the current space: handle, type, block name, layer, position and XData.</summary>
        private static void List(Document doc)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForRead))
                {
                    Entity entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
                    if (entity == null)
                    {
                        continue;
                    }
                    BlockReference block = entity as BlockReference;
                    string position;
                    try
                    {
                        position = (block != null ? block.Position : entity.GeometricExtents.MinPoint).ToString();
                    }
                    catch (System.Exception)
                    {
                        position = "-";
                    }
                    ResultBuffer xdata = entity.XData;
                    doc.Editor.WriteMessage("\n{0:X}  {1}  {2}  layer {3}  at {4}  {5}", id.Handle.Value, entity.GetType().Name,
                        block != null ? block.Name : "", entity.Layer, position,
                        xdata == null ? "" : string.Join(" ", xdata.AsArray().Select(v => v.Value)));
                }
                tr.Commit();
            }
            doc.Editor.WriteMessage("\n");
        }
    }
}
