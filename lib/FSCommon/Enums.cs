/*
 * Declares enumerations whose member names are stored as text and parsed back, each with a
 * [Description] display text that EnumUtilities.GetEnumDescriptionString reads by reflection. A
 * member without an initializer takes the value of the member just above it plus one, even when
 * that member is an alias. Position therefore fixes every value that is not given explicitly.
 */
using System.ComponentModel;

namespace FSCommon
{
    // 枚举成员名就是写入XData和数据库（DRAW_STYLE、DRAW_TYPE、CODE_POS等）的文本，
    // 读取时用Enum.Parse解析，所以成员名不可随意改动。
    // 同一事物的两种写法声明为别名（如 AXIS = Axis），解析和比较结果一致。
    // 别名与主名称相邻声明，使声明顺序与数值顺序一致。ToString()对一组别名按二分查找取名，
    // 组内名称的排列已调整为让它给出写入和读取所用的拼写（None、Axis、ElevationGridHoriz、
    // ElevationGridVert、None、Device、AXIS、FrameBoard、MAIN、F2）；在这些枚举中增删成员后
    // 须重新核对。

    /// <summary>
    /// 图例样式（DRAW_STYLE）。数值就是图例面板图片列表的下标：0-9 依次为
    /// None、PreviewImage、SimpleLegend、cad、VirticalView、Elevation_FrontView、
    /// Elevation_LeftView、Elevation_RightView、Elevation_BackView、HoleDrawing，
    /// 10 为目录图片；其余样式没有对应图片
    /// </summary>
    public enum emEntityStyle
    {
        /// <summary>
        /// 无 and None both have the value 0 and the same description.
        /// </summary>
        [Description("无")]
        无,
        [Description("无")]
        None = 无,
        /// <summary>
        /// PreviewImage is 1 because it counts on from the alias None (0).
        /// </summary>
        [Description("预览图")]
        PreviewImage,
        [Description("简易图例")]
        SimpleLegend,
        [Description("CAD图")]
        CAD,
        [Description("俯视图")]
        VirticalView,
        [Description("立面图(正视)")]
        Elevation_FrontView,
        [Description("立面图(左视)")]
        Elevation_LeftView,
        [Description("立面图(右视)")]
        Elevation_RightView,
        [Description("立面图(背视)")]
        Elevation_BackView,
        /// <summary>
        /// HoleDrawing is 9. The members from PreviewImage up to here must keep their order,
        /// because each value is a picture index.
        /// </summary>
        [Description("洞孔图")]
        HoleDrawing,

        // 10 是图例面板目录树中目录（分组）节点的图片下标，图例样式不占用它
        [Description("图块")]
        Block = HoleDrawing + 2,
        /// <summary>
        /// Device is 12, counting on from Block (9 + 2 = 11). Changing Block's offset shifts every
        /// later implicit member; with the current offset, AXIS lands on 46.
        /// </summary>
        [Description("设备")]
        Device,
        [Description("设备组")]
        DeviceGroup,
        [Description("设备文字")]
        DevText,
        [Description("通用样式")]
        Style,
        [Description("选定样式")]
        Select,
        [Description("任意样式")]
        YD,
        [Description("全方向")]
        ALLDIRECT,
        [Description("顶视")]
        Top,
        [Description("左视")]
        Left,
        [Description("正视")]
        Front,
        [Description("上层")]
        Upper,
        [Description("下层")]
        Under,
        [Description("立面")]
        Elevation,
        [Description("立面仓")]
        ElevationBin,
        [Description("立面左视")]
        Elevation_Left,
        [Description("立面右视")]
        Elevation_Right,

        /// <summary>
        /// The drawing-view kinds run without gaps from PlaneView (28) to CrossAxisMarker (45).
        /// </summary>
        [Description("平面图")]
        PlaneView,
        [Description("立面图")]
        ElevationView,
        [Description("剖面图")]
        SectionView,
        [Description("横剖面图")]
        CrossSectionView,
        [Description("侧视图")]
        SideView,
        [Description("详图")]
        DetailView,
        [Description("系统图")]
        SystemView,
        [Description("平面布置图")]
        PlaneGraph,
        [Description("开孔图")]
        HoleGraph,
        [Description("正立面图")]
        FrontElevation,
        [Description("左立面图")]
        LeftElevation,
        [Description("竖向开孔图框")]
        HoleVFrmae,
        [Description("横向开孔图框")]
        HoleHFrmae,
        [Description("点位开孔")]
        HoleV,
        [Description("横向开孔")]
        HoleH,
        [Description("剖面开孔")]
        SEHole,
        [Description("横轴标注")]
        CrossAxisDim,
        [Description("横轴标记")]
        CrossAxisMarker,

        /// <summary>
        /// All four grid spellings share 46. ConstructAxis, the next member, is 47 because it
        /// counts on from the alias Axis.
        /// </summary>
        [Description("轴网")]
        AXIS,
        [Description("轴网")]
        dobAxis = AXIS,
        [Description("轴网")]
        LineAxis = AXIS,
        [Description("轴网")]
        Axis = AXIS,
        [Description("施工轴线")]
        ConstructAxis,
        [Description("零点施工轴线X")]
        ZeroConstructAxisX,
        [Description("零点施工轴线Y")]
        ZeroConstructAxisY,
        [Description("柱定位")]
        Column,
        [Description("墙体钢筋笼")]
        WallSsteelCage,
        [Description("开孔定位轴网")]
        LOCATE,
        [Description("标高")]
        LEVEL,
        /// <summary>
        /// ElevationGridHoriz and its two aliases are 54. ElevationGridVert is 55, counting on from
        /// the last alias.
        /// </summary>
        [Description("立面网格(宽度)")]
        ElevationGridHoriz,
        [Description("立面网格(宽度)")]
        ELEVATION_WIDTH = ElevationGridHoriz,
        [Description("立面网格(宽度)")]
        dobEG硬质铝单板立面 = ElevationGridHoriz,
        [Description("立面网格(深度)")]
        ElevationGridVert,
        [Description("立面网格(深度)")]
        ELEVATION_DEPTH = ElevationGridVert,
        [Description("立面网格(深度)")]
        dobEG铝板立面 = ElevationGridVert,
        /// <summary>
        /// ELEVATIONAXIS is 56, counting on from the last alias of ElevationGridVert (55).
        /// </summary>
        [Description("立面轴线")]
        ELEVATIONAXIS,
        [Description("剖面轴线")]
        SECTIONVIEWAXIS,
        [Description("剖面参照轴线")]
        SECTIONVIEWREFAXIS,
        [Description("左立面参照")]
        ELEVATIONVIEWREF_LEFT,
        [Description("右立面参照")]
        ELEVATIONVIEWREF_RIGHT,
        [Description("背立面参照")]
        ELEVATIONVIEWREF_BACK,

        /// <summary>
        /// DIM is 62. The tags from here on run to ERR_SELFLOOR at 81.
        /// </summary>
        [Description("标注")]
        DIM,
        [Description("现场标注")]
        SceneDIM,
        [Description("单体")]
        SOLO,
        [Description("现场单体")]
        SceneSOLO,
        [Description("墙体")]
        Wall,
        [Description("平台")]
        Plat,
        [Description("外部")]
        External,
        /// <summary>
        /// Chinese member names such as this one are stored and parsed as text like the others, so
        /// they cannot be translated.
        /// </summary>
        [Description("板开洞")]
        板开洞,
        [Description("电气原理图")]
        电气原理图,
        [Description("左浮动窗口")]
        LeftFloatWindow,
        [Description("独立成组")]
        Pie,
        [Description("自定义建筑")]
        CustomArchitecture,
        [Description("孔洞")]
        hole,
        [Description("电气开关")]
        electricalSwitch,
        [Description("外墙")]
        wallOut,
        [Description("预埋盒")]
        embedBox,
        [Description("显示")]
        show,
        [Description("结构")]
        STRUCT,
        [Description("带动态属性复制")]
        CopyWithDynamic,
        /// <summary>
        /// ERR_SELFLOOR is the last member at 81. A new member added after it leaves every existing
        /// value unchanged.
        /// </summary>
        [Description("未设置楼层")]
        ERR_SELFLOOR
    }

    /// <summary>
    /// 图例类型（DRAW_TYPE），决定小样图代表的含义
    /// </summary>
    public enum emEntityType
    {
        /// <summary>
        /// None and BaseUnKnow share 0.
        /// </summary>
        [Description("无")]
        None,
        [Description("无")]
        BaseUnKnow = None,
        /// <summary>
        /// DEVICE is 1, and BLOCK, Block, Device and Equipment are all 1 too. A case-insensitive
        /// parse of "block" matches two names but gives the same value. emEntityStyle.Block is a
        /// different value (11), so the right enum type must be used when parsing.
        /// </summary>
        [Description("设备")]
        DEVICE,
        [Description("设备")]
        BLOCK = DEVICE,
        [Description("设备")]
        Block = DEVICE,
        [Description("设备")]
        Device = DEVICE,
        [Description("设备")]
        Equipment = DEVICE,
        /// <summary>
        /// Axis and AXIS are 2, and FrameBoard with FRAMEBOARD is 3.
        /// </summary>
        [Description("轴网")]
        Axis,
        [Description("轴网")]
        AXIS = Axis,
        [Description("图框")]
        FrameBoard,
        [Description("图框")]
        FRAMEBOARD = FrameBoard,
        /// <summary>
        /// AXISTAG is 4, counting on from the alias FRAMEBOARD.
        /// </summary>
        [Description("轴号")]
        AXISTAG,
        [Description("轴网说明")]
        AXISDESCRIPTION,
        [Description("轴线描述文字")]
        AXISDESC,
        [Description("轴号编号")]
        AxisNum,
        [Description("成套组件")]
        ASSEMBLY,
        [Description("组名称")]
        GRPNAME,
        [Description("隔断")]
        DIVIDING,
        [Description("楼层")]
        FLOOR,
        [Description("文字")]
        TEXT,
        [Description("序号")]
        SERIAL,
        [Description("项目序号")]
        PROJSERIAL,
        [Description("客户原始文件")]
        CustomerOriginalFile,
        [Description("建筑")]
        ARCHI,
        [Description("构件")]
        COMPONENT,
        [Description("标高线")]
        LevelLine,
        [Description("设备符号")]
        DeviceSymbol,
        [Description("主图框")]
        FrameMain,
        [Description("框架")]
        Frame,
        [Description("图像框")]
        ImageFrame,
        [Description("楼层标记")]
        FloorMark,
        [Description("平面")]
        Plan,
        [Description("说明文字")]
        Word,
        [Description("参照头")]
        REFHEAD,
        [Description("线")]
        Line,
        [Description("绘图轴网")]
        DrawingAxis,
        [Description("开孔图")]
        DrawingHole,
        [Description("剖切图")]
        DrawingCut,
        [Description("楼板层")]
        BoardLayer,
        /// <summary>
        /// As in emEntityStyle, these Chinese member names are stored text.
        /// </summary>
        [Description("烟感")]
        烟感,
        [Description("划弧剪力墙")]
        划弧剪力墙,
        [Description("标题")]
        Title,
        [Description("楼层线")]
        FloorLine,
        [Description("项目名称")]
        ProjName,
        [Description("客户名称")]
        CustomerName,
        [Description("作者")]
        Author,
        [Description("审核人")]
        Checker,
        [Description("编码")]
        Code,
        /// <summary>
        /// Remark is the last member, at 41.
        /// </summary>
        [Description("备注")]
        Remark
    }

    /// <summary>
    /// 设备放置楼层。描述文字即楼层名称，也是查找楼层编号（数据字典00904）的键
    /// </summary>
    public enum emFloor
    {
        /// <summary>
        /// 本层 and MAIN are both 0 and share the description used as the floor name.
        /// </summary>
        [Description("本层")]
        本层,
        [Description("本层")]
        MAIN = 本层,
        /// <summary>
        /// F1 is 1 and means the ground level. The F numbers do not follow the floor names: F2 (2)
        /// is the first floor, 一层, which OneFloor also names.
        /// </summary>
        [Description("地坪层")]
        F1,
        [Description("一层")]
        F2,
        [Description("一层")]
        OneFloor = F2,
        [Description("二层")]
        F3,
        /// <summary>
        /// F21 is 4, not 21, because it counts on from F3 (3); the digits in its name are not its
        /// value.
        /// </summary>
        [Description("地下室")]
        F21,
        [Description("整体")]
        Whole
    }

    /// <summary>
    /// 轴网的楼层类型
    /// </summary>
    public enum emFloorType
    {
        /// <summary>
        /// These members have no [Description], so GetEnumDescriptionString returns the member name
        /// itself.
        /// </summary>
        Standard,
        Basement,
        NoFloor,
        UseGrid,
        NoUseGrid,
        轴网,
        柱定位,
        柱中心定位,
        墙体中心,
        柱外侧布置
    }

    /// <summary>
    /// 查找楼层的方式
    /// </summary>
    public enum emFindFloor
    {
        PreviousFloor,
        NextFloor,
        Horizontal,
        Verttical,
        DesignHeight,
        BaseLayer
    }

    /// <summary>
    /// 立面图以哪个点计算楼层
    /// </summary>
    public enum emCalcFloorPosition
    {
        /// <summary>
        /// The values are 0 to 2 in declaration order: bottom, centre and top.
        /// </summary>
        [Description("底部")]
        底部,
        [Description("中心")]
        中心,
        [Description("顶部")]
        顶部
    }

    /// <summary>
    /// 设备编码的位置（数据字典00903，CODE_POS列）
    /// </summary>
    public enum emCodePos
    {
        /// <summary>
        /// Left, Right, Top and Bottom are 0 to 3. They are distinct from the emEntityStyle members
        /// with the same names.
        /// </summary>
        [Description("设备左面")]
        Left,
        [Description("设备右面")]
        Right,
        [Description("设备上面")]
        Top,
        [Description("设备下面")]
        Bottom
    }

    /// <summary>
    /// 仓类型
    /// </summary>
    public enum emBinType
    {
        /// <summary>
        /// BIG_SMALL is the square-bin entry, as its description says.
        /// </summary>
        [Description("阀门")]
        VALVE,
        [Description("圆仓")]
        ROUND,
        [Description("方仓")]
        BIG_SMALL
    }

    /// <summary>
    /// 动态块属性的类型
    /// </summary>
    public enum emDynamicPropType
    {
        /// <summary>
        /// RANGE is the only member, value 0.
        /// </summary>
        RANGE
    }

    /// <summary>
    /// 动态属性恢复方式：按数据库中的动态属性，或按源图块的系统动态属性
    /// </summary>
    public enum emDynamicType
    {
        /// <summary>
        /// DYNPROP is 0 and SYSTEM is 1.
        /// </summary>
        DYNPROP,
        SYSTEM
    }

    /// <summary>
    /// 开孔方向
    /// </summary>
    public enum emHoleDirection
    {
        /// <summary>
        /// No descriptions are given, so any description lookup returns these names.
        /// </summary>
        Z,
        Up,
        Down,
        Shag,
        Embed
    }

    /// <summary>
    /// 开孔标注的文字样式
    /// </summary>
    public enum emHoleTagStyle
    {
        Plat,
        Hole,
        Embedded,
        PierCapEng,
        PierCapDimension
    }

    /// <summary>
    /// 轴网变化时设备的定位锚点
    /// </summary>
    public enum emAnchor
    {
        Mc,
        Left,
        Mid,
        Up
    }

    /// <summary>
    /// 界面语言
    /// </summary>
    public enum emLanguage
    {
        Chinese,
        English
    }

    /// <summary>
    /// 数据保存操作类型，小写名称即提交给服务的record_status
    /// </summary>
    public enum emDBHandle
    {
        /// <summary>
        /// Lowercasing the names gives insert, update and delete.
        /// </summary>
        Insert,
        Update,
        Delete
    }

    /// <summary>
    /// 自定义数据选择窗口的查询方式
    /// </summary>
    public enum emDBSearchType
    {
        AND,
        SQL
    }

    /// <summary>
    /// 宿主CAD的版本
    /// </summary>
    public enum emCADVer
    {
        AutoCAD,
        CAD2004,
        ZWCAD,
        MechCAD
    }

    /// <summary>
    /// 选项板类型
    /// </summary>
    public enum emPaletteType
    {
        Preset,
        Tool,
        CAD,
        Compose,
        FloorDeviceStatistics,
        Child
    }

    /// <summary>
    /// 电气气动元件分类
    /// </summary>
    public enum emElementCategory
    {
        LowAirPressureSys,
        AirPressureSys,
        HiAirPressureSys,
        Contrl,
        Instrum,
        CommSys,
        CommSys2
    }

    /// <summary>
    /// 成套组合中图元的对象类型
    /// </summary>
    public enum emEntityObjType
    {
        BlockReference,
        ObjectId
    }

    /// <summary>
    /// 是否标志（Y/N）
    /// </summary>
    public enum emITorF
    {
        /// <summary>
        /// Y is 0 and N is 1. With no descriptions, a description lookup returns "Y" or "N".
        /// </summary>
        Y,
        N
    }

    /// <summary>
    /// 线段整理方式
    /// </summary>
    public enum emDrawLineType
    {
        Location,
        HOneV,
        VCurveH
    }
}
