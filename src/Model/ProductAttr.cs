/*
 * Describes a catalog product as a flat record of master data, laid out for display in a property
 * grid. Every visible property is marked read-only, so the grid shows the data without letting
 * users change it. The identifiers PRODUCT_ID, CATALOG_NO and D_TEXTURE_NO are hidden with
 * Browsable(false). Most values are strings. PROD_VOLUME is a double, and ISNEEDCONFIG and
 * ISMUSTCONFIG are booleans that a grid shows as true or false.
 */
using System;
using System.ComponentModel;

namespace ZenleVio.Model
{
    /// <summary>
    /// Visible properties fall into two Category groups, 基础数据 and 财务数据. A property grid groups rows
    /// by category rather than by declaration order, so UNIT_NAME still appears with the basic data
    /// even though it is declared after the financial fields. Each DisplayName begins with a letter
    /// that sets row order when the grid sorts alphabetically: for example, C物料型号 sorts before
    /// E标配动力 within the same category. The grid shows the Description text in its help area for the
    /// selected row. Unlike EntityTag, FloorAttr, FrameBoardAttr, ProdModelAttr and TextAttr, this
    /// class does not derive from BaseAttr.
    /// </summary>
    public class ProductAttr
    {
        /// <summary>
        /// id
        /// </summary>
        [Browsable(false)]
        public String PRODUCT_ID { get; set; }
        /// <summary>
        /// 分类编号
        /// </summary>
        [Browsable(false)]
        public String CATALOG_NO { get; set; }
        /// <summary>
        /// 分类名称
        /// </summary>
        [Category("基础数据")]
        [Description("分类名称")]
        [DisplayName("A类别名称")]
        [ReadOnly(true)]
        public String CATALOG_NAME { get; set; }
        /// <summary>
        /// 产品编码
        /// </summary>
        [Category("基础数据")]
        [Description("产品编码")]
        [DisplayName("A产品编码")]
        [ReadOnly(true)]
        public String MATERIAL_NO { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        [Category("基础数据")]
        [Description("产品名称")]
        [DisplayName("B产品名称")]
        [ReadOnly(true)]
        public String DEVICE_NAME { get; set; }
        /// <summary>
        /// 物料型号
        /// </summary>
        [Category("基础数据")]
        [Description("物料型号")]
        [DisplayName("C物料型号")]
        [ReadOnly(true)]
        public String MATERIAL_MODEL { get; set; }
        /// <summary>
        /// 产品标配动力值
        /// </summary>
        [Category("基础数据")]
        [Description("产品标配动力值")]
        [DisplayName("E标配动力")]
        [ReadOnly(true)]
        public String POWER_STANDARD { get; set; }
        /// <summary>
        /// 产品产能
        /// </summary>
        [Category("基础数据")]
        [Description("产品产能")]
        [DisplayName("F设备产能")]
        [ReadOnly(true)]
        public String OUTPUT_STANDARD { get; set; }
        /// <summary>
        /// 设备容量
        /// </summary>
        [Category("基础数据")]
        [Description("设备容量")]
        [DisplayName("G设备容量")]
        [ReadOnly(true)]
        public double PROD_VOLUME { get; set; }
        /// <summary>
        /// 产品版本
        /// </summary>
        [Category("基础数据")]
        [Description("产品版本")]
        [DisplayName("H产品版本")]
        [ReadOnly(true)]
        public String VERSION { get; set; }
        /// <summary>
        /// 是否需要配置
        /// </summary>
        [Category("基础数据")]
        [Description("是否需要配置")]
        [DisplayName("I是否配置")]
        [ReadOnly(true)]
        public bool ISNEEDCONFIG { get; set; }
        /// <summary>
        /// 是否必须配置
        /// </summary>
        [Category("基础数据")]
        [Description("是否必须配置")]
        [DisplayName("J必须配置")]
        [ReadOnly(true)]
        public bool ISMUSTCONFIG { get; set; }
        /// <summary>
        /// 产品材质
        /// </summary>
        [Category("基础数据")]
        [Description("产品材质")]
        [DisplayName("K产品材质")]
        [ReadOnly(true)]
        public String D_TEXTURE_NAME { get; set; }

        /// <summary>
        /// 产品材质编号
        /// </summary>
        [Browsable(false)]
        public String D_TEXTURE_NO { get; set; }

        /// <summary>
        /// 科目代码
        /// </summary>
        [Category("财务数据")]
        [Description("科目代码")]
        [DisplayName("L科目代码")]
        [ReadOnly(true)]
        public String SUBJECTS_NO { get; set; }
        /// <summary>
        /// 科目名称
        /// </summary>
        [Category("财务数据")]
        [Description("科目名称")]
        [DisplayName("M科目名称")]
        [ReadOnly(true)]
        public String FI_ZH_CN { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Category("基础数据")]
        [Description("单位")]
        [DisplayName("N单位")]
        [ReadOnly(true)]
        public String UNIT_NAME { get; set; }
    }
}
