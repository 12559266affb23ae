/*
 * Keeps the current page in one process-wide static field, initially Download.
 */
namespace BBKEDUSoftApp
{
    public static class ClickOperatorCommandGlobal
    {
        /// <summary>
        /// 主界面当前的页面
        /// </summary>
        public static ClickOperatorCommand judgeClickMenu = ClickOperatorCommand.Download;
    }
}
