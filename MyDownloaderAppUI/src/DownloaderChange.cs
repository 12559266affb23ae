namespace MyDownloader.App.UI
{
    /// <summary>
    /// 刷新下载进度时记下的改动（只被创建，不调用其成员）
    /// </summary>
    public class DownloaderChange
    {
    }
}
