/*
 * Renames line axes, collects floor design heights and elevation grids, reads a grid's drawing
 * style, decides an embedding flag for devices, and redraws elevation grids with new heights. Most
 * steps start from the axis list returned by AxisTools.FindAllAxis and read or write per-entity
 * values through XDataTools, under keys such as "Name", "IsSteel" and "DrawingStyle". Every method
 * that takes a Transaction expects the caller to have one open, and commits nothing itself.
 */
using ZenleVio;
using FSConfig;
using FSCommon;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CZStudio.CommonLibrary.GeneralLibrary;


namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 轴网绘图类，包括轴网相关的绘图及工具
    /// </summary>
    public partial class AxisDrawingTools : MakeDrawingBase
    {
        /// <summary>
        /// Renames an axis by rewriting the first visible DBText inside its block definition and
        /// then its "Name" XData. A duplicate name on another axis throws rather than returning
        /// false, so callers must catch it. It returns false for a null or erased axis, or when the
        /// definition has no visible text.
        /// </summary>
        public static bool ChangeAxisName(Transaction trans, ObjectId axis, string name)
        {
            if (axis == ObjectId.Null || axis.IsErased) return false;

            //检查是否有同名的轴网标注存在
            List<ObjectId> axisTags = AxisTools.FindAllAxis();
            string axisName = string.Empty;
            BlockReference br = null;
            ObjectId brId = ObjectId.Null;
            BlockTableRecord blockTableRecord = null;

            if(axisTags != null)
            {
                foreach(ObjectId tag in axisTags)
                {
                    // The axis being renamed is skipped by handle, so giving it its current name
                    // again does not count as a duplicate.
                    if (tag.Handle.Value == axis.Handle.Value) continue;

                    axisName = XDataTools.GetXDataValue(tag, "Name", false);
                    if(name == axisName)
                    {
                        throw new Exception("名称已经存在！");
                    }
                }
            }

            br = (BlockReference)trans.GetObject(axis, OpenMode.ForRead);
            brId = br.BlockTableRecord;
            blockTableRecord = (BlockTableRecord)brId.GetObject(OpenMode.ForRead);

            using (BlockTableRecordEnumerator enumerator = blockTableRecord.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ObjectId id = enumerator.Current;
                    // Each entity is first opened for read, and only confirmed DBText objects are
                    // reopened for write.
                    DBObject item = trans.GetObject(id, OpenMode.ForRead);
                    if (!(item is DBText)) continue;

                    DBText dbText = (DBText)trans.GetObject(id, OpenMode.ForWrite);
                    // Hidden texts are passed over, so the label that is changed is the first
                    // visible text in enumeration order.
                    if (!dbText.Visible) continue;

                    dbText.TextString = name;
                    dbText.DowngradeOpen();
                    // The XData is written only after the text has changed, which keeps the stored
                    // name and the drawn label the same on success.
                    XDataTools.SetXDataValue(axis, "Name", name);
                    return true;
                }
            }
            // Reached when no visible text exists; in that case the XData name is left as it was.
            return false;
        }

        /// <summary>
        /// 从已经解析好轴网信息中查询已经设置的轴网标高，需要解析为int值
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="firstFloorIndex">输出为int值，已经按楼层排序，-1代表未设置</param>
        /// <returns>所有楼层标高集合</returns>
        public static List<Double> GetFloorDesignHeights(Transaction trans, ref int firstFloorIndex)
        {
            // Reset first so the caller sees -1 after an early null return or when no entry
            // matches.
            firstFloorIndex = -1;
            List<ObjectId> uniqueIds = AxisTools.FindAllAxis();
            List<BlockReference> axisBlocks = GetAxis(trans, uniqueIds, emEntityStyle.LineAxis);

            if (axisBlocks == null || axisBlocks.Count == 0) return null;

            List<ObjectId> axisObjIds = new List<ObjectId>();
            foreach (BlockReference blockRef in axisBlocks)
                axisObjIds.Add(blockRef.ObjectId);

            // Keys are design heights and values are handle strings. Keys and Values of one
            // Dictionary enumerate in the same order, so a position in Values is also a position
            // in the returned key list.
            Dictionary<double, string> floorHeightAndIds = FindFloorDesignHeight(axisObjIds, false);
            if (floorHeightAndIds == null || floorHeightAndIds.Count == 0) return null;

            int i = -1;
            ObjectId firstFloorId = ObjectId.Null;
            foreach (string id in floorHeightAndIds.Values)
            {
                // The counter advances before any skip, so skipped entries still take up a
                // position. Example: values "", "123", "456" with only 456 matching give
                // firstFloorIndex 2.
                i += 1;
                if (string.IsNullOrEmpty(id) || !DataTypeHelper.IsInt64(id)) continue;
                firstFloorId = BlockTools.GetObjectId(long.Parse(id));

                if (firstFloorId == ObjectId.Null || firstFloorId.IsErased) continue;
                // Only the entity whose FloorNo equals this exact code sets the index, and the
                // break keeps the first match.
                if (!"00904-06".Equals(XDataTools.GetXDataValue(firstFloorId, "FloorNo"))) continue;

                firstFloorIndex = i;
                break;
            }

            // All heights are returned even when no first floor was found.
            return floorHeightAndIds.Keys.ToList();
        }

        public static List<BlockReference> GetAllElevationGrids(Transaction trans)
        {
            // Vertical grids are added before horizontal ones, and the result is an empty list
            // rather than null when none exist.
            List<ObjectId> axisIds = AxisTools.FindAllAxis();
            List<BlockReference> allGrids = new List<BlockReference>();

            List<BlockReference> grids = new List<BlockReference>();
            grids = GetAxis(trans, axisIds, emEntityStyle.ElevationGridVert);
            if (grids != null) allGrids.AddRange(grids);

            grids = GetAxis(trans, axisIds, emEntityStyle.ElevationGridHoriz);
            if (grids != null) allGrids.AddRange(grids);

            return allGrids;
        }

        /// <summary>
        /// Reads the grid's "DrawingStyle" XData as an emEntityStyle name. Enum.Parse throws when
        /// the text is null, empty or not a member name.
        /// </summary>
        public static emEntityStyle GetGridStyle(BlockReference grid)
        {
            emEntityStyle drawingStyle;
            string drawingStyleString;

            drawingStyleString = XDataTools.GetXDataValue(grid, "DrawingStyle");

            drawingStyle = (emEntityStyle)Enum.Parse(typeof(emEntityStyle), drawingStyleString);

            return drawingStyle;
        }

        /// <summary>
        /// Looks up devices that refer to this one. It prefers those with an "IsParasiticEmbedded"
        /// value, then those with "IsInvertedEmbed". In either case it returns the
        /// "IsInvertedEmbed" flag of the first match. With no related or flagged devices it falls
        /// back to the notation-table check.
        /// </summary>
        public static bool isDYM(Transaction trans, ObjectId device)
        {
            BlockReference br;
            List<ObjectId> ids = null;
            IEnumerable<ObjectId> filteredDevice = null;
            string invertedEmbed;
            bool result;

            br = (BlockReference)trans.GetObject(device, OpenMode.ForRead);

            ids = MakeDrawingBase.FindAllDeviceByRefHandle(trans, device, true);

            if (ids == null || ids.Count == 0)
                return isDYM(br);

            // The Where is lazy, so Count() and First() each run the XData reads again over ids.
            filteredDevice = ids.Where(id => !string.IsNullOrEmpty(XDataTools.GetXDataValue(id, "IsParasiticEmbedded")));

            if (filteredDevice == null || filteredDevice.Count() == 0)
            {
                filteredDevice = ids.Where(id => !string.IsNullOrEmpty(XDataTools.GetXDataValue(id, "IsInvertedEmbed")));

                if (filteredDevice == null || filteredDevice.Count() == 0)
                    return isDYM(br);
            }

            invertedEmbed = XDataTools.GetXDataValue(filteredDevice.First(), "IsInvertedEmbed", false);
            if (string.IsNullOrEmpty(invertedEmbed))
                invertedEmbed = false.ToString();

            result = invertedEmbed.ToBoolean();

            return result;
        }

        /// <summary>
        /// Returns true when any row of the notation table has a GROUP_NAME equal to the block's
        /// "GroupName" attribute. A missing table, empty table or empty attribute gives false. The
        /// Excel table is read again on every call.
        /// </summary>
        public static bool isDYM(BlockReference device)
        {
            DataTable dtNotation;
            string groupName;
            DataRow[] rows;
            bool hasRelatedDYM;

            dtNotation = ExcelTools.ExcelToDataTable(DBTable.NotationTable, true);
            if (dtNotation == null || dtNotation.Rows.Count == 0)
                return false;

            groupName = device.GetAttributeInBlockReference("GroupName");

            if (string.IsNullOrEmpty(groupName))
                return false;

            // Single quotes are doubled for the DataTable filter syntax, so a group name A'B
            // becomes the expression GROUP_NAME = 'A''B'.
            rows = dtNotation.Select("GROUP_NAME = '" + groupName.Replace("'", "''") + "'");
            hasRelatedDYM = rows != null && rows.Length != 0;

            return hasRelatedDYM;
        }

        /// <summary>
        /// Rebuilds an elevation grid for new heights at the old grid's position. It keeps the old
        /// grid's name, column width and direction settings, then erases the old grid and its "_X"
        /// and "_Y" companion blocks. It returns the new header grid's id.
        /// </summary>
        private static ObjectId ReDrawDimElevation(Transaction trans, BlockReference oldGrid, List<double> heights, FSCommon.emEntityStyle gridStyle)
        {
            ObjectId newGridId = ObjectId.Null;
            Point3d basePoint = Point3d.Origin;

            BlockReference headerBr = null;
            
            string name = XDataTools.GetXDataValue(oldGrid, "Name");
            string colWidth = XDataTools.GetXDataValue(oldGrid, "ColWidth");
            // Without a stored column width the grid uses 800. The value must parse as a double
            // when PutAxis is called.
            if (string.IsNullOrEmpty(colWidth)) colWidth = "800";
            string isSteel = XDataTools.GetXDataValue(oldGrid, "IsSteel");

            // Resolves the description text of floor F2, which is used to select the line axis of
            // that floor.
            string currentFloor = FSCommon.EnumUtilities.GetEnumDescriptionString(typeof(FSCommon.emFloor), FSCommon.emFloor.F2.ToString());
            List<ObjectId> otherAxisFloorIds = AxisTools.FindAllAxis();
            //轴网当前楼层
            BlockReference brOtherAxis = GetAxis(trans, otherAxisFloorIds, FSCommon.emEntityStyle.LineAxis, currentFloor);
            // A line axis found for the F2 floor description overrides the old grid's own IsSteel
            // value. The resulting flag is passed to DrawMainAxis as its steel flag.
            if (brOtherAxis != null) isSteel = XDataTools.GetXDataValue(brOtherAxis, "IsSteel");

            bool isSteelGrid = false;
            // An empty flag means a non-steel grid, while any other text must be "True" or "False"
            // for bool.Parse.
            if (!string.IsNullOrEmpty(isSteel)) isSteelGrid = bool.Parse(isSteel);

            string wdirection = XDataTools.GetXDataValue(oldGrid, "WDirection");
            // Missing directions default to Left and Bottom.
            if (string.IsNullOrEmpty(wdirection)) wdirection = "Left";
            string hdirection = XDataTools.GetXDataValue(oldGrid, "HDirection");
            if (string.IsNullOrEmpty(hdirection)) hdirection = "Bottom";

            List<string> blockNames = null;
            // The GUID suffix makes the group name differ on each redraw of the same style.
            string groupName = gridStyle.ToString() + "_" + FSCommon.Utilities.GuidTo16String();
            // Horizontal grids are laid out along the widths and vertical grids along the depths,
            // with the same heights in both cases.
            if (gridStyle == FSCommon.emEntityStyle.ElevationGridHoriz)
                blockNames = DrawMainAxis(trans, GetWidths(trans), heights, isSteelGrid, groupName, name, wdirection, hdirection);
            else if (gridStyle == FSCommon.emEntityStyle.ElevationGridVert)
                blockNames = DrawMainAxis(trans, GetDepths(trans), heights, isSteelGrid, groupName, name, wdirection, hdirection);

            foreach (string blockName in blockNames)
            {
                // The first block name places the header grid at the old grid's position. Its
                // resulting position then becomes the base point for every later tag, so the order
                // of blockNames decides which entry becomes the header.
                if (newGridId == ObjectId.Null)
                {
                    newGridId = PutAxis(trans, blockName, oldGrid.Position, gridStyle, name, false, false, double.Parse(colWidth), wdirection, hdirection);
                    headerBr = trans.GetObject(newGridId, OpenMode.ForRead) as BlockReference;
                    basePoint = headerBr.Position;
                }
                else
                {
                    PutAxisTag(trans, blockName, basePoint, gridStyle);
                }
            }

            // Only the first block found under each suffixed name is erased, and ids.First()
            // throws if none exists.
            List<ObjectId> ids = FilterTools.ExecuteByBlockName(BlockTools.BlockName(oldGrid) + "_X");
            BlockReference br = (BlockReference)trans.GetObject(ids.First(), OpenMode.ForWrite);
            br.Erase();
            ids = FilterTools.ExecuteByBlockName(BlockTools.BlockName(oldGrid) + "_Y");
            br = (BlockReference)trans.GetObject(ids.First(), OpenMode.ForWrite);
            br.Erase();

            // The old grid may have been opened for read, and erasing needs write access.
            if (!oldGrid.IsWriteEnabled) oldGrid.UpgradeOpen();
            oldGrid.Erase(true);
            // Stays ObjectId.Null when no block names were drawn.
            return newGridId;
        }
    }
}
