using FSCommon;
using System.Data;

namespace ZenleVio.Model.DB
{
    /// <summary>
    /// Web服务查询结果：状态、消息与数据行
    /// </summary>
    public class WebResult_Data : WebAPIResult_Base
    {
        /// <summary>
        /// 查询到的数据行
        /// </summary>
        public DataTable rows { get; set; }
    }
}
