/*
 * Copies a set of dividing curves drawn on one level-style axis grid to every other such grid,
 * then finds the tagged devices that each set of curves touches. CopyDividing reads each axis's
 * design heights from XData and locates the axis that owns the first curve. It then shifts the
 * curves by the difference between the axis insertion points. Its result is keyed by axis block
 * reference, and FindDeviceByLine takes that result and returns devices under the same keys.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CZStudio.CommonLibrary.GeneralLibrary;
using FSCommon;
using System;
using System.Collections.Generic;

namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 隔断绘制工具
    /// </summary>
    public class DividingDrawingTools : MakeDrawingBase
    {
        /// <summary>
        /// 复制隔断
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="lines"></param>
        /// <param name="sourceObj"></param>
        /// <param name="topDesignHeight">最高设计高</param>
        /// <param name="designHeights">各层设计高</param>
        /// <returns></returns>
        public static Dictionary<BlockReference, List<Curve>> CopyDividing(Transaction trans, List<Curve> lines, Curve sourceObj, ref string topDesignHeight, ref Dictionary<BlockReference, double> designHeights)
        {
            #region Init Data
            // Missing input curves or missing level axes yield null rather than an empty
            // dictionary, so callers must check for null.
            if (lines == null || lines.Count == 0)
                return null;
            var ids = AxisTools.FindAllAxis();
            if (ids == null || ids.Count == 0)
                return null;
            var axes = GetAxis(trans, ids, emEntityStyle.LEVEL);
            if (axes == null || axes.Count == 0)
                return null;
            // A caller-supplied dictionary is appended to and not cleared, so an axis already
            // present makes Add throw.
            if (designHeights == null)
                designHeights = new Dictionary<BlockReference, double>();

            #region Construct Query
            var floor = string.Empty;
            var designHeight = string.Empty;
            foreach (var item in axes)
            {
                // Every level axis must carry a Floor value and a numeric DesignHeight. One
                // missing or non-numeric value throws before any curve is copied.
                floor = XDataTools.GetXDataValue(item.ObjectId, "Floor");
                designHeight = XDataTools.GetXDataValue(item.ObjectId, "DesignHeight");
                if (string.IsNullOrEmpty(floor) || string.IsNullOrEmpty(designHeight) || !DataTypeHelper.IsDouble(designHeight))
                {
                    throw new System.Exception(Internationalize.GetResourceString("ERR_MUSTDESIGNHEIGHT"));
                }

                designHeights.Add(item, Double.Parse(designHeight));

                // This is overwritten on each pass, so the value the caller gets back is the one
                // from the last axis enumerated.
                topDesignHeight = XDataTools.GetXDataValue(item.ObjectId, "TopDesignHeight");
            }
            #endregion
            #endregion
            #region Copy Line
            var curves = new Dictionary<BlockReference, List<Curve>>();
            // The source axis is found from the first curve only, so all the curves are treated as
            // lying on that grid.
            var axis = FindFrameBySelectDevice(trans, emEntityType.Line, lines[0]);
            if (axis == null)
                return null;
            // The original curves stay under the source axis, so the result covers the source
            // floor as well as the copies.
            curves.Add(axis, lines);
            #region Calc Offset
            //计算偏移量
            var offsetX = 0d;
            var offsetY = 0d;
            //起始点
            var startPoint = new Point3d();
            //结束点
            var endPoint = new Point3d();
            //复制曲线
            Curve curve = null;
            List<Curve> newCurves = null;
            var addedLineId = ObjectId.Null;
            var curveId = ObjectId.Null;
            var currentSpaceId = CADDB.CurrentSpaceId;
            //先求两两轴网偏移量
            var srcAxis = axis;
            foreach (var item in axes)
            {
                // Axes are matched by handle value rather than by object reference.
                if (item.Handle.Value == srcAxis.Handle.Value)
                    continue;
                //隔断集合
                newCurves = new List<Curve>();
                // For example, a source axis at (0,0) and a target at (10000,5000) move a curve
                // point from (100,200) to (10100,5200).
                offsetX = item.Position.X - srcAxis.Position.X;
                offsetY = item.Position.Y - srcAxis.Position.Y;
                #region 生成曲线
                foreach (var line in lines)
                {
                    // Z is set to 0, so any elevation of the source curves is dropped.
                    startPoint = new Point3d(line.StartPoint.X + offsetX, line.StartPoint.Y + offsetY, 0);
                    endPoint = new Point3d(line.EndPoint.X + offsetX, line.EndPoint.Y + offsetY, 0);
                    if (line is Line)
                    {
                        curve = new Line(startPoint, endPoint);
                        // The list keeps the in-memory Line, while the drawing receives an
                        // insertion made from it with the line type configured for "DI".
                        addedLineId = BlockTools.InsertBlockReference(currentSpaceId, trans, curve, ConfigHelper.GetLineType("DI"));
                    }
                    else
                    {
                        // Non-line curves come from copying sourceObj so that its start point
                        // lands on the shifted start of the current curve. The copy is opened
                        // read-only and cast to Polyline, which throws for any other curve type.
                        curveId = BlockTools.Copy(sourceObj.ObjectId, sourceObj.StartPoint, startPoint);
                        curve = (Polyline)trans.GetObject(curveId, OpenMode.ForRead);
                    }


                    newCurves.Add(curve);
                }
                #endregion
                curves.Add(item, newCurves);
            }
            #endregion
            #endregion

            return curves;
        }


        /// <summary>
        /// 根据隔断线查找与之相对应的设备
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="lines">隔断线</param>
        /// <returns></returns>
        public static Dictionary<BlockReference, List<BlockReference>> FindDeviceByLine(Transaction trans, Dictionary<BlockReference, List<Curve>> lines)
        {
            if (lines == null || lines.Count == 0)
                return null;

            var dic = new Dictionary<BlockReference, List<BlockReference>>();
            var devices = new List<BlockReference>();

            List<BlockReference> deviceIds = null;
            foreach (var item in lines)
            {
                // An axis with a null curve list gets no entry, while an axis with an empty list
                // gets an empty device list.
                if (item.Value == null)
                    continue;

                if (!dic.ContainsKey(item.Key))
                    dic.Add(item.Key, new List<BlockReference>());

                foreach (var line in item.Value)
                {
                    // Straight lines are queried along the line itself. Other curves are queried
                    // by the min and max corners of their geometric extents.
                    if (line is Line)
                        deviceIds = FilterTools.ExecuteByLine("DeviceTag", line as Line);
                    else
                    {
                        deviceIds = FilterTools.ExecuteBlockReferenceByPolygon(trans, "DeviceTag", line.GeometricExtents.MinPoint, line.GeometricExtents.MaxPoint);

                    }
                    // Results are appended per curve with no de-duplication, so a device found by
                    // two curves appears twice.
                    if (deviceIds != null && deviceIds.Count > 0)
                        dic[item.Key].AddRange(deviceIds);
                }
            }
            return dic;
        }
    }
}
