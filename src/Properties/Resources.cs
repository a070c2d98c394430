using System.Drawing;

namespace ZenleVio.Properties
{
    /// <summary>
    /// 程序的图片资源：窗体设计器加载的按钮、菜单和列表图片（空白的占位图片，每次取用得到新的图片）
    /// </summary>
    internal static partial class Resources
    {
        /// <summary>
        /// 图纸列表图标
        /// </summary>
        internal static Bitmap cad => Blank();

        /// <summary>
        /// 分类菜单按钮
        /// </summary>
        internal static Bitmap 分类 => Blank();

        /// <summary>
        /// 刷新按钮
        /// </summary>
        internal static Bitmap 刷新 => Blank();

        /// <summary>
        /// 确认按钮
        /// </summary>
        internal static Bitmap 确认 => Blank();

        /// <summary>
        /// 重置按钮
        /// </summary>
        internal static Bitmap 重置 => Blank();

        /// <summary>
        /// 删除菜单项
        /// </summary>
        internal static Bitmap 删除 => Blank();

        /// <summary>
        /// 图例样式菜单按钮
        /// </summary>
        internal static Bitmap 样式 => Blank();

        /// <summary>
        /// 图例类型菜单按钮
        /// </summary>
        internal static Bitmap 类型 => Blank();

        /// <summary>
        /// 字体大小菜单按钮
        /// </summary>
        internal static Bitmap 字体 => Blank();

        /// <summary>
        /// 图例图标条：11个16×16的图标，依次为None、PreviewImage、SimpleLegend、cad、VirticalView、
        /// Elevation_FrontView、Elevation_LeftView、Elevation_RightView、Elevation_BackView、HoleDrawing、创建目录
        /// </summary>
        internal static Bitmap 图例图标 => new Bitmap(16 * 11, 16);

        /// <summary>
        /// 16×16的透明空白图片
        /// </summary>
        internal static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }
    }
}
