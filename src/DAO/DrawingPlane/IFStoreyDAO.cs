/*
 * Reads a floor line's property object through PropertyTools within the caller's transaction, and
 * returns it only when it is an AxisAttr, otherwise null.
 */
using Autodesk.AutoCAD.DatabaseServices;
using ZenleVio.CAD;
using ZenleVio.Model;

namespace ZenleVio.DAO.DrawingPlane
{
    /// <summary>
    /// 平面图楼层数据的读取
    /// </summary>
    public static class IFStoreyDAO
    {
        /// <summary>
        /// 读取一层楼层轴线的轴网属性（含开间、进深）；不是轴网时返回null
        /// </summary>
        public static AxisAttr Read1FloorLine(ObjectId floorLine, Transaction trans)
        {
            return PropertyTools.GetProperty(floorLine, trans) as AxisAttr;
        }
    }
}
