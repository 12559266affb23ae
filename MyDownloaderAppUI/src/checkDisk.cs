namespace MyDownloader.App.UI
{
    /// <summary>
    /// 解压完成后自动同步前的磁盘检查（只被创建，不调用其成员）
    /// </summary>
    public class checkDisk
    {
    }
}
