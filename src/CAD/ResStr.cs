/*
 * Holds the fixed texts and image-list indices used to build the component panel's tree, plus
 * constants that mirror emElementCategory members for use as node tags.
 */
using FSCommon;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 元件面板的文字和图片下标
    /// </summary>
    public static class ResStr
    {
        /// <summary>
        /// Node labels of the tree. Being const, their values are copied into calling code at
        /// compile time, so changing one needs every caller rebuilt.
        /// </summary>
        public const string strNode_LowAir = "低压气源系统";
        public const string strNode_Low_Subs = "低压气源子系统";
        public const string strNode_Air = "普通气源系统";
        public const string strNode_Sub = "普通气源子系统";
        public const string strNode_High_Air = "高压气源系统";
        public const string strNode_High_Air_Subs = "高压气源子系统";
        public const string strNode_Comm = "通讯系统";
        public const string strNode_CommSys = "通讯子系统";
        public const string strNode_NetSys = "网络系统";
        public const string strNode_CtrlElec = "控制元件";
        public const string strNode_SubCtrl = "控制子元件";
        public const string strNode_InstruEle = "检测控制元件";
        public const string strNode_Instruments = "检测仪表";
        public const string strNode_DwEle = "绘图元件";
        public const string strStat_DrawPipe = "管道绘制系统";
        public const string strStat_DrawDeviceSys = "设备图形系统";

        /// <summary>
        /// 目录树按它量取行高的文字
        /// </summary>
        public const string strAir = "气源";

        /// <summary>
        /// 分组节点的图片下标（目录图标）
        /// </summary>
        public const int nImgIndex_NavE = 10;

        /// <summary>
        /// 元件节点的图片下标（CAD图标）
        /// </summary>
        public const int nImgIndex_Node = 3;
    }

    /// <summary>
    /// 元件分类树节点的Tag：电气气动元件分类
    /// </summary>
    public static class CtrlCategories
    {
        /// <summary>
        /// Each constant has the same value as the emElementCategory member of the same name, so a
        /// node Tag set from here compares equal to that enum value.
        /// </summary>
        public const emElementCategory LowAirPressureSys = emElementCategory.LowAirPressureSys;
        public const emElementCategory AirPressureSys = emElementCategory.AirPressureSys;
        public const emElementCategory HiAirPressureSys = emElementCategory.HiAirPressureSys;
        public const emElementCategory CommSys = emElementCategory.CommSys;
        public const emElementCategory CommSys2 = emElementCategory.CommSys2;
        public const emElementCategory Contrl = emElementCategory.Contrl;
        public const emElementCategory Instrum = emElementCategory.Instrum;
    }
}
