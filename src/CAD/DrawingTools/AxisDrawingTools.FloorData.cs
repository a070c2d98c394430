/*
 * Works out and stores storey data kept as extended data on level blocks, and reads grid sizes for
 * the current floor line. ChangeAllDesignHeight selects and orders the level lines, fills missing
 * storey heights and stacks design heights up and down from a marked base storey. It then passes
 * the running total to ChangeAllTopDesignHeight, which stamps that value on every matching block.
 * GetFloors and GetFloorElevations read the stored design heights back. GetWidths and GetDepths
 * prefer sizes saved in the named dictionary and otherwise fall back to GetGridInfo, which uses
 * GetAxisData to find the current floor line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using ZenleVio.DAO.DrawingPlane;
using ZenleVio.Model;
using CZStudio.CommonLibrary.GeneralLibrary;
using System.Runtime.CompilerServices;
using ZenleVio.CAD.Export.Common;
using ZenleVio.CAD.Core;
using FSConfig;

namespace ZenleVio.CAD.DrawingTools
{
    public partial class AxisDrawingTools : MakeDrawingBase
    {
        /// <summary>
        /// 改变所有标高的高度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeAllDesignHeight(Transaction trans, emEntityStyle style, double floorHeight, double pickHigh)
        {
            try
            {
                List<ObjectId> axisIds = AxisTools.FindAllAxis();
                // Keeps only axes whose DrawingStyle and DrawingType xdata mark them as level
                // lines, ordered by the text of FloorNo, so this is a string order, not a numeric
                // one.
                List<ObjectId> levels = axisIds.Where(a => emEntityStyle.LEVEL.ToString().Equals(XDataTools.GetXDataValue(a, "DrawingStyle"))
                    && emEntityType.LevelLine.ToString().Equals(XDataTools.GetXDataValue(a, "DrawingType")))
                    .OrderBy(a => XDataTools.GetXDataValue(a, "FloorNo")).ToList();
                if (null == levels || levels.Count() == 0) return;

                // The stacking below walks this list by position, so its order decides which
                // storeys count as below or above the base.
                List<ObjectId> floors = FindFloors(levels);
                if (null == floors || floors.Count() == 0) return;
                //改变选中的枣标高
                double tempHeight = 0;
                double totalHeight = 0;
                foreach (ObjectId floor in floors)
                {
                    // A null or erased entry aborts the update; stacking and the top-height update
                    // are skipped, but FloorHeight values already written for earlier entries
                    // stay.
                    if (ObjectId.Null == floor || floor.IsErased)
                    {
                        throw new Exception("ERR_NODEIGNHEIGHTORNOFLOOR".GetValueByDefaultToken());
                    }

                    //标高层高不为0时，不更改层高
                    if (!string.IsNullOrEmpty(XDataTools.GetXDataValue(floor, "FloorHeight")) &&
                        "0" != XDataTools.GetXDataValue(floor, "FloorHeight"))
                    {
                        tempHeight = XDataTools.GetXDataDouble(floor, "FloorHeight");
                    }
                    else
                    {
                        // A missing or "0" FloorHeight is filled with the floorHeight argument and
                        // written back, so the stacking loops read this default for the storey.
                        tempHeight = floorHeight;
                        XDataTools.AppendDoubleXdata(floor, "FloorHeight", floorHeight);
                    }
                    // A storey whose FloorNo contains this marker has its FloorHeight stored as
                    // integer zero after the check above and before the stacking loops read
                    // FloorHeight.
                    if (XDataTools.GetXDataValue(floor, "FloorNo").Contains("00904-99")) XDataTools.AppendIntegerXdata(floor, "FloorHeight", 0);//屋顶女儿墙及顶面
                }

                //如果拾取的枣标高是零平面，以零平面为起点分别进行向上和向下操作
                int index = floors.FindIndex(t => XDataTools.GetXDataValue(t, "FloorNo").Contains("00904-06"));
                // Without a base storey nothing is stacked and totalHeight stays 0, which is still
                // written as TopDesignHeight.
                if (index != -1)
                {
                    double height = pickHigh;
                    // Going down, each lower storey's own height is subtracted before it is
                    // stored. Example: heights 3, 3, 4, 3 with the base at index 1 and pickHigh 0
                    // give storey 0 a design height of -3.
                    for (int i = index - 1; i >= 0; i--)
                    {
                        tempHeight = XDataTools.GetXDataDouble(floors[i], "FloorHeight");
                        height -= tempHeight;
                        XDataTools.AppendDoubleXdata(floors[i], "DesignHeight", height);
                    }
                    height = pickHigh;
                    // Going up, each storey is stored before its own height is added. Continuing
                    // the example, indices 1, 2 and 3 get 0, 3 and 7, and height ends at 10.
                    for (int i = index; i < floors.Count(); i++)
                    {
                        XDataTools.AppendDoubleXdata(floors[i], "DesignHeight", height);

                        tempHeight = XDataTools.GetXDataDouble(floors[i], "FloorHeight");
                        height += tempHeight;

                    }
                    // This is pickHigh plus every storey height from the base upward, 10 in the
                    // example.
                    totalHeight = height;
                }

                ChangeAllTopDesignHeight(trans, style, totalHeight);
            }
            catch (Exception ex)
            {
                // Any failure, including the erased-storey case, ends here and is only shown to
                // the user; nothing is rethrown.
                MessageBox.Show(ex.Message);
            }


        }

        /// <summary>
        /// 改变所有标高顶面
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeAllTopDesignHeight(Transaction trans, emEntityStyle style, double topDesignHeight)
        {
            List<ObjectId> axisIds = AxisTools.FindAllAxis();
            if (axisIds == null) return;
            if (axisIds.Count == 0) return;
            // Every block GetAxis returns for the given style gets the same value; a null or empty
            // result leaves the drawing unchanged.
            List<BlockReference> axis = GetAxis(trans, axisIds, style);
            if (axis == null) return;
            if (axis.Count == 0) return;
            foreach (BlockReference item in axis)
            {
                XDataTools.AppendDoubleXdata(item.ObjectId, "TopDesignHeight", topDesignHeight);
            }
        }

        /// <summary>
        /// 改变所有构件的标高
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeAllDeviceFloor(Transaction trans, long handle, emFloor deviceFloor, string floorNo, string floor)
        {

            ObjectId id = BlockTools.GetObjectId(handle);
            // The entity behind the handle is passed to FilterTools.ExecuteByPolygon, and every
            // object it returns gets the three floor keys written with the given values.
            Entity ent = trans.GetObject(id, OpenMode.ForRead) as Entity;
            List<ObjectId> ids = new List<ObjectId>();
            ids = FilterTools.ExecuteByPolygon(ent);
            if (null == ids || ids.Count() == 0) return;
            foreach (ObjectId item in ids)
            {
                XDataTools.AppendStringXdata(item, "FloorNo", floorNo);
                XDataTools.AppendStringXdata(item, "Floor", floor);
                XDataTools.AppendStringXdata(item, "DeviceFloor", deviceFloor.ToString());
            }
        }

        /// <summary>
        /// 得到当前标高层数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ObjectId GetAxisData(Transaction trans)
        {
            List<ObjectId> axisIds = AxisTools.FindAllAxis();
            List<BlockReference> axis = GetAxis(trans, axisIds, emEntityStyle.LEVEL);

            ObjectId axisID = ObjectId.Null;
            if (axis != null && axis.Count() > 0)
            {
                // The search runs over all axis ids, not only the blocks GetAxis returned; the
                // GetAxis result just decides whether to look. The first match wins, and
                // ObjectId.Null means none.
                IEnumerable<ObjectId> ids = axisIds.Where(a => (int)AxisType.CURRENTFLOOR_FLOORLINE ==
                    WinIFCUtils.GetIfcStoreyDrawingStyle(a.Handle));

                if (ids != null && ids.Count() > 0) axisID = ids.First();
            }
            return axisID;
        }

        //计算网格信息
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool GetGridInfo(Transaction trans, bool skipFloorLine, ref List<int> widths, ref List<int> depths)
        {
            ObjectId axisData = AxisDrawingTools.GetAxisData(trans);
            // skipFloorLine forces false even when a current floor line exists, and the ref lists
            // are then left as the caller passed them.
            if (axisData == ObjectId.Null || skipFloorLine) return false;

            AxisAttr axisAttr = IFStoreyDAO.Read1FloorLine(axisData, trans);

            // Each list is replaced only when the attribute holds one, so a floor line without
            // widths or depths still returns true with the caller's lists unchanged.
            if (axisAttr.Widths != null)
                widths = axisAttr.Widths;

            if (axisAttr.Depths != null)
                depths = axisAttr.Depths;

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<BlockReference, double> GetFloors(Transaction trans)
        {
            Dictionary<BlockReference, double> dict = new Dictionary<BlockReference, double>();
            List<ObjectId> ids = AxisTools.FindAllAxis();
            // Null, not an empty dictionary, signals that no level blocks exist, so callers must
            // check for it.
            if (ids == null || ids.Count == 0) return null;
            List<BlockReference> axis = GetAxis(trans, ids, emEntityStyle.LEVEL);
            if (axis == null || axis.Count == 0) return null;//真正是没找到
            if (dict == null) dict = new Dictionary<BlockReference, double>();
            string sFloor = null;
            string sDesignHeight = null;
            foreach (BlockReference item in axis)
            {
                sFloor = XDataTools.GetXDataValue(item.ObjectId, "Floor");
                sDesignHeight = XDataTools.GetXDataValue(item.ObjectId, "DesignHeight");
                // Every level block needs a Floor value and a numeric DesignHeight; one bad block
                // fails the whole read instead of being skipped.
                if (!(!string.IsNullOrEmpty(sFloor) && !string.IsNullOrEmpty(sDesignHeight) &&
                    DataTypeHelper.IsDouble(sDesignHeight))) throw new Exception(Internationalize.GetResourceString("ERR_MUSTDESIGNHEIGHT"));

                dict.Add(item, double.Parse(sDesignHeight));
            }
            return dict;
        }

        //取得标高下标列表
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<double> GetFloorElevations(Transaction trans)
        {
            // GetFloors returns null when no level markers exist, and then the list is empty.
            Dictionary<BlockReference, double> dicts = GetFloors(trans);
            if (dicts == null) return new List<double>();
            var results = dicts.Select(a => new
            {
                block = a.Key,
                index = a.Value
            }).ToList();

            // Sorted ascending by design height, and equal heights from different blocks stay as
            // separate entries. Example: heights 3, -3, 0 give -3, 0, 3.
            results = results.OrderBy(a => a.index).ToList();

            List<double> floorElevations = results.Select(a => a.index).ToList();

            return floorElevations;
        }

        //取得标高宽度
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<int> GetWidths(Transaction trans)
        {
            List<int> Widths = new List<int>();
            // Widths saved under GridInfo take priority; only when none are stored does it fall
            // back to the current floor line.
            TypedValueList values = NamedDictTools.GetValues("GridInfo", "GridWidths");
            if (values == null)
            {
                List<int> Depths = new List<int>();
                // No current floor line gives null, while a floor line without widths gives an
                // empty list, since GetGridInfo leaves the list untouched.
                if (!GetGridInfo(trans, false, ref Widths, ref Depths)) return null;
            }
            else
            {
                foreach (TypedValue item in values)
                {
                    Widths.Add(Convert.ToInt32(item.Value));
                }
            }
            return Widths;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<int> GetDepths(Transaction trans)
        {
            List<int> Depths = new List<int>();
            TypedValueList values = NamedDictTools.GetValues("GridInfo", "GridDepths");
            if (values == null)
            {
                List<int> Widths = new List<int>();
                // Same fallback as GetWidths: null without a current floor line, otherwise the
                // floor line's depths or an empty list, and the widths read alongside are
                // discarded.
                if (!GetGridInfo(trans, false, ref Widths, ref Depths)) return null;
            }
            else
            {
                foreach (TypedValue item in values)
                {
                    Depths.Add(Convert.ToInt32(item.Value));
                }
            }
            return Depths;
        }
    }
}
