using System;

namespace MyDownloader.Core
{
    /// <summary>
    /// OperName names the move between the "我的下载" lists, e.g. "FinishedData".
    /// </summary>
    public class CommonDownEventArgs : EventArgs
    {
        public CommonDownEventArgs(Downloader downloader, string operName)
        {
            this.Downloader = downloader;
            this.OperName = operName;
        }

        public Downloader Downloader { get; private set; }

        public string OperName { get; private set; }
    }
}
