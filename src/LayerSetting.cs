namespace ZenleVio
{
    /// <summary>
    /// 图层设置
    /// </summary>
    public class LayerSetting
    {
        /// <summary>
        /// 图层名
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 线型
        /// </summary>
        public string LineType
        {
            get;
            set;
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public string LineColor
        {
            // The colour is kept as text rather than a number, with no format enforced, so readers
            // must parse it.
            get;
            set;
        }
    }
}
