namespace ZenleVio
{
    using System;

    /// <summary>
    /// 线型设置类
    /// </summary>
    public class LineSetting
    {
        /// <summary>
        /// 是否带角度
        /// </summary>
        public Boolean IsAngle
        {
            get;
            set;
        }

        /// <summary>
        /// 是否带端点圈
        /// </summary>
        public Boolean IsCross
        {
            get;
            set;
        }

        /// <summary>
        /// 半径
        /// </summary>
        public double AngleRadius
        {
            // Defaults to zero and is stored independently of IsAngle, so a radius may be kept
            // while angles are off.
            get;
            set;
        }
    }
}
