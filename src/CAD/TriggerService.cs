namespace ZenleVio.CAD
{
    /// <summary>
    /// 触发服务：运行期间不做按楼层替换块文字
    /// </summary>
    public static class TriggerService
    {
        /// <summary>
        /// 是否正在运行
        /// </summary>
        public static bool isRunning;
    }
}
