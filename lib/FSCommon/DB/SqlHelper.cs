namespace FSCommon.DB
{
    /// <summary>
    /// 本地数据库的 SQL 语句；{n} 由调用方用 string.Format 填入（值中的单引号已由调用方转义）
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>
        /// 最近的图样（最后加入本地图库的在前，最多 20 条）：DRAWING_ID、IMG_NAME、DRAW_STYLE
        /// </summary>
        public const string con_getdrawing_his = "SELECT DRAWING_ID, IMG_NAME, DRAW_STYLE FROM BASE_DRAWING WHERE ISCURVER = 'Y' AND STATUS = '0' ORDER BY ROWID DESC LIMIT 20";

        /// <summary>
        /// 按图片名称查当前版本的图样：{0} 为 IMG_NAME
        /// </summary>
        public const string con_getdrawingforimgname = "SELECT DRAWING_ID, IMG_NAME, DRAWING_VERSION, DRAW_STYLE FROM BASE_DRAWING WHERE IMG_NAME = '{0}' AND ISCURVER = 'Y' AND STATUS = '0'";

        /// <summary>
        /// 给定分组中暗装（ISINVERTEDEMBED = 'Y'）图样的分组名：{0} 为带引号的分组名列表，如 'A','B'
        /// </summary>
        public const string con_getdrawinginverted = "SELECT DISTINCT GROUP_NAME FROM BASE_DRAWING WHERE GROUP_NAME IN ({0}) AND ISINVERTEDEMBED = 'Y' AND ISCURVER = 'Y' AND STATUS = '0'";

        /// <summary>
        /// 成套组合中的一个元素：{0} 为组合 ID（COMPOSE_ID），{1} 为顺序号（SEQ）
        /// </summary>
        public const string con_getcompose1_item = "SELECT * FROM DSBASE_COMPOSE_ITEM WHERE COMPOSE_ID = '{0}' AND SEQ = '{1}' AND STATUS = '0'";
    }
}
