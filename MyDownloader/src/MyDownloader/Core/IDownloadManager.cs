/*
 * Contract for a managed set of downloads that raises events on addition and removal and exposes
 * combined rate, progress, transferred amount, time left and total size, with property change
 * notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Windows.Forms;
using taltarex.Tools;

namespace MyDownloader.Core
{
    public interface IDownloadManager : INotifyPropertyChanged
    {
        event GenericEventHandler<Download> DownloadAdded;
        event GenericEventHandler<Download> DownloadRemoved;

        IEnumerable<Download> Downloads { get; }

        double Rate { get; }
        double Progress { get; }
        long Transfered { get; }
        TimeSpan Left { get; }

        long TotalDownloadSize { get; }

        /// <summary>
        /// The bool result lets an implementation refuse an addition.
        /// </summary>
        bool Add(Download downloadInfo);

        void Remove(Download downloadInfo);

        void ForceRemove(Download downloadInfo);
    }
}
