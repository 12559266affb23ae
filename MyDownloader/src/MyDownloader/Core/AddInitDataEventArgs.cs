/*
 * Event data that adds a count and a SmartDownModel to the Downloader that DownloaderEventArgs
 * already carries.
 */
using common;

namespace MyDownloader.Core
{
    public class AddInitDataEventArgs : DownloaderEventArgs
    {
        public AddInitDataEventArgs(int count, SmartDownModel smartDownModel, Downloader downloader)
            : base(downloader)
        {
            this.Count = count;
            this.SmartDownModel = smartDownModel;
        }

        public int Count { get; private set; }

        public SmartDownModel SmartDownModel { get; private set; }
    }
}
