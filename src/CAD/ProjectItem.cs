using System;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 工程信息
    /// </summary>
    public class ProjectItem
    {
        /// <summary>
        /// 商机编号
        /// </summary>
        public string OPPORTUNITY_CODE { get; set; }

        /// <summary>
        /// 变更商机编号
        /// </summary>
        public string CHG_OPPORTUNITY_CODE { get; set; }

        /// <summary>
        /// 线索编号
        /// </summary>
        public string LEAD_CODE { get; set; }

        /// <summary>
        /// 合同编号
        /// </summary>
        public string CONTRACT_NO { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string CUSTOMER_NAME { get; set; }

        /// <summary>
        /// 大客户名称
        /// </summary>
        public string BIGCUSTOMER_NAME { get; set; }

        /// <summary>
        /// 工程编号
        /// </summary>
        public string PROJECT_ID { get; set; }

        /// <summary>
        /// 工程名称
        /// </summary>
        public string PROJECT_NAME { get; set; }

        /// <summary>
        /// 新工程分级
        /// </summary>
        public string PROJECT_LEVEL { get; set; }

        /// <summary>
        /// 区域分类
        /// </summary>
        public string NEW_AREATYPE { get; set; }

        /// <summary>
        /// 计划开始时间
        /// </summary>
        public string BEGIN_DATETIME { get; set; }

        /// <summary>
        /// 计划交付时间
        /// </summary>
        public string END_DATETIME { get; set; }

        /// <summary>
        /// 计算设计合同确认设计周期，返回小时数
        /// </summary>
        /// <returns></returns>
        public double CalcDesignHours()
        {
            // Either date missing yields a span of zero rather than a parse failure; a malformed
            // non-empty string still makes DateTime.Parse throw.
            if (string.IsNullOrEmpty(BEGIN_DATETIME) || string.IsNullOrEmpty(END_DATETIME))
            {
                return 0;
            }
            // Parsing follows the current culture, so the same text can read differently on
            // another machine. A delivery date earlier than the start gives a negative span.
            TimeSpan ts = DateTime.Parse(END_DATETIME) - DateTime.Parse(BEGIN_DATETIME);
            // The result is in hours, e.g. 1 to 3 of a month is 48.
            return ts.TotalHours;
        }
    }
}
