namespace FSCommon
{
    /// <summary>
    /// Web服务返回结果：状态（"200"或"OK"为成功）与消息
    /// </summary>
    public class WebAPIResult_Base
    {
        /// <summary>
        /// 状态
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string message { get; set; }
    }
}
