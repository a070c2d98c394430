/*
 * Builds two kinds of derived axes in a CAD drawing. MakeHoleAxis walks the floor axes in FloorNo
 * order and skips floors that already have a LOCATE axis. For each other floor it places a LOCATE
 * copy, shifted by the same vector measured on the first copy. It then copies the floor data onto
 * the copy, adds X and Y tags where those blocks exist, and generates that floor's holes.
 * MakeElevationAxis copies dividing lines to get frame heights, draws width or depth main axes
 * from those heights plus a numeric base height, and moves the found devices per frame. Its
 * finally block then erases the temporary copies.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CZStudio.CommonLibrary.GeneralLibrary;
using ZenleVio.Model;
using FSCommon;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 轴线绘制
    /// </summary>
    public partial class AxisDrawingTools : MakeDrawingBase
    {
        #region 创建孔洞轴线
        /// <summary>
        /// 创建孔洞轴线
        /// </summary>
        /// <param name="trans">事务</param>
        /// <param name="handleType">插入类型：墙或者构造柱</param>
        public static void MakeHoleAxis(Transaction trans, emEntityType handleType)
        {
            #region 修改所有楼层轴线上楼层信息
            // Floor axes are found by AXIS style; the hole axes created below use LOCATE style, so
            // they are not picked up again here.
            List<ObjectId> list = AxisTools.FindAllAxis(emEntityStyle.AXIS, emEntityType.AXIS);
            if (list == null || list.Count <= 0) return; //没有找到轴线则不再生成
            //根据楼层号排序
            IOrderedEnumerable<ObjectId> oids = list.OrderBy(c => XDataTools.GetXDataValue(c, "FloorNo", false));
            List<ObjectId> objs = oids.ToList<ObjectId>();
            //已生成的孔洞轴线
            List<ObjectId> holeAxisList = AxisTools.FindAllAxis(emEntityStyle.LOCATE, emEntityType.AXIS);
            //遍历所有楼层轴线
            string floor = string.Empty;
            AxisAttr axis = null, holeAxis = null;
            string tagName = null;
            ObjectId axisId = ObjectId.Null;
            BlockReference axisRef = null;
            List<ObjectId> tags = null, holes = null;
            // offset is declared outside the loop so it carries over between floors. Example: the
            // first source axis is at (0,0) and its copy lands at (50000,0), giving offset
            // (50000,0,0). A later floor at (0,30000) is then placed at (50000,30000).
            Point3d offset = Point3d.Origin, ipt = Point3d.Origin;
            BlockReference holeAxisRef = null;
            string isSteel, isOtherAxis, colWidth, wdirection, hDirection;
            foreach (ObjectId floorObjId in objs)
            {
                axisRef = (BlockReference)trans.GetObject(floorObjId, OpenMode.ForRead);
                floor = XDataTools.GetXDataValue(floorObjId, "Floor", false);
                // Every floor axis must carry a Floor value; one without it aborts the whole run
                // with its handle in the message.
                if (string.IsNullOrEmpty(floor)) throw new Exception(floorObjId.Handle.ToString() + " " + EnumUtilities.GetEnumDescriptionString(typeof(emEntityStyle), emEntityStyle.ERR_SELFLOOR.ToString()));
                //该楼层已有孔洞轴线则不再生成
                if (holeAxisList != null && holeAxisList.Count > 0)
                {
                    // A floor that already has a LOCATE axis is skipped, so running this again
                    // does not duplicate hole axes.
                    IEnumerable<ObjectId> exists = holeAxisList.Where(c => XDataTools.GetXDataValue(c, "Floor", false) == floor);
                    if (exists != null && exists.Count() > 0) continue;
                }
                axisRef.UpgradeOpen();
                isSteel = XDataTools.GetXDataValue(floorObjId, "IsSteel", false);
                // Missing flags default to "False"; any value other than "True" or "False" makes
                // bool.Parse below throw.
                if (string.IsNullOrEmpty(isSteel)) isSteel = bool.FalseString;
                isOtherAxis = XDataTools.GetXDataValue(floorObjId, "IsOtherAxis", false);
                if (string.IsNullOrEmpty(isOtherAxis)) isOtherAxis = bool.FalseString;
                colWidth = XDataTools.GetXDataValue(floorObjId, "ColWidth", false);
                // A non-numeric or missing column width falls back to 800.
                if (!DataTypeHelper.IsDouble(colWidth)) colWidth = "800";
                wdirection = XDataTools.GetXDataValue(floorObjId, "WDirection", false);//轴号在上下
                if (string.IsNullOrEmpty(wdirection)) wdirection = "Bottom";
                hDirection = XDataTools.GetXDataValue(floorObjId, "HDirection", false);//轴号在左右
                if (string.IsNullOrEmpty(hDirection)) hDirection = "Left";
                if (offset != Point3d.Origin)
                {
                    //新位置的原点坐标
                    ipt = new Point3d(axisRef.Position.X + offset.X, axisRef.Position.Y + offset.Y, axisRef.Position.Z);
                }
                else
                {
                    // Until an offset is known, Origin is passed to PutAxis as the insertion
                    // point.
                    ipt = Point3d.Origin;
                }
                //楼层轴线放置轴线号
                axisId = PutAxis(trans, AxisTools.GetAxisName(floorObjId), ipt, emEntityStyle.LOCATE, string.Empty,
                    bool.Parse(isSteel), bool.Parse(isOtherAxis), double.Parse(colWidth), wdirection, hDirection);
                // A failed placement ends the whole method, so any floors after this one get no
                // hole axis.
                if (axisId == ObjectId.Null) return;
                //第一层轴线确定新位置与原位置的偏移
                if (offset == Point3d.Origin)
                {
                    // The offset is the copy's position minus the source axis position, with Z
                    // dropped. If the two positions happen to be equal, offset stays Origin and
                    // the next floor is treated as the first again.
                    holeAxisRef = (BlockReference)trans.GetObject(axisId, OpenMode.ForRead, false);
                    if (holeAxisRef != null)
                        offset = new Point3d(holeAxisRef.Position.X - axisRef.Position.X, holeAxisRef.Position.Y - axisRef.Position.Y, 0);
                }
                axis = (AxisAttr)floorObjId.GetProperty(trans);
                holeAxis = (AxisAttr)axisId.GetProperty(trans);
                holeAxis.Floor = axis.Floor;
                holeAxis.FloorNo = axis.FloorNo;
                // The default DeviceFloor leaves out the middle part. The name is then the style
                // description plus the handle; otherwise the device-floor description sits between
                // them.
                if (axis.DeviceFloor == default(emFloor))
                    holeAxis.Name = EnumUtilities.GetEnumDescriptionString(typeof(emEntityStyle), axis.DrawingStyle.ToString()) + "_" + axisId.Handle.Value.ToString();
                else
                    holeAxis.Name = EnumUtilities.GetEnumDescriptionString(typeof(emEntityStyle), axis.DrawingStyle.ToString()) + "_" + EnumUtilities.GetEnumDescriptionString(typeof(emFloor), axis.DeviceFloor.ToString()) + "_" + axisId.Handle.Value.ToString();
                holeAxis.Floor = axis.Floor;
                holeAxis.DesignHeight = axis.DesignHeight;
                // The edited attributes are written back to the new axis.
                axisId.AddUpdateProperty(holeAxis);
                axisRef.DowngradeOpen();
                // From here on, axisRef points at the new hole axis, so the tags are placed at its
                // position rather than at the source axis.
                axisRef = (BlockReference)trans.GetObject(axisId, OpenMode.ForRead);
                //放置轴号
                tagName = AxisTools.GetAxisName(floorObjId) + "_X";
                // A tag is placed only when a block with that name exists in the drawing.
                tags = FilterTools.ExecuteByBlockName(tagName);
                if (tags != null && tags.Count > 0)
                    PutAxisTag(trans, tagName, axisRef.Position, emEntityStyle.LOCATE);
                tagName = AxisTools.GetAxisName(floorObjId) + "_Y";
                tags = FilterTools.ExecuteByBlockName(tagName);
                if (tags != null && tags.Count > 0)
                    PutAxisTag(trans, tagName, axisRef.Position, emEntityStyle.LOCATE);
                //构造柱与楼层轴线生成孔洞
                holes = HoleDrawingTools.MakeVerticalViewAndHoleView(trans, handleType, holeAxis.Floor,
                    emHoleDirection.Z, null, holes);
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// 将数字标高定位轴线转换为立面标高定位轴线
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="style"></param>
        /// <param name="axisName"></param>
        /// <param name="list"></param>
        /// <param name="sourceObj"></param>
        public static void MakeElevationAxis(Transaction trans, emEntityStyle style, string axisName, 
            List<Curve> list, Curve sourceObj, ref List<DynamicItem> dynamicItems)
        {
            // An empty or null selection does nothing, and nothing is copied.
            if (list == null || list.Count == 0) return;
            Dictionary<BlockReference, double> refHeights = null;
            //复制标高至墙：要生成立面标高的数据
            string tmp = null;
            // CopyDividing returns the lines per frame; through ref it also fills tmp with the
            // base height text and refHeights with each frame's height.
            Dictionary<BlockReference, List<Curve>> divs =
                 DividingDrawingTools.CopyDividing(trans, list, sourceObj, ref tmp, ref refHeights);
            // Nothing is done when no dividing line gives a height or no frame holds the lines.
            // Both return before the try, so the finally never runs against an empty divs.
            if (divs == null || refHeights == null || refHeights.Count == 0) return;
            // Copying the heights into a new list lets the base height be added without touching
            // refHeights.
            List<double> values = refHeights.Values.ToList();
            try
            {
                // This return is inside the try, so the finally still erases the copied lines.
                if (!DataTypeHelper.IsDouble(tmp)) return;//必须是数字
                // The base height is added only if it is not already present. Example: heights
                // {3.0, 6.0} with tmp "0" become {3.0, 6.0, 0}, while tmp "3" leaves the list as
                // it was.
                if (!values.Contains(double.Parse(tmp)))
                    values.Add(double.Parse(tmp));//把底标高加入判断
                bool isSteel = false;
                List<ObjectId> axisList = AxisTools.FindAllAxis(emEntityStyle.AXIS, emEntityType.AXIS);
                //非钢筋转钢筋在钢筋上细化轴线
                if (axisList != null && axisList.Count > 0)
                {
                    string xdata = XDataTools.GetXDataValue(axisList[0], "IsSteel", false);
                    // IsSteel is read only from the first axis found. A missing value counts as
                    // false; any other text than "True" or "False" makes bool.Parse throw.
                    if (string.IsNullOrEmpty(xdata)) xdata = bool.FalseString;
                    isSteel = bool.Parse(xdata);
                }

                // Label directions come from the first AXIS-style axis and fall back to Bottom and
                // Left when there is none or the value is empty.
                string wdirection = axisList != null && axisList.Count > 0 ? XDataTools.GetXDataValue(axisList[0], "WDirection", false) : null;
                if (string.IsNullOrEmpty(wdirection)) wdirection = "Bottom";
                string hdirection = axisList != null && axisList.Count > 0 ? XDataTools.GetXDataValue(axisList[0], "HDirection", false) : null;
                if (string.IsNullOrEmpty(hdirection)) hdirection = "Left";
                List<string> elevationList = null;
                // The GUID suffix gives each call its own group name.
                string groupName=style.ToString()+"_"+Utilities.GuidTo16String();
                // Main axes are drawn only for ELEVATION_WIDTH and ELEVATION_DEPTH, using the
                // widths or depths read from the drawing.
                if (style == emEntityStyle.ELEVATION_WIDTH)
                    elevationList = DrawMainAxis(trans, GetWidths(trans), values, isSteel, groupName, axisName, wdirection, hdirection);
                else if (style == emEntityStyle.ELEVATION_DEPTH)
                    elevationList = DrawMainAxis(trans, GetDepths(trans), values, isSteel, groupName, axisName, wdirection, hdirection);

                //生成轴线
                ObjectId axisId = ObjectId.Null;
                Point3d basePt = Point3d.Origin;
                BlockReference firstAxisRef = null;
                foreach (string blockName in elevationList)
                {

                    // The first block name becomes the axis at Origin, and its resulting position
                    // becomes the base point for every later name. Each later name is placed as a
                    // tag at that same point.
                    if (axisId == ObjectId.Null)
                    {
                        axisId = PutAxis(trans, blockName, basePt, style, axisName, false, false, 800,wdirection, hdirection);
                        // firstAxisRef is kept after the loop because device placement below
                        // positions devices relative to it.
                        firstAxisRef = trans.GetObject(axisId, OpenMode.ForRead) as BlockReference;
                        basePt = firstAxisRef.Position;
                    }
                    else
                    {
                        PutAxisTag(trans, blockName, basePt, style);
                    }
                }
                //生成图元孔洞：孔洞嵌入墙中
                Dictionary<BlockReference, List<BlockReference>> dictRefes = DividingDrawingTools.FindDeviceByLine(trans, divs);
                List<BlockReference> deviceRefes = null;
                foreach (KeyValuePair<BlockReference, double> de in refHeights)
                {
                    deviceRefes = dictRefes[de.Key];
                    // A frame with no devices is skipped.
                    if (deviceRefes == null || deviceRefes.Count == 0) continue;
                    MakeDrawingBase.PutAndMoveElevationDeviceByFloor(trans, style, deviceRefes,
                        de.Value, de.Key, firstAxisRef, ref dynamicItems, false, false);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //删除复制标高带
                Curve divCurve = null;
                // The copied dividing lines are erased even when an exception is thrown, so the
                // temporary copies do not remain in the drawing; the picked lines themselves stay.
                foreach (List<Curve> divList in divs.Values)
                {
                    // The list of picked lines is skipped so that only the copies are erased.
                    if (divList == list) continue;
                    foreach (Curve cur in divList)
                    {
                        // Each copy is reopened for write through its ObjectId, because Erase
                        // needs write access.
                        divCurve = (Curve)trans.GetObject(cur.ObjectId, OpenMode.ForWrite);
                        divCurve.Erase();
                    }
                }
            }
        }
    }
}
