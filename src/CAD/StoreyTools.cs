using Autodesk.AutoCAD.DatabaseServices;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 楼层（标高）相关工具
    /// </summary>
    public static class StoreyTools
    {
        /// <summary>
        /// 立面轴网的基准标高：图纸Y=0处的标高值。立面轴网块内标高L画在Y=L处，
        /// 所以图纸Y坐标 = 插入点Y + L，基准标高即插入点Y的相反数
        /// </summary>
        /// <param name="grid">立面轴网图块参照</param>
        public static double GetBaseHeight(BlockReference grid)
        {
            return -grid.Position.Y;
        }
    }
}
