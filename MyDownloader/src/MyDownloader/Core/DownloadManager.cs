/*
 * Keeps the one list of Downloader objects and turns download activity into events. Add builds a
 * Downloader and copies course details into it. It then puts the download on the list under the
 * list lock and raises DownloadAdded before it optionally starts the download.
 * RemoveDownloadFromRubbish pauses a download and takes it off the list. Downloaders call the
 * internal On... methods from their own main thread, so those event handlers run on that thread,
 * not on the thread that called Start. The public Downloads view wraps the same backing list that
 * Add and Remove change under LockDownloadList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using common;

namespace MyDownloader.Core
{
    /// <summary>
    /// The program's list of downloads and the events its downloads raise.
    /// </summary>
    public class DownloadManager
    {
        /// <summary>
        /// Created eagerly when the type is first used; the private constructor keeps Instance the
        /// only manager.
        /// </summary>
        private static DownloadManager instance = new DownloadManager();

        /// <summary>
        /// The backing list; it is also the monitor that LockDownloadList takes, so every change to
        /// it goes through that lock.
        /// </summary>
        private List<Downloader> downloads = new List<Downloader>();
        /// <summary>
        /// A wrapper over downloads rather than a copy, so it shows later additions and removals
        /// without being rebuilt.
        /// </summary>
        private ReadOnlyCollection<Downloader> readOnlyDownloads;

        private DownloadManager()
        {
            this.readOnlyDownloads = this.downloads.AsReadOnly();
        }

        public static DownloadManager Instance
        {
            get { return instance; }
        }

        #region 事件

        /// <summary>
        /// Raised by Add after the download is on the list but before it is started;
        /// ShouldSaveAgain in the arguments is the flag given to Add.
        /// </summary>
        public event EventHandler<DownloaderEventArgs> DownloadAdded;

        /// <summary>
        /// Raised only when RemoveDownloadFromRubbish is called with raiseRemoved true.
        /// </summary>
        public event EventHandler<DownloaderEventArgs> DownloadRemoved;

        /// <summary>
        /// Every segment has reached its end; the state is Stopped.
        /// </summary>
        public event EventHandler<DownloaderEventArgs> DownloadEnded;

        /// <summary>
        /// The local file no longer holds the bytes the segments count as downloaded.
        /// </summary>
        public event EventHandler<DownloaderEventArgs> DownloadDataError;

        /// <summary>
        /// The remote file's information could not be read (e.g. missing file, no connection).
        /// </summary>
        public event EventHandler<DownloaderEventArgs> DownloaderGetFileInfoErrorChanged;

        /// <summary>
        /// A segment failed while reading; the download is paused and its URL is in
        /// Downloader.checkNetErrorDic.
        /// </summary>
        public event EventHandler<DownloaderEventArgs> SegmentErrorPause;

        /// <summary>
        /// Raised when creating or sizing the local file fails; AllocalFileInfo holds the exception
        /// message and AllocLocalFileFlag is false.
        /// </summary>
        public event EventHandler<DownloaderEventArgs> AllocFileSizeFailed;

        /// <summary>
        /// Carries no downloader; the loaded rows arrive in DownloaderHashtable.
        /// </summary>
        public event EventHandler<DownloaderEventArgs> LoadXMLDataFinished;

        /// <summary>
        /// The saved list has been loaded; e is a PipeStringEventArgs after a scan import.
        /// </summary>
        public event EventHandler DownloadLoadDataFinishedChanged;

        public event EventHandler<AddInitDataEventArgs> AddInitDataToShow;

        public event EventHandler TreeViewDataListRefresh;

        public event EventHandler NewFileDownloadThread;

        public event EventHandler AutoStartThreadNotWait;

        public event EventHandler<MessageBoxErrorEventArgs> MessageBoxSynError;

        public event EventHandler<CommonDownEventArgs> RemoveFromHasDowningMyTreeNode;

        #endregion

        public ReadOnlyCollection<Downloader> Downloads
        {
            get { return this.readOnlyDownloads; }
        }

        /// <summary>
        /// Bytes per second of all downloads together.
        /// </summary>
        public double TotalDownloadRate
        {
            get
            {
                double total = 0;
                // Paused downloads add 0, since Rate is 0 once a stop has been requested. Example:
                // downloads at 100000 and 50000 bytes per second give 150000.
                using (this.LockDownloadList(false))
                {
                    foreach (Downloader d in this.downloads)
                    {
                        total += d.Rate;
                    }
                }
                return total;
            }
        }

        /// <summary>
        /// Locks the list, and with lockSegments every download's segments as well.
        /// </summary>
        public IDisposable LockDownloadList(bool lockSegments)
        {
            // This brief lock keeps the list from changing while the segment lists are collected.
            // ObjectLocker enters the same monitors again, and Monitor is reentrant, so the list
            // stays held after this block exits on return, until the caller disposes the result.
            lock (this.downloads)
            {
                List<object> objects = new List<object>();
                objects.Add(this.downloads);
                if (lockSegments)
                {
                    // These are the same lists Downloader locks while updating positions, so with
                    // lockSegments true every segment thread blocks at its next progress update
                    // until disposal.
                    this.downloads.ForEach(d => objects.Add(d.Segments));
                }
                // The list is locked first, then each download's segments in list order;
                // ObjectLocker releases them in reverse.
                return new ObjectLocker(objects.ToArray());
            }
        }

        /// <summary>
        /// Adds a download built from a course or a saved row. shouldSaveAgain is passed on in
        /// DownloadAdded (true for rows already saved); startNow starts it at once.
        /// </summary>
        public Downloader Add(ResourceLocation rl, ResourceLocation[] mirrors, string localFile, string sourceId, string rubbish, string subject, string fileName, string grade, string downLoadedOpen, List<Segment> segments, RemoteFileInfo remoteInfo, int requestedSegments, bool startNow, DateTime createdDateTime, string isFinished, SmartDownModel smartDownModel, string machineIds, string inputOutputFlag, string attribute1, string attribute2, string attribute3, string attribute4, string sourceIds, bool shouldSaveAgain)
        {
            Downloader d = new Downloader(rl, mirrors, localFile, segments, remoteInfo, requestedSegments, createdDateTime);
            d.SourceId = sourceId;
            d.Rubbish = rubbish;
            d.Subject = subject;
            d.FileName = fileName;
            d.Grade = grade;
            d.DownLoadedOpen = downLoadedOpen;
            d.IsFinished = isFinished;
            d.MachineIds = machineIds;
            d.InputOutputFlag = inputOutputFlag;
            d.Attribute1 = attribute1;
            d.Attribute2 = attribute2;
            d.Attribute3 = attribute3;
            d.Attribute4 = attribute4;
            d.SourceIds = sourceIds;
            // Without a model the course fields such as MachinePath, School and ISBN stay null;
            // with one, its Course, Edition and Content must be non-null or these reads throw.
            if (smartDownModel != null)
            {
                d.MachinePath = smartDownModel.MachinePath;
                d.NodeMachine = smartDownModel.Node1;
                d.NodeFunction = smartDownModel.Node2;
                d.Extendname = smartDownModel.Course.ExtName;
                d.School = smartDownModel.Course.School;
                d.Teacher = smartDownModel.Course.TeacherName;
                d.ISBN = smartDownModel.Course.ISBN;
                d.Edtion = smartDownModel.Course.Edition.ContentText;
                d.PicPath = smartDownModel.Course.Pic;
                d.FileInformation = smartDownModel.Course.Content.ContentText;
                d.SmartFileSize = smartDownModel.Course.FileSize;
                d.FileNetUpdateTime = smartDownModel.Course.AddTime;
            }

            // Only the insertion is locked; the event and Start run after the lock is released, so
            // handlers may take the lock themselves.
            using (this.LockDownloadList(false))
            {
                this.downloads.Add(d);
            }

            DownloaderEventArgs e = new DownloaderEventArgs(d);
            e.ShouldSaveAgain = shouldSaveAgain;
            // Handlers see the download before its thread starts, in the state set above.
            this.Raise(this.DownloadAdded, e);

            if (startNow)
            {
                // Start returns at once; the work runs on the downloader's background thread.
                d.Start();
            }
            return d;
        }

        /// <summary>
        /// Pauses the download and takes it off the list; raiseRemoved raises DownloadRemoved.
        /// </summary>
        public void RemoveDownloadFromRubbish(Downloader downloader, bool raiseRemoved)
        {
            // Pause only asks the segment threads to stop after their current block and does not
            // wait for them, so they may still be writing to LocalFile after this returns.
            downloader.Pause();
            using (this.LockDownloadList(false))
            {
                // Removing a download that is not on the list leaves the list unchanged, yet
                // DownloadRemoved is still raised when requested.
                this.downloads.Remove(downloader);
            }
            if (raiseRemoved)
            {
                this.Raise(this.DownloadRemoved, new DownloaderEventArgs(downloader));
            }
        }

        /// <summary>
        /// Deletes the download's local file.
        /// </summary>
        public void OnRemoveLocalDownFile(Downloader downloader)
        {
            // A missing file is a no-op; the download itself stays on the list.
            if (File.Exists(downloader.LocalFile))
            {
                File.Delete(downloader.LocalFile);
            }
        }

        #region 通知

        public void OnDownloadLoadXmlDataFinishedChanged(Hashtable downloaderHashtable)
        {
            // No single download is involved, so Downloader is null and handlers read
            // DownloaderHashtable instead.
            DownloaderEventArgs e = new DownloaderEventArgs(null);
            e.DownloaderHashtable = downloaderHashtable;
            this.Raise(this.LoadXMLDataFinished, e);
        }

        public void OnDownloadLoadDataFinishedChanged()
        {
            this.OnDownloadLoadDataFinishedChanged(EventArgs.Empty);
        }

        public void OnDownloadLoadDataFinishedChanged(PipeStringEventArgs e)
        {
            // The cast picks the private overload, so handlers receive the PipeStringEventArgs and
            // must test the type to read PipeString; the parameterless overload passes
            // EventArgs.Empty.
            this.OnDownloadLoadDataFinishedChanged((EventArgs)e);
        }

        private void OnDownloadLoadDataFinishedChanged(EventArgs e)
        {
            // Copying the delegate first means a handler that unsubscribes between the check and
            // the call cannot cause a null invocation.
            EventHandler handler = this.DownloadLoadDataFinishedChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void OnTreeViewDataListRefresh()
        {
            EventHandler handler = this.TreeViewDataListRefresh;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void OnAddInitDataToShow(int count, SmartDownModel smartDownModel, Downloader downloader)
        {
            EventHandler<AddInitDataEventArgs> handler = this.AddInitDataToShow;
            if (handler != null)
            {
                // The arguments are built only when someone is listening.
                handler(this, new AddInitDataEventArgs(count, smartDownModel, downloader));
            }
        }

        public void OnNewFileDownloadThread()
        {
            this.Raise(this.NewFileDownloadThread);
        }

        public void OnAutoStartThreadNotWait()
        {
            this.Raise(this.AutoStartThreadNotWait);
        }

        public void OnMessageBoxSynError(string section, string text)
        {
            EventHandler<MessageBoxErrorEventArgs> handler = this.MessageBoxSynError;
            if (handler != null)
            {
                handler(this, new MessageBoxErrorEventArgs(section, text));
            }
        }

        /// <summary>
        /// Asks the download screen to move the course between the "我的下载" lists.
        /// </summary>
        public void OnRemoveFromHasDowningMyTreeNode(Downloader downloader, string operName)
        {
            EventHandler<CommonDownEventArgs> handler = this.RemoveFromHasDowningMyTreeNode;
            if (handler != null)
            {
                handler(this, new CommonDownEventArgs(downloader, operName));
            }
        }

        /// <summary>
        /// Called from the downloader's main thread after every segment finished with no error and
        /// no pause.
        /// </summary>
        internal void OnDownloadEnded(Downloader downloader)
        {
            this.Raise(this.DownloadEnded, new DownloaderEventArgs(downloader));
        }

        internal void OnDownloadDataError(Downloader downloader)
        {
            this.Raise(this.DownloadDataError, new DownloaderEventArgs(downloader));
        }

        internal void OnDownloaderGetFileInfoError(Downloader downloader)
        {
            this.Raise(this.DownloaderGetFileInfoErrorChanged, new DownloaderEventArgs(downloader));
        }

        /// <summary>
        /// Called after the URL has been put into Downloader.checkNetErrorDic and the state set to
        /// Paused.
        /// </summary>
        internal void OnSegmentErrorPause(Downloader downloader)
        {
            this.Raise(this.SegmentErrorPause, new DownloaderEventArgs(downloader));
        }

        internal void OnAllocFileSizeFailed(Downloader downloader, string allocalFileInfo)
        {
            DownloaderEventArgs e = new DownloaderEventArgs(downloader);
            // false marks the allocation as failed; the message is the one the file operation
            // threw.
            e.AllocLocalFileFlag = false;
            e.AllocalFileInfo = allocalFileInfo;
            this.Raise(this.AllocFileSizeFailed, e);
        }

        /// <summary>
        /// The event's current delegate is passed in as a value, so the null check and the call use
        /// the same snapshot.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void Raise(EventHandler<DownloaderEventArgs> handler, DownloaderEventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
}
