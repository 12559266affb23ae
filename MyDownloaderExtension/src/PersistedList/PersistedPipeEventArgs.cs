using System;
using System.Collections.Generic;
using MyDownloader.Core;

namespace MyDownloader.Extension.PersistedList
{
    /// <summary>
    /// The downloads a pipe or scan import replaces; the screen takes them off its lists.
    /// </summary>
    public class PersistedPipeEventArgs : EventArgs
    {
        public PersistedPipeEventArgs(Downloader downloader)
            : this(new List<Downloader> { downloader })
        {
        }

        public PersistedPipeEventArgs(List<Downloader> downLoaderList)
        {
            this.DownLoaderList = downLoaderList;
        }

        public List<Downloader> DownLoaderList { get; private set; }
    }
}
