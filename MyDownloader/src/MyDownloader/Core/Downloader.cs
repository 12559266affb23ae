/*
 * Downloads one file over several byte ranges in parallel and tracks its progress and state. Start
 * spawns a background main thread that fetches the remote file information and splits it into
 * segments when either is missing. That thread then creates or checks the local file, starts one
 * ReadSegment thread per unfinished segment and joins them while sampling the rate. Pause and the
 * first segment failure both set stopRequested, which every segment loop checks between 8192-byte
 * blocks. Segment positions change only under the segments list's monitor, and state decisions
 * that race with the threads go through stateLock; outcomes are reported through
 * DownloadManager.Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace MyDownloader.Core
{
    /// <summary>
    /// One download. Start runs a main thread that reads the remote file's information (when it
    /// has none yet), makes the local file, then reads every unfinished segment on its own thread
    /// into its range of the local file and reports the outcome through DownloadManager's events.
    /// </summary>
    public class Downloader
    {
        /// <summary>
        /// URLs whose download stopped on a segment error and waits to be started again.
        /// </summary>
        public static Dictionary<string, object> checkNetErrorDic = new Dictionary<string, object>();

        /// <summary>
        /// Guards Start, Pause, the end-of-run state decision and segmentError, so a pause and a
        /// segment failure cannot both claim the stop.
        /// </summary>
        private readonly object stateLock = new object();
        private ResourceLocation resourceLocation;
        private List<ResourceLocation> mirrors;
        private List<Segment> segments;
        private Thread mainThread;
        /// <summary>
        /// volatile because segment threads poll it without a lock while Pause and ReadSegment set
        /// it from other threads.
        /// </summary>
        private volatile bool stopRequested;
        /// <summary>
        /// Holds only the first exception a segment hit while no stop was pending; later failures
        /// are dropped.
        /// </summary>
        private Exception segmentError;
        /// <summary>
        /// Written by the main thread every 500 ms while segments run, and reset to 0 when they all
        /// end.
        /// </summary>
        private double rate;

        internal Downloader(ResourceLocation rl, ResourceLocation[] mirrors, string localFile, List<Segment> segments, RemoteFileInfo remoteInfo, int requestedSegments, DateTime createdDateTime)
        {
            this.resourceLocation = rl;
            // Both lists are new copies, so later changes to the caller's array or list do not
            // affect this download; null becomes an empty list.
            this.mirrors = new List<ResourceLocation>(mirrors ?? new ResourceLocation[0]);
            this.LocalFile = localFile;
            this.segments = new List<Segment>(segments ?? new List<Segment>());
            this.RemoteFileInfo = remoteInfo;
            this.RequestedSegments = requestedSegments;
            this.CreatedDateTime = createdDateTime;
            // Prepared only when both the file information and at least one segment were given;
            // otherwise the main thread must fetch the information first.
            this.State = (remoteInfo != null && this.segments.Count > 0) ? DownloaderState.Prepared : DownloaderState.NeedToPrepare;
        }

        #region 课程信息

        public string SourceId { get; internal set; }

        /// <summary>
        /// Every course id of this file, joined by Util.MachineIdsPathSourceIds().
        /// </summary>
        public string SourceIds { get; internal set; }

        public string FileName { get; set; }

        public string Subject { get; internal set; }

        public string Grade { get; internal set; }

        /// <summary>
        /// "1" listed, "0" in the rubbish bin (垃圾箱), "2" deleted.
        /// </summary>
        public string Rubbish { get; set; }

        public string IsFinished { get; set; }

        public string DownLoadedOpen { get; internal set; }

        public string InputOutputFlag { get; internal set; }

        public string MachineIds { get; set; }

        public string MachinePath { get; set; }

        public string NodeMachine { get; set; }

        public string NodeFunction { get; set; }

        public string Extendname { get; internal set; }

        public string School { get; set; }

        public string Teacher { get; set; }

        public string ISBN { get; internal set; }

        public string Edtion { get; internal set; }

        public string PicPath { get; set; }

        public string FileInformation { get; set; }

        public string SmartFileSize { get; set; }

        public string FileNetUpdateTime { get; set; }

        public string Attribute1 { get; internal set; }

        public string Attribute2 { get; internal set; }

        public string Attribute3 { get; internal set; }

        public string Attribute4 { get; set; }

        public bool FinishedBefore { get; set; }

        public bool FileDepress { get; set; }

        #endregion

        public ResourceLocation ResourceLocation
        {
            get { return this.resourceLocation; }
        }

        public List<ResourceLocation> Mirrors
        {
            get { return this.mirrors; }
        }

        public string LocalFile { get; set; }

        public List<Segment> Segments
        {
            get { return this.segments; }
        }

        public int RequestedSegments { get; private set; }

        /// <summary>
        /// Null until the main thread reads it; setting null makes the next Start read it again.
        /// </summary>
        public RemoteFileInfo RemoteFileInfo { get; set; }

        public long FileSize
        {
            get { return this.RemoteFileInfo == null ? 0 : this.RemoteFileInfo.FileSize; }
        }

        public DateTime CreatedDateTime { get; set; }

        public DownloaderState State { get; set; }

        public Exception LastError { get; set; }

        /// <summary>
        /// 0 to 100.
        /// </summary>
        public double Progress
        {
            get
            {
                long size = this.FileSize;
                // Example: FileSize 1000 with 250 bytes transferred gives 25; with no file
                // information or size 0 it reports 0 instead of dividing by zero.
                return size > 0 ? (double)this.Transferred() * 100 / size : 0;
            }
        }

        /// <summary>
        /// Bytes per second while working; 0 once a pause or an error stops the segments.
        /// </summary>
        public double Rate
        {
            get { return this.stopRequested ? 0 : this.rate; }
        }

        public IDisposable LockSegments()
        {
            // Uses the same monitor that Transferred, CreateSegments and ReadSegment take, so
            // holding it stalls progress updates until disposed.
            return new ObjectLocker(this.segments);
        }

        public bool IsWorking()
        {
            return this.State == DownloaderState.Working;
        }

        public void SetState(DownloaderState state)
        {
            this.State = state;
        }

        public Thread GetMainThread()
        {
            return this.mainThread;
        }

        /// <summary>
        /// Forgets the finished main thread, so GetMainThread() reports none until the next Start.
        /// </summary>
        public void SetMainThread()
        {
            this.mainThread = null;
        }

        public void RemoveCheckNetErrorDic(string url)
        {
            lock (checkNetErrorDic)
            {
                checkNetErrorDic.Remove(url);
            }
        }

        /// <summary>
        /// Does nothing while the main thread still runs.
        /// </summary>
        public void Start()
        {
            lock (this.stateLock)
            {
                // A second Start during a run is ignored, so two main threads never share the
                // segments.
                if (this.mainThread != null && this.mainThread.IsAlive)
                {
                    return;
                }
                // Clearing these lets a paused or failed download run again; segment positions are
                // kept, so reading continues where it stopped.
                this.stopRequested = false;
                this.segmentError = null;
                this.LastError = null;
                this.State = DownloaderState.Working;
                this.mainThread = new Thread(this.StartToDownload);
                this.mainThread.IsBackground = true;
                this.mainThread.Start();
            }
        }

        /// <summary>
        /// The segments stop after their current block; the state goes Pausing, then Paused.
        /// </summary>
        public void Pause()
        {
            lock (this.stateLock)
            {
                // With a running thread the state stays Pausing until StartToDownload sees every
                // segment end and sets Paused.
                if (this.mainThread != null && this.mainThread.IsAlive)
                {
                    this.stopRequested = true;
                    this.State = DownloaderState.Pausing;
                }
                else
                {
                    this.State = DownloaderState.Paused;
                }
            }
        }

        private long Transferred()
        {
            long transferred = 0;
            lock (this.segments)
            {
                foreach (Segment segment in this.segments)
                {
                    // Each segment counts how far StartPosition has moved from where it first
                    // began, so bytes from earlier runs count too. Example: segments moved 0 to
                    // 300 and 500 to 600 give 400.
                    transferred += segment.StartPosition - segment.InitialStartPosition;
                }
            }
            return transferred;
        }

        private void StartToDownload()
        {
            DownloadManager manager = DownloadManager.Instance;
            IProtocolProvider provider;
            try
            {
                // Any failure here, including the provider lookup, ends the run in the Error state
                // and raises DownloaderGetFileInfoErrorChanged.
                provider = ProtocolProviderFactory.CreateProvider(this.resourceLocation.ProtocolProviderType);
                // The information is fetched when none was saved or there are no segments, and the
                // segments are rebuilt from it.
                if (this.RemoteFileInfo == null || this.segments.Count == 0)
                {
                    this.RemoteFileInfo = provider.GetFileInfo(this.resourceLocation);
                    this.CreateSegments();
                }
            }
            catch (Exception ex)
            {
                this.EndWithError(ex);
                manager.OnDownloaderGetFileInfoError(this);
                return;
            }

            // 服务器不支持断点续传时从头下载
            if (!this.RemoteFileInfo.AcceptRanges)
            {
                // Resetting every segment to its start makes Transferred 0 below, so the local
                // file is recreated and the whole file is read again.
                lock (this.segments)
                {
                    foreach (Segment segment in this.segments)
                    {
                        segment.StartPosition = segment.InitialStartPosition;
                    }
                }
            }

            // With nothing downloaded, the directory is created and the file is created or
            // truncated to the full size, so each segment thread can write at its own offset.
            if (this.Transferred() == 0)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(this.LocalFile)));
                    using (FileStream file = new FileStream(this.LocalFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        file.SetLength(this.FileSize);
                    }
                }
                catch (Exception ex)
                {
                    this.EndWithError(ex);
                    manager.OnAllocFileSizeFailed(this, ex.Message);
                    return;
                }
            }
            else if (!File.Exists(this.LocalFile) || new FileInfo(this.LocalFile).Length != this.FileSize)
            {
                // The bytes already counted are not in the local file any more.
                this.EndWithError(new IOException("The local file does not hold the downloaded data: " + this.LocalFile));
                manager.OnDownloadDataError(this);
                return;
            }

            // Only segments with bytes left get a thread. The threads are built under the lock and
            // started after it is released, since each one takes the same lock on every block.
            List<Thread> threads = new List<Thread>();
            lock (this.segments)
            {
                foreach (Segment segment in this.segments)
                {
                    if (segment.StartPosition < segment.EndPosition)
                    {
                        Segment current = segment;
                        Thread thread = new Thread(() => this.ReadSegment(provider, current));
                        thread.IsBackground = true;
                        threads.Add(thread);
                    }
                }
            }
            threads.ForEach(t => t.Start());

            long lastTransferred = this.Transferred();
            DateTime lastTime = DateTime.Now;
            foreach (Thread thread in threads)
            {
                // Joins the threads in order and recomputes the rate every 500 ms. Example: 409600
                // more bytes over 0.5 s gives 819200 bytes per second.
                while (!thread.Join(500))
                {
                    long transferred = this.Transferred();
                    DateTime now = DateTime.Now;
                    this.rate = (transferred - lastTransferred) / (now - lastTime).TotalSeconds;
                    lastTransferred = transferred;
                    lastTime = now;
                }
            }
            this.rate = 0;

            lock (this.stateLock)
            {
                // A plain pause raises no manager event and leaves LastError as it was.
                if (this.segmentError == null && this.stopRequested)
                {
                    // 暂停期间界面可能改写了状态，线程结束时总是已暂停
                    this.State = DownloaderState.Paused;
                    return;
                }
                // A segment failure leaves the download resumable: the state is Paused, not Error,
                // and the error is kept in LastError.
                if (this.segmentError != null)
                {
                    this.LastError = this.segmentError;
                    this.State = DownloaderState.Paused;
                }
                else
                {
                    this.State = DownloaderState.Stopped;
                }
            }

            if (this.segmentError != null)
            {
                lock (checkNetErrorDic)
                {
                    // Keyed by URL, so a second failure of the same URL replaces the entry instead
                    // of adding one.
                    checkNetErrorDic[this.resourceLocation.URL] = this;
                }
                manager.OnSegmentErrorPause(this);
            }
            else
            {
                manager.OnDownloadEnded(this);
            }
        }

        /// <summary>
        /// RequestedSegments equal parts when the server accepts ranges, else one segment.
        /// </summary>
        private void CreateSegments()
        {
            long size = this.RemoteFileInfo.FileSize;
            // Example: size 1000, RequestedSegments 3 and ranges accepted give 3 segments. A size
            // below the requested count, a server without ranges or a RequestedSegments of 0 gives
            // 1.
            int count = this.RemoteFileInfo.AcceptRanges && size >= this.RequestedSegments ? Math.Max(this.RequestedSegments, 1) : 1;
            // Integer division leaves the remainder to the last segment. Example: 1000 over 3
            // gives part 333 and ranges 0-333, 333-666 and 666-1000.
            long part = size / count;
            lock (this.segments)
            {
                this.segments.Clear();
                for (int i = 0; i < count; i++)
                {
                    Segment segment = new Segment();
                    segment.Index = i;
                    segment.InitialStartPosition = i * part;
                    segment.StartPosition = segment.InitialStartPosition;
                    // EndPosition is exclusive, since reading stops once StartPosition reaches it.
                    segment.EndPosition = (i == count - 1) ? size : (i + 1) * part;
                    this.segments.Add(segment);
                }
            }
        }

        private void ReadSegment(IProtocolProvider provider, Segment segment)
        {
            try
            {
                // The request starts at the current StartPosition, so a resumed segment asks only
                // for the bytes it lacks. FileShare.ReadWrite lets the other segment threads hold
                // the same file open.
                using (Stream input = provider.CreateStream(this.resourceLocation, segment.StartPosition, segment.EndPosition))
                using (FileStream output = new FileStream(this.LocalFile, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    output.Position = segment.StartPosition;
                    byte[] buffer = new byte[8192];
                    while (!this.stopRequested && segment.StartPosition < segment.EndPosition)
                    {
                        // A read never goes past this segment's end, so the next segment's bytes
                        // are not overwritten.
                        int read = input.Read(buffer, 0, (int)Math.Min(buffer.Length, segment.EndPosition - segment.StartPosition));
                        if (read == 0)
                        {
                            // A stream that ends early counts as a segment failure and stops the
                            // whole download through the catch below.
                            throw new IOException("The connection closed before the end of segment " + segment.Index + ".");
                        }
                        output.Write(buffer, 0, read);
                        // The position advances only after the write, so Transferred never counts
                        // bytes not yet handed to the file.
                        lock (this.segments)
                        {
                            segment.StartPosition += read;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                lock (this.stateLock)
                {
                    // A failure that arrives after a pause or an earlier failure is not recorded,
                    // so the first cause wins. Setting stopRequested makes the other segments stop
                    // after their current block.
                    if (!this.stopRequested)
                    {
                        this.segmentError = ex;
                        this.stopRequested = true;
                    }
                }
            }
        }

        private void EndWithError(Exception ex)
        {
            // Used for failures before any segment starts; the caller raises the matching manager
            // event afterwards.
            lock (this.stateLock)
            {
                this.LastError = ex;
                this.State = DownloaderState.Error;
            }
        }
    }
}
