/*
 * Builds custom AutoCAD line types from the configured list and provides Database extension
 * helpers that add, load or make current a line type by name. CreateLineType walks the
 * configuration and hands each "TEXT" entry to CreateText. CreateText opens its own transaction,
 * creates the record through AddLineType and fills in its dash pattern and embedded text. It
 * commits only when every step succeeds. LoadLineType and SetCurrentLineType read the same line
 * type table, and each expects the caller to have a transaction running.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

namespace ZenleVio.CAD
{
    public static class LineTypeTools
    {
        public enum Shape : int
        {
            /// <summary>
            /// 履带线
            /// </summary>
            Track = 130,
            /// <summary>
            /// 之字线
            /// </summary>
            Zig = 131,
            /// <summary>
            /// 方块线
            /// </summary>
            Box = 132,
            /// <summary>
            /// 圆圈线
            /// </summary>
            Circle = 133,
            /// <summary>
            /// 蝙蝠线
            /// </summary>
            Bat = 134
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateLineType()
        {

            // A null or empty list means there is nothing to build, so the method returns without
            // touching the drawing.
            List<LineType> LineTypes = ConfigHelper.Config.Settings.LineTypes;
            if (LineTypes == null || LineTypes.Count == 0)
            {
                return;
            }
            string type;
            bool isNormal;
            foreach (LineType item in LineTypes)
            {
                // The "Normal" match is a case-sensitive ordinal comparison. Entries whose Type is
                // anything other than "TEXT" are passed over without any message.
                isNormal = "Normal".Equals(item.Name);
                if (isNormal)
                {
                    continue;
                }
                type = item.Type;
                if ("TEXT" == type)
                {
                    CreateText(item);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CreateText(LineType item)
        {
            // Each line type gets its own transaction, so a failure on one entry leaves line types
            // committed for earlier entries in place.
            using (Transaction trans = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                bool built = false;
                try
                {
                    // Opened for read: AddLineType upgrades the table itself to add the record.
                    LinetypeTable linetypeTable = trans.GetObject(BaseTools.CADDB.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                    //如果名字为 item.Name 的线型已存在，就不用建了。
                    bool is_exist = linetypeTable.Has(item.Name);
                    if (is_exist)
                    {
                        // Nothing has been changed at this point, so leaving without Commit
                        // discards nothing.
                        return;
                    }
                    TextStyleTable textStyleTable = trans.GetObject(BaseTools.CADDB.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    ObjectId linetypeId = new ObjectId();


                    if (!is_exist)
                    {
                        // The record is registered with the database's transaction manager while
                        // trans is the top transaction. It therefore belongs to trans and
                        // disappears if trans is not committed.
                        linetypeId = BaseTools.CADDB.AddLineType(item.Name);
                    }
                    else
                    {
                        linetypeId = linetypeTable[item.Name];
                    }
                    LinetypeTableRecord type_record = trans.GetObject(linetypeId, OpenMode.ForWrite) as LinetypeTableRecord;
                    type_record.AsciiDescription = item.Desp;
                    type_record.PatternLength = item.PatternLength;
                    // NumDashes is set before the loop so the dash indices exist. j starts at 0,
                    // so with lengths {a, b, c} dash 0 gets a, dash 1 gets b and dash 2 gets c.
                    type_record.NumDashes = item.NumDashes;
                    int j = 0;
                    foreach (double dash_length in item.DashLength)
                    {
                        type_record.SetDashLengthAt(j, dash_length);
                        j += 1;
                    }

                    // The text style, offset, scale, rotation and text all target dash index 1,
                    // the second element of the pattern. A FontName absent from the text style
                    // table makes the indexer throw, which lands in the catch and nothing is
                    // committed.
                    type_record.SetShapeStyleAt(1, textStyleTable[item.FontName]);

                    // ShapeOffset must hold at least two values, used as the X and Y of the
                    // offset.
                    type_record.SetShapeOffsetAt(1, new Vector2d(item.ShapeOffset[0], item.ShapeOffset[1]));
                    type_record.SetShapeScaleAt(1, item.Scale);
                    type_record.SetShapeRotationAt(1, item.Rotate); //弧度值

                    type_record.SetTextAt(1, item.Text);

                    linetypeTable.DowngradeOpen();
                    built = true;
                }
                catch (System.Exception e)
                {
                    // The caller receives no failure signal; CreateLineType simply moves on to the
                    // next entry.
                    Console.WriteLine(e.Message);
                }
                finally
                {
                    // Only a line type built in full is committed; after an exception the
                    // transaction is aborted on dispose, so no half-built record stays in the drawing.
                    if (built)
                    {
                        trans.Commit();
                    }
                }
            }

        }

        /// <summary>
        /// Returns the id of the named record, adding an empty record first if the name is missing.
        /// ObjectId.GetObject works through the top transaction, so one must be active. The table
        /// is upgraded to write only when a record is added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ObjectId AddLineType(this Database db, string typeName)
        {
            LinetypeTable table;
            ObjectId id;
            id = db.LinetypeTableId;
            table = id.GetObject(OpenMode.ForRead) as LinetypeTable;
            if (!table.Has(typeName))
            {
                table.UpgradeOpen();
                LinetypeTableRecord ltrec = new LinetypeTableRecord();
                ltrec.Name = typeName;
                table.Add(ltrec);
                db.TransactionManager.AddNewlyCreatedDBObject(ltrec, true);
                table.DowngradeOpen();
            }
            id = table[typeName];
            return id;
        }

        /// <summary>
        /// Returns the id from the table, first trying to load the name from acadiso.lin if it is
        /// absent. ObjectId.Null comes back when the load throws or the file does not define that
        /// name, so callers must check for Null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ObjectId LoadLineType(this Database db, string typeName)
        {
            LinetypeTable table;
            ObjectId linetype = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
            linetype = db.LinetypeTableId;
            table = (LinetypeTable)linetype.GetObject(OpenMode.ForRead);
            if (!table.Has(typeName))
            {
                try
                {
                    // 如果不存在，则加载
                    db.LoadLineTypeFile(typeName, "acadiso.lin");
                    if (!table.Has(typeName))
                    {
                        linetype = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
                        return linetype;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    linetype = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
                    return linetype;
                }
            }
            // 打开表获取ObjectId
            linetype = table[typeName];
            return linetype;
        }

        /// <summary>
        /// Sets the current entity line type only when the name already exists; otherwise Celtype
        /// is left unchanged without notice. The table is read through the database's transaction
        /// manager, so a transaction should be open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCurrentLineType(this Database db, string typeName)
        {
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tr;
            LinetypeTable table;
            tr = db.TransactionManager;
            table = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
            
            if (table.Has(typeName))
            {
                db.Celtype = table[typeName];
            }
        }
    }
}
