/*
 * Holds the settings of a grid of axes as plain properties over private fields; no accessor
 * contains any logic. Attributes split the properties two ways: Widths and Depths are hidden from
 * the property grid but still serialized to JSON, while IsSteel, ColWidth and IsOtherAxis are
 * shown read-only in the grid and never serialized. The tag is hidden from both.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace ZenleVio.Model
{

    public class AxisOtherAttr : BaseAttr
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _axisOtherTag;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> _widths;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> _depths;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isSteel;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _colWidth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isOtherAxis;

        /// <summary>
        /// Excluded from JSON and hidden from the grid, so the tag exists only in memory on the
        /// object that set it.
        /// </summary>
        [JsonIgnore]
        [Browsable(false)]
        [DisplayName("标记")]
        public string AxisOtherTag
        {
            get
            {
                return _axisOtherTag;
            }
            set
            {
                _axisOtherTag = value;
            }
        }

        /// <summary>
        /// Not marked JsonIgnore, so this list is serialized. It is null until assigned, and the
        /// getter returns the stored list itself, so a caller that changes that list changes this
        /// object's data.
        /// </summary>
        [Browsable(false)]
        [DisplayName("轴网开间坐标数据")]
        public List<int> Widths
        {
            get
            {
                return _widths;
            }
            set
            {
                _widths = value;
            }
        }

        [DisplayName("轴网开间坐标数据")]
        [Browsable(false)]
        public List<int> Depths
        {
            get
            {
                return _depths;
            }
            set
            {
                _depths = value;
            }
        }

        [DefaultValue(false)]
        [ReadOnly(true)]
        [Description("是否钢结构厂房")]
        [JsonIgnore]
        [Browsable(true)]
        [DisplayName("是否钢结构")]
        public bool IsSteel
        {
            get
            {
                return _isSteel;
            }
            set
            {
                _isSteel = value;
            }
        }

        /// <summary>
        /// ReadOnly(true) blocks editing only in the property grid; code can still assign it.
        /// DefaultValue(800) assigns nothing, so _colWidth is 0 until set.
        /// </summary>
        [Description("立柱宽度")]
        [ReadOnly(true)]
        [JsonIgnore]
        [Browsable(true)]
        [DefaultValue(800)]
        [DisplayName("轴网立柱")]
        public double ColWidth
        {
            get
            {
                return _colWidth;
            }
            set
            {
                _colWidth = value;
            }
        }

        [ReadOnly(true)]
        [DefaultValue(false)]
        [DisplayName("轴网类型")]
        [Browsable(true)]
        [JsonIgnore]
        [Description("是否其他类型轴网")]
        public bool IsOtherAxis
        {
            get
            {
                return _isOtherAxis;
            }
            set
            {
                _isOtherAxis = value;
            }
        }
    }
}
