/*
 * Runs the download queue, keyed by URL. A running URL is in downloadingList, which may hold at
 * most maxDownloadQuenen entries; a waiting URL is in willDownloadItem, ordered by a rising
 * ticket, and URLs in downloadPriorityList go first. StartOrWait puts a download into one of the
 * two, and PauseRemoveEndTurnOther takes it out and calls CommonAutoStartDown, which fills free
 * places from the waiting set. Beside the queue it keeps a progress table by URL, row maps for
 * unfinished and finished downloads, and the three lists of the download tree. The user actions
 * find the Downloader by URL in DownloadManager, then update these tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using common;
using MyDownloader.App;
using MyDownloader.App.UI;
using MyDownloader.Core;
using XPTable.Models;

namespace MyDownloader.DownService
{
    /// <summary>
    /// 下载控制：按URL记录的下载队列与状态表，以及下载、暂停、还原、删除、播放等操作。
    /// 同时下载的个数不超过队列大小，一个停下后从等待队列中开始下一个。
    /// </summary>
    public class CommonDownClass
    {
        /// <summary>
        /// Assembly-qualified type name given to every new ResourceLocation, so each new download
        /// is fetched through that HTTP protocol provider.
        /// </summary>
        private const string HttpProtocolProvider = "MyDownloader.Extension.Protocols.HttpProtocolProvider, MyDownloader.Extension";
        /// <summary>
        /// Number of segments each new download is split into; it is passed to DownloadManager.Add.
        /// </summary>
        private const int SegmentCount = 5;

        /// <summary>
        /// Guards downloadingList, willDownloadItem, downloadPriorityList,
        /// willPauseDownLoaderStringList and pauseRemoveEndTurnOtherList. Checks that must see two
        /// of these lists agree are made within a single hold of this lock.
        /// </summary>
        private readonly object queueLock = new object();
        /// <summary>
        /// Upper bound on running downloads. It stays 3 until SetMaxDownloadQuenen reads the saved
        /// value.
        /// </summary>
        private int maxDownloadQuenen = 3;
        /// <summary>
        /// Rising counter handed out as the queue position of each waiting URL. The smallest value
        /// starts first, which keeps the waiting order even though a Dictionary has no order of its
        /// own.
        /// </summary>
        private long willDownloadTicket;
        /// <summary>
        /// URLs to start before all others, with index 0 taken first. An entry only counts while
        /// its URL is also in willDownloadItem.
        /// </summary>
        private List<string> downloadPriorityList = new List<string>();
        /// <summary>
        /// Finished downloads collected for playList, which opens them and then empties the list.
        /// </summary>
        private List<Downloader> playDownloaders = new List<Downloader>();

        public CommonDownClass()
        {
            // Path.Combine returns LocalDirectory unchanged when it is already absolute; otherwise
            // the directory is placed under the program folder.
            ExcelPathDirectory excelPathDirectory = new ExcelFileOperator().GetExcelPathDirectory();
            this.excelDirectory = Path.Combine(Application.StartupPath, excelPathDirectory.LocalDirectory);
            // Adds a trailing separator so excelPath can be built by plain concatenation. For
            // example, a folder ending in Data becomes Data plus a separator, and the file name
            // then follows it.
            if (!this.excelDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                this.excelDirectory += Path.DirectorySeparatorChar;
            }
            this.excelPath = this.excelDirectory + "BBKDownloadSum.EDBC";

            // The order of the child nodes fixes the indexes that AddDownload, NewFileDownloadForm
            // and DownLoadCourse pass when filing a course.
            this.hasDowningMyTreeNode = new MyTreeNode();
            this.hasDowningMyTreeNode.NodeName = "下载DownLoad";
            foreach (string name in new string[] { "正下载", "已下载", "垃圾箱" })
            {
                MyTreeNode subNode = new MyTreeNode();
                subNode.NodeName = name;
                subNode.ParentNode = this.hasDowningMyTreeNode;
                this.hasDowningMyTreeNode.SubNodeList.Add(subNode);
            }
            // Queue setup waits until DownloadManager has finished loading the saved list; see
            // Instance_DownloadLoadDataFinishedChanged.
            DownloadManager.Instance.DownloadLoadDataFinishedChanged += new EventHandler(this.Instance_DownloadLoadDataFinishedChanged);
        }

        #region 目录数据
        /// <summary>
        /// 目录数据文件所在的文件夹（以分隔符结尾）
        /// </summary>
        public string excelDirectory;
        /// <summary>
        /// 总目录 BBKDownloadSum.EDBC
        /// </summary>
        public string excelPath;
        public Dictionary<string, bool> readAccessOKDic = new Dictionary<string, bool>();
        /// <summary>
        /// 课件Id → 课件
        /// </summary>
        public Dictionary<string, Course> allBBKFileDic = new Dictionary<string, Course>();
        public Dictionary<string, CourseContent> contentDic = new Dictionary<string, CourseContent>();
        public Dictionary<string, CourseContent> editionDic = new Dictionary<string, CourseContent>();
        /// <summary>
        /// 学校 → 教师编号 → 教师
        /// </summary>
        public Dictionary<string, Dictionary<string, Teacher>> teacherDic = new Dictionary<string, Dictionary<string, Teacher>>();
        /// <summary>
        /// 学校 → 教师姓名 → 教师
        /// </summary>
        public Dictionary<string, Dictionary<string, Teacher>> teacherInfoDic = new Dictionary<string, Dictionary<string, Teacher>>();
        public ManualResetEvent baiduLoadOver = new ManualResetEvent(false);
        public ManualResetEvent recommandLoadOver = new ManualResetEvent(false);
        public ManualResetEvent eventAllFileOver = new ManualResetEvent(false);
        public bool isOnceScan;

        /// <summary>
        /// 数据文件不存在或压缩包损坏时解压或重新下载
        /// </summary>
        public void DownLoadDataFile(string excelPath)
        {
            // Hands the work entirely to CheckAndDownFile; no instance state is used.
            CheckAndDownFile.DownLoadDataFile(excelPath);
        }
        #endregion

        #region 下载队列与状态表
        /// <summary>
        /// "我的下载"：SubNodeList[0] 正下载，[1] 已下载，[2] 垃圾箱
        /// </summary>
        public MyTreeNode hasDowningMyTreeNode;
        public List<SmartDownModel> selectedSmartDownList = new List<SmartDownModel>();
        /// <summary>
        /// URL → "进度;标志"，标志 "1" 在列表中，"0" 在垃圾箱
        /// </summary>
        public Hashtable hastTableHasDownLoadForUrl = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Running URLs, with each URL as both key and value. Its Count is what maxDownloadQuenen
        /// is checked against.
        /// </summary>
        public Dictionary<string, string> downloadingList = new Dictionary<string, string>();
        /// <summary>
        /// 等待下载的URL，值为排队的先后
        /// </summary>
        public Dictionary<string, long> willDownloadItem = new Dictionary<string, long>();
        /// <summary>
        /// URLs stopped by the user or by an error. StartOrWait clears the mark, and the startup
        /// overload of CommonAutoStartDown skips any URL that still carries it.
        /// </summary>
        public Dictionary<string, string> willPauseDownLoaderStringList = new Dictionary<string, string>();
        /// <summary>
        /// 已删除到垃圾箱、还未重新开始的URL
        /// </summary>
        public List<string> pauseRemoveEndTurnOtherList = new List<string>();
        /// <summary>
        /// Filled by CommonActionDelete: removeLocalList when the local file was deleted too, and
        /// removeNotLocalList otherwise.
        /// </summary>
        public Dictionary<string, string> removeLocalList = new Dictionary<string, string>();
        public Dictionary<string, string> removeNotLocalList = new Dictionary<string, string>();
        /// <summary>
        /// Finished URLs that CommonActionResume brought back from the rubbish bin.
        /// </summary>
        public Dictionary<string, string> resumeDownloadlList = new Dictionary<string, string>();
        public Dictionary<string, SmartDownModel> downloadHelpDictionary = new Dictionary<string, SmartDownModel>();
        public DownloadFromType downloadFromType = DownloadFromType.Defalult;
        public bool isRemove;
        /// <summary>
        /// 未完成的下载与它的行（行的Tag为课件Id，第3格为URL）
        /// </summary>
        public Dictionary<Downloader, Row> mapDownloadToItem = new Dictionary<Downloader, Row>();
        /// <summary>
        /// Reverse of mapDownloadToItem. Every change in this class updates both maps together, so
        /// a row and its Downloader can be found from either side.
        /// </summary>
        public Dictionary<Row, Downloader> mapItemToDownload = new Dictionary<Row, Downloader>();
        /// <summary>
        /// The same pair of maps for finished downloads. AddDownload files each download in one
        /// pair by its progress; UpdateMapDownItemToDownload and CommonUpdateAddDown move it
        /// between the pairs.
        /// </summary>
        public Dictionary<Downloader, Row> mapDownloadToItemFinished = new Dictionary<Downloader, Row>();
        public Dictionary<Row, Downloader> mapItemToDownloadFinished = new Dictionary<Row, Downloader>();

        /// <summary>
        /// Raised by PauseRemoveEndTurnOther with END, carrying the course of the finished
        /// download.
        /// </summary>
        public event EventHandler<UpDownInfoEventArgs> UpDownInfo;
        /// <summary>
        /// Raised through OnDeleteEventChanged with the course Ids and local paths of the deleted
        /// files.
        /// </summary>
        public event EventHandler<DownloaderUserControlEventArgs> DelSynFileInfo;
        /// <summary>
        /// Raised only by LblWillDownloadCountRefresh, with whatever count the caller passes.
        /// </summary>
        public event EventHandler<DownloadTotalCountEventArgs> WillDownloadCountRefresh;

        public int DownloadingListCount()
        {
            return this.downloadingList.Count;
        }

        /// <summary>
        /// 没有空位时为 true，文件要排队等待
        /// </summary>
        public bool IsThisFileStartNow()
        {
            // For example, with a limit of 3, two running downloads give false and the file starts
            // now; three running give true and the file waits.
            return this.downloadingList.Count >= this.maxDownloadQuenen;
        }

        /// <summary>
        /// 同时下载的个数：[DownloadQueue] DownQueue，读不到时为 3；有了空位就开始等待中的下载
        /// </summary>
        public void SetMaxDownloadQuenen()
        {
            int count;
            // Missing text, empty text or a non-number falls back to 3. A parsed value is taken as
            // it is; with 0, IsThisFileStartNow is always true and nothing starts.
            if (!int.TryParse(new DownQueueSynSettingIni().ReadQueueIniKeys("DownloadQueue", "DownQueue"), out count))
            {
                count = 3;
            }
            this.maxDownloadQuenen = count;
            // Refills at once, so a raised limit starts waiting downloads immediately; a lowered
            // limit stops none of the downloads already running.
            this.CommonAutoStartDown();
        }

        public void LblWillDownloadCountRefresh(int count)
        {
            // The handler is copied to a local first, so a subscriber that leaves between the null
            // check and the call cannot lead to a call on null.
            EventHandler<DownloadTotalCountEventArgs> handler = this.WillDownloadCountRefresh;
            if (handler != null)
            {
                handler(this, new DownloadTotalCountEventArgs(count));
            }
        }

        /// <summary>
        /// Takes a place without checking the limit; StartOrWait and CommonAutoStartDown are the
        /// paths that check it first.
        /// </summary>
        public void AddDownloadingList(string url)
        {
            lock (this.queueLock)
            {
                // Uses indexer assignment, so adding the same URL twice is harmless.
                this.downloadingList[url] = url;
            }
        }

        /// <summary>
        /// Frees the place but does not refill it; PauseRemoveEndTurnOther and CommonAutoStartDown
        /// do the refilling.
        /// </summary>
        public void RemoveDownloadingList(string url)
        {
            lock (this.queueLock)
            {
                this.downloadingList.Remove(url);
            }
        }

        public void AddStringToWillDownloadItem(string url)
        {
            lock (this.queueLock)
            {
                // A URL that is already waiting keeps its old ticket, so adding it again does not
                // move it to the back of the queue.
                if (!this.willDownloadItem.ContainsKey(url))
                {
                    this.willDownloadItem.Add(url, this.willDownloadTicket++);
                }
            }
        }

        public void RemoveWillDownloadItem(string url)
        {
            lock (this.queueLock)
            {
                this.willDownloadItem.Remove(url);
            }
        }

        public void RemoveDownloadPriorityList(string url)
        {
            lock (this.queueLock)
            {
                this.downloadPriorityList.Remove(url);
            }
        }

        public void AddWillPauseDownLoaderStringList(string url)
        {
            lock (this.queueLock)
            {
                this.willPauseDownLoaderStringList[url] = url;
            }
        }

        public void RemoveWillPauseDownLoaderStringList(string url)
        {
            lock (this.queueLock)
            {
                this.willPauseDownLoaderStringList.Remove(url);
            }
        }

        public void RemovePauseRemoveEndTurnOtherList(string url)
        {
            lock (this.queueLock)
            {
                this.pauseRemoveEndTurnOtherList.Remove(url);
            }
        }

        public bool HastTableHasDownLoadForUrlContainKey(string url)
        {
            return this.hastTableHasDownLoadForUrl.ContainsKey(url);
        }

        public void AddHastTableHasDownLoadForUrl(string url, string progress, string flag)
        {
            // Stores both values as one string; for example, progress 42 and flag 1 give "42;1".
            // An existing entry is overwritten.
            this.hastTableHasDownLoadForUrl[url] = progress + ";" + flag;
        }

        public void AddHastTableHasDownLoadForUrlTwoParam(string url, string progressAndFlag)
        {
            // The caller must supply the already joined "progress;flag" form.
            this.hastTableHasDownLoadForUrl[url] = progressAndFlag;
        }

        /// <summary>
        /// "进度;标志"；没有记录时为空串
        /// </summary>
        public string GetHastTableHasDownLoadForUrl(string url)
        {
            // Hashtable returns null for a missing key instead of throwing, and that null becomes
            // the empty string here.
            object value = this.hastTableHasDownLoadForUrl[url];
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// Once the entry is removed, GetHastTableHasDownLoadForUrl returns the empty string for
        /// this URL.
        /// </summary>
        public void RemoveHastTableHasDownLoadForUrl(string url)
        {
            this.hastTableHasDownLoadForUrl.Remove(url);
        }

        /// <summary>
        /// 课件加入"我的下载"的第 index 个列表（已在其中时不变）
        /// </summary>
        public void Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(int index, SmartDownModel smartDownModel)
        {
            // Locks on a string literal. Literals are interned, so every lock on this same literal
            // shares one monitor, and that monitor guards the tree lists.
            lock ((object)"hasDowningMyTreeNode")
            {
                MyTreeNode subNode = this.hasDowningMyTreeNode.SubNodeList[index];
                // Duplicates are detected by URL through SmartDownDic. SmartDownList and
                // SmartDownDic change together, here and in CommonActionDelete.
                if (!subNode.SmartDownDic.ContainsKey(smartDownModel.Course.Url))
                {
                    subNode.SmartDownDic.Add(smartDownModel.Course.Url, smartDownModel);
                    subNode.SmartDownList.Add(smartDownModel);
                }
            }
        }
        #endregion

        #region 下载项
        /// <summary>
        /// 下载加入后（启动时读入的和新建的）：记下它的行、进度状态和所在的"我的下载"列表
        /// </summary>
        public void AddDownload(Downloader d)
        {
            // Rubbish "2" marks a download that CommonActionDelete removed completely, so it gets
            // no row, no table entry and no tree node.
            if (d.Rubbish.Equals("2"))
            {
                return;
            }
            string url = d.ResourceLocation.URL;
            // The cast drops the fraction; for example, 99.7 becomes 99 and the download is still
            // filed as unfinished.
            int progress = (int)d.Progress;
            // The cells hold: 0 empty, 1 the file name, 2 the URL, 3 the progress, 4 and 5 empty.
            // CommonUpdateAddDown later rewrites cell 2 when the URL changes.
            Row row = new Row(new Cell[] { new Cell(""), new Cell(d.FileName), new Cell(url), new Cell(progress.ToString()), new Cell(""), new Cell("") });
            row.Tag = d.SourceId;
            if (progress >= 100)
            {
                lock (this.mapDownloadToItemFinished)
                {
                    this.mapDownloadToItemFinished[d] = row;
                    this.mapItemToDownloadFinished[row] = d;
                }
            }
            else
            {
                lock (this.mapDownloadToItem)
                {
                    this.mapDownloadToItem[d] = row;
                    this.mapItemToDownload[row] = d;
                }
            }
            // An existing entry is left alone, so a state recorded earlier for this URL, for
            // example by NewFileDownloadForm, is not overwritten by the loaded one. The flag is
            // "0" for a download in the rubbish bin and "1" for any other.
            if (!this.hastTableHasDownLoadForUrl.ContainsKey(url))
            {
                this.AddHastTableHasDownLoadForUrl(url, progress.ToString(), d.Rubbish.Equals("0") ? "0" : "1");
            }
            if (this.FindSmartDownModel(url) == null)
            {
                // Rubbish "0" goes to list 2 whatever its progress. Otherwise, 100 or more goes to
                // list 1 and less goes to list 0; for example, Rubbish "1" with progress 100 gives
                // index 1.
                int index = d.Rubbish.Equals("0") ? 2 : (progress >= 100 ? 1 : 0);
                this.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(index, this.DownloadToSmartDownModel(d));
            }
        }

        /// <summary>
        /// 下载完成：它的行移到已完成的表中
        /// </summary>
        public void UpdateMapDownItemToDownload(Downloader d)
        {
            // Does nothing when the download has no unfinished row, for example when it was loaded
            // already finished or has been removed.
            lock (this.mapDownloadToItem)
            {
                Row row;
                if (!this.mapDownloadToItem.TryGetValue(d, out row))
                {
                    return;
                }
                this.mapDownloadToItem.Remove(d);
                this.mapItemToDownload.Remove(row);
                // The same Row object moves to the finished pair, so its cells keep their text.
                lock (this.mapDownloadToItemFinished)
                {
                    this.mapDownloadToItemFinished[d] = row;
                    this.mapItemToDownloadFinished[row] = d;
                }
            }
        }

        public void RemoveMapDownItemToDownload(Downloader d)
        {
            // Clears the download from whichever pair holds it; a download found in neither pair
            // is ignored.
            Row row;
            lock (this.mapDownloadToItem)
            {
                if (this.mapDownloadToItem.TryGetValue(d, out row))
                {
                    this.mapDownloadToItem.Remove(d);
                    this.mapItemToDownload.Remove(row);
                }
            }
            lock (this.mapDownloadToItemFinished)
            {
                if (this.mapDownloadToItemFinished.TryGetValue(d, out row))
                {
                    this.mapDownloadToItemFinished.Remove(d);
                    this.mapItemToDownloadFinished.Remove(row);
                }
            }
        }

        /// <summary>
        /// 下载对应的课件："我的下载"中有时用它，否则由下载的信息得出
        /// </summary>
        public SmartDownModel DownloadToSmartDownModel(Downloader d)
        {
            // An entry already in the tree wins, so a course that is already listed keeps its full
            // data and the same object is returned.
            SmartDownModel smartDownModel = this.FindSmartDownModel(d.ResourceLocation.URL);
            if (smartDownModel != null)
            {
                return smartDownModel;
            }
            // Otherwise builds a new course from the fields stored on the Downloader. The result
            // is not added to the tree here.
            smartDownModel = new SmartDownModel();
            smartDownModel.Course = new Course();
            smartDownModel.Node1 = d.NodeMachine;
            smartDownModel.Node2 = d.NodeFunction;
            smartDownModel.MachinePath = d.MachinePath;
            smartDownModel.Course.Id = d.SourceId;
            smartDownModel.Course.SourceIds = d.SourceIds;
            smartDownModel.Course.Url = d.ResourceLocation.URL;
            smartDownModel.Course.FileName = d.FileName;
            smartDownModel.Course.FileSize = d.SmartFileSize;
            smartDownModel.Course.AddTime = d.FileNetUpdateTime;
            smartDownModel.Course.Subject = d.Subject;
            smartDownModel.Course.Grade = d.Grade;
            smartDownModel.Course.ExtName = d.Extendname;
            smartDownModel.Course.School = d.School;
            smartDownModel.Course.TeacherName = d.Teacher;
            smartDownModel.Course.ISBN = d.ISBN;
            smartDownModel.Course.Edition.ContentText = d.Edtion;
            smartDownModel.Course.Pic = d.PicPath;
            smartDownModel.Course.Content.ContentText = d.FileInformation;
            smartDownModel.Course.MachineIds = d.MachineIds;
            smartDownModel.Course.MD5Value = d.Attribute4;
            return smartDownModel;
        }

        private SmartDownModel FindSmartDownModel(string url)
        {
            // Searches the three lists in index order and returns the first match, so a URL in two
            // lists is found in the one with the lower index.
            lock ((object)"hasDowningMyTreeNode")
            {
                foreach (MyTreeNode subNode in this.hasDowningMyTreeNode.SubNodeList)
                {
                    SmartDownModel smartDownModel;
                    if (subNode.SmartDownDic.TryGetValue(url, out smartDownModel))
                    {
                        return smartDownModel;
                    }
                }
            }
            return null;
        }

        private Downloader FindDownloader(string url)
        {
            // Scans while holding the lock that LockDownloadList returns; using releases it even
            // on the early return. The match is the first download whose URL equals the given one
            // exactly, case-sensitive.
            using (DownloadManager.Instance.LockDownloadList(false))
            {
                foreach (Downloader d in DownloadManager.Instance.Downloads)
                {
                    if (d.ResourceLocation.URL.Equals(url))
                    {
                        return d;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 有空位时开始下载，否则排队等待
        /// </summary>
        private void StartOrWait(Downloader d)
        {
            string url = d.ResourceLocation.URL;
            bool startNow = false;
            lock (this.queueLock)
            {
                // The pause mark is cleared first, even when the URL then turns out to be running
                // or waiting already.
                this.willPauseDownLoaderStringList.Remove(url);
                // A URL that is already running or waiting stays where it is, so repeated calls
                // neither start it twice nor change its place.
                if (this.downloadingList.ContainsKey(url) || this.willDownloadItem.ContainsKey(url))
                {
                    return;
                }
                if (!this.IsThisFileStartNow())
                {
                    // The place is taken under the lock before Start is called, so two threads
                    // cannot both see one free place and go past the limit.
                    this.downloadingList[url] = url;
                    startNow = true;
                }
                else
                {
                    this.willDownloadItem.Add(url, this.willDownloadTicket++);
                }
            }
            if (startNow)
            {
                // Start runs outside the lock, so other threads are not held up on queueLock while
                // it runs.
                d.Start();
            }
        }

        /// <summary>
        /// 暂停、删除或完成后离开队列，空出的位置给等待中的下载（优先下载的在前，其余按排队先后）
        /// </summary>
        public void PauseRemoveEndTurnOther(string url, PauseRemoveEndOperator operatorType)
        {
            // The Downloader is looked up first; if it is gone, the queue entries are still
            // cleared.
            Downloader d = this.FindDownloader(url);
            lock (this.queueLock)
            {
                this.downloadingList.Remove(url);
                this.willDownloadItem.Remove(url);
                this.downloadPriorityList.Remove(url);
                // Pause and stop leave a pause mark, so the startup fill does not restart the URL;
                // remove and end leave no mark.
                if (operatorType == PauseRemoveEndOperator.PAUSEOPERATOR || operatorType == PauseRemoveEndOperator.STOP)
                {
                    this.willPauseDownLoaderStringList[url] = url;
                }
            }
            // Only a download that is still working gets paused. END is used after a download
            // completes, so it skips the pause and instead notifies listeners with the course.
            if (d != null && operatorType != PauseRemoveEndOperator.END && d.IsWorking())
            {
                d.Pause();
            }
            if (d != null && operatorType == PauseRemoveEndOperator.END)
            {
                EventHandler<UpDownInfoEventArgs> handler = this.UpDownInfo;
                if (handler != null)
                {
                    handler(this, new UpDownInfoEventArgs(this.DownloadToSmartDownModel(d)));
                }
            }
            // Always ends by refilling. For example, with a limit of 3, pausing one of three
            // running downloads starts the URL that has waited longest, or a priority one.
            this.CommonAutoStartDown();
        }

        /// <summary>
        /// 有空位时开始等待中的下载
        /// </summary>
        public void CommonAutoStartDown()
        {
            // Takes one URL per pass and stops when the limit is reached or nothing is waiting.
            while (true)
            {
                string next = null;
                lock (this.queueLock)
                {
                    if (this.IsThisFileStartNow() || this.willDownloadItem.Count == 0)
                    {
                        return;
                    }
                    // Priority entries that are no longer waiting are passed over rather than
                    // removed here; the first one still waiting wins.
                    next = this.downloadPriorityList.Find(url => this.willDownloadItem.ContainsKey(url));
                    if (next == null)
                    {
                        // Otherwise a linear scan picks the smallest ticket, which is the URL that
                        // has waited longest. For example, tickets a:7, b:4 and c:9 pick b.
                        foreach (KeyValuePair<string, long> item in this.willDownloadItem)
                        {
                            if (next == null || item.Value < this.willDownloadItem[next])
                            {
                                next = item.Key;
                            }
                        }
                    }
                    this.willDownloadItem.Remove(next);
                    this.downloadPriorityList.Remove(next);
                    // The place is reserved before the lock is released, so a refill running at
                    // the same time counts it and cannot go past the limit.
                    this.downloadingList[next] = next;
                }
                // The lookup happens after queueLock is released, because FindDownloader takes
                // DownloadManager's own lock.
                Downloader d = this.FindDownloader(next);
                // A waiting URL with no Downloader any more gives its place back, and the loop
                // moves on to the next one.
                if (d == null)
                {
                    this.RemoveDownloadingList(next);
                }
                else
                {
                    d.Start();
                }
            }
        }

        /// <summary>
        /// 启动时：列表中未完成、也没有暂停的下载排队开始
        /// </summary>
        public void CommonAutoStartDown(List<SmartDownModel> smartDownModelList)
        {
            // ToArray takes a copy, so the loop is unaffected if the caller's list changes while
            // downloads start.
            foreach (SmartDownModel smartDownModel in smartDownModelList.ToArray())
            {
                Downloader d = this.FindDownloader(smartDownModel.Course.Url);
                // Finished downloads and URLs marked paused are skipped. The rest go through
                // StartOrWait, so any beyond the limit queue in list order.
                if (d != null && d.Progress < 100 && !this.willPauseDownLoaderStringList.ContainsKey(d.ResourceLocation.URL))
                {
                    this.StartOrWait(d);
                }
            }
        }

        /// <summary>
        /// 已读入下载列表后：按保存的同时下载个数，加入上次记下的新文件，并按"启动后自动开始未完成任务"开始下载
        /// </summary>
        private void Instance_DownloadLoadDataFinishedChanged(object sender, EventArgs e)
        {
            // The saved limit is set before the new-file and auto-start requests that follow.
            this.SetMaxDownloadQuenen();
            DownloadManager.Instance.OnNewFileDownloadThread();
            // Auto start is skipped only when the stored option reads false, in any letter case;
            // any other text, including empty, leaves it on.
            if (!new OptionRecordOpra().GetOptionRecord().AutoDownload.ToLower().Equals("false"))
            {
                DownloadManager.Instance.OnAutoStartThreadNotWait();
            }
        }

        /// <summary>
        /// 把新文件记录（downloads_tmp）中的课件加入下载列表，记录随后删除
        /// </summary>
        public void NewFileDownloadForm()
        {
            List<NewFileDownloadClass> newFiles = new OperatorNewFileDownload().GetNewFileDownloadClassList();
            // A null or empty record means there is nothing to add, and the record store is left
            // untouched.
            if (newFiles == null || newFiles.Count == 0)
            {
                return;
            }
            List<string> urls = new List<string>();
            foreach (NewFileDownloadClass newFile in newFiles)
            {
                // A URL that already has a Downloader is not added again, but its URL is still
                // collected so that its record is removed.
                if (this.FindDownloader(newFile.NewDownLoadUrl) == null)
                {
                    this.AddHastTableHasDownLoadForUrl(newFile.NewDownLoadUrl, "0", newFile.Rubbish.Equals("0") ? "0" : "1");
                    // Rubbish "0" files the course in the rubbish-bin list, index 2; anything else
                    // goes to the downloading list, index 0. The progress entry starts at 0.
                    this.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(newFile.Rubbish.Equals("0") ? 2 : 0, newFile.NewDownLoadSmartDownModel);
                    Downloader d = this.NewDownload(newFile.NewDownLoadSmartDownModel, newFile.Rubbish);
                    // Only records with Modal set are started or queued now; the others are added
                    // and left idle.
                    if (newFile.Modal)
                    {
                        this.StartOrWait(d);
                    }
                }
                urls.Add(newFile.NewDownLoadUrl);
            }
            // Removes exactly the URLs processed above, so each record is used once.
            new OperatorNewFileDownload().RemoveNewFileDownloadClass(urls);
        }

        private Downloader NewDownload(SmartDownModel smartDownModel, string rubbish)
        {
            ResourceLocation rl = new ResourceLocation();
            rl.URL = smartDownModel.Course.Url;
            rl.Login = "";
            rl.Password = "";
            rl.ProtocolProviderType = HttpProtocolProvider;
            string localFile = new UpdateLocalFile().GetNewLocalFile(smartDownModel);
            // The URL is also stored in encrypted form as attribute1 on the new download.
            string attribute1 = new URLDESOperClass().EncryptString(rl.URL);
            // Rubbish is passed through unchanged, so a record added straight to the rubbish bin
            // gets a download marked "0".
            return DownloadManager.Instance.Add(rl, null, localFile, smartDownModel.Course.Id, rubbish, smartDownModel.Course.Subject, smartDownModel.Course.FileName, smartDownModel.Course.Grade, "0", null, null, SegmentCount, false, DateTime.Now, "0", smartDownModel, smartDownModel.Course.MachineIds, "1", attribute1, "", "", smartDownModel.Course.MD5Value, smartDownModel.Course.Id, false);
        }
        #endregion

        #region 下载操作
        /// <summary>
        /// 为还没有下载的课件建立下载并开始（没有空位时排队）
        /// </summary>
        public void DownLoadCourse(List<SmartDownModel> smartDownModelList)
        {
            foreach (SmartDownModel smartDownModel in smartDownModelList.ToArray())
            {
                string url = smartDownModel.Course.Url;
                // Courses that already have a Downloader are skipped; CommonActionDown is the path
                // that handles those.
                if (this.FindDownloader(url) != null)
                {
                    continue;
                }
                // Space is checked course by course. The first course that does not fit reports an
                // error and ends the loop, so the courses before it are already added and those
                // after it are not.
                if (!new DiskOperator().IsSpaceFree(ByteFormatter.ToLong(smartDownModel.Course.FileSize)))
                {
                    DownloadManager.Instance.OnMessageBoxSynError("DownloadModel", "DiskNotEnoughConntion");
                    return;
                }
                this.RemovePauseRemoveEndTurnOtherList(url);
                this.AddHastTableHasDownLoadForUrl(url, "0", "1");
                this.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(0, smartDownModel);
                // NewDownload creates the Downloader with Rubbish "1", and then StartOrWait
                // decides between starting and waiting.
                this.StartOrWait(this.NewDownload(smartDownModel, "1"));
            }
        }

        /// <summary>
        /// 下载：已有的下载从垃圾箱回到列表并继续，没有的新建
        /// </summary>
        public void CommonActionDown(List<SmartDownModel> smartDownModelList)
        {
            // Courses without a Downloader are collected and passed to DownLoadCourse after the
            // loop, where the disk-space check and creation happen.
            List<SmartDownModel> newCourses = new List<SmartDownModel>();
            foreach (SmartDownModel smartDownModel in smartDownModelList.ToArray())
            {
                string url = smartDownModel.Course.Url;
                Downloader d = this.FindDownloader(url);
                if (d == null)
                {
                    newCourses.Add(smartDownModel);
                    continue;
                }
                this.RemovePauseRemoveEndTurnOtherList(url);
                // Rubbish is set back to "1" before the notification with StartSelections is
                // raised.
                if (d.Rubbish.Equals("0"))
                {
                    d.Rubbish = "1";
                    DownloadManager.Instance.OnRemoveFromHasDowningMyTreeNode(d, "StartSelections");
                }
                this.AddHastTableHasDownLoadForUrl(url, ((int)d.Progress).ToString(), "1");
                // A finished download only has its entry refreshed; an unfinished one is started
                // or queued.
                if (d.Progress < 100)
                {
                    this.StartOrWait(d);
                }
            }
            this.DownLoadCourse(newCourses);
        }

        public void CommonActionPause(List<SmartDownModel> smartDownModelList)
        {
            foreach (SmartDownModel smartDownModel in smartDownModelList.ToArray())
            {
                string url = smartDownModel.Course.Url;
                // Only URLs that are running or waiting are paused; any other URL is left
                // unchanged and gets no pause mark.
                if (this.downloadingList.ContainsKey(url) || this.willDownloadItem.ContainsKey(url))
                {
                    this.PauseRemoveEndTurnOther(url, PauseRemoveEndOperator.PAUSEOPERATOR);
                }
            }
        }

        /// <summary>
        /// 双击暂停：这些下载已在暂停列表中，停下它们并开始等待中的
        /// </summary>
        public void PauseWillPauseDownLoaderList(List<Downloader> downloaderList)
        {
            foreach (Downloader d in downloaderList)
            {
                // The queue lists are not changed here, so only places the caller has already
                // cleared get refilled.
                d.Pause();
            }
            this.CommonAutoStartDown();
        }

        /// <summary>
        /// 把要先下载的课件排到等待队列的最前面
        /// </summary>
        public void CommonActionDownloadPriority(List<SmartDownModel> smartDownModelList)
        {
            foreach (SmartDownModel smartDownModel in smartDownModelList)
            {
                Downloader d = this.FindDownloader(smartDownModel.Course.Url);
                // Missing, finished and running downloads are skipped; only waiting or idle ones
                // are moved ahead.
                if (d == null || d.Progress >= 100 || this.downloadingList.ContainsKey(d.ResourceLocation.URL))
                {
                    continue;
                }
                lock (this.queueLock)
                {
                    // Removing and then inserting at 0 puts the most recently chosen course first;
                    // for example, choosing a and then b gives the order b, a.
                    this.downloadPriorityList.Remove(d.ResourceLocation.URL);
                    this.downloadPriorityList.Insert(0, d.ResourceLocation.URL);
                }
                // Starts the course at once when there is a place, or queues it. A course that is
                // already waiting keeps its ticket, and the priority list puts it ahead instead.
                this.StartOrWait(d);
            }
            this.CommonAutoStartDown();
        }

        /// <summary>
        /// 段读取出错、本地文件分配失败或读不到服务器上的文件：停下，放进暂停列表
        /// </summary>
        public void CommonSegmentErrorPause(Downloader d)
        {
            // STOP pauses the download, leaves a pause mark and gives its place to the next
            // waiting URL.
            this.PauseRemoveEndTurnOther(d.ResourceLocation.URL, PauseRemoveEndOperator.STOP);
        }

        public void CommonAllocFileSizeFailed(Downloader d)
        {
            // A failed allocation of the local file is handled exactly like a segment error.
            this.PauseRemoveEndTurnOther(d.ResourceLocation.URL, PauseRemoveEndOperator.STOP);
        }

        public void ConnecitonStateChanged(Downloader d)
        {
            // Every connection-state change reported here also stops the download and marks it
            // paused.
            this.PauseRemoveEndTurnOther(d.ResourceLocation.URL, PauseRemoveEndOperator.STOP);
        }

        /// <summary>
        /// 下载已重置（地址或本地文件换了）：按新的URL记下，重新排队下载
        /// </summary>
        public void CommonUpdateAddDown(Downloader d, string url)
        {
            Row row;
            // A reset download that had already finished moves its row back to the unfinished
            // pair.
            lock (this.mapDownloadToItemFinished)
            {
                if (this.mapDownloadToItemFinished.TryGetValue(d, out row))
                {
                    this.mapDownloadToItemFinished.Remove(d);
                    this.mapItemToDownloadFinished.Remove(row);
                }
            }
            lock (this.mapDownloadToItem)
            {
                // row is null here when the download had no finished row, because TryGetValue sets
                // the out value to null on a miss.
                if (row != null)
                {
                    this.mapDownloadToItem[d] = row;
                    this.mapItemToDownload[row] = d;
                }
                // Whichever pair held it before, the unfinished row now shows the new URL in cell
                // 2.
                if (this.mapDownloadToItem.TryGetValue(d, out row))
                {
                    row.Cells[2].Text = url;
                }
            }
            // A new URL gets a fresh entry at progress 0 in the list; an entry that already exists
            // is kept.
            if (!this.hastTableHasDownLoadForUrl.ContainsKey(url))
            {
                this.AddHastTableHasDownLoadForUrl(url, "0", "1");
            }
            this.RemovePauseRemoveEndTurnOtherList(url);
            this.StartOrWait(d);
        }

        /// <summary>
        /// 还原：垃圾箱中的下载回到列表；未完成的停在暂停列表中
        /// </summary>
        public void CommonActionResume(List<SmartDownModel> smartDownModelList)
        {
            foreach (SmartDownModel smartDownModel in smartDownModelList.ToArray())
            {
                string url = smartDownModel.Course.Url;
                Downloader d = this.FindDownloader(url);
                if (d == null)
                {
                    continue;
                }
                d.Rubbish = "1";
                this.RemovePauseRemoveEndTurnOtherList(url);
                this.AddHastTableHasDownLoadForUrl(url, ((int)d.Progress).ToString(), "1");
                DownloadManager.Instance.OnRemoveFromHasDowningMyTreeNode(d, "ResumeSelectionData");
                // Restored downloads are not started. Finished ones are recorded in
                // resumeDownloadlList, and unfinished ones get a pause mark so that the startup
                // fill leaves them alone.
                if (d.Progress >= 100)
                {
                    this.resumeDownloadlList[url] = url;
                }
                else
                {
                    this.AddWillPauseDownLoaderStringList(url);
                }
            }
        }

        /// <summary>
        /// 删除：在垃圾箱中删除或彻底删除时去掉下载，否则移到垃圾箱；removeWithFile 时连同本地文件
        /// </summary>
        /// <param name="isShow">彻底删除（已确认）</param>
        /// <param name="showRemember">删除已确认</param>
        /// <param name="removeWithFile">同时删除本地文件</param>
        /// <param name="inRubbish">在垃圾箱列表中删除</param>
        /// <returns>是否删除了文件</returns>
        public bool CommonActionDelete(List<SmartDownModel> smartDownModelList, MyTreeNode downingMyTreeNode, bool isShow, bool showRemember, bool isRemoveFinished, bool removeWithFile, bool inRubbish)
        {
            // The download is removed completely when the delete is confirmed (isShow) or made
            // inside the rubbish bin; otherwise it only moves to the rubbish bin. For example,
            // inRubbish false with isShow false moves it, and either one true removes it.
            bool removeDownload = isShow || inRubbish;
            Dictionary<string, string> deleteFiles = new Dictionary<string, string>();
            foreach (SmartDownModel smartDownModel in smartDownModelList.ToArray())
            {
                string url = smartDownModel.Course.Url;
                Downloader d = this.FindDownloader(url);
                if (d == null)
                {
                    continue;
                }
                // Takes the URL out of every queue list and pauses it if it is working.
                // REMOVEOPERATOR leaves no pause mark, and the next line clears any older mark.
                this.PauseRemoveEndTurnOther(url, PauseRemoveEndOperator.REMOVEOPERATOR);
                this.RemoveWillPauseDownLoaderStringList(url);
                Thread mainThread = d.GetMainThread();
                if (mainThread != null)
                {
                    // Waits up to five seconds for the download's thread to end before touching
                    // its file. If the thread is still running after that, the delete goes on
                    // anyway.
                    mainThread.Join(5000);
                }
                if (removeWithFile)
                {
                    // deleteFiles maps course Id to local path; if the same Id repeats, the last
                    // path is kept.
                    deleteFiles[d.SourceId] = d.LocalFile;
                    DownloadManager.Instance.OnRemoveLocalDownFile(d);
                    this.removeLocalList[url] = url;
                }
                else
                {
                    this.removeNotLocalList[url] = url;
                }
                if (removeDownload)
                {
                    // Rubbish "2" makes AddDownload ignore this download if it is seen again.
                    d.Rubbish = "2";
                    this.RemovePauseRemoveEndTurnOtherList(url);
                    this.RemoveMapDownItemToDownload(d);
                    this.RemoveHastTableHasDownLoadForUrl(url);
                    lock ((object)"hasDowningMyTreeNode")
                    {
                        // Removes the course by URL from every list of the given tree node,
                        // clearing both the list and the dictionary.
                        foreach (MyTreeNode subNode in downingMyTreeNode.SubNodeList)
                        {
                            subNode.SmartDownList.RemoveAll(model => model.Course.Url.Equals(url));
                            subNode.SmartDownDic.Remove(url);
                        }
                    }
                    // The removeWithFile flag is passed on to DownloadManager, and the saved list
                    // entry is removed by the download's local path.
                    DownloadManager.Instance.RemoveDownloadFromRubbish(d, removeWithFile);
                    new PersistedListSaveClass().RemoveDownloadItem(d.LocalFile);
                }
                else
                {
                    if (removeWithFile)
                    {
                        // When a download that stays in the rubbish bin loses its file, every
                        // segment goes back to its initial start and the download is marked
                        // unfinished. A later restart then downloads from the beginning.
                        foreach (Segment segment in d.Segments)
                        {
                            segment.StartPosition = segment.InitialStartPosition;
                        }
                        d.IsFinished = "0";
                    }
                    // 已完成的下载关闭时不再保存，移到垃圾箱后要重新保存
                    d.FinishedBefore = false;
                    // The URL is added to pauseRemoveEndTurnOtherList at most once.
                    // DownLoadCourse, CommonActionDown, CommonActionResume and CommonUpdateAddDown
                    // take it out again.
                    lock (this.queueLock)
                    {
                        if (!this.pauseRemoveEndTurnOtherList.Contains(url))
                        {
                            this.pauseRemoveEndTurnOtherList.Add(url);
                        }
                    }
                    // The progress entry stays with flag "0", so the URL is still known but
                    // counted as in the rubbish bin.
                    this.AddHastTableHasDownLoadForUrl(url, ((int)d.Progress).ToString(), "0");
                    DownloadManager.Instance.OnRemoveFromHasDowningMyTreeNode(d, "RemoveWithFileSelections");
                    // Rubbish is set to "0" only after the notification with
                    // RemoveWithFileSelections; CommonActionResume instead sets its value before
                    // notifying.
                    d.Rubbish = "0";
                }
                // Becomes true once any course with a Downloader has been processed; otherwise the
                // value passed in is returned.
                isRemoveFinished = true;
            }
            // Listeners are told once, with all the deleted files together, and only when some
            // file was actually deleted.
            if (deleteFiles.Count > 0)
            {
                this.OnDeleteEventChanged(deleteFiles);
            }
            return isRemoveFinished;
        }

        /// <summary>
        /// 本地文件已删除（课件Id → 文件）：通知去掉这些文件的同步记录
        /// </summary>
        public void OnDeleteEventChanged(Dictionary<string, string> deleteFiles)
        {
            EventHandler<DownloaderUserControlEventArgs> handler = this.DelSynFileInfo;
            if (handler != null)
            {
                handler(this, new DownloaderUserControlEventArgs(deleteFiles));
            }
        }

        public void CommonActionPlay(List<SmartDownModel> smartDownModelList)
        {
            foreach (SmartDownModel smartDownModel in smartDownModelList)
            {
                Downloader d = this.FindDownloader(smartDownModel.Course.Url);
                // Only finished downloads are queued for playing; nothing opens until playList is
                // called.
                if (d != null && d.Progress >= 100)
                {
                    this.AddPlayList(d);
                }
            }
        }

        public void AddPlayList(Downloader d)
        {
            // Locks the list itself, as playList does, so adding and opening can happen on
            // different threads.
            lock (this.playDownloaders)
            {
                this.playDownloaders.Add(d);
            }
        }

        /// <summary>
        /// 用系统关联的程序打开待播放的文件
        /// </summary>
        public void playList()
        {
            lock (this.playDownloaders)
            {
                foreach (Downloader d in this.playDownloaders)
                {
                    // Files that no longer exist are skipped without notice. The list is emptied
                    // either way, so each file opens at most once per request.
                    if (File.Exists(d.LocalFile))
                    {
                        Process.Start(d.LocalFile);
                    }
                }
                this.playDownloaders.Clear();
            }
        }

        /// <summary>
        /// 打开第一个课件的文件所在的文件夹
        /// </summary>
        public void CommonActionOpenDirectory(List<SmartDownModel> smartDownModelList)
        {
            // Only the first course is used. The list must not be empty, or indexing it throws
            // ArgumentOutOfRangeException.
            Downloader d = this.FindDownloader(smartDownModelList[0].Course.Url);
            if (d != null && Directory.Exists(Path.GetDirectoryName(d.LocalFile)))
            {
                Process.Start(Path.GetDirectoryName(d.LocalFile));
            }
        }

        /// <summary>
        /// 给下载助手让路：暂停这些正在下载或等待中的下载，返回暂停了的（稍后再开始）
        /// </summary>
        public List<SmartDownModel> CommonAutoPauseDownloadingForPriority(Dictionary<string, SmartDownModel> lowPrioritySmartDownModelDictionary)
        {
            List<SmartDownModel> pausedList = new List<SmartDownModel>();
            foreach (KeyValuePair<string, SmartDownModel> item in lowPrioritySmartDownModelDictionary)
            {
                // Only running or waiting downloads are paused and returned, so the caller can
                // later start exactly those again.
                if (this.downloadingList.ContainsKey(item.Key) || this.willDownloadItem.ContainsKey(item.Key))
                {
                    this.PauseRemoveEndTurnOther(item.Key, PauseRemoveEndOperator.PAUSEOPERATOR);
                    pausedList.Add(item.Value);
                }
            }
            return pausedList;
        }
        #endregion
    }
}
