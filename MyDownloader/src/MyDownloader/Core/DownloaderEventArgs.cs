using System;
using System.Collections;

namespace MyDownloader.Core
{
    public class DownloaderEventArgs : EventArgs
    {
        public DownloaderEventArgs(Downloader downloader)
        {
            this.Downloader = downloader;
        }

        public Downloader Downloader { get; private set; }

        /// <summary>
        /// DownloadAdded: true when the download came from the saved list and needs no new save.
        /// </summary>
        public bool ShouldSaveAgain { get; set; }

        /// <summary>
        /// AllocFileSizeFailed: false when the local file could not be made; AllocalFileInfo says why.
        /// </summary>
        public bool AllocLocalFileFlag { get; set; }

        public string AllocalFileInfo { get; set; }

        /// <summary>
        /// LoadXMLDataFinished: the source ids of the downloads imported from downloads.xml.
        /// </summary>
        public Hashtable DownloaderHashtable { get; set; }
    }
}
