/*
 * Builds an axis grid for an Axis style request. It first lets the user pick an existing grid and
 * reads its column width, steel flag and label directions from extended data. These settings go by
 * ref into MakeAxis, which returns a list of names. The first name is inserted as the grid block,
 * and each later name is inserted as a tag at that grid's position and linked back to it. When no
 * reference grid was picked, the view is zoomed to show everything.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FSCommon;

namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 轴线绘制工具类
    /// </summary>
    public partial class AxisDrawingTools : MakeDrawingBase
    {
        /// <summary>
        /// 创建并添加轴线
        /// </summary>
        public static void MakeAndPutAxis(Transaction trans, emEntityStyle style, bool isForceMake = false, bool isMakeOther = false)
        {
            // Any other style is ignored: nothing is prompted for or drawn.
            if (style != emEntityStyle.Axis)
                return;

            List<string> axisNames = new List<string>();
            List<int> xSpans = null;
            List<int> ySpans = null;
            // These defaults stand when no reference grid is selected, or when isMakeOther is set.
            double axisWidth = 800;
            bool isSteel = false;
            string wDirection = "Bottom";
            string hDirection = "Left";

            ObjectId selEnt = SelectAxisEntity(trans);
            // With isMakeOther set, the reference is still prompted for, but its extended data is
            // not read.
            if (selEnt != ObjectId.Null && !isMakeOther)
            {
                string colWidth = XDataTools.GetXDataValue(selEnt, "ColWidth", false);
                double parsedWidth;
                // A missing or non-numeric ColWidth falls back to 800; for example, "abc" fails
                // TryParse, so axisWidth becomes 800.
                if (!double.TryParse(colWidth, out parsedWidth))
                    colWidth = "800";
                axisWidth = Convert.ToDouble(colWidth);

                string steelValue = XDataTools.GetXDataValue(selEnt, "IsSteel", false);
                // Only a missing or empty IsSteel value falls back to false.
                if (string.IsNullOrEmpty(steelValue))
                    steelValue = false.ToString();
                isSteel = Convert.ToBoolean(steelValue);

                wDirection = XDataTools.GetXDataValue(selEnt, "WDirection", false);
                if (string.IsNullOrEmpty(wDirection))
                    wDirection = "Bottom";

                hDirection = XDataTools.GetXDataValue(selEnt, "HDirection", false);
                if (string.IsNullOrEmpty(hDirection))
                    hDirection = "Left";
            }

            List<int> xLabels = null;
            List<int> yLabels = null;
            // All settings are passed by ref, so PutAxis below uses whatever values MakeAxis
            // leaves in them, not necessarily the ones read above.
            axisNames = MakeAxis(trans, null, ref axisWidth, ref isSteel, isMakeOther, emFloorType.Standard, true, false,
                ref xSpans, ref ySpans, ref xLabels, ref yLabels, ref wDirection, ref hDirection);
            // With no names there is nothing to insert, so the method returns before adding
            // anything to the drawing.
            if (axisNames == null || axisNames.Count == 0)
                return;

            Point3d basePoint = Point3d.Origin;
            ObjectId axisId = ObjectId.Null;
            BlockReference axisBlock = null;
            List<ObjectId> axisIds = new List<ObjectId>();
            foreach (string axisName in axisNames)
            {
                // The first name is the grid itself; its actual position becomes the base for all
                // later axes, so every later axis is inserted at the same point.
                if (axisIds.Count == 0)
                {
                    axisId = PutAxis(trans, axisName, basePoint, style, string.Empty, isSteel, isMakeOther, axisWidth, wDirection, hDirection);
                    // Insertion stops at the first failure; objects already inserted stay in the
                    // drawing.
                    if (axisId == ObjectId.Null)
                        return;
                    axisBlock = trans.GetObject(axisId, OpenMode.ForRead) as BlockReference;
                    basePoint = axisBlock.Position;
                }
                else
                {
                    axisId = PutAxisTag(trans, axisName, basePoint, style);
                    if (axisId == ObjectId.Null)
                        return;
                    // axisIds[0] is always the grid itself, so every tag is linked to the grid
                    // rather than to the previous tag.
                    RefHandleTools.AddRefHandle(axisIds[0], axisId);
                }
                axisIds.Add(axisId);
            }

            // Zooming happens only for a brand-new grid, so the view stays put when working from a
            // reference grid.
            if (selEnt == ObjectId.Null)
                CommandTools.SendCommand(Application.DocumentManager.MdiActiveDocument, "._zoom _all ");
        }

        /// <summary>
        /// 选择已有轴网作为参照；取消或所选对象中没有轴网时返回Null
        /// </summary>
        private static ObjectId SelectAxisEntity(Transaction trans)
        {
            List<ObjectId> ids = PromptTools.SelectObjectList("\n选择参照轴网<新建>:");
            // A cancelled or empty selection means a new grid is made.
            if (ids == null)
                return ObjectId.Null;
            foreach (ObjectId id in ids)
            {
                // The first selected object whose DrawingStyle is "Axis" wins; any other grids in
                // the selection are ignored.
                if (emEntityStyle.Axis.ToString().Equals(XDataTools.GetXDataValue(id, "DrawingStyle")))
                    return id;
            }
            return ObjectId.Null;
        }
    }
}
