/*
 * Saves DownloadManager's tasks to downloads.EDBC through OleDB and restores them. Construction
 * starts a thread that recovers missing database files, imports a leftover downloads.xml, reads
 * DownloadItem rows joined to their SegmentItem rows and re-adds the tasks. Saves flatten each
 * Downloader into a DownloadItem, delete the rows of every id in its SourceIds in batches, then
 * insert fresh rows. A scan path matches scanned files against per-machine library tables, stores
 * the matches as finished tasks and reports progress paced by a NowPosition thread. Fields such as
 * delToRub, souid, second and countPosition, and the static isLoadAdd, carry state from one step
 * to the next.
 */
namespace MyDownloader.Extension.PersistedList
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;

    using MyDownloader.Core;
    using MyDownloader.Core.Extensions;
    using System.IO;
    using System.Data.OleDb;
    using System.Data;

    using System.Text;

    using common;
    using MyDownloader.App.UI;
    using GARRANIXDepressLibrary;

    /// <summary>
    /// Registered as an extension with a fixed name and no UI part. Only the parameterless
    /// constructor sets up the hourly backup timer, and Dispose leaves that timer running.
    /// </summary>
    public class PersistedListExtension : IExtension, IDisposable
    {
        /// <summary>
        /// Comma-joined machine names. Callers test membership with string.Contains on the whole
        /// string, so any fragment of it, such as a shorter name inside a longer one, also counts
        /// as a match.
        /// </summary>
        private const string VideoMachineStr = "BOOK2,BOOK3,视频学习机H1,视频学习机H2,视频学习机H3";

        /// <summary>
        /// Created and started only by the parameterless constructor. As a Windows Forms timer it
        /// delivers Tick through the creating thread's message loop, so BackupAccessDB runs on that
        /// thread.
        /// </summary>
        private System.Windows.Forms.Timer bakEDBCTimer;

        /// <summary>
        /// Static flag shared by every instance. It is cleared before a merge, set by the two
        /// LoadPersistedObjects methods when they attempt an add or receive an empty list, and read
        /// afterwards to decide whether to start a thread that announces the finished load.
        /// </summary>
        private static bool isLoadAdd = false;
        /// <summary>
        /// Static lock object, so SaveObjectsForCloseSoftForEDBC calls from any instance run one at
        /// a time.
        /// </summary>
        private static object saveDownloader = new object();

        /// <summary>
        /// SourceId of the task LoadSavedListThreadForEDBC is currently assembling; continuation
        /// rows are compared with it to tell whether they still belong to that task.
        /// </summary>
        private string souid = "";
        /// <summary>
        /// Set by LoadSavedListThreadForEDBC to force the task being assembled to close: on the
        /// last row of the result, or when a row of another task arrives before the expected number
        /// of segment rows was read.
        /// </summary>
        private bool second = false;
        /// <summary>
        /// While true, saves delete only DownloadItem rows and insert item rows without segment
        /// statements, so existing SegmentItem rows survive.
        /// AddUpdateDownloadItemForEDBCListForResumeRemoveToRub sets it around its one save.
        /// </summary>
        private bool delToRub = false;

        /// <summary>
        /// Stop flag polled by NowPosition. It is set false before a pacer thread starts and true
        /// to end the pacer's loop.
        /// </summary>
        private bool countPosition = false;
        /// <summary>
        /// Pacer thread running NowPosition. The scan replaces it for its second phase and tries to
        /// abort it when each phase ends.
        /// </summary>
        private Thread tThread;
        /// <summary>
        /// True once any machine id of the scanned file being handled has found the file's path. It
        /// is reset after each file is sent to either the found list or the not-found list.
        /// </summary>
        private bool isFoundInDb;
        /// <summary>
        /// Per machine id: whether that machine's table held the file's path. When it stays false,
        /// the id is removed from the file's MachineIds.
        /// </summary>
        private bool find;

        /// <summary>
        /// Course lookup keyed by FILEID and read by DataRowToSmartDown. Nothing in this class
        /// assigns it, so it must be set before a scan. A missing key makes that file produce no
        /// task; a null dictionary makes every lookup throw, and the scan's per-item catch then
        /// drops every match.
        /// </summary>
        public Dictionary<string, Course> allGARRANIXFileDic;

        /// <summary>
        /// Helper behind EncryptString and DecryptString. URLs are written to the database and the
        /// XML in encrypted form and are decrypted when read back.
        /// </summary>
        private URLDESOperClass uRLDESOperClass = new URLDESOperClass();

        List<string> xmlLoadSourceIdList = new List<string>();

        /// <summary>
        /// NetFileName of each scanned file that no machine table matched. It is cleared at the
        /// start of every scan and its count feeds the final message.
        /// </summary>
        private List<string> notFoundFileList = new List<string>();

        /// <summary>
        /// Raised with the live Downloaders whose URLs match tasks about to be re-added, before the
        /// add, so a subscriber can drop the old entries.
        /// </summary>
        public event EventHandler<PersistedPipeEventArgs> PipeDownloaderRemoved;
        /// <summary>
        /// Scan progress reports: 1 at the start, up to 30 while library tables are read, about 30
        /// to 50 while files are matched, 50 to 70 while tasks are built, 70 to 99 while saving,
        /// 101 to end the bar, and 102 with a result message.
        /// </summary>
        public event EventHandler<PersistedScanSendProgress> PipeScanSendProgressInfo;


        /// <summary>
        /// Starts the background load first, so the constructor returns before the list is read,
        /// then starts the backup timer.
        /// </summary>
        public PersistedListExtension()
        {
            LoadSavedList();
            bakEDBCTimer = new System.Windows.Forms.Timer();
            bakEDBCTimer.Tick += new EventHandler(bakEDBCTimer_Tick);
            // 60 * 60 * 1000 = 3,600,000 ms, so the first backup comes one full hour after
            // construction and then once an hour.
            bakEDBCTimer.Interval = 60 * 60 * 1000;
            bakEDBCTimer.Start();
        }

        /// <summary>
        /// Loads the saved list like the parameterless constructor but creates no backup timer; the
        /// string argument is never read.
        /// </summary>
        public PersistedListExtension(string xx)
        {
            LoadSavedList();
        }

        /// <summary>
        /// Neither loads the list nor starts the timer, and the argument is never read. The
        /// instance serves only the calls made on it afterwards.
        /// </summary>
        public PersistedListExtension(int count)
        {
        }



        #region IExtension 成员

        public string Name
        {
            get { return "Persisted Download List"; }
        }

        public IUIExtension UIExtension
        {
            get { return null; }
        }

        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Saves every live task not marked Rubbish "2", one per URL, replacing that task's rows in
        /// the database.
        /// </summary>
        public void PersistListSaves()
        {
            PersistListForCloseSoft("");
        }

        /// <summary>
        /// Like PersistListSaves, except that tasks with FinishedBefore set are also left out of
        /// the save.
        /// </summary>
        public void PersistListSavesForCloseSoft()
        {
            PersistListForCloseSoft_SoftClose("");
        }

        /// <summary>
        /// Hourly backup; it runs on the thread whose message loop delivers the timer's Tick.
        /// </summary>
        private void bakEDBCTimer_Tick(object sender, EventArgs e)
        {
            BackupAccessDB();
        }

        /// <summary>
        /// Copies five database files from the environment directory to the backup directory. A
        /// file is copied only when its probe query returns at least one row, so an empty or
        /// unreadable database never overwrites its last backup. Each file is handled in its own
        /// try, so one failure does not stop the others, and every error is swallowed.
        /// </summary>
        public void BackupAccessDB()
        {
            // tableList[i] is probed with sqlList[i]. The two arrays are paired by index and must
            // keep the same order and length.
            string[] tableList = new string[] 
            {  "depression.EDBC", "downloads_tmp.EDBC", "downloads.EDBC", "Evaluation.EDBC", "xue999.EDBC"};
            string[] sqlList = new string[] 
            { 
                "select top 1 sourceid from fileItem", 
                "select top 1 fileId from SmartdownModel",
                "select top 1 sourceid from DownloadItem",
                "select top 1 fileId from EvaluationInfo",
                "select top 1 Id from TB_Resources",
            };

            string baKDirectory = OleDBProviderHelper.getBakDirectory();
            // Without a backup directory nothing is created or copied.
            if (baKDirectory == "") return;
            try
            {
                if (!Directory.Exists(baKDirectory))
                {
                    Directory.CreateDirectory(baKDirectory);
                }

                for (int i = 0; i < tableList.Length; i++)
                {
                    try
                    {
                        string fileName = tableList[i];

                        // Plain concatenation, so both directory strings must already end with a
                        // path separator.
                        string desFile = baKDirectory + fileName;
                        string srcFile = EnvironmentDirectory.GetEnvironmentDirectory() + fileName;

                        string sql = sqlList[i];

                        // Each database gets its own helper; the reader and its connection are
                        // released through oleDbData.closeCon in the finally block.
                        OleDBProviderHelper provider = new OleDBProviderHelper(srcFile);
                        OleDbData oleDbData = provider.ExecuteQueryReturnReader(sql);
                        System.Data.Common.DbDataReader reader = oleDbData.OleDbDataReader;
                        bool isFind = false;

                        try
                        {
                            // Only the existence of a first row matters, so the loop reads at most
                            // one row.
                            while (reader.Read())
                            {
                                isFind = true;
                                break;
                            }
                        }
                        finally
                        {
                            // The connection is closed before the copy, so this reader no longer
                            // holds the file open while it is copied.
                            if (oleDbData != null)
                            {
                                oleDbData.closeCon();
                            }

                            if (isFind)
                            {
                                // The true argument overwrites the previous backup of the same
                                // name.
                                File.Copy(srcFile, desFile, true);
                            }
                        }
                    }
                    catch (Exception)
                    { }
                }

            }
            catch (Exception)
            { }
        }


        #region 加解密

        /// <summary>
        /// Used for every URL written to the database or XML, and for building URL values that are
        /// compared with stored ones.
        /// </summary>
        public string EncryptString(string willEncryptString)
        {
            return uRLDESOperClass.EncryptString(willEncryptString);
        }

        private string DecryptString(string willEncryptString)
        {
            return uRLDESOperClass.DecryptString(willEncryptString);
        }
        #endregion


        /// <summary>
        /// Saves the live list for shutdown. Under DownloadManager's list lock it keeps tasks not
        /// marked Rubbish "2" and not FinishedBefore, reduces them to one task per URL and converts
        /// each one. It then writes them with SaveObjectsForCloseSoftForEDBC after the lock is
        /// released. Any exception abandons the whole save silently.
        /// </summary>
        private void PersistListForCloseSoft_SoftClose(object state)
        {
            try
            {
                List<DownloadItem> clist = new List<DownloadItem>();

                // Holding the list lock keeps Downloads from changing while it is walked by index.
                using (IDisposable locker = DownloadManager.Instance.LockDownloadList(false))
                {
                    IList<Downloader> downloaderlist = DownloadManager.Instance.Downloads;
                    Dictionary<string, Downloader> downloaderDic = new Dictionary<string, Downloader>();

                    for (int i = 0; i < downloaderlist.Count; i++)
                    {
                        bool isFind = false;
                        {
                            if (!downloaderlist[i].Rubbish.Equals("2") && !downloaderlist[i].FinishedBefore)
                            {
                                Downloader d = downloaderlist[i];
                                string url = d.ResourceLocation.URL.ToString();
                                // Duplicate URL with equal FileSize and CreatedDateTime: the task
                                // with the later LastModified wins. Example: for tasks A (10:00)
                                // then B (11:00), A is stored first, then B is later, so A is
                                // removed and B is added. In the order B then A, A is not later,
                                // isFind becomes true and B stays.
                                if (downloaderDic.ContainsKey(url))
                                {
                                    Downloader dl = downloaderDic[url];
                                    if (dl.FileSize == d.FileSize && dl.CreatedDateTime == d.CreatedDateTime)
                                    {
                                        DateTime t1 = d.RemoteFileInfo.LastModified;
                                        DateTime t2 = dl.RemoteFileInfo.LastModified;

                                        if (d.RemoteFileInfo.LastModified == dl.RemoteFileInfo.LastModified)
                                        {
                                            isFind = true;
                                        }
                                        else
                                        {
                                            t1 = d.RemoteFileInfo.LastModified;
                                            t2 = dl.RemoteFileInfo.LastModified;
                                            if (d.RemoteFileInfo.LastModified > dl.RemoteFileInfo.LastModified)
                                            {
                                                isFind = false;
                                                downloaderDic.Remove(url);
                                            }
                                            else
                                            {
                                                isFind = true;
                                            }
                                        }

                                    }
                                }
                                // Reached when the URL is new, or when the stored task was just
                                // removed in favour of this one.
                                if (!isFind)
                                {
                                    downloaderDic.Add(url, d);
                                }

                            }

                        }
                    }

                    // Each surviving task becomes one DownloadItem, converted while the list lock
                    // is still held.
                    foreach (Downloader d in downloaderDic.Values)
                    {
                        DownloadItem ditem = new DownloadItem();
                        ditem = DownLoaderToDownloadItem(d);
                        clist.Add(ditem);
                    }

                }

                // An empty result leaves the database untouched, so no rows are removed on this
                // path.
                if (clist.Count > 0)
                {
                    SaveObjectsForCloseSoftForEDBC(clist);
                }
            }
            catch (Exception)
            { 
            }
        }

        /// <summary>
        /// Same as PersistListForCloseSoft_SoftClose except that FinishedBefore tasks are kept. The
        /// same URL rule picks which task is saved.
        /// </summary>
        private void PersistListForCloseSoft(object state)
        {
            try
            {
                List<DownloadItem> clist = new List<DownloadItem>();

                using (IDisposable locker = DownloadManager.Instance.LockDownloadList(false))
                {
                    IList<Downloader> downloaderlist = DownloadManager.Instance.Downloads;
                    Dictionary<string, Downloader> downloaderDic = new Dictionary<string, Downloader>();
                    // Read once; the list lock keeps the count valid for the whole loop.
                    int downloadercount = downloaderlist.Count;

                    for(int k=0;k<downloadercount;k++)
                    {
                        bool isFind = false;
                        {
                            if (!downloaderlist[k].Rubbish.Equals("2"))
                            {
                                Downloader d = downloaderlist[k];
                                string url = d.ResourceLocation.URL.ToString();
                                if (downloaderDic.ContainsKey(url))
                                {
                                    Downloader dl = downloaderDic[url];
                                    if (dl.FileSize == d.FileSize && dl.CreatedDateTime == d.CreatedDateTime)
                                    {
                                        DateTime t1 = d.RemoteFileInfo.LastModified;
                                        DateTime t2 = dl.RemoteFileInfo.LastModified;

                                        if (d.RemoteFileInfo.LastModified == dl.RemoteFileInfo.LastModified)
                                        {
                                            isFind = true;
                                        }
                                        else
                                        {
                                            t1 = d.RemoteFileInfo.LastModified;
                                            t2 = dl.RemoteFileInfo.LastModified;
                                            if (d.RemoteFileInfo.LastModified > dl.RemoteFileInfo.LastModified)
                                            {
                                                isFind = false;
                                                downloaderDic.Remove(url);
                                            }
                                            else
                                            {
                                                isFind = true;
                                            }
                                        }

                                    }
                                }
                                if (!isFind)
                                {
                                    downloaderDic.Add(url, d);
                                }

                            }

                        }
                    }

                    foreach (Downloader d in downloaderDic.Values)
                    {
                        DownloadItem ditem = new DownloadItem();
                        ditem = DownLoaderToDownloadItem(d);
                        clist.Add(ditem);
                    }

                }

                if (clist.Count > 0)
                {
                    SaveObjectsForCloseSoftForEDBC(clist);
                }
            }
            catch (Exception)
            { 
            }
        }


        /// <summary>
        /// Flattens a live Downloader into the persisted shape. Scalar fields are copied, course
        /// fields go into a fresh SmartDownModel and Course, and segments are copied under the
        /// downloader's segment lock so the offsets form one snapshot. A failure part way through
        /// is swallowed, and the partly filled item is still returned, never null.
        /// </summary>
        private DownloadItem DownLoaderToDownloadItem(Downloader downloader)
        {
            DownloadItem downloadItem = new DownloadItem();

            try
            {

                // The local path is stored after stripNameHtml. RemoveDownloadItemListForEDBC
                // applies the same call to the paths it receives, so both sides compare in the
                // same form.
                downloadItem.LocalFile = Util.stripNameHtml(downloader.LocalFile);
                downloadItem.rl = downloader.ResourceLocation;
                downloadItem.mirrors = downloader.Mirrors.ToArray();
                downloadItem.remoteInfo = (downloader.RemoteFileInfo != null) ? downloader.RemoteFileInfo : null;
                downloadItem.requestedSegments = downloader.RequestedSegments;
                downloadItem.createdDateTime = downloader.CreatedDateTime;

                downloadItem.SourceId = downloader.SourceId;
                downloadItem.Rubbish = downloader.Rubbish;
                downloadItem.Subject = downloader.Subject;
                // The typographic right single quote becomes an ASCII apostrophe before stripping;
                // the insert statement later doubles apostrophes in this field.
                downloadItem.FileName = Util.stripNameHtml(downloader.FileName.Replace("’","\'"));
                downloadItem.Grade = downloader.Grade;
                downloadItem.downLoeadeOpen = downloader.DownLoadedOpen;

                downloadItem.inputOutputFlag = downloader.InputOutputFlag;
                downloadItem.machineIds = downloader.MachineIds;

                // The picture path, sizes, times and node values come from separate Downloader
                // properties and are placed where the insert statements read them.
                downloadItem.SmartDownModelFromDown = new SmartDownModel();

                downloadItem.SmartDownModelFromDown.Course = new Course();
                downloadItem.SmartDownModelFromDown.Course.ExtName = downloader.Extendname;
                downloadItem.SmartDownModelFromDown.Course.School = downloader.School;
                downloadItem.SmartDownModelFromDown.Course.TeacherName = downloader.Teacher;
                downloadItem.SmartDownModelFromDown.Course.ISBN = downloader.ISBN;
                downloadItem.SmartDownModelFromDown.Course.Edition = new CourseContent();
                downloadItem.SmartDownModelFromDown.Course.Edition.ContentText = downloader.Edtion;
                downloadItem.SmartDownModelFromDown.Course.Pic = downloader.PicPath;
                downloadItem.SmartDownModelFromDown.Course.Content = new CourseContent();
                downloadItem.SmartDownModelFromDown.Course.Content.ContentText = downloader.FileInformation;

                downloadItem.IsFinished = downloader.IsFinished;
                downloadItem.SmartDownModelFromDown.MachinePath = downloader.MachinePath;
                downloadItem.SmartDownModelFromDown.Course.FileSize = downloader.SmartFileSize;

                downloadItem.SmartDownModelFromDown.Node1 = downloader.NodeMachine;
                downloadItem.SmartDownModelFromDown.Node2 = downloader.NodeFunction;
                downloadItem.SmartDownModelFromDown.Course.AddTime = downloader.FileNetUpdateTime;

                downloadItem.Attribute1 = downloader.Attribute1;
                downloadItem.Attribute2 = downloader.Attribute2;
                downloadItem.Attribute3 = downloader.Attribute3;
                downloadItem.Attribute4 = downloader.Attribute4;
                downloadItem.SourceIds = downloader.SourceIds;

                downloadItem.finishedBefore = downloader.FinishedBefore;
                // Holding the segment lock keeps segment threads from moving the positions while
                // they are copied.
                using (IDisposable locker = downloader.LockSegments())
                {
                    try
                    {
                        long size = 0;
                        downloadItem.Segments = new SegmentItem[downloader.Segments.Count];
                        for (int i = 0; i < downloader.Segments.Count; i++)
                        {
                            SegmentItem seg = new SegmentItem();
                            Segment segment = downloader.Segments[i];
                            seg.Index = segment.Index;
                            seg.InitialStartPositon = segment.InitialStartPosition;
                            seg.StartPositon = segment.StartPosition;
                            seg.EndPosition = segment.EndPosition;

                            downloadItem.Segments[i] = seg;
                            // Adds the bytes this segment has already fetched. Example: a 200-byte
                            // file in two segments starting at 0 and 100, with StartPosition at
                            // 100 and 200, gives (100-0)+(200-100) = 200.
                            size += segment.StartPosition - segment.InitialStartPosition;
                        }
                        //如果已经下载完成则修正完成标志
                        if (downloadItem.remoteInfo != null && (size == downloadItem.remoteInfo.FileSize && downloadItem.IsFinished == "0"))
                        {
                            // The fetched total equals the remote size, so a stale "0" finished
                            // flag becomes "1" in the saved copy only; the Downloader itself is
                            // not changed.
                            downloadItem.IsFinished = "1";
                        }
                    }
                    catch (System.Exception)
                    { }

                }


            }
            catch (System.Exception)
            { }
            
            // May be only partly filled if any assignment above threw.
            return downloadItem;
        }

        /// <summary>
        /// Returns the path of downloads.EDBC whether or not the file could be obtained, so callers
        /// cannot tell success from the value. When the file is missing, it is copied from the
        /// backup directory, or else downloaded as downloads.zip from the configured server path
        /// and unzipped into the environment directory.
        /// </summary>
        private string GetDatabaseFileFromNetEDBC()
        {
            string destinationDb = EnvironmentDirectory.GetEnvironmentDirectory() + "downloads.EDBC";
            try
            {
                if (!File.Exists(destinationDb))
                {
                    string baKDirectory = OleDBProviderHelper.getBakDirectory();

                    string bakDB = baKDirectory + "downloads.EDBC";
                    // The copy does not overwrite, and the destination was just found to be
                    // absent.
                    if (File.Exists(bakDB))
                    {
                        File.Copy(bakDB, destinationDb, false);
                        return destinationDb;
                    }
                    else
                    {
                        ExcelPathIniOperator exceliniOperator = new ExcelPathIniOperator();
                        ExcelPathDirectory excelPath = exceliniOperator.ReadIni();

                        FileInfo file;
                        // Repeats the download while the saved zip is empty; only a DownLoad call
                        // returning false ends the loop early.
                        do
                        {
                            FileDownLoad dlCurrent = new FileDownLoad(excelPath.DownloadEDBCServersPath, EnvironmentDirectory.GetEnvironmentDirectory(), "downloads.zip");
                            bool returnResult = dlCurrent.DownLoad();
                            if (!returnResult) return destinationDb;

                            // The zip path comes from swapping the extension, which matches the
                            // downloads.zip name given to FileDownLoad in the same directory.
                            file = new FileInfo(destinationDb.Replace(".EDBC", ".zip"));
                        }
                        while (file.Length == 0);

                        CompressDecompressCalss decompressCalss = new CompressDecompressCalss();
                        // An empty result from UnMakeZipFile counts as success, after which the
                        // zip is deleted; on any other result the zip stays.
                        if (decompressCalss.UnMakeZipFile(destinationDb.Replace(".EDBC", ".zip"), EnvironmentDirectory.GetEnvironmentDirectory(), "") == "")
                        {
                            File.Delete(destinationDb.Replace(".EDBC", ".zip"));
                            return destinationDb;
                        }
                    }
                }
            }
            catch (System.Exception)
            { }
            return destinationDb;
        }

        /// <summary>
        /// Called at the start of almost every database operation. When downloads.EDBC exists it
        /// only returns the path. When it is missing, it restores the downloads, downloads_tmp,
        /// depression and Evaluation databases, each from the backup directory or else from
        /// Config/EDBLKData under the startup path. It falls back to a network download only when
        /// copying downloads.EDBC threw. The returned path is the same whatever happened.
        /// </summary>
        private string GetDatabaseFileForEDBC()
        {
            string destinationDb = EnvironmentDirectory.GetEnvironmentDirectory() + "downloads.EDBC";
            try
            {
                if (!File.Exists(destinationDb))
                {
                    string baKDirectory = OleDBProviderHelper.getBakDirectory();

                    string bakDB = baKDirectory + "downloads.EDBC";
                    string copySource = bakDB;

                    // Second source for each database file when the backup copy is missing.
                    string guidDB = Application.StartupPath + "/Config/EDBLKData/";

                    bool copyFlag = false;

                    // The backup copy comes first, the Config/EDBLKData copy second.
                    if (!File.Exists(copySource))
                    {
                        copySource = guidDB + "downloads.EDBC";
                    }
                    try
                    {
                        //先从备份的数据库.拷贝.到相应的目录
                        if (File.Exists(copySource))
                        {
                            File.Copy(copySource, destinationDb, false);
                        }
                        else
                        {
                            // With neither copy present, downloads.EDBC comes from the network
                            // helper. copyFlag still becomes true, so the download block at the
                            // end is skipped.
                            GetDatabaseFileFromNetEDBC();
                        }
                        copyFlag = true;
                    }
                    catch (System.Exception)
                    {
                        // Only a throwing copy leaves copyFlag false and leads to the network
                        // download below.
                        copyFlag = false;
                    }

                    // 临时数据库
                    string downloads_tmp_source = bakDB.Replace("downloads","downloads_tmp");
                    // Sibling paths are made by string replacement over the whole path, so
                    // ...\downloads.EDBC becomes ...\downloads_tmp.EDBC. Every occurrence of the
                    // word in the path is replaced, not only the one in the file name.
                    string downloads_tmp_destination = destinationDb.Replace("downloads", "downloads_tmp");
                    if (!File.Exists(downloads_tmp_source))
                    {
                        downloads_tmp_source = guidDB + "downloads_tmp.EDBC";
                    }
                    if (File.Exists(downloads_tmp_source))
                    {
                        // These copies are outside the inner try. If one throws, the outer catch
                        // ends the method and the path is returned as is.
                        File.Copy(downloads_tmp_source, downloads_tmp_destination, false);
                    }

                    string depression_source = bakDB.Replace("downloads", "depression");
                    string depression_destination = destinationDb.Replace("downloads", "depression");

                    if (!File.Exists(depression_source))
                    {
                        depression_source = guidDB + "depression.EDBC";
                    }

                    if (File.Exists(depression_source))
                    {
                        File.Copy(depression_source, depression_destination, false);
                    }

                    // 成绩数据库
                    string Evaluation_source = bakDB.Replace("downloads", "Evaluation");
                    string Evaluation_destination = destinationDb.Replace("downloads", "Evaluation");

                    if (!File.Exists(Evaluation_source))
                    {
                        Evaluation_source = guidDB + "Evaluation.EDBC";
                    }
                    if (File.Exists(Evaluation_source))
                    {
                        File.Copy(Evaluation_source, Evaluation_destination, false);
                    }

                    // Copying downloads.EDBC, or fetching it through the network helper, finished
                    // without throwing.
                    if (copyFlag)
                    {
                        return destinationDb;
                    }

                    // Reached only after the downloads.EDBC copy threw; it repeats the
                    // download-and-unzip steps of GetDatabaseFileFromNetEDBC.
                    ExcelPathIniOperator exceliniOperator = new ExcelPathIniOperator();
                    ExcelPathDirectory excelPath = exceliniOperator.ReadIni();

                    FileInfo file;
                    do
                    {
                        FileDownLoad dlCurrent = new FileDownLoad(excelPath.DownloadEDBCServersPath, EnvironmentDirectory.GetEnvironmentDirectory(), "downloads.zip");
                        bool returnResult = dlCurrent.DownLoad();
                        if (!returnResult) return destinationDb;

                        file = new FileInfo(destinationDb.Replace(".EDBC", ".zip"));
                    }
                    while (file.Length == 0);

                    CompressDecompressCalss decompressCalss = new CompressDecompressCalss();
                    if (decompressCalss.UnMakeZipFile(destinationDb.Replace(".EDBC", ".zip"), EnvironmentDirectory.GetEnvironmentDirectory(), "") == "")
                    {
                        File.Delete(destinationDb.Replace(".EDBC", ".zip"));
                        return destinationDb;
                    }
                }
            }
            catch (System.Exception)
            { }
            return destinationDb;
        }

        /// <summary>
        /// Runs the load on a new foreground thread, which keeps the process alive until the load
        /// finishes.
        /// </summary>
        private void LoadSavedList()
        {
            Thread tt = new Thread(LoadSavedListThread);
            tt.Start();
        }


        /// <summary>
        /// The order matters. The leftover XML list is written into the database first, then the
        /// whole database is merged into DownloadManager, and only then are the XML items
        /// announced.
        /// </summary>
        private void LoadSavedListThread()
        {
            Hashtable hs = new Hashtable();
            hs=LoadSavedListXMLThread();

            // Empty filter, no id list and empty operation: every row is loaded and merged through
            // LoadPersistedObjects.
            LoadSavedListThreadForEDBC("","","");

            // Announces only when the XML file held items.
            if (hs.Count > 0) UpdateLoadXMLDataFinishedThread(hs);
        }

        /// <summary>
        /// 从本地载入临时显示
        /// </summary>
        /// <param name="hashtable"></param>
        private void UpdateLoadXMLDataFinishedThread(Hashtable hashtable)
        {
            // Runs on the load thread. The hashtable keys are the sourceIds read from the XML, and
            // all values are empty.
            DownloadManager.Instance.OnDownloadLoadXmlDataFinishedChanged(hashtable);
        }

        /// <summary>
        /// 从本地加载XML数据至数据库
        /// </summary>
        /// <returns></returns>
        private Hashtable LoadSavedListXMLThread()
        {
            // Stays empty when no XML file exists, so the caller skips the announcement.
            Hashtable fileProgressHashtable = new Hashtable();
            //从XML导入数据至数据库
            string fileName = GetDatabaseFileForEDBC();
            // downloads.EDBC becomes downloads.xml in the same directory.
            fileName=fileName.Replace(".EDBC",".xml");
            
            // The Contains test limits the import to a file whose path includes the environment
            // directory.
            if (File.Exists(fileName) && fileName.Contains(EnvironmentDirectory.GetEnvironmentDirectory()))
            {
                 fileProgressHashtable = LoadSavedListForXML(fileName);
                 // The file is deleted after import, so the same XML is not imported twice.
                 File.Delete(fileName);
            }

            return fileProgressHashtable;
        }

        /// <summary>
        /// Loads persisted tasks into DownloadManager. whereSql is spliced into the query as given.
        /// whereOper "" merges through LoadPersistedObjects; any other value replaces matching
        /// tasks through LoadPersistedObjectsForPipe and announces with sourcIds. Each task arrives
        /// as a run of rows, one per segment, or one row with empty segment columns when it has
        /// none, and segmentItemCount says how many rows to gather.
        /// </summary>
        private void LoadSavedListThreadForEDBC(string whereSql,string sourcIds,string whereOper)
        {
            string fileName = GetDatabaseFileForEDBC();

            // Locking the interned path string serializes this method with every other method that
            // locks the same path, across all instances.
            lock (string.Intern(fileName))
            {
                List<DownloadItem> downloadlist = new List<DownloadItem>();
                Hashtable fileProgressHashtable = new Hashtable();

                // The left join with group by returns each DownloadItem once per SegmentItem row.
                // The order by keeps a task's rows together and in segment order.
                string sql = "select  a.lf,a.segcnt,a.dt,a.sourceid,a.rub,a.subject,a.fn,a.grade,a.downloeadeopen,a.extendname,a.school,a.teacher,a.isbn,a.edtion,a.fileinformation,a.isfinished,a.machinepath,a.smartsize,a.filenetupdatetime,a.nodemachine,a.nodefunction,a.url,a.ProtocolProviderType,a.acceptranges, a.mimetype,a.filesize,a.lastmodified,a.machineids,a.inputoutputflag,a.segmentitemcount,a.attribute4,a.sourceids ,b.i,b.isp, b.sp,b.ep  from DownloadItem a left join SegmentItem b on  a.sourceId=b.SourceId " + whereSql + " group by a.lf,a.segcnt,a.dt,a.sourceid,a.rub,a.subject,a.fn,a.grade,a.downloeadeopen,a.extendname,a.school,a.teacher,a.isbn,a.edtion,a.fileinformation,a.isfinished,a.machinepath,a.smartsize,a.filenetupdatetime,a.nodemachine,a.nodefunction,a.url,a.ProtocolProviderType,a.acceptranges, a.mimetype,a.filesize,a.lastmodified,a.machineids,a.inputoutputflag,a.segmentitemcount,a.attribute4,a.sourceids ,b.i,b.isp, b.sp,b.ep order by a.sourceid,b.i";

                // Opens through a fresh call to GetDatabaseFileForEDBC, which returns the same
                // path as fileName.
                OleDBProviderHelper provider = new OleDBProviderHelper(GetDatabaseFileForEDBC());
                DataSet dataSet = provider.ExecuteQueryReturnDataSet(sql);
                try
                {
                    if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                    {
                        DataTable dataTable = dataSet.Tables[0];
                        DownloadItem downloadItem = new DownloadItem();
                        int segmentFlag = 0;   //该变量用作判断一个任务是否读完分段文件的数据
                        SegmentItem[] exSegmentItem = new SegmentItem[0];
                        int count = dataTable.Rows.Count;
                        int segmentCount = 0;
                        // Example: task A with segmentItemCount 2 and rows A/0, A/1, then task B
                        // with count 1 and row B/0. Row 0 starts A, stores segment 0 and sets the
                        // flag to 1. Row 1 takes the else branch, matches souid and stores segment
                        // 1; the flag reaches 2 and A is added. Row 2 starts B; the flag reaches 1
                        // and B is added.
                        for (int i = 0; i < count; i++)
                        {
                            try
                            {
                                DataRow dr = dataTable.Rows[i];
                                if (segmentFlag == 0)  //新建数据
                                {
                                    // Read only on a task's first row. It sizes the segment array
                                    // and decides when the task is complete.
                                    segmentCount = int.Parse(dr["segmentItemCount"].ToString());

                                    downloadItem = new DownloadItem();
                                    exSegmentItem = new SegmentItem[segmentCount];

                                    string localFile = dr["sourceId"].ToString();
                                    // Remembered so that continuation rows can be checked against
                                    // this task.
                                    souid = localFile;

                                    downloadItem.SourceId = localFile;

                                    downloadItem.LocalFile = dr["lf"].ToString();
                                    downloadItem.requestedSegments = int.Parse(dr["segCnt"].ToString());
                                    downloadItem.createdDateTime = DateTime.Parse(dr["dt"].ToString());
                                    downloadItem.Rubbish = dr["rub"].ToString();
                                    downloadItem.Subject = dr["subject"].ToString();
                                    downloadItem.FileName = dr["fn"].ToString();
                                    downloadItem.Grade = dr["grade"].ToString();
                                    downloadItem.downLoeadeOpen = dr["downLoeadeOpen"].ToString();

                                    downloadItem.inputOutputFlag = dr["inputOutputFlag"].ToString();
                                    downloadItem.machineIds = dr["machineIds"].ToString();

                                    downloadItem.SmartDownModelFromDown = new SmartDownModel();

                                    downloadItem.SmartDownModelFromDown.Course = new Course();
                                    downloadItem.SmartDownModelFromDown.Course.ExtName = dr["extendname"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.School = dr["school"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.TeacherName = dr["teacher"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.ISBN = dr["isbn"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.Edition = new CourseContent();
                                    downloadItem.SmartDownModelFromDown.Course.Edition.ContentText = dr["edtion"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.Pic = ""; 
                                    downloadItem.SmartDownModelFromDown.Course.Content = new CourseContent();
                                    downloadItem.SmartDownModelFromDown.Course.Content.ContentText = dr["fileInformation"].ToString();
                                    downloadItem.IsFinished = dr["isFinished"].ToString();
                                    downloadItem.SmartDownModelFromDown.MachinePath = dr["machinePath"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.FileSize = dr["smartSize"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.AddTime = dr["fileNetUpdateTime"].ToString();
                                    downloadItem.SmartDownModelFromDown.Node1 = dr["NodeMachine"].ToString();
                                    downloadItem.SmartDownModelFromDown.Node2 = dr["NodeFunction"].ToString();

                                    // Attributes 1 to 3 are not selected by this query, so they
                                    // are set empty.
                                    downloadItem.Attribute1 = "";
                                    downloadItem.Attribute2 = "";
                                    downloadItem.Attribute3 = "";
                                    downloadItem.Attribute4 = dr["Attribute4"].ToString();
                                    try
                                    {
                                        downloadItem.SourceIds = dr["SourceIds"].ToString();
                                    }
                                    catch (System.Exception)
                                    {
                                        // When the SourceIds column cannot be read, the task's own
                                        // id becomes its only id.
                                        downloadItem.SourceIds = downloadItem.SourceId;
                                    }

                                    try
                                    {
                                        ResourceLocation rl = new ResourceLocation();
                                        rl.URL = DecryptString(dr["URL"].ToString());
                                        if (!rl.URL.Contains("http://")) continue;

                                        rl.Authenticate = bool.Parse("False");
                                        rl.Login = "";
                                        rl.Password = "";
                                        rl.ProtocolProviderType = dr["ProtocolProviderType"].ToString();

                                        downloadItem.rl = rl;
                                    }
                                    catch (System.Exception)
                                    {
                                        ResourceLocation rl = new ResourceLocation();
                                        rl.URL = DecryptString(dr["URL"].ToString());
                                        rl.Authenticate = bool.Parse("False");
                                        rl.Login = "";
                                        rl.Password = "";
                                        rl.ProtocolProviderType = "MyDownloader.Extension.Protocols.HttpProtocolProvider, MyDownloader.Extension, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

                                        downloadItem.rl = rl;
                                    }
                                    try
                                    {
                                        // An empty AcceptRanges column means the save had no
                                        // remote info, so remoteInfo stays null.
                                        if (!dr["AcceptRanges"].ToString().Equals(""))
                                        {
                                            RemoteFileInfo remoteInfo = new RemoteFileInfo();
                                            remoteInfo.AcceptRanges = bool.Parse(dr["AcceptRanges"].ToString());
                                            remoteInfo.MimeType = dr["MimeType"].ToString();
                                            remoteInfo.FileSize = long.Parse(dr["FileSize"].ToString());
                                            remoteInfo.LastModified = DateTime.Parse(dr["LastModified"].ToString());
                                            downloadItem.remoteInfo = remoteInfo;
                                        }
                                    }
                                    catch (System.Exception)
                                    {

                                        // Parsing failed, so remote info is rebuilt from the
                                        // course size text through ByteFormatter.getNumBySize and
                                        // from the update time, with a fixed archive MIME type.
                                        RemoteFileInfo remoteInfo = new RemoteFileInfo();
                                        remoteInfo.AcceptRanges = bool.Parse("True");
                                        remoteInfo.MimeType = "application/x-rar-compressed";
                                        remoteInfo.FileSize = ByteFormatter.getNumBySize(dr["smartSize"].ToString());
                                        remoteInfo.LastModified = DateTime.Parse(dr["fileNetUpdateTime"].ToString());
                                        downloadItem.remoteInfo = remoteInfo;
                                    }
                                    try
                                    {
                                        // Empty segment columns come from the left join when the
                                        // task has no SegmentItem rows.
                                        if (!dr["i"].ToString().Equals(""))
                                        {
                                            SegmentItem segmentItem = new SegmentItem();
                                            segmentItem.Index = int.Parse(dr["i"].ToString());
                                            segmentItem.InitialStartPositon = long.Parse(dr["isp"].ToString());
                                            segmentItem.StartPositon = long.Parse(dr["sp"].ToString());
                                            segmentItem.EndPosition = long.Parse(dr["ep"].ToString());
                                            // A task saved with a count of 0 that still has a
                                            // segment row gets a one-slot array.
                                            if (segmentCount == 0)
                                            {
                                                exSegmentItem = new SegmentItem[1];
                                            }

                                            exSegmentItem[segmentFlag] = segmentItem;
                                        }
                                    }
                                    catch (System.Exception)
                                    { }
                                    // A new task starts unforced; if this is the last row, the
                                    // task is forced closed below even if segment rows are
                                    // missing.
                                    second = false;
                                    segmentFlag++;

                                    if (i == count - 1)
                                    {
                                        second = true;
                                    }

                                }
                                else // 添加分段信息.
                                {
                                    try
                                    {
                                        SegmentItem segmentItem = new SegmentItem();
                                        segmentItem.SourceId = dr["sourceId"].ToString();

                                        // Same task, so the next segment is stored in order.
                                        if (segmentItem.SourceId == souid)
                                        {
                                            segmentItem.Index = int.Parse(dr["i"].ToString());
                                            segmentItem.InitialStartPositon = long.Parse(dr["isp"].ToString());
                                            segmentItem.StartPositon = long.Parse(dr["sp"].ToString());
                                            segmentItem.EndPosition = long.Parse(dr["ep"].ToString());

                                            exSegmentItem[segmentFlag] = segmentItem;
                                            if (i == count - 1) second = true;

                                            segmentFlag++;
                                        }
                                        else
                                        { 
                                            // A different task arrived early. Stepping back makes
                                            // the next pass read this row again as a new task, and
                                            // the current task is forced closed with its missing
                                            // slots left null.
                                            i--;
                                            second = true;
                                        }
                                    }
                                    catch (System.Exception)
                                    { }
                                }
                                
                                // Closes the task when all expected segment rows were read or when
                                // it is forced. Resetting segmentFlag to 0 makes the next row
                                // start a new task.
                                if (segmentFlag >= segmentCount || second)
                                {
                                    if (downloadItem != null)
                                    {
                                        downloadItem.Segments = exSegmentItem;
                                        downloadlist.Add(downloadItem);
                                        segmentFlag = 0;
                                    }
                                }

                            }
                            catch (System.Exception e)
                            {
                                e.ToString();
                                // The flag is a local set to true just before the test, so both
                                // deletes run for every row that throws. They remove rows whose
                                // sourceId isnumeric rejects.
                                bool deleteNullDownload = true;
                                if (deleteNullDownload)
                                {
                                    provider.ExecuteNonQuery("delete from DownloadItem  where  isnumeric(sourceId)=0");
                                    provider.ExecuteNonQuery("delete from SegmentItem  where  isnumeric(sourceId)=0");

                                    deleteNullDownload = false; //首先删除干净无用的文件.
                                }

                            }
                        }
                    }
                }
                catch (System.Exception exp)
                {
                    exp.ToString();
                }

                // Cleared before the merge; the merge sets it when it attempts an add or gets an
                // empty list.
                isLoadAdd = false;
                if (whereOper.Equals(""))
                {
                    LoadPersistedObjects(downloadlist);
                }
                else
                {
                    // A non-empty whereOper replaces matching live tasks instead of merging.
                    LoadPersistedObjectsForPipe(downloadlist);
                }
            }

            // Read after the lock is released; the announcement runs on its own thread.
            if (isLoadAdd)
            {
                if (whereOper.Equals(""))
                {
                    Thread tt2 = new Thread(UpdateLoadDataFinishedThread);
                    tt2.Start();
                }
                else
                { 
                    Thread tt2 = new Thread(UpdateLoadDataFinishedPipeThread);
                    tt2.Start(sourcIds);
                }
            }

            try
            {
                // Compaction is attempted after every load, outside the lock, and its failures are
                // ignored.
                CompressAccessDB c = new CompressAccessDB();
                c.Compact(fileName);
            }
            catch (System.Exception)
            { }
        }

        private void UpdateLoadDataFinishedThread()
        {
            DownloadManager.Instance.OnDownloadLoadDataFinishedChanged();
        }

        /// <summary>
        /// o carries the id list given to the load, and its text is passed on unchanged.
        /// </summary>
        private void UpdateLoadDataFinishedPipeThread(object o)
        {
            DownloadManager.Instance.OnDownloadLoadDataFinishedChanged(new PipeStringEventArgs(o.ToString()));
        }

        private void SaveObjects(List<DownloadItem> downloadsToSave)
        {
            //新版本仅用来做优雅关闭
            SaveObjectsForCloseSoftForEDBC(downloadsToSave);
        }


        #region 双击下载文件方法(EDBC)


        /// <summary>
        /// Saves scan results. For each item it deletes the DownloadItem and SegmentItem rows of
        /// every id in its SourceIds, in batches closed at multiples of 240, then removes rows
        /// marked rub '2', then runs every insert. Unlike SaveObjectsForCloseSoftForEDBC, it uses
        /// ExecuteNonListQueryScan, takes no lock, always deletes segment rows, and always compacts
        /// afterwards.
        /// </summary>
        private void ScanSaveObjectsForCloseSoftForEDBC(List<DownloadItem> downloadsToSave)
        {
            string fileName = GetDatabaseFileForEDBC();
            try
            {
                if (downloadsToSave.Count > 0)
                {
                    OleDBProviderHelper provider = new OleDBProviderHelper(fileName);

                    List<string> listForXls = new List<string>();
                    List<string> listForXlsSegment = new List<string>();

                    List<string> listForSegment = new List<string>();
                    string sql = "delete from DownloadItem  where sourceId IN (";
                    string sqlSegemnt = "delete from SegmentItem  where sourceId IN (";

                    int i = 0;
                    for (; i < downloadsToSave.Count - 1; i++)
                    {
                        // Index 0 is excluded, so the first item never closes a batch. Example:
                        // with 500 items, indexes 240 and 480 close and run the batches 0–240 and
                        // 241–480, and the last item, 499, closes the final batch 481–499 after
                        // the loop.
                        if (i != 0 && i % 240 == 0)
                        {
                            // SourceIds holds ids joined by Util.MachineIdsPathSourceIds().
                            // Writing that separator as S, "12S34" becomes "12,34", then
                            // "12','34", and the surrounding quotes give '12','34', two entries of
                            // the IN list.
                            sql += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(),",").Replace(",", "','") + "')";
                            sqlSegemnt += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')";

                            List<string> s = ScanAddDownloadItemToXmlNodeForEDBC(downloadsToSave[i]);

                            listForSegment.AddRange(s);

                            // The batch delete goes to the front of the list, which is empty at
                            // this point.
                            listForXls.Insert(0, sql);
                            listForXlsSegment.Insert(0, sqlSegemnt);

                            if (listForXls.Count > 0)
                            {
                                // This batch's deletes run now; the inserts gathered in
                                // listForSegment wait until every delete has run.
                                provider.ExecuteNonListQueryScan(listForXls);
                                provider.ExecuteNonListQueryScan(listForXlsSegment);
                                listForXls.Clear();
                            }
                            sql = "delete from DownloadItem  where sourceId IN (";
                            sqlSegemnt = "delete from SegmentItem  where sourceId IN (";

                        }
                        else
                        {
                            sql += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "',";
                            sqlSegemnt += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "',";
                            DownloadItem downloadItem = downloadsToSave[i];
                            List<string> s = ScanAddDownloadItemToXmlNodeForEDBC(downloadItem);

                            listForSegment.AddRange(s);
                        }

                    }
                    // The last item always closes the final IN list. With a single item the loop
                    // is skipped, and the list holds only that item's ids.
                    sql += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')";
                    sqlSegemnt += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')";
                    List<string> s2 = ScanAddDownloadItemToXmlNodeForEDBC(downloadsToSave[i]);

                    listForSegment.AddRange(s2);

                    listForXls.Insert(0, sql);
                    listForXlsSegment.Insert(0, sqlSegemnt);

                    //增加'Rubbish' = 2 的数据删除
                    string deleteSegment = "delete from SegmentItem where sourceId in (select sourceId from DownloadItem where rub='2')";
                    string deleteDownload = "delete from DownloadItem where rub='2'";

                    // The rub '2' deletes are placed in front of the final batch delete.
                    listForXls.Insert(0, deleteDownload);
                    listForXlsSegment.Insert(0, deleteSegment);

                    if (listForXls.Count > 0)
                    {
                        provider.ExecuteNonListQueryScan(listForXls);
                        provider.ExecuteNonListQueryScan(listForXlsSegment);
                        listForXls.Clear();
                    }
                    if (listForSegment.Count > 0)
                    {
                        // All inserts run last, after every delete, so the fresh rows are written
                        // after the old ones are gone.
                        provider.ExecuteNonListQueryScan(listForSegment);
                        listForSegment.Clear();
                    }
                }
            }
            catch (System.Exception)
            { 
            }
            // Compaction runs after every scan save, whether or not the writes succeeded.
            try
            {
                CompressAccessDB c = new CompressAccessDB();
                c.Compact(fileName);
            }
            catch (System.Exception)
            { }
        }


        /// <summary>
        /// 扫描生成
        /// </summary>
        /// <param name="downloadItem"></param>
        /// <returns></returns>
        private List<string> ScanAddDownloadItemToXmlNodeForEDBC(DownloadItem downloadItem)
        {
            // Builds the statements for one item: one DownloadItem insert, then one SegmentItem
            // insert per segment. The segmentItemCount column gets the number of segment
            // statements built, which the loaders use to know how many joined rows belong to the
            // task.
            List<string> stringXmlList = new List<string>();

            List<string> stringSegmentXmlList = new List<string>();
            // In delToRub mode the count stays Segments.Length and no segment statements are
            // built. The save keeps the old SegmentItem rows in that mode, so the count must still
            // describe them.
            int segmentCount = downloadItem.Segments.Length;
            if (!delToRub)
            {
                segmentCount = 0;
                //增加分段信息.
                try
                {
                    for (int i = 0; i < downloadItem.Segments.Length; i++)
                    {
                        string sql = "insert into SegmentItem(sourceId ,i,isp ,sp,ep) values('" + downloadItem.SourceId.ToString() + "','" + downloadItem.Segments[i].Index.ToString() + "','" + downloadItem.Segments[i].InitialStartPositon.ToString() + "','" + downloadItem.Segments[i].StartPositon.ToString() + "','" + downloadItem.Segments[i].EndPosition.ToString() + "')";

                        stringSegmentXmlList.Add(sql);
                        segmentCount++;
                    }
                }
                catch (System.Exception)
                { 
                    // If any segment statement fails, the count drops to 0 and the list is shorter
                    // than Segments.Length. Only the item row is then emitted below, so the task
                    // reloads with no segments.
                    segmentCount = 0;
                }
            }

            #region 下载列表部分
            // The creation time is written with a fixed 24-hour pattern and the URL is stored
            // encrypted. The statement is left open after the URL value so the next parts can be
            // appended.
            string sql2 = "insert into DownloadItem(lf, segCnt , dt, sourceId , rub , subject ,fn ,grade, downLoeadeOpen ,  extendname , school, teacher , isbn , edtion , picPath , fileInformation , isFinished , machinePath , smartSize, fileNetUpdateTime ,NodeMachine ,NodeFunction , URL ,Authenticate ,Login ,Passwords ,ProtocolProviderType , AcceptRanges ,MimeType , FileSize , LastModified ,machineIds ,inputOutputFlag,segmentItemCount,Attribute1 ,Attribute2 ,Attribute3 ,Attribute4 ,sourceIds) values ('" + downloadItem.LocalFile.ToString() + "','" + downloadItem.requestedSegments.ToString() + "','" + downloadItem.createdDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "','" + downloadItem.SourceId.ToString() + "','" + downloadItem.Rubbish.ToString() + "','" + downloadItem.Subject.ToString() + "','" + downloadItem.FileName.ToString() + "','" + downloadItem.Grade.ToString() + "','" + downloadItem.downLoeadeOpen.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.ExtName.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.School.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.TeacherName.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.ISBN.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.Edition.ContentText.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.Pic.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.Content.ContentText.ToString() + "','" + downloadItem.IsFinished.ToString() + "','" + downloadItem.SmartDownModelFromDown.MachinePath.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.FileSize.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.AddTime.ToString() + "','" + downloadItem.SmartDownModelFromDown.Node1.ToString() + "','" + downloadItem.SmartDownModelFromDown.Node2.ToString() + "','" + EncryptString(downloadItem.rl.URL.ToString()) + "','";

            string isAuthente;

            try
            {
                if (downloadItem.rl != null)
                {
                    // Authenticate, Login, Password and the provider type fill the next four
                    // columns.
                    isAuthente = downloadItem.rl.Authenticate.ToString() + "','" + downloadItem.rl.Login.ToString() + "','" + downloadItem.rl.Password.ToString() + "','" + downloadItem.rl.ProtocolProviderType.ToString() + "', ";
                    sql2 += isAuthente;
                }
            }
            catch (Exception)
            { }

            try
            {
                if (downloadItem.remoteInfo != null)
                {
                    bool bAcceptRanges = downloadItem.remoteInfo.AcceptRanges;
                    string MimeType = downloadItem.remoteInfo.MimeType.ToString();
                    long filesize = downloadItem.remoteInfo.FileSize;
                    DateTime lastmodifity = downloadItem.remoteInfo.LastModified;

                    // LastModified uses the current culture's default format; the loaders parse it
                    // back with DateTime.Parse.
                    isAuthente = "'" + bAcceptRanges.ToString() + "','" + MimeType + "','" + filesize.ToString() + "','" + lastmodifity.ToString() + "',";
                }
                else
                {
                    // Four empty values keep the column count. The loader reads an empty
                    // AcceptRanges as "no remote info".
                    isAuthente = "'','','','',";
                }
                sql2 += isAuthente;
            }
            catch (Exception)
            { }

            // Spaces are removed from machineIds, and segmentCount goes in unquoted as a number.
            sql2 = sql2 + "'" + downloadItem.machineIds.ToString().Replace(" ", "")+"'"
               +",'" + downloadItem.inputOutputFlag+"',"+ segmentCount + ",'" + downloadItem.Attribute1 + "','" + downloadItem.Attribute2
               + "','" + downloadItem.Attribute3 + "','" + downloadItem.Attribute4 + "','" + downloadItem.SourceIds + "')";

            // Segment inserts are added only when one was built for every segment.
            if (stringSegmentXmlList.Count == downloadItem.Segments.Length)
            {
                stringXmlList.Add(sql2);
                stringXmlList.AddRange(stringSegmentXmlList);
            }
            else
            { 
                stringXmlList.Add(sql2);
            }

            #endregion
            return stringXmlList;
        }


        /// <summary>
        /// Main save path for any list of items. Normally it deletes the DownloadItem and
        /// SegmentItem rows of every id in each item's SourceIds in batches, removes rows marked
        /// rub '2', then inserts fresh rows. In delToRub mode the saved items' SegmentItem rows are
        /// left in place. Errors are swallowed. The lock is the static saveDownloader object, not
        /// the interned path string that the load and remove methods lock on.
        /// </summary>
        private void SaveObjectsForCloseSoftForEDBC(List<DownloadItem> downloadsToSave)
        {
            // Resolved, and restored if missing, before the lock is taken.
            string fileName = GetDatabaseFileForEDBC();

            //增加锁
            lock (saveDownloader)
            {
                try
                {
                    if (downloadsToSave.Count > 0)
                    {
                        OleDBProviderHelper provider = new OleDBProviderHelper(fileName);

                        List<string> listForXls = new List<string>();
                        List<string> listForXlsSegment = new List<string>();

                        List<string> listForSegment = new List<string>();

                        string sql;


                        if (!delToRub)
                        {

                            sql = "delete from DownloadItem  where sourceId IN (";

                            string sqlSegemnt = "delete from SegmentItem  where sourceId IN (";

                            int i = 0;
                            // Batches close at non-zero multiples of 500. Example: 1,201 items run
                            // batches at index 500 (items 0–500) and 1000 (501–1000), and item
                            // 1200 closes the last batch, 1001–1200, after the loop.
                            for (; i < downloadsToSave.Count - 1; i++)
                            {
                                if (i != 0 && i % 500 == 0)
                                {
                                    // The item that closes a batch ends both IN lists with ')'
                                    // instead of ','.
                                    sql += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')";
                                    sqlSegemnt += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')";
                                    List<string> s = AddDownloadItemToXmlNodeForEDBC(downloadsToSave[i]);

                                    listForSegment.AddRange(s);

                                    // The batch deletes go to the front before running; listForXls
                                    // is cleared after it runs.
                                    listForXls.Insert(0, sql);
                                    listForXlsSegment.Insert(0, sqlSegemnt);

                                    if (listForXls.Count > 0)
                                    {
                                        // This batch's deletes run now, and its inserts wait in
                                        // listForSegment until the end.
                                        provider.ExecuteNonListQueryForDepress(listForXls);
                                        provider.ExecuteNonListQueryForDepress(listForXlsSegment);
                                        listForXls.Clear();
                                    }
                                    sql = "delete from DownloadItem  where sourceId IN (";
                                    sqlSegemnt = "delete from SegmentItem  where sourceId IN (";

                                }
                                else
                                {
                                    sql += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "',";
                                    sqlSegemnt += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "',"; 
                                    DownloadItem downloadItem = downloadsToSave[i];
                                    List<string> s = AddDownloadItemToXmlNodeForEDBC(downloadItem);
                                    listForSegment.AddRange(s);
                                }

                            }

                            // The last item closes the final IN lists. For a single item the loop
                            // does not run, so only this item is listed.
                            sql += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')"; 
                            sqlSegemnt += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')";

                            List<string> s2 = AddDownloadItemToXmlNodeForEDBC(downloadsToSave[i]);

                            listForSegment.AddRange(s2);

                            listForXls.Insert(0, sql);
                            listForXlsSegment.Insert(0, sqlSegemnt);

                            //增加'Rubbish' = 2 的数据删除
                            string deleteSegment = "delete from SegmentItem where sourceId in (select sourceId from DownloadItem where rub='2')";
                            string deleteDownload = "delete from DownloadItem where rub='2'";

                            // Inserted at index 0, so the rub '2' delete runs before the final
                            // batch delete and the segment clean-up heads the segment list.
                            listForXls.Insert(0, deleteDownload);
                            listForXlsSegment.Insert(0, deleteSegment);
                        }
                        else
                        {
                            // delToRub mode deletes only DownloadItem rows. The existing
                            // SegmentItem rows stay, and the item inserts, built without segments
                            // in this mode, pair the old segment data with the new item row.
                            sql = "delete from DownloadItem  where sourceId IN (";

                            int i = 0;
                            for (; i < downloadsToSave.Count - 1; i++)
                            {
                                if (i != 0 && i % 500 == 0)
                                {
                                    sql += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')";
                                    List<string> s = AddDownloadItemToXmlNodeForEDBC(downloadsToSave[i]);

                                    listForSegment.AddRange(s);

                                    listForXls.Insert(0, sql);

                                    if (listForXls.Count > 0)
                                    {
                                        provider.ExecuteNonListQueryForDepress(listForXls);
                                        listForXls.Clear();
                                    }
                                    sql = "delete from DownloadItem  where sourceId IN (";
                                }
                                else
                                {
                                    sql += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "',";
                                    DownloadItem downloadItem = downloadsToSave[i];
                                    List<string> s = AddDownloadItemToXmlNodeForEDBC(downloadItem);
                                    listForSegment.AddRange(s);
                                }

                            }

                            sql += "'" + downloadsToSave[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')"; 
                            List<string> s2 = AddDownloadItemToXmlNodeForEDBC(downloadsToSave[i]);

                            listForSegment.AddRange(s2);

                            listForXls.Insert(0, sql);

                            //增加'Rubbish' = 2 的数据删除
                            string deleteSegment = "delete from SegmentItem where sourceId in (select sourceId from DownloadItem where rub='2')";
                            string deleteDownload = "delete from DownloadItem where rub='2'";

                            listForXls.Insert(0, deleteDownload);
                            // In this mode listForXlsSegment holds only this clean-up statement.
                            listForXlsSegment.Insert(0, deleteSegment);

                        }


                        // Final order: item deletes, then segment deletes, then every insert.
                        if (listForXls.Count > 0)
                        {
                            provider.ExecuteNonListQueryForDepress(listForXls);
                            provider.ExecuteNonListQueryForDepress(listForXlsSegment);
                            listForXls.Clear();
                        }
                        if (listForSegment.Count > 0)
                        {
                            provider.ExecuteNonListQueryForDepress(listForSegment);
                            listForSegment.Clear();
                        }
                    }
                }
                catch (Exception exp)
                {
                    exp.ToString();
                }
            }

            //增加downloads的压缩
            try
            {
                // Compaction only for saves of more than 50 items, so single-item saves skip it.
                // It runs after the lock is released.
                if (downloadsToSave.Count > 50)
                {
                    CompressAccessDB c = new CompressAccessDB();
                    c.Compact(fileName);
                }
            }
            catch (Exception)
            { }
        }




        /// <summary>
        /// Replaces the stored rows of one live task with its current state.
        /// </summary>
        public void AddUpdateDownloadItemForEDBC(Downloader downloader)
        { 
            DownloadItem downloadItem=DownLoaderToDownloadItem(downloader);
            List<DownloadItem> downloadInfoToSave = new List<DownloadItem>();
            downloadInfoToSave.Add(downloadItem);
            SaveObjectsForCloseSoftForEDBC(downloadInfoToSave);
        }


        /// <summary>
        /// Converts every Downloader first, then saves them all as one batch.
        /// </summary>
        public void AddUpdateDownloadItemForEDBCList(List<Downloader> downloadItemList)
        {
            List<DownloadItem> downloadInfoToSave = new List<DownloadItem>();
            foreach (Downloader downloader in downloadItemList)
            {
                DownloadItem downloadItem = DownLoaderToDownloadItem(downloader);
                downloadInfoToSave.Add(downloadItem);
            }
            SaveObjectsForCloseSoftForEDBC(downloadInfoToSave);
        }


        /// <summary>
        /// Saves with delToRub set, so only DownloadItem rows are rewritten and segment rows are
        /// kept. The flag is an instance field, so any other save on this instance while it is set
        /// behaves the same way.
        /// </summary>
        public void AddUpdateDownloadItemForEDBCListForResumeRemoveToRub(List<Downloader> downloadItemList)
        {
            List<DownloadItem> downloadInfoToSave = new List<DownloadItem>();
            foreach (Downloader downloader in downloadItemList)
            {
                DownloadItem downloadItem = DownLoaderToDownloadItem(downloader);
                downloadInfoToSave.Add(downloadItem);
            }
            delToRub = true;
            SaveObjectsForCloseSoftForEDBC(downloadInfoToSave);
            delToRub = false;
        }



        /// <summary>
        /// An empty path is ignored; any other path is removed through the list method.
        /// </summary>
        public void RemoveDownloadItemForEDBC(string localFile)
        {
            if (!localFile.Equals(""))
            {
                List<string> localFileList = new List<string>();
                localFileList.Add(localFile);
                RemoveDownloadItemListForEDBC(localFileList);
            }
        }

        /// <summary>
        /// Removes tasks by local path in two steps. It first selects the sourceId of every
        /// DownloadItem whose lf matches one of the paths. It then deletes the DownloadItem and
        /// SegmentItem rows of those ids in batches closed at non-zero multiples of 1000. An empty
        /// list throws at the first index, the catch absorbs it, and nothing is removed.
        /// </summary>
        public void RemoveDownloadItemListForEDBC(List<string> localFileList)
        {
            string fileName = GetDatabaseFileForEDBC();

            lock (string.Intern(fileName))
            {
                try
                {

                    OleDBProviderHelper provider = new OleDBProviderHelper(fileName);

                    List<string> listForXls = new List<string>();

                    int i = 0;
                    string sql="select sourceId from DownloadItem where lf in(";

                    for (; i < localFileList.Count-1; i++)
                    {
                        // Paths are stripped and have apostrophes doubled, which gives the same
                        // form AddDownloadItemToXmlNodeForEDBC stores in lf, so the comparison can
                        // match.
                        sql += "'" + Util.stripNameHtml(localFileList[i]).Replace("'", "''") + "',";
                    }
                    sql += "'" + Util.stripNameHtml(localFileList[i]).Replace("'", "''") + "')";

                    DataSet ds = provider.ExecuteQueryReturnDataSet(sql);
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        i = 0;
                        string sql2 = "delete from DownloadItem  where sourceId IN (";
                        string sqlSegment = "delete from SegmentItem  where sourceId IN (";

                        for (; i < ds.Tables[0].Rows.Count - 1; i++)
                        {
                            // Each batch's two deletes run together in one ExecuteNonListQuery
                            // call.
                            if (i != 0 && i % 1000 == 0)
                            {
                                sql2 += "'" + ds.Tables[0].Rows[i][0].ToString() + "')";
                                sqlSegment += "'" + ds.Tables[0].Rows[i][0].ToString() + "')";
                                listForXls.Add(sql2);
                                listForXls.Add(sqlSegment);
                                provider.ExecuteNonListQuery(listForXls);
                                listForXls.Clear();
                                sql2 = "delete from DownloadItem  where sourceId IN (";
                                sqlSegment = "delete from SegmentItem  where sourceId IN (";
                            }
                            else
                            {
                                string soureceId = ds.Tables[0].Rows[i][0].ToString();
                                sql2 += "'" + soureceId + "',";
                                sqlSegment += "'" + soureceId + "',";
                            }

                        }
                        sql2 += "'" + ds.Tables[0].Rows[i][0].ToString() + "')";
                        sqlSegment += "'" + ds.Tables[0].Rows[i][0].ToString() + "')";
                        listForXls.Add(sql2);
                        listForXls.Add(sqlSegment);
                        provider.ExecuteNonListQuery(listForXls);
                        listForXls.Clear();
                    }
                }
                catch (System.Exception)
                { }
            }
        }

        /// <summary>
        /// For each downloader, finds the rows whose stored URL equals the encrypted form of its
        /// URL and appends "," plus its NodeMachine without spaces to machineIds. Example: stored
        /// "A" and NodeMachine "B C" give "A,BC". The match depends on EncryptString producing the
        /// same text the save wrote. All updates run together after every reader is closed.
        /// </summary>
        public void UpdateDownloadItemMachineIdsForEDBC(List<Downloader> downloaderList)
        {
            OleDBProviderHelper provider = new OleDBProviderHelper(GetDatabaseFileForEDBC());
            List<string> listForXls = new List<string>();

            // i holds the count and j walks the list.
            for (int i = downloaderList.Count, j = 0; j < i; j++)
            {
                Downloader downloader = downloaderList[j];
                string sql = "select sourceId , URL , machineIds from DownloadItem where URL='" + EncryptString(downloader.ResourceLocation.URL.ToString()) + "'";

                OleDbData oleDbData = null;
                System.Data.Common.DbDataReader OleDbDataReader = null;

                try
                {
                    oleDbData = provider.ExecuteQueryReturnReader(sql);

                    OleDbDataReader = oleDbData.OleDbDataReader;

                    while (OleDbDataReader.Read())
                    {

                        string machineId = OleDbDataReader["machineIds"].ToString();
                        machineId = machineId + "," + downloader.NodeMachine.Replace(" ", "");

                        string sql2 = "update DownloadItem set machineIds='" + machineId + "' where sourceId='" + OleDbDataReader["sourceId"] + "'";
                        listForXls.Add(sql2);

                    }
                }
                finally
                {
                    // The connection is closed even when the read throws; the exception then
                    // leaves the method and no update runs.
                    if (oleDbData != null)
                    {
                        oleDbData.closeCon();
                    }
                }
            }

            if (listForXls.Count > 0)
            {
                provider.ExecuteNonListQuery(listForXls);
                listForXls.Clear();
            }
        }

        /// <summary>
        /// Same statements as ScanAddDownloadItemToXmlNodeForEDBC, except that apostrophes in
        /// LocalFile and FileName are doubled so they stay inside their quoted values.
        /// </summary>
        private List<string> AddDownloadItemToXmlNodeForEDBC(DownloadItem downloadItem)
        {
            List<string> stringXmlList = new List<string>();

            List<string> stringSegmentXmlList = new List<string>();
            int segmentCount = downloadItem.Segments.Length;
            if (!delToRub)
            {
                segmentCount = 0;
                //增加分段信息.
                try
                {
                    for (int i = 0; i < downloadItem.Segments.Length; i++)
                    {
                        string sql = "insert into SegmentItem(sourceId ,i,isp ,sp,ep) values('" + downloadItem.SourceId.ToString() + "','" + downloadItem.Segments[i].Index.ToString() + "','" + downloadItem.Segments[i].InitialStartPositon.ToString() + "','" + downloadItem.Segments[i].StartPositon.ToString() + "','" + downloadItem.Segments[i].EndPosition.ToString() + "')";

                        stringSegmentXmlList.Add(sql);
                        segmentCount++;
                    }
                }
                catch (System.Exception)
                { 
                    segmentCount = 0;
                }
            }

            #region 下载列表部分

            // Example: a file name a'b is written as 'a''b', which the database stores as a'b.
            string sql2 = "insert into DownloadItem(lf, segCnt , dt, sourceId , rub , subject ,fn ,grade, downLoeadeOpen ,  extendname , school, teacher , isbn , edtion , picPath , fileInformation , isFinished , machinePath , smartSize, fileNetUpdateTime ,NodeMachine ,NodeFunction , URL ,Authenticate ,Login ,Passwords ,ProtocolProviderType , AcceptRanges ,MimeType , FileSize , LastModified ,machineIds ,inputOutputFlag,segmentItemCount,Attribute1 ,Attribute2 ,Attribute3 ,Attribute4 ,sourceIds) values ('" + downloadItem.LocalFile.ToString().Replace("'", "''") + "','" + downloadItem.requestedSegments.ToString() + "','" + downloadItem.createdDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "','" + downloadItem.SourceId.ToString() + "','" + downloadItem.Rubbish.ToString() + "','" + downloadItem.Subject.ToString() + "','" + downloadItem.FileName.ToString().Replace("'", "''") + "','" + downloadItem.Grade.ToString() + "','" + downloadItem.downLoeadeOpen.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.ExtName.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.School.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.TeacherName.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.ISBN.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.Edition.ContentText.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.Pic.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.Content.ContentText.ToString() + "','" + downloadItem.IsFinished.ToString() + "','" + downloadItem.SmartDownModelFromDown.MachinePath.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.FileSize.ToString() + "','" + downloadItem.SmartDownModelFromDown.Course.AddTime.ToString() + "','" + downloadItem.SmartDownModelFromDown.Node1.ToString() + "','" + downloadItem.SmartDownModelFromDown.Node2.ToString() + "','" + EncryptString(downloadItem.rl.URL.ToString()) + "','";

            string isAuthente;

            try
            {
                if (downloadItem.rl != null)
                {
                    isAuthente = downloadItem.rl.Authenticate.ToString() + "','" + downloadItem.rl.Login.ToString() + "','" + downloadItem.rl.Password.ToString() + "','" + downloadItem.rl.ProtocolProviderType.ToString() + "', ";
                    sql2 += isAuthente;
                }
            }
            catch (Exception)
            { }

            try
            {
                if (downloadItem.remoteInfo != null)
                {
                    bool bAcceptRanges = downloadItem.remoteInfo.AcceptRanges;
                    string MimeType = downloadItem.remoteInfo.MimeType.ToString();
                    long filesize = downloadItem.remoteInfo.FileSize;
                    DateTime lastmodifity = downloadItem.remoteInfo.LastModified;

                    isAuthente = "'" + bAcceptRanges.ToString() + "','" + MimeType + "','" + filesize.ToString() + "','" + lastmodifity.ToString() + "',";
                }
                else
                {
                    isAuthente = "'','','','',";
                }
                sql2 += isAuthente;
            }
            catch (Exception)
            { }

            sql2 = sql2 + "'" + downloadItem.machineIds.ToString().Replace(" ", "") + "'"
               + ",'" + downloadItem.inputOutputFlag + "'," + segmentCount + ",'" + downloadItem.Attribute1 + "','" 
               + downloadItem.Attribute2 + "','" + downloadItem.Attribute3 + "','" + downloadItem.Attribute4 
               + "','" + downloadItem.SourceIds + "')";

            if (stringSegmentXmlList.Count == downloadItem.Segments.Length)
            {
                stringXmlList.Add(sql2);
                stringXmlList.AddRange(stringSegmentXmlList);
            }
            else
            { 
                stringXmlList.Add(sql2);
            }

            #endregion
            return stringXmlList;
        }
        

        #endregion


        #region 启动优雅加载文件列表(EDBC)

        /// <summary>
        /// Merges loaded items into DownloadManager. Each SourceId is taken once, items marked
        /// Rubbish "2" are skipped, and an item whose URL and remote details match a live task is
        /// skipped too. Every other item is re-created with its segments. isLoadAdd is set when the
        /// list is empty or when an add is attempted.
        /// </summary>
        private static void LoadPersistedObjects(List<DownloadItem> downloads)
        {
            // SourceIds already handled; a repeated id is skipped.
            List<string> s = new List<string>();

            //获取下载任务
            IList<Downloader> Downloaders = DownloadManager.Instance.Downloads;

            // Live tasks keyed by URL, keeping the first task per URL.
            Dictionary<string, Downloader> downloadDic = new Dictionary<string, Downloader>();
            //修改当只添加不合法数据， 会导致死循环
            if (downloads.Count == 0) isLoadAdd = true;
          
            try
            { 
                int n = downloads.Count;
                
                // Rubbish value that causes a skip, and the inputOutputFlag value that skips the
                // time checks below.
                string wanChengZhuangTai = "2";
                string bufFinishedBefore = "0";
                int tempCount = 0;
                for (int i = 0; i < n; i++)
                {
                    try
                    {
                        if (!s.Contains(downloads[i].SourceId))
                        { 
                            s.Add(downloads[i].SourceId);   
                        } 
                        else
                        {
                            continue;
                        }
                        DownloadItem tempDownLoad = downloads[i];
                        string rubbish = tempDownLoad.Rubbish;
                        string inputOutputFlag = tempDownLoad.inputOutputFlag;
                        DateTime createTime = tempDownLoad.createdDateTime;

                        ResourceLocation rl = tempDownLoad.rl;
                        RemoteFileInfo rmtInfo = tempDownLoad.remoteInfo;

                        //判断是否已经完成
                        if (rubbish.Equals(wanChengZhuangTai)) continue;

                        bool isFind = false;

                        // tempCount lives outside the item loop, so live tasks are indexed once,
                        // when the first unskipped item reaches here. Tasks this loop adds later
                        // are not in the dictionary.
                        for (int Count = Downloaders.Count; tempCount < Count; tempCount++)
                        {
                            if (!downloadDic.ContainsKey(Downloaders[tempCount].ResourceLocation.URL.ToString()))
                            { 
                                downloadDic.Add(Downloaders[tempCount].ResourceLocation.URL.ToString(), Downloaders[tempCount]); 
                            }
                        }

                        // A hit needs rl.ToString() to give the same text as a live task's URL;
                        // the next test compares them again.
                        if (downloadDic.ContainsKey(rl.ToString()))
                        {
                            try
                            {
                                Downloader d = downloadDic[rl.ToString()];
                                RemoteFileInfo remoteFileInfo = d.RemoteFileInfo;
                                if (d.ResourceLocation.URL.ToString().Equals(rl.ToString()))
                                {
                                    // Counts as the same task when MIME type, size and range
                                    // support match and either inputOutputFlag is "0", or
                                    // LastModified and creation time also match. Example: flag
                                    // "1", same size and type, but a different creation time gives
                                    // no match, so the item is added alongside the live task.
                                    if (remoteFileInfo.MimeType.Equals(rmtInfo.MimeType) &&
                                        remoteFileInfo.FileSize == rmtInfo.FileSize &&
                                        remoteFileInfo.AcceptRanges == rmtInfo.AcceptRanges)
                                    {
                                        if (inputOutputFlag.Equals(bufFinishedBefore))
                                        {
                                            isFind = true;
                                            // continue skips the add for this item.
                                            continue;
                                        }
                                        else
                                        {
                                            if (remoteFileInfo.LastModified == rmtInfo.LastModified &&
                                                d.CreatedDateTime == createTime)
                                            {
                                                isFind = true;
                                                continue;
                                            }
                                        }
                                    }
                                }

                            }
                            catch (System.Exception)
                            { }
                        }

                        //没找到有相同名称的文件
                        if (!isFind)
                        {
                            // Set before the add, so a failing add still counts.
                            isLoadAdd = true;
                       
                            List<Segment> segments = new List<Segment>();
                            SegmentItem[] downSegments = tempDownLoad.Segments;
                            
                            // Null slots, left when fewer segment rows were read than the stored
                            // count, are skipped.
                            for (int ct = downSegments.Length, k=0; k<ct; k++)
                            {
                                SegmentItem segment=downSegments[k];
                                if (segment != null)
                                {
                                    Segment SegmentModel = new Segment();
                                    SegmentModel.Index = segment.Index;
                                    SegmentModel.InitialStartPosition = segment.InitialStartPositon;
                                    SegmentModel.StartPosition = segment.StartPositon;
                                    SegmentModel.EndPosition = segment.EndPosition;
                                    segments.Add(SegmentModel);
                                }
                            }
                            try
                            {
                                // Exceptions from Add are swallowed one item at a time.
                                DownloadManager.Instance.Add(rl, tempDownLoad.mirrors, tempDownLoad.LocalFile, tempDownLoad.SourceId, rubbish, tempDownLoad.Subject, tempDownLoad.FileName, tempDownLoad.Grade, tempDownLoad.downLoeadeOpen, segments, rmtInfo, tempDownLoad.requestedSegments, false, createTime, tempDownLoad.IsFinished, tempDownLoad.SmartDownModelFromDown, tempDownLoad.machineIds, inputOutputFlag, tempDownLoad.Attribute1, tempDownLoad.Attribute2, tempDownLoad.Attribute3, tempDownLoad.Attribute4, tempDownLoad.SourceIds, true);
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                    catch (System.Exception)
                    {}
                }

                s = null;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Byte positions of one segment: where it began, where fetching continues and where it
        /// ends; StartPositon minus InitialStartPositon is what has been fetched. SourceId is
        /// filled only for continuation rows read by LoadSavedListThreadForEDBC.
        /// </summary>
        [Serializable()]
        public class SegmentItem
        {
            public string SourceId;
            public int Index;
            public long InitialStartPositon;
            public long StartPositon;
            public long EndPosition;
        }

        /// <summary>
        /// Flat record between a live Downloader and its database rows or XML element. The
        /// Attribute fields and SourceIds start empty so that statement building does not meet
        /// null, while the other strings stay null until filled.
        /// </summary>
        public class DownloadItem
        {
            public string Attribute1 = "";
            public string Attribute2 = "";
            public string Attribute3 = "";
            public string Attribute4 = "";
            /// <summary>
            /// Ids joined by Util.MachineIdsPathSourceIds(); saves delete the rows of every id
            /// listed here.
            /// </summary>
            public string SourceIds = "";


            /// <summary>
            /// Main location; its URL is stored encrypted.
            /// </summary>
            public ResourceLocation rl;
            /// <summary>
            /// Mirror locations, kept in the XML layout; the database statements have no column for
            /// them.
            /// </summary>
            public ResourceLocation[] mirrors;

            public string LocalFile;

            public RemoteFileInfo remoteInfo;

            public int requestedSegments;
            public DateTime createdDateTime;

            public string SourceId;
            public string Rubbish;
            public string Subject;
            public string FileName;
            public string Grade;
            public string downLoeadeOpen;

            public string IsFinished;

            public string inputOutputFlag;

            /// <summary>
            /// Machine ids; the scan and XML import join them with the same separator as SourceIds.
            /// </summary>
            public string machineIds;

            public SmartDownModel SmartDownModelFromDown;

            /// <summary>
            /// May contain null slots when fewer segment rows were read than the stored count.
            /// </summary>
            public SegmentItem[] Segments;

            //是否已经从别处完成
            public bool finishedBefore;

        }
        #endregion

        #region ScanFile双击文件打开

        /// <summary>
        /// Raises the single-downloader form of the removed event if a handler is attached.
        /// </summary>
        protected void OnPipeDownloaderRemoved(Downloader d)
        {
            if (this.PipeDownloaderRemoved != null)
            {
                this.PipeDownloaderRemoved(this, new PersistedPipeEventArgs(d));
            }
        }
        protected void OnPipeDownloaderRemoved(List<Downloader> dList)
        {
            if (PipeDownloaderRemoved != null)
            {
                PipeDownloaderRemoved(this, new PersistedPipeEventArgs(dList));
            }
        }
        protected void OnPipeScanSendProgressInfo(int position, string progressInfo)
        {
            if (PipeScanSendProgressInfo != null)
            {
                PipeScanSendProgressInfo(this, new PersistedScanSendProgress(position, progressInfo));
            }
        }
        /// <summary>
        /// Replaces instead of merging. It first collects, for each item not marked Rubbish "2",
        /// the first live task with the same URL, and raises PipeDownloaderRemoved with them. It
        /// then re-adds every such item with its segments. isLoadAdd becomes true for an empty list
        /// or when any add is attempted.
        /// </summary>
        private void LoadPersistedObjectsForPipe(List<DownloadItem> downloads)
        {
            //获取下载任务
            IList<Downloader> Downloaders = DownloadManager.Instance.Downloads;
            //修改当只添加不合法数据， 会导致死循环
            if (downloads.Count == 0) isLoadAdd = true;
            List<Downloader> removeList = new List<Downloader>();
            try
            {

                for (int i = 0; i < downloads.Count; i++)
                {
                    //判断是否已经完成
                    string rubbish = downloads[i].Rubbish;
                    if (rubbish.Equals("2")) continue;
                                    
                    for (int j = 0; j < Downloaders.Count; j++)
                    {
                        if (Downloaders[j].ResourceLocation.URL.ToString() == (downloads[i].rl).ToString())
                        {
                            removeList.Add(Downloaders[j]);
                            j--;
                            break;
                        }
                    }
                }
                try
                {
                    // Handler exceptions are swallowed, so the re-add still happens.
                    OnPipeDownloaderRemoved(removeList);
                }
                catch (System.Exception)
                { }

                for (int i = 0; i < downloads.Count; i++)
                {

                    try
                    {

                        if (downloads[i].Rubbish.Equals("2")) continue;

                        // Set before the add, so a failed add still leads to the announcement.
                        isLoadAdd = true;

                        List<Segment> segments = new List<Segment>();

                        for (int j = 0; j < downloads[i].Segments.Length; j++)
                        {
                            if (downloads[i].Segments[j] != null)
                            {
                                Segment SegmentModel = new Segment();
                                SegmentModel.Index = downloads[i].Segments[j].Index;
                                SegmentModel.InitialStartPosition = downloads[i].Segments[j].InitialStartPositon;
                                SegmentModel.StartPosition = downloads[i].Segments[j].StartPositon;
                                SegmentModel.EndPosition = downloads[i].Segments[j].EndPosition;
                                segments.Add(SegmentModel);
                            }
                        }

                        // Items are added without checking for a live duplicate; removing old
                        // entries is left to the event handler.
                        DownloadManager.Instance.Add(downloads[i].rl, downloads[i].mirrors, downloads[i].LocalFile, downloads[i].SourceId, downloads[i].Rubbish, downloads[i].Subject, downloads[i].FileName, downloads[i].Grade, downloads[i].downLoeadeOpen, segments, downloads[i].remoteInfo, downloads[i].requestedSegments, false, downloads[i].createdDateTime, downloads[i].IsFinished, downloads[i].SmartDownModelFromDown, downloads[i].machineIds, downloads[i].inputOutputFlag, downloads[i].Attribute1, downloads[i].Attribute2, downloads[i].Attribute3, downloads[i].Attribute4, downloads[i].SourceIds, false);

                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            catch (System.Exception exp)
            {
                exp.ToString();
            }
        }

        /// <summary>
        /// Rewrites the rows of live tasks under the path lock, in batches of about 500. Each batch
        /// runs its two deletes and then its inserts in one ExecuteNonListQuery call, so rows of
        /// later batches stay untouched until their turn. Compaction always follows, and an empty
        /// list returns at once.
        /// </summary>
        public void UpdateDownloadItemListForEDBC(List<Downloader> downloaderList)
        {
            if (downloaderList.Count <= 0) return;

            string fileName = GetDatabaseFileForEDBC();

            lock (string.Intern(fileName))
            {
                try
                {
                    List<string> listForXls = new List<string>();

                    StringBuilder deleteDownLoadSQL = new StringBuilder();
                    StringBuilder deleteSegmentSQL = new StringBuilder();

                    deleteDownLoadSQL.Append("delete from DownloadItem  where sourceId IN (");
                    deleteSegmentSQL.Append("delete from SegmentItem  where sourceId IN (");

                    OleDBProviderHelper provider = new OleDBProviderHelper(fileName);

                    int i = 0;
                    for (; i < downloaderList.Count - 1; i++)
                    {
                        // Same boundaries as the other savers: non-zero multiples of 500 close a
                        // batch, and the last item closes the final one.
                        if (i != 0 && i % 500 == 0)
                        {
                            deleteDownLoadSQL.Append("'" + downloaderList[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')");
                            deleteSegmentSQL.Append("'" + downloaderList[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')");

                            DownloadItem downloadItem = DownLoaderToDownloadItem(downloaderList[i]);
                            List<string> s = AddDownloadItemToXmlNodeForEDBC(downloadItem);
                            listForXls.AddRange(s);

                            // Indexes 0 and 1 place the two deletes before the batch's inserts
                            // within the same call.
                            listForXls.Insert(0, deleteDownLoadSQL.ToString());
                            listForXls.Insert(1, deleteSegmentSQL.ToString());

                            if (listForXls.Count > 0)
                            {
                                provider.ExecuteNonListQuery(listForXls);
                                listForXls.Clear();
                            }

                            try
                            {
                                // Empties the builders so the next batch starts from the bare
                                // delete prefix.
                                deleteDownLoadSQL.Remove(0, deleteDownLoadSQL.Length);
                                deleteSegmentSQL.Remove(0, deleteSegmentSQL.Length);
                            }
                            catch (System.Exception)
                            { }

                            deleteDownLoadSQL.Append("delete from DownloadItem  where sourceId IN (");
                            deleteSegmentSQL.Append("delete from SegmentItem  where sourceId IN (");
                        }
                        else
                        {
                            DownloadItem downloadItem = DownLoaderToDownloadItem(downloaderList[i]);

                            deleteDownLoadSQL.Append("'" + downloaderList[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "',");
                            deleteSegmentSQL.Append("'" + downloaderList[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "',");

                            List<string> s = AddDownloadItemToXmlNodeForEDBC(downloadItem);
                            listForXls.AddRange(s);
                        }
                    }

                    deleteDownLoadSQL.Append("'" + downloaderList[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')");
                    deleteSegmentSQL.Append("'" + downloaderList[i].SourceIds.Replace(Util.MachineIdsPathSourceIds(), ",").Replace(",", "','") + "')");

                    DownloadItem lastDownloadItem = DownLoaderToDownloadItem(downloaderList[i]);
                    List<string> s2 = AddDownloadItemToXmlNodeForEDBC(lastDownloadItem);
                    listForXls.AddRange(s2);

                    // Final batch: deletes first, then inserts, in one call.
                    listForXls.Insert(0, deleteDownLoadSQL.ToString());
                    listForXls.Insert(1, deleteSegmentSQL.ToString());

                    if (listForXls.Count > 0)
                    {
                        provider.ExecuteNonListQuery(listForXls);
                        listForXls.Clear();
                    }

                    try
                    {
                        deleteDownLoadSQL.Remove(0, deleteDownLoadSQL.Length);
                        deleteSegmentSQL.Remove(0, deleteSegmentSQL.Length);
                    }
                    catch (System.Exception)
                    { }
                }
                catch (System.Exception)
                { }
            }

            try
            {
                CompressAccessDB c = new CompressAccessDB();
                c.Compact(fileName);
            }
            catch (System.Exception)
            { }
        }

        #endregion

        #region XML移植到数据库
        /// <summary>
        /// Imports one XML item. It converts the item, writes it to the database, merges it into
        /// DownloadManager, and announces on a new thread if that attempted an add. A missing
        /// required attribute throws out of this method.
        /// </summary>
        public void SaveDataFromXMLToAccess(System.Xml.XmlNode tempNode)
        {
            DownloadItem downloadItem = XMLNodeToDownloadItem(tempNode);
            if (downloadItem == null) return;
            List<DownloadItem> downloadInfoToSave = new List<DownloadItem>();
            downloadInfoToSave.Add(downloadItem);
            SaveObjectsForCloseSoftForEDBC(downloadInfoToSave);

            // Cleared so that the announcement reflects only this import.
            isLoadAdd = false;

            LoadPersistedObjects(downloadInfoToSave);

            if (isLoadAdd)
            {
                Thread tt2 = new Thread(UpdateLoadDataFinishedThread);
                tt2.Start();
            }
        }
        /// <summary>
        /// Reads the layout written by AddDownloadItemToXmlNode. Required attributes are read
        /// directly, so a missing one throws a NullReferenceException to the caller. The rls,
        /// mirrors, remoteInfos and Segments children are each read in their own try, so a failure
        /// there only leaves that part unset.
        /// </summary>
        private DownloadItem XMLNodeToDownloadItem(System.Xml.XmlNode tempNode)
        {
            DownloadItem downloadItem = new DownloadItem();
            downloadItem.SourceId = tempNode.Attributes["sourceId"].Value;
            downloadItem.LocalFile = tempNode.Attributes["lf"].Value;
            downloadItem.requestedSegments = int.Parse(tempNode.Attributes["segCnt"].Value);
            downloadItem.createdDateTime = DateTime.Parse(tempNode.Attributes["dt"].Value);
            downloadItem.Rubbish = tempNode.Attributes["rub"].Value;
            downloadItem.Subject = tempNode.Attributes["subject"].Value;
            downloadItem.FileName = tempNode.Attributes["fn"].Value;
            downloadItem.Grade = tempNode.Attributes["grade"].Value;
            downloadItem.downLoeadeOpen = tempNode.Attributes["downLoeadeOpen"].Value;
            downloadItem.SmartDownModelFromDown = new SmartDownModel();

            downloadItem.SmartDownModelFromDown.Course = new Course();
            downloadItem.SmartDownModelFromDown.Course.ExtName = tempNode.Attributes["extendname"].Value;
            downloadItem.SmartDownModelFromDown.Course.School = tempNode.Attributes["school"].Value;
            downloadItem.SmartDownModelFromDown.Course.TeacherName = tempNode.Attributes["teacher"].Value;
            downloadItem.SmartDownModelFromDown.Course.ISBN = tempNode.Attributes["isbn"].Value;
            downloadItem.SmartDownModelFromDown.Course.Edition = new CourseContent();
            downloadItem.SmartDownModelFromDown.Course.Edition.ContentText = tempNode.Attributes["edtion"].Value;
            downloadItem.SmartDownModelFromDown.Course.Pic = tempNode.Attributes["picPath"].Value;
            downloadItem.SmartDownModelFromDown.Course.Content = new CourseContent();
            downloadItem.SmartDownModelFromDown.Course.Content.ContentText = tempNode.Attributes["fileInformation"].Value;
            downloadItem.IsFinished = tempNode.Attributes["isFinished"].Value;
            // Commas in the XML become the machine-id separator used in the database.
            downloadItem.SmartDownModelFromDown.MachinePath = tempNode.Attributes["machinePath"].Value.Replace(",", Util.MachineIdsPathSourceIds());
            downloadItem.SmartDownModelFromDown.Course.FileSize = tempNode.Attributes["smartSize"].Value;
            downloadItem.SmartDownModelFromDown.Course.AddTime = tempNode.Attributes["fileNetUpdateTime"].Value;
            downloadItem.SmartDownModelFromDown.Node1 = tempNode.Attributes["NodeMachine"].Value;
            downloadItem.SmartDownModelFromDown.Node2 = tempNode.Attributes["NodeFunction"].Value;


            // Every imported item gets inputOutputFlag "0", which LoadPersistedObjects treats as
            // matching a live task on MIME type, size and range support alone.
            downloadItem.inputOutputFlag = "0";
            downloadItem.machineIds = tempNode.Attributes["machineIds"].Value.Replace(",", Util.MachineIdsPathSourceIds());

            downloadItem.Attribute1 = tempNode.Attributes["Attribute1"].Value;
            downloadItem.Attribute2 = tempNode.Attributes["Attribute2"].Value;
            downloadItem.Attribute3 = tempNode.Attributes["Attribute3"].Value;
            downloadItem.Attribute4 = tempNode.Attributes["Attribute4"].Value;

            try
            {
                downloadItem.SourceIds = tempNode.Attributes["SourceIds"].Value.Replace(",", Util.MachineIdsPathSourceIds());
            }
            catch (System.Exception)
            { }

            try
            {
                System.Xml.XmlNode node1 = tempNode.SelectSingleNode("rls");
                System.Xml.XmlNodeList node1List = node1.SelectNodes("rl");
                for (int i = 0; i < node1List.Count; i++)
                {
                    System.Xml.XmlNode node = node1List[i];

                    ResourceLocation rl = new ResourceLocation();
                    rl.URL = DecryptString(node.Attributes["URL"].Value);
                    rl.Authenticate = bool.Parse(node.Attributes["Authenticate"].Value);
                    rl.Login = node.Attributes["Login"].Value;
                    rl.Password = node.Attributes["Password"].Value;
                    rl.ProtocolProviderType = node.Attributes["ProtocolProviderType"].Value;

                    // With several rl children, the last one wins.
                    downloadItem.rl = rl;
                }
            }
            catch (System.Exception)
            {
            }
            int count = 0;
            try
            {
                System.Xml.XmlNode node1 = tempNode.SelectSingleNode("mirrors");
                System.Xml.XmlNodeList node1List = node1.SelectNodes("mirror");
                count = node1List.Count;
                ResourceLocation[] mirrors = new ResourceLocation[count];
                for (int i = 0; i < node1List.Count; i++)
                {
                    System.Xml.XmlNode node = node1List[i];
                    ResourceLocation rl = new ResourceLocation();
                    // A mirror without a URL leaves its slot null.
                    if (node.Attributes["URL"] != null)
                    {
                        rl.URL = DecryptString(node.Attributes["URL"].Value);
                        rl.Authenticate = bool.Parse(node.Attributes["Authenticate"].Value);
                        rl.Login = node.Attributes["Login"].Value;
                        rl.Password = node.Attributes["Password"].Value;
                        rl.ProtocolProviderType = node.Attributes["ProtocolProviderType"].Value;
                        mirrors[i] = rl;
                    }
                }
                downloadItem.mirrors = mirrors;
            }
            catch (System.Exception)
            {
            }

            try
            {
                System.Xml.XmlNode node1 = tempNode.SelectSingleNode("remoteInfos");

                System.Xml.XmlNodeList node1List = node1.SelectNodes("remoteInfo");
                for (int i = 0; i < node1List.Count; i++)
                {
                    System.Xml.XmlNode node = node1List[i];

                    RemoteFileInfo remoteInfo = new RemoteFileInfo();
                    // remoteInfo stays null when the element has no attributes, which is how items
                    // without remote info are written.
                    if (node.Attributes["AcceptRanges"] != null)
                    {
                        remoteInfo.AcceptRanges = bool.Parse(node.Attributes["AcceptRanges"].Value);
                        remoteInfo.MimeType = node.Attributes["MimeType"].Value;
                        remoteInfo.FileSize = long.Parse(node.Attributes["FileSize"].Value);
                        remoteInfo.LastModified = DateTime.Parse(node.Attributes["LastModified"].Value);
                        downloadItem.remoteInfo = remoteInfo;
                    }
                }
            }
            catch (System.Exception)
            {
            }

            try
            {
                System.Xml.XmlNode node1 = tempNode.SelectSingleNode("Segments");
                System.Xml.XmlNodeList node1List = node1.SelectNodes("SegmentItem");
                count = node1List.Count;
                // No SegmentItem children gives one segment from 0, with start and end both at the
                // file size, so the task counts as fully downloaded. If remoteInfo is null this
                // throws, the catch takes it, and Segments stays null.
                if (count == 0)
                {
                    SegmentItem[] exSegmentItem = new SegmentItem[1];
                    for (int n = 0; n < 1; n++)
                    {
                        System.Xml.XmlNode exBak = node1List[n];
                        SegmentItem segmentItem = new SegmentItem();
                        segmentItem.Index = 0;
                        segmentItem.InitialStartPositon = 0;
                        segmentItem.StartPositon = downloadItem.remoteInfo.FileSize;
                        segmentItem.EndPosition = downloadItem.remoteInfo.FileSize;
                        exSegmentItem[n] = segmentItem;
                    }
                    downloadItem.Segments = exSegmentItem;
                    // The full-size segment stands; the empty list below would replace it.
                    return downloadItem;
                }

                SegmentItem[] segmentItemArray = new SegmentItem[count];

                for (int i = 0; i < node1List.Count; i++)
                {
                    System.Xml.XmlNode node = node1List[i];
                    SegmentItem segmentItem = new SegmentItem();
                    segmentItem.Index = int.Parse(node.Attributes["i"].Value);
                    segmentItem.InitialStartPositon = long.Parse(node.Attributes["isp"].Value);
                    segmentItem.StartPositon = long.Parse(node.Attributes["sp"].Value);
                    segmentItem.EndPosition = long.Parse(node.Attributes["ep"].Value);
                    segmentItemArray[i] = segmentItem;
                }
                downloadItem.Segments = segmentItemArray;
            }
            catch (System.Exception)
            {
            }
            return downloadItem;
        }
        #endregion

        #region 加载XML到临时文件以支持刷新

        /// <summary>
        /// Returns one element per task in the given database file. The elements belong to a new
        /// XmlDocument but are not attached to it, so a caller must import them to use them in
        /// another document.
        /// </summary>
        public List<XmlElement> GetDataXMLFormatByFileName(string fileName)
        {
            List<DownloadItem> downloadItemList = LoadSavedListThreadByFileNameForEDBC(fileName);

            XmlDocument myDoc = new XmlDocument();
            List<XmlElement> xmlElementList = AddDownloadItemToXmlNode(downloadItemList, ref myDoc);

            return xmlElementList;
        }


        /// <summary>
        /// 从EDBC加载并返回XML类型数据
        /// </summary>
        /// <returns></returns>
        private List<DownloadItem> LoadSavedListThreadByFileNameForEDBC(string fileName)
        {
            // Same lock key as the other methods that lock a database path; the path given need
            // not be downloads.EDBC.
            lock (string.Intern(fileName))
            {
                DownloadItem downloadItem = new DownloadItem();
                List<DownloadItem> downloadlist = new List<DownloadItem>();
                Hashtable fileProgressHashtable = new Hashtable();

                // Selects every column, including picpath, the credentials and Attribute1–3, which
                // the startup loader skips, with no filter.
                string sql = "select  a.lf,a.segcnt,a.dt,a.sourceid,a.rub,a.subject,a.fn,a.grade,a.downloeadeopen,a.extendname,a.school,a.teacher,a.isbn,a.edtion,a.picpath,a.fileinformation,a.isfinished,a.machinepath,a.smartsize,a.filenetupdatetime,a.nodemachine,a.nodefunction,a.url,a.authenticate,a.login,a.passwords,a.ProtocolProviderType,a.acceptranges, a.mimetype,a.filesize,a.lastmodified,a.machineids,a.inputoutputflag,a.segmentitemcount,a.attribute1,a.attribute2,a.attribute3,a.attribute4,a.sourceids ,b.i,b.isp, b.sp,b.ep  from DownloadItem a left join SegmentItem b on  a.sourceId=b.SourceId  group by a.lf,a.segcnt,a.dt,a.sourceid,a.rub,a.subject,a.fn,a.grade,a.downloeadeopen,a.extendname,a.school,a.teacher,a.isbn,a.edtion,a.picpath,a.fileinformation,a.isfinished,a.machinepath,a.smartsize,a.filenetupdatetime,a.nodemachine,a.nodefunction,a.url,a.authenticate,a.login,a.passwords,a.ProtocolProviderType,a.acceptranges, a.mimetype,a.filesize,a.lastmodified,a.machineids,a.inputoutputflag,a.segmentitemcount,a.attribute1,a.attribute2,a.attribute3,a.attribute4,a.sourceids ,b.i,b.isp, b.sp,b.ep order by a.sourceid,b.i";

                OleDBProviderHelper provider = new OleDBProviderHelper(fileName);
                DataSet dataSet = provider.ExecuteQueryReturnDataSet(sql);
                try
                {
                    if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                    {
                        DataTable dataTable = dataSet.Tables[0];
                        SegmentItem[] exSegmentItem = new SegmentItem[0];
                        int count = dataTable.Rows.Count;
                        int segmentFlag = 0;

                        int second = 0;
                        for (int i = 0; i < count; i++)
                        {
                            try
                            {
                                DataRow dr = dataTable.Rows[i];
                                // Read on every row, and a task is complete when segmentFlag
                                // reaches it. No sourceId check is made, so each task must have
                                // exactly this many rows. Example: a count of 3 means rows 1–3
                                // fill slots 0–2, and the task is added after the third row.
                                second = int.Parse(dr["segmentItemCount"].ToString());
                                if (segmentFlag == 0)  //新建数据
                                {
                                    downloadItem = new DownloadItem();
                                    // With a count of 0 the array is empty, so the slot store
                                    // below throws and is absorbed; segmentFlag 1 ≥ 0 then closes
                                    // the task at once.
                                    exSegmentItem = new SegmentItem[second];

                                    string sourceId = dr["sourceId"].ToString();

                                    downloadItem.SourceId = sourceId;

                                    downloadItem.LocalFile = dr["lf"].ToString();
                                    downloadItem.requestedSegments = int.Parse(dr["segCnt"].ToString());
                                    downloadItem.createdDateTime = DateTime.Parse(dr["dt"].ToString());
                                    downloadItem.Rubbish = dr["rub"].ToString();
                                    downloadItem.Subject = dr["subject"].ToString();
                                    downloadItem.FileName = dr["fn"].ToString();
                                    downloadItem.Grade = dr["grade"].ToString();
                                    downloadItem.downLoeadeOpen = dr["downLoeadeOpen"].ToString();

                                    downloadItem.inputOutputFlag = dr["inputOutputFlag"].ToString();
                                    downloadItem.machineIds = dr["machineIds"].ToString();

                                    downloadItem.SmartDownModelFromDown = new SmartDownModel();

                                    downloadItem.SmartDownModelFromDown.Course = new Course();
                                    downloadItem.SmartDownModelFromDown.Course.ExtName = dr["extendname"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.School = dr["school"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.TeacherName = dr["teacher"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.ISBN = dr["isbn"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.Edition = new CourseContent();
                                    downloadItem.SmartDownModelFromDown.Course.Edition.ContentText = dr["edtion"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.Pic = dr["picPath"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.Content = new CourseContent();
                                    downloadItem.SmartDownModelFromDown.Course.Content.ContentText = dr["fileInformation"].ToString();
                                    downloadItem.IsFinished = dr["isFinished"].ToString();
                                    downloadItem.SmartDownModelFromDown.MachinePath = dr["machinePath"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.FileSize = dr["smartSize"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.AddTime = dr["fileNetUpdateTime"].ToString();
                                    downloadItem.SmartDownModelFromDown.Node1 = dr["NodeMachine"].ToString();
                                    downloadItem.SmartDownModelFromDown.Node2 = dr["NodeFunction"].ToString();


                                    downloadItem.Attribute1 = dr["Attribute1"].ToString();
                                    downloadItem.Attribute2 = dr["Attribute2"].ToString();
                                    downloadItem.Attribute3 = dr["Attribute3"].ToString();
                                    downloadItem.Attribute4 = dr["Attribute4"].ToString();

                                    try
                                    {
                                        downloadItem.SourceIds = dr["SourceIds"].ToString();
                                    }
                                    catch (System.Exception)
                                    { }

                                    try
                                    {
                                        ResourceLocation rl = new ResourceLocation();
                                        rl.URL = DecryptString(dr["URL"].ToString());
                                        rl.Authenticate = bool.Parse(dr["Authenticate"].ToString());
                                        rl.Login = dr["Login"].ToString();
                                        rl.Password = dr["Passwords"].ToString();
                                        rl.ProtocolProviderType = dr["ProtocolProviderType"].ToString();

                                        downloadItem.rl = rl;
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                    try
                                    {
                                        RemoteFileInfo remoteInfo = new RemoteFileInfo();
                                        remoteInfo.AcceptRanges = bool.Parse(dr["AcceptRanges"].ToString());
                                        remoteInfo.MimeType = dr["MimeType"].ToString();
                                        remoteInfo.FileSize = long.Parse(dr["FileSize"].ToString());
                                        remoteInfo.LastModified = DateTime.Parse(dr["LastModified"].ToString());

                                        downloadItem.remoteInfo = remoteInfo;
                                    }
                                    catch (System.Exception)
                                    {
                                    }

                                    try
                                    {
                                        SegmentItem segmentItem = new SegmentItem();
                                        segmentItem.Index = int.Parse(dr["i"].ToString());
                                        segmentItem.InitialStartPositon = long.Parse(dr["isp"].ToString());
                                        segmentItem.StartPositon = long.Parse(dr["sp"].ToString());
                                        segmentItem.EndPosition = long.Parse(dr["ep"].ToString());
                                        exSegmentItem[segmentFlag] = segmentItem;
                                    }
                                    catch (System.Exception e)
                                    {
                                        e.ToString();
                                    }

                                    segmentFlag++;
                                }
                                else // 添加分段信息.
                                {
                                    try
                                    {
                                        SegmentItem segmentItem = new SegmentItem();
                                        segmentItem.Index = int.Parse(dr["i"].ToString());
                                        segmentItem.InitialStartPositon = long.Parse(dr["isp"].ToString());
                                        segmentItem.StartPositon = long.Parse(dr["sp"].ToString());
                                        segmentItem.EndPosition = long.Parse(dr["ep"].ToString());
                                        exSegmentItem[segmentFlag] = segmentItem;
                                    }
                                    catch (System.Exception e)
                                    {
                                        e.ToString();
                                    }
                                    segmentFlag++;
                                }

                                if (segmentFlag >= second)
                                {
                                    if (downloadItem != null)
                                    {
                                        downloadItem.Segments = exSegmentItem;
                                        downloadlist.Add(downloadItem);
                                        segmentFlag = 0;
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                                // A failing row triggers removal of rows with a non-numeric
                                // sourceId from downloads.EDBC.
                                DeleteDownloadsNull();
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                return downloadlist;
            }

        }

        /// <summary>
        /// 采用数据库的形式来存放数据
        /// </summary>
        /// <param name="downloadItemList"></param>
        /// <param name="myDoc"></param>
        /// <returns></returns>
        private List<XmlElement> AddDownloadItemToXmlNode(List<DownloadItem> downloadItemList, ref XmlDocument myDoc)
        {

            // Serializes tasks into the layout read back by XMLNodeToDownloadItem and
            // LoadSavedListForXML: attributes for scalar fields, then rls/rl with the encrypted
            // URL, mirrors/mirror, remoteInfos/remoteInfo and Segments/SegmentItem. A task that
            // fails before its rl element is built is left out; failures in later children drop
            // only that child's content.
            List<XmlElement> xmlElementList = new List<XmlElement>();
            for (int i = 0; i < downloadItemList.Count; i++)
            {
                try
                {
                    DownloadItem downloadItem = downloadItemList[i];
                    XmlElement downLoadItem = myDoc.CreateElement("DownloadItem");


                    downLoadItem.SetAttribute("lf", downloadItem.LocalFile.ToString());
                    downLoadItem.SetAttribute("segCnt", downloadItem.requestedSegments.ToString());
                    downLoadItem.SetAttribute("dt", downloadItem.createdDateTime.ToString("yyyy-MM-dd hh:mm:ss"));
                    downLoadItem.SetAttribute("sourceId", downloadItem.SourceId.ToString());
                    downLoadItem.SetAttribute("rub", downloadItem.Rubbish.ToString());
                    downLoadItem.SetAttribute("subject", downloadItem.Subject.ToString());
                    downLoadItem.SetAttribute("fn", downloadItem.FileName.ToString());
                    downLoadItem.SetAttribute("grade", downloadItem.Grade.ToString());
                    downLoadItem.SetAttribute("downLoeadeOpen", downloadItem.downLoeadeOpen.ToString());

                    downLoadItem.SetAttribute("extendname", downloadItem.SmartDownModelFromDown.Course.ExtName.ToString());
                    downLoadItem.SetAttribute("school", downloadItem.SmartDownModelFromDown.Course.School.ToString());
                    downLoadItem.SetAttribute("teacher", downloadItem.SmartDownModelFromDown.Course.TeacherName.ToString());
                    downLoadItem.SetAttribute("isbn", downloadItem.SmartDownModelFromDown.Course.ISBN.ToString());
                    downLoadItem.SetAttribute("edtion", downloadItem.SmartDownModelFromDown.Course.Edition.ContentText.ToString());
                    downLoadItem.SetAttribute("picPath", downloadItem.SmartDownModelFromDown.Course.Pic.ToString());
                    downLoadItem.SetAttribute("fileInformation", downloadItem.SmartDownModelFromDown.Course.Content.ContentText.ToString());
                    downLoadItem.SetAttribute("isFinished", downloadItem.IsFinished.ToString());
                    downLoadItem.SetAttribute("machinePath", downloadItem.SmartDownModelFromDown.MachinePath.ToString());
                    downLoadItem.SetAttribute("smartSize", downloadItem.SmartDownModelFromDown.Course.FileSize.ToString());
                    downLoadItem.SetAttribute("fileNetUpdateTime", downloadItem.SmartDownModelFromDown.Course.AddTime.ToString());
                    downLoadItem.SetAttribute("NodeMachine", downloadItem.SmartDownModelFromDown.Node1.ToString());
                    downLoadItem.SetAttribute("NodeFunction", downloadItem.SmartDownModelFromDown.Node2.ToString());

                    downLoadItem.SetAttribute("machineIds", downloadItem.machineIds.ToString());

                    downLoadItem.SetAttribute("inputOutputFlag", downloadItem.inputOutputFlag.ToString());

                    downLoadItem.SetAttribute("Attribute1", downloadItem.Attribute1.ToString());
                    downLoadItem.SetAttribute("Attribute2", downloadItem.Attribute2.ToString());
                    downLoadItem.SetAttribute("Attribute3", downloadItem.Attribute3.ToString());
                    downLoadItem.SetAttribute("Attribute4", downloadItem.Attribute4.ToString());
                    try
                    {
                        downLoadItem.SetAttribute("SourceIds", downloadItem.SourceIds.ToString());
                    }
                    catch (System.Exception)
                    { }

                    XmlElement downLoadItemResourceLocation = myDoc.CreateElement("rls");
                    downLoadItem.AppendChild(downLoadItemResourceLocation);

                    XmlElement downLoadItemResourceLocationInfo = myDoc.CreateElement("rl");
                    // The URL is encrypted again for the XML, since it was decrypted when the item
                    // was read.
                    downLoadItemResourceLocationInfo.SetAttribute("URL", EncryptString(downloadItem.rl.URL.ToString()));
                    downLoadItemResourceLocationInfo.SetAttribute("Authenticate", downloadItem.rl.Authenticate.ToString());
                    downLoadItemResourceLocationInfo.SetAttribute("Login", downloadItem.rl.Login.ToString());
                    downLoadItemResourceLocationInfo.SetAttribute("Password", downloadItem.rl.Password.ToString());
                    downLoadItemResourceLocationInfo.SetAttribute("ProtocolProviderType", downloadItem.rl.ProtocolProviderType.ToString());

                    downLoadItemResourceLocation.AppendChild(downLoadItemResourceLocationInfo);
                    try
                    {

                        XmlElement downLoadItemMarriors = myDoc.CreateElement("mirrors");
                        downLoadItem.AppendChild(downLoadItemMarriors);
                        for (int marriorsIndex = 0; marriorsIndex < downloadItem.mirrors.Length; marriorsIndex++)
                        {
                            XmlElement downLoadItemResourceLocationMarriors = myDoc.CreateElement("mirror");
                            downLoadItemResourceLocationMarriors.SetAttribute("URL", EncryptString(downloadItem.mirrors[marriorsIndex].URL.ToString()));
                            downLoadItemResourceLocationMarriors.SetAttribute("Authenticate", downloadItem.mirrors[marriorsIndex].Authenticate.ToString());
                            downLoadItemResourceLocationMarriors.SetAttribute("Login", downloadItem.mirrors[marriorsIndex].Login.ToString());
                            downLoadItemResourceLocationMarriors.SetAttribute("Password", downloadItem.mirrors[marriorsIndex].Password.ToString());
                            downLoadItemResourceLocationMarriors.SetAttribute("ProtocolProviderType", downloadItem.mirrors[marriorsIndex].ProtocolProviderType.ToString());

                            downLoadItemMarriors.AppendChild(downLoadItemResourceLocationMarriors);
                        }
                    }
                    catch (System.Exception)
                    { }

                    try
                    {

                        XmlElement downLoadItemRemoteInfos = myDoc.CreateElement("remoteInfos");
                        downLoadItem.AppendChild(downLoadItemRemoteInfos);

                        // An empty remoteInfo element is written when the task has none; readers
                        // test for the AcceptRanges attribute.
                        XmlElement downLoadItemRemoteInfo = myDoc.CreateElement("remoteInfo");
                        if (downloadItem.remoteInfo != null)
                        {
                            downLoadItemRemoteInfo.SetAttribute("AcceptRanges", downloadItem.remoteInfo.AcceptRanges.ToString());
                            downLoadItemRemoteInfo.SetAttribute("MimeType", downloadItem.remoteInfo.MimeType.ToString());
                            downLoadItemRemoteInfo.SetAttribute("FileSize", downloadItem.remoteInfo.FileSize.ToString());
                            downLoadItemRemoteInfo.SetAttribute("LastModified", downloadItem.remoteInfo.LastModified.ToString());
                        }
                        downLoadItemRemoteInfos.AppendChild(downLoadItemRemoteInfo);
                    }
                    catch (System.Exception)
                    { }

                    try
                    {

                        XmlElement downSegments = myDoc.CreateElement("Segments");
                        downLoadItem.AppendChild(downSegments);

                        for (int marriorsIndex = 0; marriorsIndex < downloadItem.Segments.Length; marriorsIndex++)
                        {
                            XmlElement downSegment = myDoc.CreateElement("SegmentItem");
                            downSegment.SetAttribute("i", downloadItem.Segments[marriorsIndex].Index.ToString());
                            downSegment.SetAttribute("isp", downloadItem.Segments[marriorsIndex].InitialStartPositon.ToString());
                            downSegment.SetAttribute("sp", downloadItem.Segments[marriorsIndex].StartPositon.ToString());
                            downSegment.SetAttribute("ep", downloadItem.Segments[marriorsIndex].EndPosition.ToString());
                            downSegments.AppendChild(downSegment);
                        }
                    }
                    catch (System.Exception)
                    { }
                    xmlElementList.Add(downLoadItem);
                }
                catch (System.Exception)
                { }
            }
            return xmlElementList;
        }

        #endregion

        #region 加载Xml数据到临时内存

        /// <summary>
        /// Looks up one task by sourceId and returns it as an element of a new document, not
        /// attached to it. An unknown id gives an element with no attributes, because the empty
        /// item throws at its first null field.
        /// </summary>
        public XmlNode GetDataXMLFormatByID(string sourceId)
        {
            DownloadItem downloadItem = LoadSavedListThreadForXMLEDBC(sourceId);

            XmlDocument myDoc = new XmlDocument();
            XmlElement downLoadItem = AddDownloadItemToXmlNode(downloadItem, ref myDoc);

            return downLoadItem;
        }


        /// <summary>
        /// 从EDBC加载并返回XML类型数据
        /// </summary>
        /// <returns></returns>
        private DownloadItem LoadSavedListThreadForXMLEDBC(string sourceId)
        {
            // Loads a single task; the id has its apostrophes doubled before it goes into the
            // query.
            string fileName = GetDatabaseFileForEDBC();

            lock (string.Intern(fileName))
            {
                DownloadItem downloadItem = new DownloadItem();

                Hashtable fileProgressHashtable = new Hashtable();

                string sql = "select  a.lf,a.segcnt,a.dt,a.sourceid,a.rub,a.subject,a.fn,a.grade,a.downloeadeopen,a.extendname,a.school,a.teacher,a.isbn,a.edtion,a.picpath,a.fileinformation,a.isfinished,a.machinepath,a.smartsize,a.filenetupdatetime,a.nodemachine,a.nodefunction,a.url,a.authenticate,a.login,a.passwords,a.ProtocolProviderType,a.acceptranges, a.mimetype,a.filesize,a.lastmodified,a.machineids,a.inputoutputflag,a.segmentitemcount,a.attribute1,a.attribute2,a.attribute3,a.attribute4,a.sourceids ,b.i,b.isp, b.sp,b.ep  from DownloadItem a left join SegmentItem b on  a.sourceId=b.SourceId where a.sourceId='" + (sourceId == null ? null : sourceId.Replace("'", "''")) + "'   group by a.lf,a.segcnt,a.dt,a.sourceid,a.rub,a.subject,a.fn,a.grade,a.downloeadeopen,a.extendname,a.school,a.teacher,a.isbn,a.edtion,a.picpath,a.fileinformation,a.isfinished,a.machinepath,a.smartsize,a.filenetupdatetime,a.nodemachine,a.nodefunction,a.url,a.authenticate,a.login,a.passwords,a.ProtocolProviderType,a.acceptranges, a.mimetype,a.filesize,a.lastmodified,a.machineids,a.inputoutputflag,a.segmentitemcount,a.attribute1,a.attribute2,a.attribute3,a.attribute4,a.sourceids ,b.i,b.isp, b.sp,b.ep order by a.sourceid,b.i";

                OleDBProviderHelper provider = new OleDBProviderHelper(fileName);
                DataSet dataSet = provider.ExecuteQueryReturnDataSet(sql);
                try
                {
                    if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                    {
                        DataTable dataTable = dataSet.Tables[0];
                        SegmentItem[] exSegmentItem = new SegmentItem[0];
                        int count = dataTable.Rows.Count;
                        int segmentFlag = 0;

                        int second = 0;
                        for (int i = 0; i < count; i++)
                        {
                            try
                            {
                                DataRow dr = dataTable.Rows[i];
                                second = int.Parse(dr["segmentItemCount"].ToString());
                                if (segmentFlag == 0)  //新建数据
                                {
                                    downloadItem = new DownloadItem();
                                    exSegmentItem = new SegmentItem[second];

                                    string curSourceId = dr["sourceId"].ToString();

                                    downloadItem.SourceId = curSourceId;

                                    downloadItem.LocalFile = dr["lf"].ToString();
                                    downloadItem.requestedSegments = int.Parse(dr["segCnt"].ToString());
                                    downloadItem.createdDateTime = DateTime.Parse(dr["dt"].ToString());
                                    downloadItem.Rubbish = dr["rub"].ToString();
                                    downloadItem.Subject = dr["subject"].ToString();
                                    downloadItem.FileName = dr["fn"].ToString();
                                    downloadItem.Grade = dr["grade"].ToString();
                                    downloadItem.downLoeadeOpen = dr["downLoeadeOpen"].ToString();

                                    downloadItem.inputOutputFlag = dr["inputOutputFlag"].ToString();
                                    downloadItem.machineIds = dr["machineIds"].ToString();

                                    downloadItem.SmartDownModelFromDown = new SmartDownModel();

                                    downloadItem.SmartDownModelFromDown.Course = new Course();
                                    downloadItem.SmartDownModelFromDown.Course.ExtName = dr["extendname"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.School = dr["school"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.TeacherName = dr["teacher"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.ISBN = dr["isbn"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.Edition = new CourseContent();
                                    downloadItem.SmartDownModelFromDown.Course.Edition.ContentText = dr["edtion"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.Pic = dr["picPath"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.Content = new CourseContent();
                                    downloadItem.SmartDownModelFromDown.Course.Content.ContentText = dr["fileInformation"].ToString();
                                    downloadItem.IsFinished = dr["isFinished"].ToString();
                                    downloadItem.SmartDownModelFromDown.MachinePath = dr["machinePath"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.FileSize = dr["smartSize"].ToString();
                                    downloadItem.SmartDownModelFromDown.Course.AddTime = dr["fileNetUpdateTime"].ToString();
                                    downloadItem.SmartDownModelFromDown.Node1 = dr["NodeMachine"].ToString();
                                    downloadItem.SmartDownModelFromDown.Node2 = dr["NodeFunction"].ToString();

                                    downloadItem.Attribute1 = dr["Attribute1"].ToString();
                                    downloadItem.Attribute2 = dr["Attribute2"].ToString();
                                    downloadItem.Attribute3 = dr["Attribute3"].ToString();
                                    downloadItem.Attribute4 = dr["Attribute4"].ToString();
                                    try
                                    {
                                        downloadItem.SourceIds = dr["SourceIds"].ToString();
                                    }
                                    catch (System.Exception)
                                    { }


                                    try
                                    {
                                        ResourceLocation rl = new ResourceLocation();
                                        rl.URL = DecryptString(dr["URL"].ToString());
                                        rl.Authenticate = bool.Parse(dr["Authenticate"].ToString());
                                        rl.Login = dr["Login"].ToString();
                                        rl.Password = dr["Passwords"].ToString();
                                        rl.ProtocolProviderType = dr["ProtocolProviderType"].ToString();

                                        downloadItem.rl = rl;
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                    try
                                    {
                                        RemoteFileInfo remoteInfo = new RemoteFileInfo();
                                        remoteInfo.AcceptRanges = bool.Parse(dr["AcceptRanges"].ToString());
                                        remoteInfo.MimeType = dr["MimeType"].ToString();
                                        remoteInfo.FileSize = long.Parse(dr["FileSize"].ToString());
                                        remoteInfo.LastModified = DateTime.Parse(dr["LastModified"].ToString());

                                        downloadItem.remoteInfo = remoteInfo;
                                    }
                                    catch (System.Exception)
                                    {
                                    }

                                    try
                                    {
                                        SegmentItem segmentItem = new SegmentItem();
                                        segmentItem.Index = int.Parse(dr["i"].ToString());
                                        segmentItem.InitialStartPositon = long.Parse(dr["isp"].ToString());
                                        segmentItem.StartPositon = long.Parse(dr["sp"].ToString());
                                        segmentItem.EndPosition = long.Parse(dr["ep"].ToString());
                                        exSegmentItem[segmentFlag] = segmentItem;
                                    }
                                    catch (System.Exception e)
                                    {
                                        e.ToString();
                                    }

                                    segmentFlag++;
                                }
                                else // 添加分段信息.
                                {
                                    try
                                    {
                                        SegmentItem segmentItem = new SegmentItem();
                                        segmentItem.Index = int.Parse(dr["i"].ToString());
                                        segmentItem.InitialStartPositon = long.Parse(dr["isp"].ToString());
                                        segmentItem.StartPositon = long.Parse(dr["sp"].ToString());
                                        segmentItem.EndPosition = long.Parse(dr["ep"].ToString());
                                        exSegmentItem[segmentFlag] = segmentItem;
                                    }
                                    catch (System.Exception e)
                                    {
                                        e.ToString();
                                    }
                                    segmentFlag++;
                                }

                                // Segments are set once all expected rows were read, and the last
                                // task assembled is the one returned.
                                if (segmentFlag >= second)
                                {
                                    if (downloadItem != null)
                                    {
                                        downloadItem.Segments = exSegmentItem;
                                    }
                                }
                            }
                            catch (System.Exception)
                            { }
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                // A fresh empty item when no row matched.
                return downloadItem;
            }
        }

        /// <summary>
        /// 采用数据库的形式来存放数据
        /// </summary>
        /// <param name="downloadItem"></param>
        /// <param name="myDoc"></param>
        /// <returns></returns>
        private XmlElement AddDownloadItemToXmlNode(DownloadItem downloadItem, ref XmlDocument myDoc)
        {
            // Single-item form of the list serializer. Everything sits in one try, so a failure
            // returns the element as far as it was built.
            XmlElement downLoadItem = myDoc.CreateElement("DownloadItem");
            try
            {
                downLoadItem.SetAttribute("lf", downloadItem.LocalFile.ToString());
                downLoadItem.SetAttribute("segCnt", downloadItem.requestedSegments.ToString());
                downLoadItem.SetAttribute("dt", downloadItem.createdDateTime.ToString("yyyy-MM-dd hh:mm:ss"));
                downLoadItem.SetAttribute("sourceId", downloadItem.SourceId.ToString());
                downLoadItem.SetAttribute("rub", downloadItem.Rubbish.ToString());
                downLoadItem.SetAttribute("subject", downloadItem.Subject.ToString());
                downLoadItem.SetAttribute("fn", downloadItem.FileName.ToString());
                downLoadItem.SetAttribute("grade", downloadItem.Grade.ToString());
                downLoadItem.SetAttribute("downLoeadeOpen", downloadItem.downLoeadeOpen.ToString());

                downLoadItem.SetAttribute("extendname", downloadItem.SmartDownModelFromDown.Course.ExtName.ToString());
                downLoadItem.SetAttribute("school", downloadItem.SmartDownModelFromDown.Course.School.ToString());
                downLoadItem.SetAttribute("teacher", downloadItem.SmartDownModelFromDown.Course.TeacherName.ToString());
                downLoadItem.SetAttribute("isbn", downloadItem.SmartDownModelFromDown.Course.ISBN.ToString());
                downLoadItem.SetAttribute("edtion", downloadItem.SmartDownModelFromDown.Course.Edition.ContentText.ToString());
                downLoadItem.SetAttribute("picPath", downloadItem.SmartDownModelFromDown.Course.Pic.ToString());
                downLoadItem.SetAttribute("fileInformation", downloadItem.SmartDownModelFromDown.Course.Content.ContentText.ToString());
                downLoadItem.SetAttribute("isFinished", downloadItem.IsFinished.ToString());
                downLoadItem.SetAttribute("machinePath", downloadItem.SmartDownModelFromDown.MachinePath.ToString());
                downLoadItem.SetAttribute("smartSize", downloadItem.SmartDownModelFromDown.Course.FileSize.ToString());
                downLoadItem.SetAttribute("fileNetUpdateTime", downloadItem.SmartDownModelFromDown.Course.AddTime.ToString());
                downLoadItem.SetAttribute("NodeMachine", downloadItem.SmartDownModelFromDown.Node1.ToString());
                downLoadItem.SetAttribute("NodeFunction", downloadItem.SmartDownModelFromDown.Node2.ToString());

                downLoadItem.SetAttribute("machineIds", downloadItem.machineIds.ToString());

                downLoadItem.SetAttribute("inputOutputFlag", downloadItem.inputOutputFlag.ToString());

                downLoadItem.SetAttribute("Attribute1", downloadItem.Attribute1.ToString());
                downLoadItem.SetAttribute("Attribute2", downloadItem.Attribute2.ToString());
                downLoadItem.SetAttribute("Attribute3", downloadItem.Attribute3.ToString());
                downLoadItem.SetAttribute("Attribute4", downloadItem.Attribute4.ToString());
                try
                {
                    downLoadItem.SetAttribute("SourceIds", downloadItem.SourceIds.ToString());
                }
                catch (System.Exception)
                { }

                XmlElement downLoadItemResourceLocation = myDoc.CreateElement("rls");
                downLoadItem.AppendChild(downLoadItemResourceLocation);

                XmlElement downLoadItemResourceLocationInfo = myDoc.CreateElement("rl");
                downLoadItemResourceLocationInfo.SetAttribute("URL", EncryptString(downloadItem.rl.URL.ToString()));
                downLoadItemResourceLocationInfo.SetAttribute("Authenticate", downloadItem.rl.Authenticate.ToString());
                downLoadItemResourceLocationInfo.SetAttribute("Login", downloadItem.rl.Login.ToString());
                downLoadItemResourceLocationInfo.SetAttribute("Password", downloadItem.rl.Password.ToString());
                downLoadItemResourceLocationInfo.SetAttribute("ProtocolProviderType", downloadItem.rl.ProtocolProviderType.ToString());

                downLoadItemResourceLocation.AppendChild(downLoadItemResourceLocationInfo);
                try
                {

                    XmlElement downLoadItemMarriors = myDoc.CreateElement("mirrors");
                    downLoadItem.AppendChild(downLoadItemMarriors);
                    for (int marriorsIndex = 0; marriorsIndex < downloadItem.mirrors.Length; marriorsIndex++)
                    {
                        XmlElement downLoadItemResourceLocationMarriors = myDoc.CreateElement("mirror");
                        downLoadItemResourceLocationMarriors.SetAttribute("URL", EncryptString(downloadItem.mirrors[marriorsIndex].URL.ToString()));
                        downLoadItemResourceLocationMarriors.SetAttribute("Authenticate", downloadItem.mirrors[marriorsIndex].Authenticate.ToString());
                        downLoadItemResourceLocationMarriors.SetAttribute("Login", downloadItem.mirrors[marriorsIndex].Login.ToString());
                        downLoadItemResourceLocationMarriors.SetAttribute("Password", downloadItem.mirrors[marriorsIndex].Password.ToString());
                        downLoadItemResourceLocationMarriors.SetAttribute("ProtocolProviderType", downloadItem.mirrors[marriorsIndex].ProtocolProviderType.ToString());

                        downLoadItemMarriors.AppendChild(downLoadItemResourceLocationMarriors);
                    }
                }
                catch (System.Exception)
                { }

                try
                {

                    XmlElement downLoadItemRemoteInfos = myDoc.CreateElement("remoteInfos");
                    downLoadItem.AppendChild(downLoadItemRemoteInfos);

                    XmlElement downLoadItemRemoteInfo = myDoc.CreateElement("remoteInfo");
                    if (downloadItem.remoteInfo != null)
                    {
                        downLoadItemRemoteInfo.SetAttribute("AcceptRanges", downloadItem.remoteInfo.AcceptRanges.ToString());
                        downLoadItemRemoteInfo.SetAttribute("MimeType", downloadItem.remoteInfo.MimeType.ToString());
                        downLoadItemRemoteInfo.SetAttribute("FileSize", downloadItem.remoteInfo.FileSize.ToString());
                        downLoadItemRemoteInfo.SetAttribute("LastModified", downloadItem.remoteInfo.LastModified.ToString());
                    }
                    downLoadItemRemoteInfos.AppendChild(downLoadItemRemoteInfo);
                }
                catch (System.Exception)
                { }

                try
                {

                    XmlElement downSegments = myDoc.CreateElement("Segments");
                    downLoadItem.AppendChild(downSegments);

                    for (int marriorsIndex = 0; marriorsIndex < downloadItem.Segments.Length; marriorsIndex++)
                    {
                        XmlElement downSegment = myDoc.CreateElement("SegmentItem");
                        downSegment.SetAttribute("i", downloadItem.Segments[marriorsIndex].Index.ToString());
                        downSegment.SetAttribute("isp", downloadItem.Segments[marriorsIndex].InitialStartPositon.ToString());
                        downSegment.SetAttribute("sp", downloadItem.Segments[marriorsIndex].StartPositon.ToString());
                        downSegment.SetAttribute("ep", downloadItem.Segments[marriorsIndex].EndPosition.ToString());
                        downSegments.AppendChild(downSegment);
                    }
                }
                catch (System.Exception)
                { }
            }
            catch (System.Exception)
            { }

            return downLoadItem;
        }
        #endregion

        #region 大量数据扫描方法

        /// <summary>
        /// 加载大量资源到工具中
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private Hashtable LoadSavedListForXML(string fileName)
        {
            // Imports a leftover downloads.xml. The first DownloadItem element for each sourceId
            // is read, later duplicates are skipped and removed from the in-memory document, and
            // all items read are saved to the database. Returns a table whose keys are the
            // sourceIds recorded.
            Hashtable fileProgressHashtable = new Hashtable();

            lock (string.Intern(fileName))
            {
                List<DownloadItem> downloadlist = new List<DownloadItem>();

                XmlDocument myDoc = new XmlDocument();
                // No resolver, so external references in the file are not fetched.
                myDoc.XmlResolver = null;

                try
                {
                    // A load failure is swallowed. The null root then throws at SelectNodes, the
                    // outer catch ends reading, and the empty list is saved, which writes nothing.
                    try
                    {
                        myDoc.Load(fileName);
                    }
                    catch (System.Exception)
                    { }

                    System.Xml.XmlNode downloadItemsNode = myDoc.SelectSingleNode("DownloadItems");

                    System.Xml.XmlNodeList node1List = downloadItemsNode.SelectNodes("DownloadItem");

                    bool reNew = false;

                    for (int i = 0; i < node1List.Count; i++)
                    {
                        System.Xml.XmlNode node = node1List[i];
                        DownloadItem downloadItem = new DownloadItem();
                        downloadItem.SourceId = node.Attributes["sourceId"].Value;
                        // Only the first element per sourceId is used.
                        if (fileProgressHashtable.ContainsKey(downloadItem.SourceId))
                        {
                            downloadItemsNode.RemoveChild(node);
                            reNew = true;
                        }
                        else
                        {
                            // The id is recorded before its attributes are read. If a required
                            // attribute is missing, the exception leaves the loop, so this id is
                            // reported but not saved, while items read earlier are still saved.
                            fileProgressHashtable.Add(downloadItem.SourceId, "");

                            downloadItem.LocalFile = node.Attributes["lf"].Value;
                            downloadItem.requestedSegments = int.Parse(node.Attributes["segCnt"].Value);
                            downloadItem.createdDateTime = DateTime.Parse(node.Attributes["dt"].Value);
                            downloadItem.Rubbish = node.Attributes["rub"].Value;
                            downloadItem.Subject = node.Attributes["subject"].Value;
                            downloadItem.FileName = node.Attributes["fn"].Value;
                            downloadItem.Grade = node.Attributes["grade"].Value;
                            downloadItem.downLoeadeOpen = node.Attributes["downLoeadeOpen"].Value;
                            downloadItem.SmartDownModelFromDown = new SmartDownModel();

                            downloadItem.SmartDownModelFromDown.Course = new Course();
                            downloadItem.SmartDownModelFromDown.Course.ExtName = node.Attributes["extendname"].Value;
                            downloadItem.SmartDownModelFromDown.Course.School = node.Attributes["school"].Value;
                            downloadItem.SmartDownModelFromDown.Course.TeacherName = node.Attributes["teacher"].Value;
                            downloadItem.SmartDownModelFromDown.Course.ISBN = node.Attributes["isbn"].Value;
                            downloadItem.SmartDownModelFromDown.Course.Edition = new CourseContent();
                            downloadItem.SmartDownModelFromDown.Course.Edition.ContentText = node.Attributes["edtion"].Value;
                            downloadItem.SmartDownModelFromDown.Course.Pic = node.Attributes["picPath"].Value;
                            downloadItem.SmartDownModelFromDown.Course.Content = new CourseContent();
                            downloadItem.SmartDownModelFromDown.Course.Content.ContentText = node.Attributes["fileInformation"].Value;
                            downloadItem.IsFinished = node.Attributes["isFinished"].Value;
                            downloadItem.SmartDownModelFromDown.MachinePath = node.Attributes["machinePath"].Value;
                            downloadItem.SmartDownModelFromDown.Course.FileSize = node.Attributes["smartSize"].Value;
                            downloadItem.SmartDownModelFromDown.Course.AddTime = node.Attributes["fileNetUpdateTime"].Value;
                            downloadItem.SmartDownModelFromDown.Node1 = node.Attributes["NodeMachine"].Value;
                            downloadItem.SmartDownModelFromDown.Node2 = node.Attributes["NodeFunction"].Value;

                            // Fixed values for imported items: inputOutputFlag "1", machineIds
                            // copied from NodeMachine, and empty Attribute fields.
                            downloadItem.inputOutputFlag = "1";
                            downloadItem.machineIds = downloadItem.SmartDownModelFromDown.Node1;

                            downloadItem.Attribute1 = "";
                            downloadItem.Attribute2 = "";
                            downloadItem.Attribute3 = "";
                            downloadItem.Attribute4 = "";

                            try
                            {
                                // The id is followed by the separator. When saved, the separator
                                // becomes ',' and then "','", so the IN list gains an empty entry;
                                // the id 12 gives the entries '12' and ''.
                                downloadItem.SourceIds = downloadItem.SourceId + Util.MachineIdsPathSourceIds();
                            }
                            catch (System.Exception)
                            { }

                            try
                            {
                                System.Xml.XmlNode rlsNode = node.SelectSingleNode("rls");
                                System.Xml.XmlNodeList rlNodeList = rlsNode.SelectNodes("rl");
                                for (int j = 0; j < rlNodeList.Count; j++)
                                {
                                    System.Xml.XmlNode rlNode = rlNodeList[j];

                                    ResourceLocation rl = new ResourceLocation();
                                    rl.URL = DecryptString(rlNode.Attributes["URL"].Value);
                                    rl.Authenticate = bool.Parse(rlNode.Attributes["Authenticate"].Value);
                                    rl.Login = rlNode.Attributes["Login"].Value;
                                    rl.Password = rlNode.Attributes["Password"].Value;
                                    rl.ProtocolProviderType = rlNode.Attributes["ProtocolProviderType"].Value;

                                    downloadItem.rl = rl;
                                }
                            }
                            catch (System.Exception)
                            { }
                            int count = 0;
                            try
                            {
                                System.Xml.XmlNode mirrorsNode = node.SelectSingleNode("mirrors");
                                System.Xml.XmlNodeList mirrorNodeList = mirrorsNode.SelectNodes("mirror");
                                count = mirrorNodeList.Count;
                                ResourceLocation[] mirrors = new ResourceLocation[count];
                                for (int j = 0; j < mirrorNodeList.Count; j++)
                                {
                                    System.Xml.XmlNode mirrorNode = mirrorNodeList[j];
                                    ResourceLocation rl = new ResourceLocation();
                                    if (mirrorNode.Attributes["URL"] != null)
                                    {
                                        rl.URL = DecryptString(mirrorNode.Attributes["URL"].Value);
                                        rl.Authenticate = bool.Parse(mirrorNode.Attributes["Authenticate"].Value);
                                        rl.Login = mirrorNode.Attributes["Login"].Value;
                                        rl.Password = mirrorNode.Attributes["Password"].Value;
                                        rl.ProtocolProviderType = mirrorNode.Attributes["ProtocolProviderType"].Value;
                                        mirrors[j] = rl;
                                    }
                                }
                                downloadItem.mirrors = mirrors;
                            }
                            catch (System.Exception)
                            { }

                            try
                            {
                                System.Xml.XmlNode remoteInfosNode = node.SelectSingleNode("remoteInfos");
                                System.Xml.XmlNodeList remoteInfoNodeList = remoteInfosNode.SelectNodes("remoteInfo");
                                for (int j = 0; j < remoteInfoNodeList.Count; j++)
                                {
                                    System.Xml.XmlNode remoteInfoNode = remoteInfoNodeList[j];

                                    RemoteFileInfo remoteInfo = new RemoteFileInfo();
                                    if (remoteInfoNode.Attributes["AcceptRanges"] != null)
                                    {
                                        remoteInfo.AcceptRanges = bool.Parse(remoteInfoNode.Attributes["AcceptRanges"].Value);
                                        remoteInfo.MimeType = remoteInfoNode.Attributes["MimeType"].Value;
                                        remoteInfo.FileSize = long.Parse(remoteInfoNode.Attributes["FileSize"].Value);
                                        remoteInfo.LastModified = DateTime.Parse(remoteInfoNode.Attributes["LastModified"].Value);
                                        downloadItem.remoteInfo = remoteInfo;
                                    }
                                }
                            }
                            catch (System.Exception)
                            { }

                            try
                            {
                                System.Xml.XmlNode segmentsNode = node.SelectSingleNode("Segments");
                                System.Xml.XmlNodeList segmentNodeList = segmentsNode.SelectNodes("SegmentItem");
                                count = segmentNodeList.Count;
                                SegmentItem[] segmentItemArray = new SegmentItem[count];

                                for (int j = 0; j < segmentNodeList.Count; j++)
                                {
                                    System.Xml.XmlNode segmentNode = segmentNodeList[j];
                                    SegmentItem segmentItem = new SegmentItem();
                                    segmentItem.Index = int.Parse(segmentNode.Attributes["i"].Value);
                                    segmentItem.InitialStartPositon = long.Parse(segmentNode.Attributes["isp"].Value);
                                    segmentItem.StartPositon = long.Parse(segmentNode.Attributes["sp"].Value);
                                    segmentItem.EndPosition = long.Parse(segmentNode.Attributes["ep"].Value);
                                    segmentItemArray[j] = segmentItem;
                                }
                                downloadItem.Segments = segmentItemArray;
                            }
                            catch (System.Exception)
                            { }
                            downloadlist.Add(downloadItem);
                        }
                    }
                }
                catch (System.Exception)
                { }

                // Saved while the path lock is held; the save also takes the saveDownloader lock.
                SaveObjectsForCloseSoftForEDBC(downloadlist);
            }
            return fileProgressHashtable;
        }

        /// <summary>
        /// Loads only the rows whose url column equals one of the given values, merging them like
        /// the startup load. The column holds EncryptString output, so the values must be given in
        /// that form. Apostrophes are doubled, and an empty list does nothing.
        /// </summary>
        public void LoadPersisteObjectsByURL(List<String> urlList)
        { 
            if(urlList.Count>0)
            {
                //启动基于url的导入方法
                String whereSql = "  where a.url in (";

                //拼接数组字符串
                int q = 0;
                for (; q < urlList.Count - 1; q++)
                {
                    whereSql += "'" + urlList[q].ToString().Replace("'", "''") + "',";
                }
                whereSql += "'" + urlList[q].ToString().Replace("'", "''") + "')";

                LoadSavedListThreadForEDBC(whereSql, "", "");
            }    
        }

        #endregion

        #region 搜索文件到下载(EDBC库)

        /// <summary>
        /// Progress pacer run on tThread. Its argument is "start,end,sleepMs": it sleeps, steps the
        /// value by one and reports it while it is at most end, until countPosition becomes true.
        /// Example "1,30,4000": it reports 2 after 4 s, 3 after 8 s and 30 after 116 s, then keeps
        /// sleeping without reporting.
        /// </summary>
        private void NowPosition(object o)
        {
            string s = o.ToString();
            string[] ss = s.Split(',');
            int i = int.Parse(ss[0]);
            int j = int.Parse(ss[1]);
            int SleepTime = int.Parse(ss[2]);
            while (!countPosition)
            {
                System.Threading.Thread.Sleep(SleepTime);
                i += 1;
                if (i <= j)
                {
                    OnPipeScanSendProgressInfo(i, null);
                }
            }

            // Once stopped, if the value went past end, it aborts whichever thread tThread refers
            // to at that moment.
            if (i > j)
            {
                if (tThread != null)
                {
                    tThread.Abort();
                }
            }
        }

        #region  其他效率

        /// <summary>
        /// Opens a reader over one machine's library table, named by the caller, for rows with
        /// non-empty FILEID and node1, plus a row count. The caller owns the returned OleDbData and
        /// must close it.
        /// </summary>
        public OleDbData getScanSearchFileLib(string fileName, string innerMachineName)
        {
            OleDBProviderHelper provider = new OleDBProviderHelper(fileName);

            string sqlRequest = "select FILEPATH,NODE1,NODE2,NODE3,NODE4,NODE5,MACHINEPATH,FILEID " +
                " from    " + innerMachineName + " where FILEID<>\'\' and node1<>'' ";
            string countRequest = "select count(*) from  [" + innerMachineName + "]";

            OleDbData oleDbData = provider.ExecuteQueryReturnReader(sqlRequest, countRequest);

            return oleDbData;
        }

        /// <summary>
        /// Same reader shape for a library table, filtered on isdel, one fixed FILEPATH value and
        /// non-empty node1; the count query uses the same filter.
        /// </summary>
        public OleDbData getCommendFileLib(string fileName, string innerMachineName)
        {
            OleDBProviderHelper provider = new OleDBProviderHelper(fileName);

            string sqlRequest = "select FILEID,FILEPATH from    " + innerMachineName +
             " where isdel<>\'1\' and filepath<>'8qo5FwnwTRk=' and node1<>''";
            string countRequest = "select count(*) from  [" + innerMachineName + "]  where isdel<>\'1\' and filepath<>'8qo5FwnwTRk=' and node1<>''";

            OleDbData oleDbData = provider.ExecuteQueryReturnReader(sqlRequest, countRequest);

            return oleDbData;
        }
        #endregion

        /// <summary>
        /// Turns scanned files into finished tasks. It gathers the distinct file paths and machine
        /// ids, reads each machine's library table, plus a fixed extra table for video machines,
        /// into path-keyed rows, and matches every file against its machines. It then builds a task
        /// and a folder node per match, writes them to downloads.EDBC, removes them from
        /// downloads_tmp, re-adds them to DownloadManager on a separate thread and appends the
        /// folder nodes. Errors are swallowed.
        /// </summary>
        public void SearchDataToDownloadFileForUnRar(List<SearchFileNameLib> searchFileNameLibList)
        {
            bool isVideo = false;      //判断是否是视频学习机

            long currentTotal = System.DateTime.Now.Ticks;

            try
            {
                #region 取得路径列表
                //以 , 分隔路径

                string[] separatingCharacter = new string[] { "," };

                // Library databases live under the application base directory plus the configured
                // LocalDirectory.
                ExcelFileOperator excelFileOperator = new ExcelFileOperator();
                ExcelPathDirectory excelPath = excelFileOperator.GetExcelPathDirectory();
                string localDirectory = AppDomain.CurrentDomain.BaseDirectory + excelPath.LocalDirectory;
                List<DownloadItem> smartDownlist = new List<DownloadItem>();

                //取得最外层循环次数
                int allUnRarOperFilesCount = searchFileNameLibList.Count;

                // Comma-joined SourceIds of every task built. It is passed to the reload thread
                // and picks the final message.
                string liu = "";

                Dictionary<string, string> machineIdsPathDic = new Dictionary<string, string>();

                int allMachineIdsCount = 0;

                OnPipeScanSendProgressInfo(1, null);

                this.countPosition = false;

                //首先添加所有需要建立数据库的目录和所有文件目录
                Dictionary<string, string> totalSearchFileLibPathDic = new Dictionary<string, string>();
                // Every distinct FilePath goes into the lookup set, and every distinct machine id
                // from the comma lists goes into machineIdsPathDic. Any id found in
                // VideoMachineStr turns on the extra table read.
                for (int searchFileFileNameLibIndex = 0; searchFileFileNameLibIndex < searchFileNameLibList.Count; searchFileFileNameLibIndex++)
                {
                    try
                    {
                        SearchFileNameLib searchFileNameLib = searchFileNameLibList[searchFileFileNameLibIndex];
                        if (!totalSearchFileLibPathDic.ContainsKey(searchFileNameLibList[searchFileFileNameLibIndex].FilePath.ToString()))
                        {
                            totalSearchFileLibPathDic.Add(searchFileNameLib.FilePath, "");
                        }
                        
                        string machineIds = searchFileNameLib.MachineIds;
                        string[] machinesStrArr = machineIds.Split(separatingCharacter, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string onStr in machinesStrArr)
                        {
                            if (!machineIdsPathDic.ContainsKey(onStr))
                            {
                                if (VideoMachineStr.Contains(onStr))
                                {
                                    isVideo = true;
                                }

                                machineIdsPathDic.Add(onStr, onStr);
                                allMachineIdsCount++;
                            }
                        }
                    }
                    catch (System.Exception)
                    { }
                }

                tThread = new Thread(NowPosition);
                // First pacer, paced by machine count from 1 toward 30: up to 4 machines step
                // every 4 s, 5–8 every 8 s, and more every 15 s.
                if (allMachineIdsCount <= 4)
                {
                    tThread.Start("1,30,4000");
                }
                else if (allMachineIdsCount <= 8 && allMachineIdsCount >4)
                {
                    tThread.Start("1,30,8000");
                }
                else
                {
                    tThread.Start("1,30,15000");
                }

                //现获取在这些目录中相应的数据 
                Dictionary<string, Dictionary<string,Dictionary<string, string>>> searchFileLibDataDicLocal = new Dictionary<string, Dictionary<string,Dictionary<string, string>>>();

                Dictionary<string, Dictionary<string, Dictionary<string, string>>> searchFileLibDataDic = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

                #region 查找全部数据库表
                // One library file per machine id, localDirectory\<table name>.EDBC, queried on
                // the table of the same name.
                foreach (KeyValuePair<string, string> dicKeyValue in machineIdsPathDic)
                {
                    string machineDBName = Util.FromStringToTableNameString(dicKeyValue.Key);
                    string fileName = null;

                    Dictionary<string, Dictionary<string, string>> searchFileLibSourceiDic = new Dictionary<string, Dictionary<string, string>>();

                    string aimFileName = localDirectory + "\\" + machineDBName + ".EDBC";
                    OleDbData oleDbData = null;
                    System.Data.Common.DbDataReader OleDbDataReader = null;
                    try
                    {
                        //获取数据集合
                        oleDbData = getScanSearchFileLib(aimFileName, machineDBName);
                        OleDbDataReader = oleDbData.OleDbDataReader;
                        while (OleDbDataReader.Read())
                        {
                            // Stops reading once every scanned path has been found in this table.
                            if (searchFileLibSourceiDic.Count == totalSearchFileLibPathDic.Count)
                            {
                                break;
                            }
                            
                            fileName = OleDbDataReader["FILEPATH"].ToString();
                            // The first row per FILEPATH wins, and only paths that were scanned
                            // are kept. Each row is copied into a string dictionary so the reader
                            // can be closed.
                            if (!searchFileLibSourceiDic.ContainsKey(fileName) && totalSearchFileLibPathDic.ContainsKey(fileName))
                            {
                                Dictionary<string, string> rowDataDic = new Dictionary<string, string>();
                                string node1 = OleDbDataReader["NODE1"].ToString();
                                rowDataDic.Add("NODE1", node1);
                                string node2 = OleDbDataReader["NODE2"].ToString();
                                rowDataDic.Add("NODE2", node2);
                                string node3 = OleDbDataReader["NODE3"].ToString();
                                rowDataDic.Add("NODE3", node3);
                                string node4 = OleDbDataReader["NODE4"].ToString();
                                rowDataDic.Add("NODE4", node4);
                                string node5 = OleDbDataReader["NODE5"].ToString();
                                rowDataDic.Add("NODE5", node5);
                                string machinePath = OleDbDataReader["MACHINEPATH"].ToString();
                                rowDataDic.Add("MACHINEPATH", machinePath);
                                string fileId = OleDbDataReader["FILEID"].ToString();
                                rowDataDic.Add("FILEID", fileId);

                                searchFileLibSourceiDic.Add(fileName, rowDataDic);
                            }
                        }
                        // Stored under the raw machine id, which is the key the matching loop
                        // uses.
                        if (!searchFileLibDataDicLocal.ContainsKey(machineDBName))
                        {
                            searchFileLibDataDicLocal.Add(dicKeyValue.Key, searchFileLibSourceiDic);
                        }
                    }
                    catch (System.Exception)
                    { }
                    finally
                    {
                        if (OleDbDataReader != null)
                        {
                            OleDbDataReader.Close();
                            OleDbDataReader.Dispose();
                            OleDbDataReader = null;
                        }

                        if (oleDbData != null)
                        {
                            oleDbData.closeCon();
                            oleDbData = null;
                        }
                    }
                }
                #endregion

                #region 读取推荐课程的数据库

                if (isVideo)
                {
                    // The extra table's data is prepared once per process, guarded by
                    // Util.isLoadRecormand.
                    if (!Util.isLoadRecormand)
                    {
                        GetDataToMemory getDataToMemory = new GetDataToMemory();
                        getDataToMemory.getRecormandData();
                    }

                    string machineDBName = Util.FromStringToTableNameString("推荐课程");
                    string fileName = null;

                    string aimFileName = localDirectory + "\\" + machineDBName + ".EDBC";
                    // Skipped when that library file does not exist.
                    if (File.Exists(aimFileName))
                    {
                        Dictionary<string, Dictionary<string, string>> searchFileLibSourceiDic = new Dictionary<string, Dictionary<string, string>>();
                        OleDbData oleDbData = null;
                        System.Data.Common.DbDataReader OleDbDataReader = null;

                        try
                        {
                            //获取数据集合
                            oleDbData = getScanSearchFileLib(aimFileName, machineDBName);
                            OleDbDataReader = oleDbData.OleDbDataReader;
                            while (OleDbDataReader.Read())
                            {
                                if (searchFileLibSourceiDic.Count == totalSearchFileLibPathDic.Count)
                                {
                                    break;
                                }
                                
                                fileName = OleDbDataReader["FILEPATH"].ToString();
                                if (!searchFileLibSourceiDic.ContainsKey(fileName) && totalSearchFileLibPathDic.ContainsKey(fileName))
                                {
                                    Dictionary<string, string> rowDataDic = new Dictionary<string, string>();
                                    string node1 = OleDbDataReader["NODE1"].ToString();
                                    rowDataDic.Add("NODE1", node1);
                                    string node2 = OleDbDataReader["NODE2"].ToString();
                                    rowDataDic.Add("NODE2", node2);
                                    string node3 = OleDbDataReader["NODE3"].ToString();
                                    rowDataDic.Add("NODE3", node3);
                                    string node4 = OleDbDataReader["NODE4"].ToString();
                                    rowDataDic.Add("NODE4", node4);
                                    string node5 = OleDbDataReader["NODE5"].ToString();
                                    rowDataDic.Add("NODE5", node5);
                                    string machinePath = OleDbDataReader["MACHINEPATH"].ToString();
                                    rowDataDic.Add("MACHINEPATH", machinePath);
                                    string fileId = OleDbDataReader["FILEID"].ToString();
                                    rowDataDic.Add("FILEID", fileId);

                                    searchFileLibSourceiDic.Add(fileName, rowDataDic);
                                }
                            }
                            if (!searchFileLibDataDic.ContainsKey(machineDBName))
                            {
                                searchFileLibDataDic.Add(machineDBName, searchFileLibSourceiDic);
                            }
                        }
                        catch (System.Exception)
                        { }
                        finally
                        { 
                            if (OleDbDataReader != null)
                            {
                                OleDbDataReader.Close();
                                OleDbDataReader.Dispose();
                                OleDbDataReader = null;
                            }

                            if (oleDbData != null)
                            {
                                oleDbData.closeCon();
                                oleDbData = null;
                            }
                        }
                    }
                }
                #endregion
                // Stops the first pacer and reports 30 directly; an abort is also tried in case
                // the pacer is still alive.
                this.countPosition = true;
                OnPipeScanSendProgressInfo(30, null);
                try
                {
                    if (tThread != null)
                    {
                        if (tThread.IsAlive)
                        {
                            tThread.Abort();
                        }
                    }
                }
                catch (System.Exception)
                { }

                #region 根据数据库和扫描文件，双击打开的方法

                List<SearchSmartDown> allSearchSmartDowns = new List<SearchSmartDown>();

                isFoundInDb = false;
                //添加到数据库所有列表中
                notFoundFileList.Clear();
                // Matching: for each scanned file and each of its machine ids, the first matching
                // row becomes the task's Row. Later matches append their MACHINEPATH and FILEID,
                // each followed by the separator. Ids without a match are removed from the file's
                // MachineIds.
                for (int searchIndex = 0; searchIndex < searchFileNameLibList.Count; searchIndex++)
                {
                    try
                    {
                        // A copy of the scanned entry, so the list entry changes only where it is
                        // assigned explicitly below.
                        SearchFileNameLib searchFileNameLib = new SearchFileNameLib();
                        using (searchFileNameLib as IDisposable)
                        {
                            searchFileNameLib.SchoolVersion = searchFileNameLibList[searchIndex].SchoolVersion;
                            searchFileNameLib.FileDirectory = searchFileNameLibList[searchIndex].FileDirectory;
                            searchFileNameLib.FileId = searchFileNameLibList[searchIndex].FileId;
                            searchFileNameLib.FileName = searchFileNameLibList[searchIndex].FileName;
                            searchFileNameLib.FilePath = searchFileNameLibList[searchIndex].FilePath;
                            searchFileNameLib.MachineIds = searchFileNameLibList[searchIndex].MachineIds;
                            searchFileNameLib.NetFileName = searchFileNameLibList[searchIndex].NetFileName;

                            string mIds = searchFileNameLib.MachineIds;
                            string[] machinesStrArr = mIds.Split(separatingCharacter, StringSplitOptions.RemoveEmptyEntries);
                           
                            int index = 0;
                            SearchSmartDown searchSmartDown = new SearchSmartDown();
                            searchSmartDown.SearchFileNameLibModel = searchFileNameLib;
                            foreach (string onStr in machinesStrArr)
                            {
                                try
                                {
                                    find = false;
                                    string fpstr = searchFileNameLib.FilePath.ToString();
                                    if (searchFileLibDataDicLocal.ContainsKey(onStr) && searchFileLibDataDicLocal[onStr].ContainsKey(fpstr))
                                    {
                                        isFoundInDb = true;
                                        find = true;

                                        if (index == 0)
                                        {
                                            index++;
                                            searchSmartDown.Row = searchFileLibDataDicLocal[onStr][fpstr];
                                        }
                                        else
                                        {
                                            // Doubled backslashes are collapsed before the path is
                                            // appended.
                                            searchSmartDown.MachinePaths += searchFileLibDataDicLocal[onStr][fpstr]["MACHINEPATH"].ToString().Replace("\\\\", "\\") + Util.MachineIdsPathSourceIds();
                                            searchSmartDown.SourceIds += searchFileLibDataDicLocal[onStr][fpstr]["FILEID"].ToString() + Util.MachineIdsPathSourceIds();
                                        }
                                    }
                                    else if (VideoMachineStr.Contains(onStr))
                                    {
                                        // For a video machine without its own match, the extra
                                        // table is tried.
                                        if (searchFileLibDataDic.Count > 0 && searchFileLibDataDic.ContainsKey("推荐课程") && searchFileLibDataDic["推荐课程"].ContainsKey(fpstr))
                                        {
                                            isFoundInDb = true;
                                            find = true;

                                            if (index == 0)
                                            {
                                                index++;
                                                searchSmartDown.Row = searchFileLibDataDic["推荐课程"][fpstr];
                                            }
                                            else
                                            {
                                                searchSmartDown.MachinePaths += searchFileLibDataDic["推荐课程"][fpstr]["MACHINEPATH"].ToString().Replace("\\\\", "\\") + Util.MachineIdsPathSourceIds();
                                                searchSmartDown.SourceIds += searchFileLibDataDic["推荐课程"][fpstr]["FILEID"].ToString() + Util.MachineIdsPathSourceIds();
                                            }
                                        }
                                    }

                                    if (!find && !searchFileNameLib.MachineIds.Equals(""))
                                    {
                                        // Removes "id," first, then any remaining occurrence of
                                        // the id. Example: "A,B,C" without a match for B becomes
                                        // "A,C".
                                        searchFileNameLib.MachineIds = searchFileNameLib.MachineIds.Replace(onStr + ",", "");
                                        if (searchFileNameLib.MachineIds.Contains(onStr))
                                        {
                                            searchFileNameLib.MachineIds = searchFileNameLib.MachineIds.Replace(onStr, "");
                                        }

                                        searchSmartDown.SearchFileNameLibModel.MachineIds = searchFileNameLib.MachineIds;
                                        // Written back into the caller's list as well.
                                        searchFileNameLibList[searchIndex].MachineIds = searchFileNameLib.MachineIds;
                                    }
                                }
                                catch (System.Exception)
                                { 
                                }
                            }
                            try
                            {
                                //去掉机器路径最后的分隔符
                                try
                                {
                                    // Cuts each value at its last separator, removing the one
                                    // appended after the final entry; any failure leaves the
                                    // values as they were.
                                    searchSmartDown.MachinePaths = searchSmartDown.MachinePaths.Substring(0, searchSmartDown.MachinePaths.LastIndexOf(Util.MachineIdsPathSourceIds()));
                                    searchSmartDown.SourceIds = searchSmartDown.SourceIds.Substring(0, searchSmartDown.SourceIds.LastIndexOf(Util.MachineIdsPathSourceIds()));
                                }
                                catch (System.Exception)
                                { 
                                }
                            }
                            finally
                            {
                                // A file with any match becomes a candidate; otherwise its
                                // NetFileName goes to notFoundFileList.
                                if (isFoundInDb)
                                {
                                    allSearchSmartDowns.Add(searchSmartDown);
                                }
                                if (!isFoundInDb)
                                {
                                    notFoundFileList.Add(searchFileNameLibList[searchIndex].NetFileName.ToString());
                                }
                                isFoundInDb = false;
                            }

                            if (searchIndex % 10 == 0)
                            {
                                // Maps progress to about 30–50 as 30 + (index / total) / 5 × 100.
                                // Example: file 50 of 100 gives 30 + 0.5 / 5 × 100 = 40.
                                OnPipeScanSendProgressInfo((int)(30 + ((float)searchIndex / (float)allUnRarOperFilesCount) / 5 * 100), null);
                            }
                        }
                    }
                    catch (System.Exception)
                    { 
                    }
                }

                // Clears the stop flag before the second pacer starts, and reports 50 directly.
                this.countPosition = false;
                OnPipeScanSendProgressInfo(50, null);
                Dictionary<string, string> sourceidDic = new Dictionary<string,string>();

                List<DepressionNode> depressionLibraList = new List<DepressionNode>();

                for (int indexFoundDb = 0; indexFoundDb < allSearchSmartDowns.Count; indexFoundDb++)
                {
                    try
                    {
                        // Candidates missing a row, a scanned entry, or the joined paths and ids
                        // are skipped.
                        if (allSearchSmartDowns[indexFoundDb].Row == null || allSearchSmartDowns[indexFoundDb].SearchFileNameLibModel == null
                            || allSearchSmartDowns[indexFoundDb].MachinePaths == null || allSearchSmartDowns[indexFoundDb].SourceIds == null )
                        {
                            continue;
                        }

                        DataRowToSmartDownClass dataRowToSmartDownClass = new DataRowToSmartDownClass();

                        // Builds the task and, unless SchoolVersion is "2", a folder node. The
                        // task model is null when FILEID is not in the course dictionary.
                        dataRowToSmartDownClass = DataRowToSmartDown(allSearchSmartDowns[indexFoundDb].Row, allSearchSmartDowns[indexFoundDb].SearchFileNameLibModel, allSearchSmartDowns[indexFoundDb].MachinePaths,allSearchSmartDowns[indexFoundDb].SourceIds);

                        DownloadItem searchCourseModel = dataRowToSmartDownClass.DownloadItemModel;

                        if (dataRowToSmartDownClass.DepressionNodeModel != null)
                        {
                            depressionLibraList.Add(dataRowToSmartDownClass.DepressionNodeModel);
                        }

                        if (searchCourseModel != null)
                        {
                            smartDownlist.Add(searchCourseModel);
                            liu += searchCourseModel.SourceId + ",";
                            // Add throws for a repeated SourceId after the task was already
                            // queued, so the catch only skips this progress report.
                            sourceidDic.Add(searchCourseModel.SourceId, "");

                            if (indexFoundDb % 10 == 0)
                            {
                                // Same mapping from 50, but the index counts candidates while the
                                // divisor counts all scanned files.
                                OnPipeScanSendProgressInfo((int)(50 + ((float)indexFoundDb / (float)allUnRarOperFilesCount) / 5 * 100), null);
                            }
                        }
                    }
                    catch (System.Exception)
                    { }
                }

                try
                {
                    System.GC.Collect();
                }
                catch (System.Exception)
                {
                }

                OnPipeScanSendProgressInfo(70, null);

                tThread = new Thread(NowPosition);
                //根据数据量判断生成速度
                int flag = searchFileNameLibList.Count / 1000;
                // Second pacer from 70 toward 99, paced by thousands of files (integer division)
                // and by machine count. Example: 2,500 files give 2, and with 3 machines the pacer
                // steps every 2 s.
                if (flag <= 2)
                {
                    if (allMachineIdsCount <= 2)
                    {
                        tThread.Start("70,99,1000");
                    }
                    else if (allMachineIdsCount <= 4 && allMachineIdsCount > 2)
                    {
                        tThread.Start("70,99,2000");
                    }
                    else if (allMachineIdsCount <= 8 && allMachineIdsCount > 4)
                    {
                        tThread.Start("70,99,6000");
                    }
                    else
                    {
                        tThread.Start("70,99,12000");
                    }
                }
                else if (flag > 2 && flag <= 6)
                {
                    if (allMachineIdsCount <= 2)
                    {
                        tThread.Start("70,99,2000");
                    }
                    else if (allMachineIdsCount <= 4 && allMachineIdsCount > 2)
                    {
                        tThread.Start("70,99,4000");
                    }
                    else
                    {
                        tThread.Start("70,99,16000");
                    }
                }
                else
                {
                    if (allMachineIdsCount <= 2)
                    {
                        tThread.Start("70,99,8000");
                    }
                    else if (allMachineIdsCount <= 4 && allMachineIdsCount > 2)
                    {
                        tThread.Start("70,99,16000");
                    }
                    else if (allMachineIdsCount <= 8 && allMachineIdsCount > 4)
                    {
                        tThread.Start("70,99,20000");
                    }
                    else
                    {
                        tThread.Start("70,99,25000");
                    }
                }

                // Database rows are written while the second pacer runs.
                ScanSaveObjectsForCloseSoftForEDBC(smartDownlist);
                try
                {
                    // Removes the same ids from downloads_tmp; failures there, including from the
                    // file lookup, are swallowed here.
                    DeleteFromDownLoad_tmp(smartDownlist);
                }
                catch (Exception)
                { }

                // The reload into DownloadManager runs on its own thread with the task list and
                // the id string.
                Thread DownloadRefurbishTread = new Thread(RefurbishDownload);

                List<object> oList = new List<object>();

                oList.Insert(0,smartDownlist);

                oList.Insert(1, liu);

                DownloadRefurbishTread.Start(oList);

                #endregion

                //导入到分层文件夹的EDBC中.
                if (depressionLibraList.Count > 0)
                {
                    // Folder nodes go to the folder configuration in one call.
                    DepressionConfigue depressionConfigue = new DepressionConfigue();
                    depressionConfigue.AppendScanFile(depressionLibraList);
                }

                // Stops the second pacer once saving and reloading have started; the reload thread
                // may still be running.
                this.countPosition = true;

                try
                {
                    if (tThread != null)
                    {
                        if (tThread.IsAlive)
                        {
                            tThread.Abort();
                        }
                    }
                }
                catch (System.Exception)
                { }

                //取消进度条，显示导入文件完成
                OnPipeScanSendProgressInfo(101, null);

                int notFindBeforeFile = searchFileNameLibList.Count;
                int downCount = notFoundFileList.Count;
                // Choice of message: at least one file matched and tasks were built gives a
                // success count, with an extra note when some files did not match; no task built
                // gives a message that the scanned files could not be added.
                if (notFindBeforeFile - downCount > 0 && liu != "")
                {
                    if (notFoundFileList.Count > 0)
                    {
                        OnPipeScanSendProgressInfo(102, "(更新之前的资料不能添加至资料库)成功添加资料  " + (searchFileNameLibList.Count - notFoundFileList.Count) + "  个，请您到已下载页面查看。");
                    }
                    else
                    {
                        OnPipeScanSendProgressInfo(102, "成功添加资料  " + (searchFileNameLibList.Count - notFoundFileList.Count) + "  个，请您到已下载页面查看。");
                    }
                }
                else if (liu.Equals(""))
                {
                    OnPipeScanSendProgressInfo(102, "扫描到的文件已过时，不能成功添加至资料库！");
                }
                #endregion
            }
            catch (System.Exception)
            { 
            }

            try
            {
                System.GC.Collect();
            }
            catch (System.Exception)
            {
            }

            // Elapsed time of the scan, written to the console.
            long tickEnd = DateTime.Now.Ticks - currentTotal;

            TimeSpan useTime = new TimeSpan(tickEnd);

            Console.WriteLine("use time is : " + useTime.TotalMilliseconds);
        }

        #endregion

        #region 初始化加载临时列表

        /// <summary>
        /// 获取当前库是否包含了要优雅读取的内容
        /// </summary>
        /// <returns></returns>
        private string GetDatabaseFile()
        {
            // Same restore scheme as GetDatabaseFileFromNetEDBC, but for downloads_tmp.EDBC. There
            // is no try, so errors reach the caller, and a failed unzip returns an empty string
            // instead of the path.
            string destinationDb = EnvironmentDirectory.GetEnvironmentDirectory() + "downloads_tmp.EDBC";

            //首先检查相应的文件是不是存在，再进行拷贝过程.
            if (!File.Exists(destinationDb))
            {
                string baKDirectory = OleDBProviderHelper.getBakDirectory();

                string bakDB = baKDirectory + "downloads_tmp.EDBC";
                if (File.Exists(bakDB))
                {
                    File.Copy(bakDB, destinationDb, false);
                    return destinationDb;
                }
                else
                {
                    ExcelPathIniOperator exceliniOperator = new ExcelPathIniOperator();
                    ExcelPathDirectory excelPath = exceliniOperator.ReadIni();

                    FileInfo file;
                    // Loops while the downloaded zip is empty; a failed download returns the path
                    // even though the file is absent.
                    do
                    {
                        FileDownLoad dlCurrent = new FileDownLoad(excelPath.DownloadTmpServersPath, EnvironmentDirectory.GetEnvironmentDirectory(), "downloads_tmp.zip");
                        bool returnResult = dlCurrent.DownLoad();
                        if (!returnResult) return destinationDb;
                        file = new FileInfo(destinationDb.Replace(".EDBC", ".zip"));
                    }
                    while (file.Length == 0);

                    CompressDecompressCalss decompressCalss = new CompressDecompressCalss();
                    if (decompressCalss.UnMakeZipFile(destinationDb.Replace(".EDBC", ".zip"), EnvironmentDirectory.GetEnvironmentDirectory(), "") == "")
                    {
                        File.Delete(destinationDb.Replace(".EDBC", ".zip"));
                        return destinationDb;
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            return destinationDb;
        }


        /// <summary>
        /// Deletes SmartdownModel rows whose FILEID equals a task's SourceId. The IN lists close at
        /// non-zero multiples of 500 and all run in one call under the downloads_tmp path lock,
        /// followed by compaction. An empty or null list returns before compaction.
        /// </summary>
        private void DeleteFromDownLoad_tmp(List<DownloadItem> downloadsToSave)
        {
            string fileName = GetDatabaseFile();

            lock (string.Intern(fileName))
            {
                try
                {
                    if (downloadsToSave == null || downloadsToSave.Count == 0)
                        return;

                    List<string> tempList = new List<string>();

                    OleDBProviderHelper provider = new OleDBProviderHelper(fileName);

                    string sqlTemplate = @"delete from SmartdownModel where FILEID in (";
                    //生成sql语句
                    int i = 0;
                    for (; i < downloadsToSave.Count - 1; i++)
                    {
                        if (i != 0 && i % 500 == 0)
                        {
                            try
                            {
                                sqlTemplate += "'" + downloadsToSave[i].SourceId + "')";
                                tempList.Add(sqlTemplate);

                                sqlTemplate = @"delete from SmartdownModel where FILEID in (";
                            }
                            catch (Exception)
                            { }
                        }
                        else
                        {
                            try
                            {
                                sqlTemplate += "'" + downloadsToSave[i].SourceId + "',";
                            }
                            catch (System.Exception)
                            { }
                        }
                    }
                    // The last item always closes the final list.
                    sqlTemplate += "'" + downloadsToSave[i].SourceId + "')";
                    tempList.Add(sqlTemplate);

                    //执行sql查询
                    provider.ExecuteNonListQueryScan(tempList);

                    tempList.Clear();

                }
                catch (Exception)
                { }

                //增加downloads_tmp的压缩
                try
                {
                    CompressAccessDB c = new CompressAccessDB();
                    c.Compact(fileName);
                }
                catch (Exception)
                { }
            }
        }


        /// <summary>
        /// Reloads scan tasks in at most two chunks, the first 9,000 and the rest. Example: 12,000
        /// tasks are reloaded as 9,000 and then 3,000, each followed by its own announcement thread
        /// with the same id string.
        /// </summary>
        private void RefurbishDownload(object o)
        {
            List<object> oList = (List<object>)o;

            List<DownloadItem> smartDownlist = (List<DownloadItem>)oList[0];

            string liu = (string)oList[1];

            if (smartDownlist.Count > 9000)
            {
                List<DownloadItem> smartDownlistOne = new List<DownloadItem>();

                List<DownloadItem> smartDownlistTwo = new List<DownloadItem>();

                for (int i = 0; i < 9000; i++)
                {
                    smartDownlistOne.Add(smartDownlist[i]);
                }

                ScanLoadSavedListThreadEDBC(smartDownlistOne, liu);

                for (int i = 9000; i < smartDownlist.Count; i++)
                {
                    smartDownlistTwo.Add(smartDownlist[i]);
                }
                ScanLoadSavedListThreadEDBC(smartDownlistTwo, liu);
            }
            else
            {
                ScanLoadSavedListThreadEDBC(smartDownlist, liu);
            }
        }


        /// <summary>
        /// Removes rows whose sourceId isnumeric rejects from both tables of downloads.EDBC.
        /// </summary>
        private void DeleteDownloadsNull()
        {
            string fileName = GetDatabaseFileForEDBC();
            OleDBProviderHelper provider = new OleDBProviderHelper(fileName);
            List<string> SQLList = new List<string>();

            StringBuilder deleteDownLoadSQL = new StringBuilder();
            StringBuilder deleteDownSegmentSQL = new StringBuilder();

            deleteDownLoadSQL.Append("delete from DownloadItem  where  isnumeric(sourceId)=0");
            deleteDownSegmentSQL.Append("delete from SegmentItem  where isnumeric(sourceId)=0");

            SQLList.Add(deleteDownLoadSQL.ToString());
            SQLList.Add(deleteDownSegmentSQL.ToString());

            provider.ExecuteNonListQuery(SQLList);
            SQLList.Clear();
        }
        #endregion

        #region 从指定地点加载下载任务

        /// <summary>
        /// 加载完成后设置行数据并显示在tree中
        /// </summary>
        /// <param name="sourceId"></param>
        public void ImportUpdateDataFinishThread(string sourceId)
        {
            // Announces a finished load for the given id on a new thread.
            Thread UpdateShowTread = new Thread(UpdateLoadDataFinishedPipeThread);

            UpdateShowTread.Start(sourceId);
        }
        /// <summary>
        /// Re-adds the tasks synchronously, then announces on a new thread.
        /// </summary>
        private void ScanLoadSavedListThreadEDBC(List<DownloadItem> downItemList, string pipFilePath)
        {
            ScanLoadPersistedObjectsForPipe(downItemList);

            Thread UpdateShowTread = new Thread(UpdateLoadDataFinishedPipeThread);

            UpdateShowTread.Start(pipFilePath);
        }


        /// <summary>
        /// Re-adds scan tasks. It indexes live tasks by URL, keeping the first per URL, and
        /// collects the live task matching each incoming rl.ToString(). It raises
        /// PipeDownloaderRemoved with them, adds every incoming task, and finally asks
        /// DownloadManager to refresh the tree view.
        /// </summary>
        private void ScanLoadPersistedObjectsForPipe(List<DownloadItem> downloads)
        {
            Dictionary<string, Downloader> downloadDic = new Dictionary<string, Downloader>();

            for (int de = DownloadManager.Instance.Downloads.Count, qq = 0; qq < de; qq++)
            {
                string key = DownloadManager.Instance.Downloads[qq].ResourceLocation.URL.ToString();
                if (!downloadDic.ContainsKey(key))
                {
                    downloadDic.Add(key, DownloadManager.Instance.Downloads[qq]);
                }
            }

            //修改当只添加不合法数据， 会导致死循环
            if (downloads.Count == 0) isLoadAdd = true;
            List<Downloader> removeList = new List<Downloader>();

            for (int i = 0; i < downloads.Count; i++)
            {
                if (downloadDic.ContainsKey(downloads[i].rl.ToString()))
                {
                    removeList.Add(downloadDic[downloads[i].rl.ToString()]);
                }
            }

            try
            {
                OnPipeDownloaderRemoved(removeList);
            }
            catch (System.Exception)
            { }

            for (int i = 0, count = downloads.Count; i < count; i++)
            {
                try
                {
                    List<Segment> segments = new List<Segment>();

                    for (int j = 0; j < downloads[i].Segments.Length; j++)
                    {
                        if (downloads[i].Segments[j] != null)
                        {
                            Segment SegmentModel = new Segment();
                            SegmentModel.Index = downloads[i].Segments[j].Index;
                            SegmentModel.InitialStartPosition = downloads[i].Segments[j].InitialStartPositon;
                            SegmentModel.StartPosition = downloads[i].Segments[j].StartPositon;
                            SegmentModel.EndPosition = downloads[i].Segments[j].EndPosition;
                            segments.Add(SegmentModel);
                        }
                    }

                    // Doubled apostrophes in LocalFile and FileName become single ones before the
                    // add. Only System.SystemException is caught here, so other exceptions leave
                    // the method.
                    DownloadManager.Instance.Add(downloads[i].rl, downloads[i].mirrors, downloads[i].LocalFile.Replace("''", "\'"), downloads[i].SourceId, downloads[i].Rubbish, downloads[i].Subject, downloads[i].FileName.Replace("''", "\'"), downloads[i].Grade, downloads[i].downLoeadeOpen, segments, downloads[i].remoteInfo, downloads[i].requestedSegments, false, downloads[i].createdDateTime, downloads[i].IsFinished, downloads[i].SmartDownModelFromDown, downloads[i].machineIds, downloads[i].inputOutputFlag, downloads[i].Attribute1, downloads[i].Attribute2, downloads[i].Attribute3, downloads[i].Attribute4, downloads[i].SourceIds, true);
                }
                catch (System.SystemException)
                {
                }
            }

            DownloadManager.Instance.OnTreeViewDataListRefresh();
        }
        #endregion

        #region 搜索资源库公共方法部分

        private string changeChar(string filename)
        {
            return filename;
        }

        /// <summary>
        /// 根据扫描到的文件和资源库中的数据行生成下载任务及分层文件夹节点
        /// </summary>
        private DataRowToSmartDownClass DataRowToSmartDown(Dictionary<string, string> row, SearchFileNameLib searchFileNameLib, string machinePaths, string sourceIds)
        {
            // Builds a finished task from a library row and a scanned file. An unknown FILEID
            // returns an empty result, which the scan skips.
            string fileId = row["FILEID"].ToString();
            DataRowToSmartDownClass dataRowToSmartDownClass = new DataRowToSmartDownClass();
            if (!allGARRANIXFileDic.ContainsKey(fileId))
            {
                return dataRowToSmartDownClass;
            }

            DownloadItem downloadItem = new DownloadItem();
            string url = "";
            long fileSize = 0;
            // Drops one trailing comma, then swaps commas for the separator. Example: "A,B,"
            // becomes "A,B", then A, S, B with S as the separator.
            string machineIds = searchFileNameLib.MachineIds.EndsWith(",") ? searchFileNameLib.MachineIds.Substring(0, searchFileNameLib.MachineIds.LastIndexOf(",")) : searchFileNameLib.MachineIds;
            machineIds = machineIds.Replace(",", Util.MachineIdsPathSourceIds());

            try
            {
                SegmentItem[] exSegmentItem = new SegmentItem[1];
                Course course = allGARRANIXFileDic[fileId];
                // Ensures a leading dot: "mp4" becomes ".mp4", and ".mp4" stays as it is.
                string extName = course.ExtName.Contains(".") ? course.ExtName : "." + course.ExtName;

                downloadItem.SourceId = fileId;
                // Local path: the scan directory, the scanned name without its last extension, and
                // the course extension. Example: directory D:\x, name "a.rar" and extension ".mp4"
                // give D:\x\a.mp4.
                downloadItem.LocalFile = searchFileNameLib.FileDirectory + "\\" + Util.stripNameHtml(searchFileNameLib.NetFileName.Substring(0, searchFileNameLib.NetFileName.LastIndexOf(".")).Replace("’", "\'")) + extName;
                // Fixed values for scanned tasks: three requested segments, Rubbish "1", opened
                // flag "0" and finished "1".
                downloadItem.requestedSegments = 3;
                downloadItem.createdDateTime = DateTime.Now;
                downloadItem.Rubbish = "1";
                downloadItem.Subject = "";
                downloadItem.FileName = Util.stripNameHtml(course.FileName.Replace("’", "\'"));
                downloadItem.Grade = course.Grade;
                downloadItem.downLoeadeOpen = "0";
                downloadItem.inputOutputFlag = "0";
                downloadItem.machineIds = machineIds;

                downloadItem.SmartDownModelFromDown = new SmartDownModel();
                downloadItem.SmartDownModelFromDown.Course = new Course();
                downloadItem.SmartDownModelFromDown.Course.ExtName = course.ExtName;
                downloadItem.SmartDownModelFromDown.Course.School = course.School;
                downloadItem.SmartDownModelFromDown.Course.TeacherName = course.TeacherName;
                downloadItem.SmartDownModelFromDown.Course.ISBN = course.ISBN;
                downloadItem.SmartDownModelFromDown.Course.Edition = new CourseContent();
                downloadItem.SmartDownModelFromDown.Course.Edition.ContentText = course.Edition.ContentText;
                downloadItem.SmartDownModelFromDown.Course.Pic = course.Pic;
                downloadItem.SmartDownModelFromDown.Course.Content = new CourseContent();
                downloadItem.SmartDownModelFromDown.Course.Content.ContentText = course.Content.ContentText;
                downloadItem.IsFinished = "1";

                //由前六个节点拼出机器路径
                string nodePath = "";
                int nodeIndex = 0;
                // Joins the non-empty values of the row's first six entries with backslashes; for
                // rows built by the scan these are NODE1–NODE5 and MACHINEPATH. Example: NODE1
                // "M", NODE2 "G" and the rest empty give "M\G\".
                foreach (string key in row.Keys)
                {
                    if (nodeIndex < 6 && !row[key].ToString().Equals(""))
                    {
                        nodePath += row[key].ToString() + "\\";
                    }
                    nodeIndex++;
                    if (nodeIndex >= 6) break;
                }

                url = course.Url;

                // The stored MACHINEPATH wins; the node path is used only when it is empty.
                string machinePath = row["MACHINEPATH"].ToString().Equals("") ? nodePath : row["MACHINEPATH"].ToString();
                // This machine's path first, then the other machines' paths already joined by the
                // caller.
                downloadItem.SmartDownModelFromDown.MachinePath = machinePath + Util.MachineIdsPathSourceIds() + machinePaths;
                downloadItem.SmartDownModelFromDown.Course.FileSize = course.FileSize;
                // AddTime is parsed again and reduced to a date. Unparsable text throws into the
                // outer catch and leaves the item partly built.
                downloadItem.SmartDownModelFromDown.Course.AddTime = DateTime.Parse(course.AddTime).ToString("yyyy-MM-dd");
                downloadItem.SmartDownModelFromDown.Node1 = row["NODE1"].ToString();
                downloadItem.SmartDownModelFromDown.Node2 = row["NODE2"].ToString();

                downloadItem.Attribute1 = "";
                downloadItem.Attribute2 = "";
                downloadItem.Attribute3 = "";
                downloadItem.Attribute4 = "";
                // The task's own id, the separator, then the other machines' FILEIDs.
                downloadItem.SourceIds = downloadItem.SourceId + Util.MachineIdsPathSourceIds() + sourceIds;

                try
                {
                    ResourceLocation rl = new ResourceLocation();
                    rl.URL = url;
                    rl.Authenticate = false;
                    rl.Login = "";
                    rl.Password = "";
                    rl.ProtocolProviderType = "MyDownloader.Extension.Protocols.HttpProtocolProvider, MyDownloader.Extension, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
                    downloadItem.rl = rl;
                }
                catch (System.Exception)
                { }

                // Same path as LocalFile but without stripNameHtml; it is used only to measure the
                // file on disk.
                string localPath = searchFileNameLib.FileDirectory + "\\" + searchFileNameLib.NetFileName.Substring(0, searchFileNameLib.NetFileName.LastIndexOf(".")).Replace("’", "\'") + extName;

                try
                {
                    // The real file length is used when the file exists; otherwise the course's
                    // size text is converted with ByteFormatter.ToLong.
                    if (File.Exists(localPath))
                    {
                        FileInfo fileInfo = new FileInfo(localPath);
                        fileSize = fileInfo.Length;
                    }
                    else
                    {
                        fileSize = ByteFormatter.ToLong(course.FileSize);
                    }
                }
                catch (System.Exception)
                { }

                try
                {
                    RemoteFileInfo remoteInfo = new RemoteFileInfo();
                    remoteInfo.AcceptRanges = true;
                    remoteInfo.MimeType = "application/octet-stream";
                    remoteInfo.FileSize = fileSize;
                    remoteInfo.LastModified = downloadItem.createdDateTime;
                    downloadItem.remoteInfo = remoteInfo;
                }
                catch (System.Exception)
                { }

                try
                {
                    SegmentItem segmentItem = new SegmentItem();
                    segmentItem.Index = 0;
                    segmentItem.InitialStartPositon = 0;
                    // Start and end both sit at the size, so the segment reads as complete.
                    segmentItem.StartPositon = fileSize;
                    segmentItem.EndPosition = fileSize;
                    exSegmentItem[0] = segmentItem;
                    downloadItem.Segments = exSegmentItem;
                }
                catch (System.Exception e)
                {
                    e.ToString();
                }
            }
            catch (System.Exception)
            { }

            dataRowToSmartDownClass.DownloadItemModel = downloadItem;

            // Tasks whose scanned entry has SchoolVersion "2" get no folder node.
            if (searchFileNameLib.SchoolVersion.Equals("2"))
            {
                return dataRowToSmartDownClass;
            }

            DepressionNode depressionNode = new DepressionNode();
            depressionNode.CurrentHeader.SourceName = Util.stripNameHtml(searchFileNameLib.NetFileName.Replace("’", "\'"));
            depressionNode.CurrentHeader.DestName = downloadItem.FileName;
            depressionNode.CurrentHeader.SourceId = downloadItem.SourceId;
            depressionNode.CurrentHeader.ExtendName = downloadItem.SmartDownModelFromDown.Course.ExtName;
            depressionNode.CurrentHeader.School = downloadItem.SmartDownModelFromDown.Course.School;
            depressionNode.CurrentHeader.Teacher = downloadItem.SmartDownModelFromDown.Course.TeacherName;
            depressionNode.CurrentHeader.ISBN = downloadItem.SmartDownModelFromDown.Course.ISBN;
            depressionNode.CurrentHeader.Edition = downloadItem.SmartDownModelFromDown.Course.Edition.ContentText;
            depressionNode.CurrentHeader.PicPath = downloadItem.SmartDownModelFromDown.Course.Pic;
            depressionNode.CurrentHeader.FileInformation = downloadItem.SmartDownModelFromDown.Course.Content.ContentText;
            depressionNode.CurrentHeader.MachinePath = downloadItem.SmartDownModelFromDown.MachinePath;
            depressionNode.CurrentHeader.Size = fileSize.ToString();
            // Doubled backslashes are collapsed, so the source directory ends with a single one.
            depressionNode.CurrentHeader.SourceDirectory = Util.stripNameHtml((searchFileNameLib.FileDirectory + "\\").Replace("\\\\", "\\").Replace("’", "\'"));
            depressionNode.CurrentHeader.DestDirectory = depressionNode.CurrentHeader.SourceDirectory;
            depressionNode.CurrentHeader.Attribute1 = searchFileNameLib.FilePath;

            string netFileName = url;
            // Network name is the text after the URL's last '/'. Example: a URL ending in
            // "/p/a.mp4" gives "a.mp4".
            netFileName = netFileName.Substring(netFileName.LastIndexOf("/") + 1, netFileName.Length - (netFileName.LastIndexOf("/") + 1));
            depressionNode.CurrentHeader.NetFileName = Util.stripNameHtml(netFileName.Replace("’", "\'"));
            depressionNode.CurrentHeader.MachineIds = machineIds;

            // File-name part of LocalFile, registered under the empty key of FileItemPaths.
            string localFileName = downloadItem.LocalFile.Substring(downloadItem.LocalFile.LastIndexOf("\\") + 1, downloadItem.LocalFile.Length - (downloadItem.LocalFile.LastIndexOf("\\") + 1));

            List<string> fileItemPathList = new List<string>();
            fileItemPathList.Add(localFileName);
            depressionNode.FileItemPaths.Add("", fileItemPathList);

            dataRowToSmartDownClass.DepressionNodeModel = depressionNode;
            return dataRowToSmartDownClass;
        }

        /// <summary>
        /// Builds finished tasks for initial data. Each model's file name is looked up in
        /// initFinishedFileDic by course id and placed under the fixed "DVD:\VIDEO_TS\" prefix,
        /// which SaveCopyFileForEDBC later replaces. A missing id throws into the item's catch, and
        /// the partly built item is still returned.
        /// </summary>
        private List<DownloadItem> SmartDownToDownloaderList(List<SmartDownModel> smartDownlist, Dictionary<string, string> initFinishedFileDic)
        {
            List<DownloadItem> downloadItemList = new List<DownloadItem>();
            string finishedFileName = "";
            for (int i = 0; i < smartDownlist.Count; i++)
            {
                SmartDownModel smartDownModel = smartDownlist[i];
                DownloadItem downloadItem = new DownloadItem();
                try
                {
                    SegmentItem[] exSegmentItem = new SegmentItem[1];
                    finishedFileName = initFinishedFileDic[smartDownModel.Course.Id];
                    downloadItem.LocalFile = "DVD:\\VIDEO_TS\\" + finishedFileName;
                    downloadItem.requestedSegments = 1;
                    downloadItem.createdDateTime = DateTime.Now;
                    downloadItem.SourceId = smartDownModel.Course.Id;
                    downloadItem.Rubbish = "1";
                    downloadItem.Subject = "";
                    downloadItem.FileName = smartDownModel.Course.FileName;
                    downloadItem.Grade = smartDownModel.Course.Grade;
                    downloadItem.downLoeadeOpen = "2";
                    downloadItem.SmartDownModelFromDown = smartDownModel;
                    downloadItem.inputOutputFlag = smartDownModel.Course.InputOutputFlag;
                    downloadItem.machineIds = smartDownModel.Course.Id;
                    downloadItem.IsFinished = "1";
                    downloadItem.Attribute1 = "";
                    downloadItem.Attribute2 = "";
                    downloadItem.Attribute3 = "";
                    downloadItem.Attribute4 = "";
                    downloadItem.SourceIds = smartDownModel.Course.Id;

                    string url = smartDownModel.Course.Url;
                    // Size from the course size text; the single segment is marked complete at
                    // that size.
                    long fileSize = ByteFormatter.getNumBySize(smartDownModel.Course.FileSize.ToString());

                    try
                    {
                        ResourceLocation rl = new ResourceLocation();
                        rl.URL = url;
                        rl.Authenticate = false;
                        rl.Login = "";
                        rl.Password = "";
                        rl.ProtocolProviderType = "MyDownloader.Extension.Protocols.HttpProtocolProvider, MyDownloader.Extension, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
                        downloadItem.rl = rl;
                    }
                    catch (System.Exception)
                    { }

                    try
                    {
                        RemoteFileInfo remoteInfo = new RemoteFileInfo();
                        remoteInfo.AcceptRanges = true;
                        remoteInfo.MimeType = "application/octet-stream";
                        remoteInfo.FileSize = fileSize;
                        remoteInfo.LastModified = downloadItem.createdDateTime;
                        downloadItem.remoteInfo = remoteInfo;
                    }
                    catch (System.Exception)
                    { }

                    try
                    {
                        SegmentItem segmentItem = new SegmentItem();
                        segmentItem.Index = 0;
                        segmentItem.InitialStartPositon = 0;
                        segmentItem.StartPositon = fileSize;
                        segmentItem.EndPosition = fileSize;
                        exSegmentItem[0] = segmentItem;
                        downloadItem.Segments = exSegmentItem;
                    }
                    catch (System.Exception e)
                    {
                        e.ToString();
                    }
                }
                catch (System.Exception)
                { }
                downloadItemList.Add(downloadItem);
            }
            return downloadItemList;
        }

        /// <summary>
        /// Adds the initial tasks to DownloadManager one at a time and tells the UI about each one
        /// with its model and the created Downloader, which is null when Add threw. It then saves
        /// them all on a separate thread.
        /// </summary>
        public void AddInitData(List<SmartDownModel> smartDownlist, Dictionary<string, string> initFinishedFileDic)
        {
            List<DownloadItem> downloadItemList = new List<DownloadItem>();
            downloadItemList = SmartDownToDownloaderList(smartDownlist, initFinishedFileDic);

            for (int i = 0; i < downloadItemList.Count; i++)
            {
                DownloadItem tempDownLoad = downloadItemList[i];
                List<Segment> segments = new List<Segment>();
                SegmentItem[] downSegments = tempDownLoad.Segments;

                for (int ct = downSegments.Length, k = 0; k < ct; k++)
                {
                    SegmentItem segment = downSegments[k];
                    if (segment != null)
                    {
                        Segment SegmentModel = new Segment();
                        SegmentModel.Index = segment.Index;
                        SegmentModel.InitialStartPosition = segment.InitialStartPositon;
                        SegmentModel.StartPosition = segment.StartPositon;
                        SegmentModel.EndPosition = segment.EndPosition;
                        segments.Add(SegmentModel);
                    }
                }

                Downloader downloader = null;
                try
                {
                    downloader = DownloadManager.Instance.Add(tempDownLoad.rl, tempDownLoad.mirrors, tempDownLoad.LocalFile, tempDownLoad.SourceId, tempDownLoad.Rubbish, tempDownLoad.Subject, tempDownLoad.FileName, tempDownLoad.Grade, tempDownLoad.downLoeadeOpen, segments, tempDownLoad.remoteInfo, tempDownLoad.requestedSegments, false, tempDownLoad.createdDateTime, tempDownLoad.IsFinished, tempDownLoad.SmartDownModelFromDown, tempDownLoad.machineIds, tempDownLoad.inputOutputFlag, tempDownLoad.Attribute1, tempDownLoad.Attribute2, tempDownLoad.Attribute3, tempDownLoad.Attribute4, tempDownLoad.SourceIds, true);
                }
                catch (System.Exception)
                { }

                // downloadItemList holds one item per model in the same order, so index i pairs
                // each item with its model.
                DownloadManager.Instance.OnAddInitDataToShow(1, smartDownlist[i], downloader);
            }

            if (downloadItemList.Count > 0)
            {
                Thread saveThread = new Thread(SaveObjectsForCloseSoftForEDBCThread);
                saveThread.Start(downloadItemList);
            }
        }

        private void SaveObjectsForCloseSoftForEDBCThread(object o)
        {
            List<DownloadItem> downloadsToSave = (List<DownloadItem>)o;
            SaveObjectsForCloseSoftForEDBC(downloadsToSave);
        }

        /// <summary>
        /// Runs SaveCopyFileForEDBC on a new thread.
        /// </summary>
        public void SaveCopyFileForEDBCThread(string destDirectory)
        {
            Thread saveCopyThread = new Thread(SaveCopyFileForEDBC);
            saveCopyThread.Start(destDirectory);
        }

        /// <summary>
        /// Rewrites the "DVD:\VIDEO_TS\" prefix of every live task's LocalFile to destDirectory and
        /// saves those tasks with segment rows kept. Example: with destDirectory "D:\out\",
        /// "DVD:\VIDEO_TS\a.vob" becomes "D:\out\a.vob". destDirectory needs its trailing
        /// separator, because the prefix's final backslash is replaced too.
        /// </summary>
        private void SaveCopyFileForEDBC(object o)
        {
            string destDirectory = o.ToString();
            List<Downloader> downloaderList = new List<Downloader>();
            Downloader downloader = null;
            for (int count = DownloadManager.Instance.Downloads.Count, i = 0; i < count; i++)
            {
                downloader = DownloadManager.Instance.Downloads[i];
                if (downloader.LocalFile.StartsWith("DVD:\\VIDEO_TS\\"))
                {
                    downloader.LocalFile = downloader.LocalFile.Replace("DVD:\\VIDEO_TS\\", destDirectory);
                    downloaderList.Add(downloader);
                }
            }
            AddUpdateDownloadItemForEDBCListForResumeRemoveToRub(downloaderList);
        }

        /// <summary>
        /// Appends text to MACHINEPATH, MACHINEIDS and sourceids of every DownloadItem row whose
        /// URL equals FileURL, with one UPDATE per entry, all run in one call. The URL column holds
        /// encrypted text, so FileURL must be given in that form. Apostrophes are doubled, and a
        /// null field concatenates as empty, so that column gets nothing appended.
        /// </summary>
        public void UpdateMachineIdsForNewMachine(List<UpdateMachineIds> updateMachineIdsList)
        {
            if (updateMachineIdsList.Count > 0)
            {
                List<string> sqlList = new List<string>();
                for (int i = 0; i < updateMachineIdsList.Count; i++)
                {
                    UpdateMachineIds updateMachineIds = updateMachineIdsList[i];
                    string sql = " UPDATE  DownloadItem SET MACHINEPATH=MACHINEPATH+'" + (updateMachineIds.MachinePath == null ? null : updateMachineIds.MachinePath.Replace("'", "''"))
                        + "' , MACHINEIDS=MACHINEIDS+'" + (updateMachineIds.MachineIds == null ? null : updateMachineIds.MachineIds.Replace("'", "''"))
                        + "',sourceids=sourceids+'" + (updateMachineIds.SourceIds == null ? null : updateMachineIds.SourceIds.Replace("'", "''"))
                        + "' WHERE  URL='" + (updateMachineIds.FileURL == null ? null : updateMachineIds.FileURL.Replace("'", "''")) + "' ";
                    sqlList.Add(sql);
                }
                OleDBProviderHelper provider = new OleDBProviderHelper(GetDatabaseFileForEDBC());
                provider.ExecuteNonListQuery(sqlList);
            }
        }

        #endregion
    }
}
