/*
 * Holds the attributes of an axis grid for a property grid and for JSON. Attributes from
 * System.ComponentModel control what the grid shows, its order and what can be edited. JsonIgnore
 * keeps the tag, name and height fields out of Newtonsoft JSON, so only the rest is saved and
 * reloaded.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace ZenleVio.Model
{
    public class AxisAttr : BaseAttr
    {
        [DisplayName("标记")]
        [Browsable(false)]
        [JsonIgnore]
        public string AxisTag { get; set; }

        /// <summary>
        /// The letter in front of each display name orders these entries when the property grid
        /// sorts them alphabetically within the design category.
        /// </summary>
        [DisplayName("B名称")]
        [Description("轴网名称")]
        [Category("设计")]
        [JsonIgnore]
        public string Name { get; set; }

        [DisplayName("C层高")]
        [Description("楼层高度")]
        [Category("设计")]
        [JsonIgnore]
        public double FloorHeight { get; set; }
        [DisplayName("D标高")]
        [Description("楼层标高")]
        [Category("设计")]
        [ReadOnly(true)]
        [JsonIgnore]
        public double DesignHeight { get; set; }
        [DisplayName("E楼顶标高")]
        [Description("楼顶标高")]
        [Category("设计")]
        [ReadOnly(true)]
        [JsonIgnore]
        public double TopDesignHeight { get; set; }

        /// <summary>
        /// This is the only design-category value that is both serialized and editable in the grid.
        /// </summary>
        [DisplayName("F地面挑高")]
        [Description("一层距离地面挑高")]
        [Category("设计")]
        [DefaultValue(0)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double PickHigh { get; set; }

        /// <summary>
        /// These lists are saved to JSON but hidden from the grid, and stay null until something
        /// assigns them.
        /// </summary>
        [DisplayName("轴网开间坐标数据")]
        [Browsable(false)]
        public List<int> Widths { get; set; }
        [DisplayName("轴网开间坐标数据")]
        [Browsable(false)]
        public List<int> Depths { get; set; }

        [DisplayName("是否钢结构")]
        [Description("是否钢结构厂房")]
        [DefaultValue(false)]
        [ReadOnly(true)]
        [Browsable(true)]
        public bool IsSteel { get; set; }

        /// <summary>
        /// DefaultValue(800) only affects how the grid shows and resets the value; the property
        /// itself still starts at 0.
        /// </summary>
        [DisplayName("轴网立柱")]
        [Description("立柱宽度")]
        [DefaultValue(800)]
        [ReadOnly(true)]
        [Browsable(true)]
        public double ColWidth { get; set; }

        [DisplayName("轴网类型")]
        [Description("是否其他类型轴网")]
        [DefaultValue(false)]
        [ReadOnly(true)]
        [Browsable(true)]
        public bool IsOtherAxis { get; set; }

        [DisplayName("轴网类型")]
        [Description("进深标注位置")]
        [DefaultValue("Left")]
        [ReadOnly(true)]
        [Browsable(false)]
        public string WDirection { get; set; }
        [DisplayName("轴网类型")]
        [Description("开间标注位置")]
        [DefaultValue("Left")]
        [ReadOnly(true)]
        [Browsable(false)]
        public string HDirection { get; set; }
    }
}
