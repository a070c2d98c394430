/*
 * Updates elevation grids and axes in a drawing after their settings or the floor heights change.
 * The methods share the static floor-height lists NewFloor and OldFloor. ReDrawGridTag stores new
 * direction strings on a grid. For elevation grids it also refreshes NewFloor from the design
 * heights before redrawing dimensions. ReBuildElevationViewForFloorHeightChanged compares NewFloor
 * with OldFloor to find one changed floor, moves the affected "DeviceTag" blocks by the height
 * difference and then redraws every elevation grid's dimensions, so both lists must be filled
 * before it runs. Two smaller helpers look up an axis by insertion point and read the "PickHigh"
 * XData value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using System.Windows.Forms;
using FSCommon;
using Autodesk.AutoCAD.ApplicationServices.Core;
using ZenleVio.Model;
using System.Runtime.CompilerServices;

namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 轴网相关绘制工具
    /// </summary>
    public partial class AxisDrawingTools : MakeDrawingBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReDrawGridTag(Transaction trans, ObjectId oid, string wDirection, string hDirection)
        {
            // The `as` cast yields null for any object that is not a block reference, so such ids
            // are ignored without error.
            BlockReference blkElevationGrid = trans.GetObject(oid, OpenMode.ForWrite, false) as BlockReference;
            if (blkElevationGrid == null)
            {
                return;
            }
            AxisAttr axisAttr = PropertyTools.GetProperty(oid, trans) as AxisAttr;
            // Only two branches act: plain axes and the two elevation-grid styles. Any other style
            // leaves the stored properties untouched.
            if (axisAttr.DrawingStyle == emEntityStyle.dobAxis)
            {
                axisAttr.WDirection = wDirection;
                axisAttr.HDirection = hDirection;
                PropertyTools.AddUpdateProperty(oid, axisAttr);
                EditAndPutAxisNew(trans, new List<ObjectId> { oid }, false, false);
            }
            else if (axisAttr.DrawingStyle == emEntityStyle.dobEG硬质铝单板立面 || axisAttr.DrawingStyle == emEntityStyle.dobEG铝板立面)
            {
                // NewFloor is recomputed here before the redraw so the dimensions use current
                // design heights. Because NewFloor is shared, this also changes what a later
                // floor-height rebuild compares against.
                axisAttr.WDirection = wDirection;
                axisAttr.HDirection = hDirection;
                PropertyTools.AddUpdateProperty(oid, axisAttr);
                int floorNum = 0;
                NewFloor = GetFloorDesignHeights(trans, ref floorNum);
                ReDrawDimElevation(trans, trans.GetObject(oid, OpenMode.ForRead, false) as BlockReference, NewFloor, axisAttr.DrawingStyle);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ObjectId GetAxisFromBasePoint(Transaction trans, Point3d basePoint)
        {
            // The axes are scanned in order, and the first one whose insertion point equals
            // basePoint within the default tolerance wins. If none matches, ObjectId.Null is
            // returned.
            List<ObjectId> allAxis = AxisTools.FindAllAxis();
            if (allAxis == null || allAxis.Count == 0)
            {
                return ObjectId.Null;
            }
            foreach (ObjectId entityId in allAxis)
            {
                BlockReference axis = (BlockReference)trans.GetObject(entityId, OpenMode.ForRead, false);
                if (axis == null)
                {
                    continue;
                }
                if (axis.Position.IsEqualTo(basePoint))
                {
                    return entityId;
                }
            }
            return ObjectId.Null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetPickHigh(Transaction trans)
        {
            List<ObjectId> allAxis = AxisTools.FindAllAxis();
            if (allAxis == null || allAxis.Count == 0)
            {
                return 0.0;
            }
            BlockReference blockReference = MakeDrawingBase.GetAxis(trans, allAxis, emEntityStyle.dobAxis, "一层");
            if (blockReference == null || blockReference.IsErased)
            {
                return 0.0;
            }
            // A missing, empty or non-numeric value gives 0.0, the same result as having no axis.
            // For example, "1200.5" returns 1200.5, parsed with the current culture.
            string text = XDataTools.GetXDataValue(blockReference, "PickHigh");
            double result;
            if (string.IsNullOrEmpty(text) || !double.TryParse(text, out result))
            {
                return 0.0;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ObjectId ReBuildElevationViewForFloorHeightChanged(Transaction trans, int firstFloorIndex)
        {
            // NewFloor must have at least as many entries as OldFloor, because both are indexed by
            // the same i.
            if (OldFloor == null || OldFloor.Count == 0)
            {
                return ObjectId.Null;
            }

            List<int> widths = GetWidths(trans);

            List<int> depths = GetDepths(trans);

            if (OldFloor == null)
            {
                return ObjectId.Null;
            }

            int changedIndex = -1;
            double floorOffset = 0;
            // These totals are the horizontal extents used to build each grid's search window
            // below.
            int totalWidth = widths.Sum();
            int totalDepth = depths.Sum();

            // Floors below firstFloorIndex are searched first, nearest first, and only if none
            // changed is the search run upward from firstFloorIndex. So a change below the reference
            // floor wins over one above it.
            int i = firstFloorIndex;
            // Example: with firstFloorIndex 2, indexes 1 and 0 are checked, then 2, 3 and so on.
            // Only the first difference found is handled in one call.
            while (i > 0)
            {
                i--;
                if (NewFloor[i] != OldFloor[i])
                {
                    changedIndex = i;
                    // The offset is signed. An old height of 3000 and a new one of 3300 move tags
                    // up by 300.
                    floorOffset = NewFloor[i] - OldFloor[i];
                    break;
                }
            }
            if (changedIndex == -1)
            {
                for (i = firstFloorIndex; i < OldFloor.Count; i++)
                {
                    if (NewFloor[i] != OldFloor[i])
                    {
                        changedIndex = i;
                        floorOffset = NewFloor[i] - OldFloor[i];
                        break;
                    }
                }
            }
            if (changedIndex == -1)
            {
                return ObjectId.Null;
            }

            Vector3d v = new Vector3d(0.0, floorOffset, 0.0);
            List<BlockReference> allEgs = GetAllElevationGrids(trans);
            // These are the data-dictionary numbers under "00904-", sorted as strings. A tag's
            // floor is located by its position in this list.
            List<string> allFloorNos = ((DataTable)DataDicTools.GetDataDic("00904-")).AsEnumerable()
                .Select(t => t["DATADIC_NO"].ToString())
                .OrderBy(t => t)
                .ToList();
            // Floor numbers are sorted as strings, and firstFloorIndex is lined up with the position
            // of "00904-06" in that list. boundaryIndex turns the changed floor into a position in
            // that sorted list.
            int baseFloorIndex = allFloorNos.IndexOf("00904-06");
            // Example: if "00904-06" is at position 5, firstFloorIndex is 2 and changedIndex is 0,
            // then boundaryIndex is 5 + 0 - 2 = 3.
            int boundaryIndex = baseFloorIndex + changedIndex - firstFloorIndex;
            // isBelow decides which side of the changed floor moves.
            bool isBelow = changedIndex < firstFloorIndex;

            foreach (BlockReference blkEg in allEgs)
            {
                Point3d p = blkEg.Position;
                Point3d p2 = blkEg.Position;
                emEntityStyle style = blkEg.GetEntityStyle();
                if (style == emEntityStyle.dobEG硬质铝单板立面)
                {
                    // The window runs from 1 unit below the lowest old floor to 1 unit above the
                    // highest. Example: position (0,0), OldFloor [-300, 0, 3000] and totalWidth
                    // 9000 give p=(-1,-301) and p2=(9001,3001). The other style extends left by
                    // totalDepth instead, and any other style leaves p and p2 both at the
                    // position.
                    p = p + new Vector3d(-1.0, OldFloor.First() - 1.0, 0.0);
                    p2 = p2 + new Vector3d(totalWidth + 1, OldFloor.Last() + 1.0, 0.0);
                }
                else if (style == emEntityStyle.dobEG铝板立面)
                {
                    p = p + new Vector3d(-totalDepth - 1, OldFloor.First() - 1.0, 0.0);
                    p2 = p2 + new Vector3d(1.0, OldFloor.Last() + 1.0, 0.0);
                }
                // The tags are opened for write so their positions can be changed. A null result
                // skips this grid.
                List<BlockReference> allBlocks = FilterTools.ExecuteBlockReferenceByPolygon(trans, "DeviceTag", p, p2, OpenMode.ForWrite);
                if (allBlocks == null)
                {
                    continue;
                }
                foreach (BlockReference blkTag in allBlocks)
                {
                    string floorNoStr = XDataTools.GetXDataValue(blkTag.ObjectId, "FloorNo", false);
                    // A FloorNo that is not in the dictionary gives -1. In the below case that
                    // index is under any non-negative boundary, so such a tag moves.
                    int tagFloorIndex = allFloorNos.IndexOf(floorNoStr);
                    bool needMove;
                    if (isBelow)
                    {
                        // Example: with boundaryIndex 3, a tag at 2 moves, a tag at 3 moves only
                        // if it is not a top tag, and a tag at 4 stays.
                        needMove = tagFloorIndex == boundaryIndex ? !IsTopTag(blkTag) : tagFloorIndex < boundaryIndex;
                    }
                    else
                    {
                        // Example: with boundaryIndex 4, a tag at 3 moves only if it is a top tag,
                        // tags at 4 and above move, and a tag at 2 stays.
                        needMove = tagFloorIndex == boundaryIndex - 1 ? IsTopTag(blkTag) : tagFloorIndex >= boundaryIndex;
                    }
                    if (needMove)
                    {
                        blkTag.Position = blkTag.Position + v;
                    }
                }
            }

            // Dimensions are redrawn after the tags have moved, from NewFloor. The id of the last
            // non-null dimension is returned, or Null if no grid produced one.
            ObjectId lastDimId = ObjectId.Null;
            foreach (BlockReference blkEg in allEgs)
            {
                ObjectId dimId = ReDrawDimElevation(trans, blkEg, NewFloor, blkEg.GetEntityStyle());
                if (dimId != ObjectId.Null)
                {
                    lastDimId = dimId;
                }
            }
            return lastDimId;
        }

        /// <summary>
        /// 是否按楼层顶部计算标高的设备标记（CalcFloorPosition为顶部）
        /// </summary>
        private static bool IsTopTag(BlockReference tag)
        {
            // The enum name of 顶部 is compared with the tag's "CalcFloorPosition" XData. A missing
            // value compares unequal, so the result is false.
            return emCalcFloorPosition.顶部.ToString().Equals(XDataTools.GetXDataValue(tag, "CalcFloorPosition"));
        }
    }
}
