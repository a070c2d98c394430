/*
 * Holds the attributes of one device block as plain auto-properties on top of BaseAttr, with no
 * logic of its own. Two independent sets of attributes decide how each property is handled.
 * Component-model attributes shape the property grid: Category groups the rows, DisplayName labels
 * them, ReadOnly locks them, Browsable(false) hides them, and Editor or TypeConverter attach the
 * selector dialogs and enum display from ZenleVio.Property. Json.NET's JsonIgnore decides
 * persistence, and it drops a property from serialized output whether or not the grid shows it.
 * Every property therefore has to be checked on both counts.
 */
using FSCommon;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Drawing.Design;
using ZenleVio.Property;
using EnumConverter = ZenleVio.Property.EnumConverter;

namespace ZenleVio.Model
{
    /// <summary>
    /// Display names in each category start with a letter (A, B, C…), so a grid that sorts by name
    /// lists the rows in that order. The letters restart in each category, which is why "C编码策略" and
    /// "C距离地面高" share a prefix. A label renamed without its letter moves its row. DefaultValue
    /// attributes only tell the grid which value counts as the default (shown non-bold and restored
    /// by Reset), and they can steer Json.NET only if a serializer turns default handling on.
    /// Nothing in this class assigns them, so a new instance holds C# defaults: OrderBy is 0 rather
    /// than 1, and IsMakeHole is false rather than true.
    /// </summary>
    public class EntityAttr : BaseAttr
    {
        /// <summary>
        /// 图块设备的标记
        /// </summary>
        [DisplayName("标记")]
        [ReadOnly(true)]
        [JsonIgnore]
        [Browsable(false)]
        public string DeviceTag { get; set; }
        /// <summary>
        /// 编码位置
        /// </summary>
        [DisplayName("A编码位置")]
        [Category("编码策略")]
        [TypeConverter(typeof(EnumConverter))]
        [DefaultValue(emCodePos.Left)]
        [JsonIgnore]
        [Description("CODE-00903")]
        public emCodePos CodePos { get; set; }
        /// <summary>
        /// 分组描述
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public string GroupTitle { get; set; }
        /// <summary>
        /// 设备编码对应的编有策略ID
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public string CodePolicyNo { get; set; }
        /// <summary>
        /// 设备编码对应的编码策略
        /// </summary>
        [DisplayName("C编码策略")]
        [Category("编码策略")]
        [JsonIgnore]
        [Description("设备编码生成策略")]
        [ReadOnly(true)]
        public string CodePolicyName { get; set; }
        /// <summary>
        /// 排序位置，默认为 1
        /// </summary>
        [DisplayName("D排序")]
        [DefaultValue(1)]
        [Description("设备排序位置")]
        [Category("编码策略")]
        public int OrderBy { get; set; }
        /// <summary>
        /// 排序优先级
        /// </summary>
        [DisplayName("E排序优先级")]
        [DefaultValue(50)]
        [Category("编码策略")]
        [Description("设备排序优先级")]
        public int OrderByPriority { get; set; }
        /// <summary>
        /// 图例CODE
        /// </summary>
        [DisplayName("F图例编码")]
        [Category("编码策略")]
        [Description("小样图工艺编号")]
        public string Code { get; set; }

        /// <summary>
        /// 设备价格对应的编号
        /// </summary>
        [Browsable(false)]
        public string PricePolicyNo { get; set; }
        /// <summary>
        /// 设备价格对应的编码
        /// </summary>
        [Browsable(false)]
        public string PricePolicyName { get; set; }
        /// <summary>
        /// 搜索策略编号
        /// </summary>
        [Browsable(false)]
        public string SearchPolicyNo { get; set; }
        /// <summary>
        /// 搜索策略名称
        /// </summary>
        [Browsable(false)]
        public string SearchPolicyName { get; set; }
        /// <summary>
        /// 动态块对应的早花环保表的编号
        /// </summary>
        [Browsable(false)]
        public string MaterialNo { get; set; }
        /// <summary>
        /// 产品系列
        /// </summary>
        [Browsable(false)]
        public string ProductID { get; set; }
        /// <summary>
        /// 产品型号
        /// </summary>
        [DisplayName("A设备型号")]
        [Description("产品型号")]
        [Editor(typeof(PropertyProductSelector), typeof(UITypeEditor))]
        [Category("业务数据")]
        [ReadOnly(true)]
        public string DeviceModel { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        [DisplayName("B设备名称")]
        [Category("业务数据")]
        [Description("设备的名称")]
        public string DeviceName { get; set; }
        /// <summary>
        /// 产品单位
        /// </summary>
        [DefaultValue("EA")]
        [Description("设备单位")]
        [DisplayName("C单位")]
        [Category("业务数据")]
        public string UnitName { get; set; }
        /// <summary>
        /// 产品单位是否需要配置
        /// </summary>
        [DisplayName("D需要配置")]
        [Category("业务数据")]
        [ReadOnly(true)]
        [Description("设备是否需要配置")]
        public bool IsNeedConfig { get; set; }
        /// <summary>
        /// 设备是否必须配置
        /// </summary>
        [Category("业务数据")]
        [ReadOnly(true)]
        [DisplayName("E必须配置")]
        [Description("设备是否必须配置")]
        public bool IsMustConfig { get; set; }
        /// <summary>
        /// 配置时实际对应的数据
        /// </summary>
        [Browsable(false)]
        public string ConfigData { get; set; }
        /// <summary>
        /// 配置信息描述
        /// </summary>
        [Browsable(false)]
        public string ConfigInfo { get; set; }
        /// <summary>
        /// 销售价
        /// </summary>
        [DefaultValue(0)]
        [Description("销售价格")]
        [Category("业务数据")]
        [DisplayName("F销售价")]
        public double SalePrice { get; set; }
        /// <summary>
        /// 动力
        /// </summary>
        [Category("业务数据")]
        [DefaultValue(0)]
        [DisplayName("G动力")]
        [Description("设备动力")]
        public double Power { get; set; }
        /// <summary>
        /// 产量
        /// </summary>
        [DisplayName("H产量")]
        [DefaultValue("0")]
        [Category("业务数据")]
        [Description("设备产量")]
        public string Capacity { get; set; }
        /// <summary>
        /// 容量
        /// </summary>
        [DisplayName("I容量")]
        [DefaultValue(0)]
        [Category("业务数据")]
        [Description("设备容量")]
        public double Volume { get; set; }
        /// <summary>
        /// 产品纹理号
        /// </summary>
        [Browsable(false)]
        public string TextureNo { get; set; }
        /// <summary>
        /// 设备主体色
        /// </summary>
        [Category("业务数据")]
        [DisplayName("J材质")]
        [Editor(typeof(PropertyDictionarySelector), typeof(UITypeEditor))]
        [Description("设备材质-00248")]
        public string Texture { get; set; }
        /// <summary>
        /// 设备数量
        /// </summary>
        [Category("业务数据")]
        [DisplayName("K数量")]
        [Description("设备数量")]
        [DefaultValue(1)]
        public double Qty { get; set; }
        /// <summary>
        /// 科目编码
        /// </summary>
        [Browsable(false)]
        public string SubjectsNo { get; set; }
        /// <summary>
        /// 科目名称
        /// </summary>
        [Description("所属财务科目")]
        [DisplayName("L科目名称")]
        [Editor(typeof(PropertyGridDataSelector), typeof(UITypeEditor))]
        [Category("业务数据")]
        public string SubjectsName { get; set; }
        /// <summary>
        /// 设备是否已经配置
        /// </summary>
        [DefaultValue(false)]
        [Browsable(false)]
        public bool IsConfig { get; set; }
        /// <summary>
        /// 设备是否仅仅作为报价
        /// </summary>
        [Category("业务数据")]
        [DisplayName("M仅仅报价")]
        [DefaultValue(false)]
        [Description("设备是否仅仅报价")]
        public bool IsOnlyOffer { get; set; }
        /// <summary>
        /// 设备是否预留
        /// </summary>
        [DisplayName("N是否预留")]
        [Category("业务数据")]
        [DefaultValue(false)]
        [Description("设备是否预留")]
        public bool IsReserve { get; set; }
        /// <summary>
        /// 设备是否客户自备
        /// </summary>
        [DefaultValue(false)]
        [DisplayName("O是否自备")]
        [Category("业务数据")]
        [Description("设备是否客户自备")]
        public bool IsSelf { get; set; }
        /// <summary>
        /// 是否可选设备
        /// </summary>
        [Category("业务数据")]
        [DisplayName("P是否可选")]
        [DefaultValue(false)]
        [Description("是否可选设备")]
        public bool IsOption { get; set; }
        /// <summary>
        /// 设备是否临时设备
        /// </summary>
        [Category("业务数据")]
        [Description("是否临时设备")]
        [DefaultValue(false)]
        [DisplayName("Q是否临时")]
        public bool IsTemp { get; set; }
        /// <summary>
        /// 包含设备库设备与现场新建设备
        /// </summary>
        [ReadOnly(true)]
        [Category("业务数据")]
        [DisplayName("R是否新品")]
        [Description("是否新产品设备")]
        public bool IsNew { get; set; }
        /// <summary>
        /// 设备是否定制
        /// </summary>
        [Category("业务数据")]
        [Description("是否定制设备")]
        [ReadOnly(true)]
        [DisplayName("S是否定制")]
        public bool IsCustomize { get; set; }
        /// <summary>
        /// 属于属于其他轴网设备
        /// </summary>
        [Category("业务数据")]
        [Description("是否属于其他轴网设备")]
        [ReadOnly(true)]
        [DisplayName("T是否其他轴网")]
        public bool IsOtherDevice { get; set; }
        /// <summary>
        /// 设备是否被修改过
        /// </summary>
        [DefaultValue(false)]
        [Browsable(false)]
        public bool IsModify { get; set; }
        /// <summary>
        /// 设备组编号
        /// </summary>
        [DisplayName("U组编号")]
        [Description("设备群组编号")]
        [ReadOnly(true)]
        [Category("业务数据")]
        public string Group { get; set; }
        /// <summary>
        /// 设备备注
        /// </summary>
        [Description("设备备注描述")]
        [DisplayName("V产品介绍")]
        [Category("业务数据")]
        [Editor(typeof(PropertyTxtEditorSelector), typeof(UITypeEditor))]
        public string Remark { get; set; }

        /// <summary>
        /// 设备配置备注
        /// </summary>
        [DisplayName("W配置描述")]
        [Category("业务数据")]
        [ReadOnly(true)]
        [Description("设备配置描述")]
        [Editor(typeof(PropertyTxtEditorSelector), typeof(UITypeEditor))]
        public string CfgRemark { get; set; }

        /// <summary>
        /// 设备定制要求
        /// </summary>
        [DisplayName("X定制要求")]
        [Category("业务数据")]
        [ReadOnly(true)]
        [Description("设备定制描述")]
        [Editor(typeof(PropertyTxtEditorSelector), typeof(UITypeEditor))]
        public string Customize { get; set; }
        /// <summary>
        /// 是否无中生有
        /// </summary>
        [Browsable(false)]
        [Description("是否无中生有")]
        public bool IsNothing { get; set; }

        /// <summary>
        /// 设备高度位置偏移
        /// </summary>
        [JsonIgnore]
        [DisplayName("C距离地面高")]
        [Description("设备距离地面挑高")]
        [Editor(typeof(PropertyTxtEditorSelector), typeof(UITypeEditor))]
        [Category("设计")]
        public double OffsetHeight { get; set; }
        /// <summary>
        /// 是否倒预埋
        /// </summary>
        [JsonIgnore]
        [DisplayName("D是否倒预埋")]
        [Description("倒预埋件的洞孔图会出现在上一个楼层中")]
        [Category("设计")]
        public bool IsInvertedEmbed { get; set; }
        /// <summary>
        /// 设备的高度
        /// </summary>
        [JsonIgnore]
        [Description("主要提供给提升机跨楼层设备使用，动态计算提升机在平面图需要出现在哪几个楼层")]
        [DisplayName("E设备高度")]
        [DefaultValue(0)]
        [Category("设计")]
        public double DeviceHeight { get; set; }
        /// <summary>
        /// 是否生成洞孔图
        /// </summary>
        [Category("设计")]
        [Description("是否生成洞孔图")]
        [DisplayName("F洞孔选项")]
        [DefaultValue(true)]
        [JsonIgnore]
        public bool IsMakeHole { get; set; }
        /// <summary>
        /// 是否不会随着动态块联动
        /// </summary>
        [DefaultValue(true)]
        [JsonIgnore]
        [Description("是否不随动态块联动")]
        [DisplayName("G不随动态块联动")]
        [Category("设计")]
        public bool IsNotDynamic { get; set; }
        /// <summary>
        /// 设备组合
        /// </summary>
        [ReadOnly(true)]
        [DisplayName("H组合")]
        [Category("设计")]
        public string CompleteID { get; set; }

        /// <summary>
        ///跟据CompleteID生成key
        /// </summary>
        [JsonIgnore]
        [Browsable(false)]
        public string IsKey { get; set; }
        /// <summary>
        /// 设备序列
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public int Seq { get; set; }
        /// <summary>
        /// 是否与楼层同高
        /// </summary>
        [Description("是否与楼层同高")]
        [Browsable(false)]
        [JsonIgnore]
        public bool IsFloorHeigth { get; set; }

        /// <summary>
        /// 对应的真实动态属性
        /// </summary>
        [Browsable(false)]
        [Description("高度动态属性名")]
        [JsonIgnore]
        public string DistansDynamic { get; set; }

        /// <summary>
        /// 是否复制所有平面
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        [Description("是否复制所有平面")]
        public bool IsCopyVirtical { get; set; }
        /// <summary>
        /// 是否是复制的对象
        /// </summary>
        [Browsable(false)]
        [Description("是否复制的对象")]
        [JsonIgnore]
        public bool IsCopyObj { get; set; }
        /// <summary>
        /// The bin type is converted for display through the project's EnumConverter. The property
        /// is both hidden from the grid and excluded from JSON. The converter therefore matters
        /// only to code that asks TypeDescriptor for it directly, and the value is lost on a
        /// serialize and deserialize round trip. A deserialized instance holds the enum's zero
        /// value until something sets it. The same applies to the other JsonIgnore members, such as
        /// CodePos, OffsetHeight, DeviceHeight, IsMakeHole, IsKey and Seq, which must be refilled
        /// from another source after loading.
        /// </summary>
        [TypeConverter(typeof(EnumConverter))]
        [Browsable(false)]
        [Description("仓类型")]
        [JsonIgnore]
        public emBinType BinType { get; set; }
        /// <summary>
        /// Title is hidden from the grid but has no JsonIgnore, so Json.NET writes and reads it.
        /// GroupTitle differs because it is both hidden and ignored. Browsable(false) alone keeps a
        /// value persistent while leaving it out of the user's reach. PricePolicyNo, MaterialNo,
        /// ConfigData, TextureNo, SubjectsNo and IsModify follow the same pattern. Adding
        /// JsonIgnore here would stop titles from being saved with the business data. Removing
        /// Browsable(false) would expose Title as an editable row with no Category, which the grid
        /// places in its Misc group.
        /// </summary>
        [Browsable(false)]
        public string Title { get; set; }

    }
}
