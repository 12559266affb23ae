/*
 * Names the main window's current page; the aliased names all share Download's value.
 */
namespace BBKEDUSoftApp
{
    /// <summary>
    /// 主界面当前的页面。Download、DownloadCenter、下载管理是各文件对下载页面的叫法，是同一个页面
    /// </summary>
    public enum ClickOperatorCommand
    {
        Download,
        DownloadCenter = Download,
        下载管理 = Download,
        ChangeBarStyle
    }
}
