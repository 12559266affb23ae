namespace MyDownloader.App.UI
{
    /// <summary>
    /// 状态列图片在 imageList 中的下标（0 RUBBISH，1 WORKING，2 WAITING，3 PAUSE，4 END，5 ERROR，
    /// 6 videoplay_no，7 videoplay_yes）
    /// </summary>
    public enum TableImageIndex
    {
        为开始下载 = 0,
        停止下载 = 1,
        下载队列 = 2,
        暂停正在下载 = 3,
        为播放 = 4,
        加载完成显示打开视频 = 7
    }
}
