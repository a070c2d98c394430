using Autodesk.AutoCAD.DatabaseServices;
using FSCommon;

namespace ZenleVio.CAD.Export.Common
{
    /// <summary>
    /// 楼层（IfcBuildingStorey）相关的图元判断
    /// </summary>
    public static class WinIFCUtils
    {
        /// <summary>
        /// 句柄对应图元的楼层轴线类型：楼层为一层的平面轴网是当前楼层轴线
        /// （AxisType.CURRENTFLOOR_FLOORLINE），其余图元为0
        /// </summary>
        public static int GetIfcStoreyDrawingStyle(Handle handle)
        {
            ObjectId id = BlockTools.GetObjectId(handle.Value);
            // A handle with no object in the drawing counts like any other entity and gives 0.
            if (id.IsNull)
                return 0;
            // Only entities whose Floor XData equals the description of emFloor.F2 count as the
            // current floor.
            string currentFloor = EnumUtilities.GetEnumDescriptionString(typeof(emFloor), emFloor.F2.ToString());
            if (emEntityStyle.Axis.ToString().Equals(XDataTools.GetXDataValue(id, "DrawingStyle"))
                && currentFloor.Equals(XDataTools.GetXDataValue(id, "Floor")))
                return (int)AxisType.CURRENTFLOOR_FLOORLINE;
            return 0;
        }
    }
}
