using System;

namespace FSConfig.Config
{
    /// <summary>
    /// 价格显示策略：which prices the configuration picker may show and export (flags, so a user
    /// with both rights gets Sales | Inior).
    /// </summary>
    [Flags]
    public enum emPriceShowPolicy
    {
        /// <summary>不显示价格 (the default: no prices)</summary>
        None = 0,
        /// <summary>销售价</summary>
        Sales = 1,
        /// <summary>内部价</summary>
        Inior = 2
    }

    /// <summary>
    /// 备注取值策略：how the picker writes the configuration remark.
    /// </summary>
    public enum emGetRemarkPolicy
    {
        /// <summary>取选项的备注：each picked option's memo, or "item: option" when it has none</summary>
        MemoRemark
    }

    /// <summary>
    /// 数据取值方式：what the product key given to the picker is.
    /// </summary>
    public enum emGetDataType
    {
        /// <summary>产品ID (DSBASE_PRODUCT.PRODUCT_ID)</summary>
        ID
    }
}
