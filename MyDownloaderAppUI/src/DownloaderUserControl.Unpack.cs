/*
 * Reacts when an unpacked course archive is finished, and drives the double-click start, pause,
 * play and sync actions on rows of the download table. The unpack handler decrypts the node id and
 * updates the helper-request and per-disk counters. It then either asks the user about syncing to
 * a USB disk, starts a sync thread, or only reports the node as updated. Double-click work runs on
 * worker threads that move a URL among the downloading, will-download and will-pause collections
 * held by commonDown. Static reset events and flags carry readiness between threads, and
 * SynThreadInfo is the argument handed to sync threads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MyDownloader.Core;
using System.Collections.ObjectModel;
using System.Threading;
using System.Diagnostics;
using System.Drawing;
using System.Web;
using System.IO;
using XPTable.Models;
using System.Net.NetworkInformation;
using common;
using MyDownloader.Extension.Protocols;
using System.Net.Mail;
using System.Net.Sockets;
using System.Xml.XPath;
using MyDownloader.DownService;
using MyDownloader.App.SingleInstancing;
using System.IO.Pipes;
using System.Security.Principal;
using Microsoft.Win32;
using GARRANIXDepressLibrary;
using System.Media;
using BBKEDUSoftApp;
using System.Reflection;
using ExcelFileUpdateLibrary;
using MyDownloader.App.UI;
using XPTable.Editors;
using System.Xml.Linq;
using GARSAVO.LM.Utilities;

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : UserControl, ISingleInstanceEnforcer
    {
        private static PublishUnitHelp publishUnitHelp = null;

        /// <summary>
        /// All seven events start unsignaled, so a thread calling WaitOne blocks until another
        /// thread calls Set. Being manual-reset, each stays signaled for every later waiter until
        /// Reset is called.
        /// </summary>
        public static ManualResetEvent eventTeacherInfo = new ManualResetEvent(false); //是否已经获取老师评分信息
        public static ManualResetEvent eventVideoInfo = new ManualResetEvent(false);//是否已经获取视频下载信息
        public static ManualResetEvent eventSelfDefiInfo = new ManualResetEvent(false);//是否已经获取用户自定义信息
        public static ManualResetEvent eventH3Complete = new ManualResetEvent(false);//H3包文件是否解压完成         
        public static ManualResetEvent eventH500Complete = new ManualResetEvent(false); //H500包文件是否解压完成
        public static ManualResetEvent eventH400Complete = new ManualResetEvent(false);//H400包文件是否解压完成 
        public static ManualResetEvent eventT2000Complete = new ManualResetEvent(false);//T2000包文件是否解压完成 
        /// <summary>
        /// Static, so they are shared by every instance of the control, and all start false.
        /// </summary>
        public static bool H3OverFlag = false;
        public static bool H500OverFlag = false;
        public static bool H400OverFlag = false;
        public static bool T2000OverFlag = false;
        /// <summary>
        /// H2学期树 groupName.text
        /// </summary>
        public static string school = "学龄前班,学龄前课本,小学一年级,小学二年级,小学三年级,小学四年级,小学五年级,小学六年级,七年级," +
            "初中一年级,八年级,初中二年级,九年级,初中三年级,初中四年级," +
            "高中必修1,高中必修2,高中必修3,高中必修4,高中必修5," +
            "高中一年级,高中二年级,高中三年级,高考作文专题课,高考专题";

        /// <summary>
        /// Each list is one comma-separated string, so a reader has to split on ',' to get the
        /// entries.
        /// </summary>
        public static string school2 = "初级篇,中级篇,高级篇,新概念英语,基础词汇,中考词汇,高考词汇,四级词汇,六级词汇,考研词汇";
        public static string school3 = "第一册(英语初阶),第二册(实践与进步),第三册(培养技能),第四册(流利英语)";
        public static string school4 = "七年级,八年级,九年级," +
            "高中必修1,高中必修2,高中必修3,高中必修4,高中必修5," +
            "高中一年级,高中二年级,高中三年级,高考作文专题课";
        /// <summary>
        /// Some entries here join two class names with '、' instead of a comma, so splitting on ','
        /// keeps each such pair as a single entry.
        /// </summary>
        public static string school5 = "初一,初一(4)班,初一(11)班,初二,初二(1)班,初二(11)班,初三,初三(1)班,初三(4)班," +
            "高一,高一(9)班,高一(7)班,高一(10)班[理科],高一(5)班[文科],高二,高二(10)班,高二(5)班,高二(10)班[理科]、高二(3)班[文科],高三,高三(10)班,高三(3)班,高三(9)班[理科]、高三(20)班[文科]";
        public static string school6 = "中考课程,高考课程,初一课程,初二课程,初三课程,高一课程,高二课程,高三课程";
        public static string subjectStr = "英语,语文,数学文科,数学理科,文数,理数,文综,理综,物理,化学,历史,地理,政治,生物";
        public static string otherStr = "动漫词典,英汉词典有声版,小学生汉字描红词典,词典英音库,词典美音库";
        public static string testExciseStr = "七年级,八年级,九年级,高中一年级,高中二年级,高中三年级,中考总复习,高考第一轮单元训练题,高考模拟试卷(二轮、三轮合订本),2011黄冈中学猜题押题高考密卷,黄冈中学内部考卷,2011年黄冈中学中考预测密卷";

        /// <summary>
        /// H2学生树-根据型号获取资源的下载信息
        /// </summary>
        public static string h2Type = null;
        /// <summary>
        /// H3学生树-根据型号获取资源的下载信息
        /// </summary>
        public static string h3Type = null;

        /// <summary>
        /// H2包名称
        /// </summary>
        public static string B2Name = null;
        /// <summary>
        /// H2包的型号
        /// </summary>
        public static string B2Type = null;
        /// <summary>
        /// H3包名称
        /// </summary>
        public static string E9000Name = null;
        /// <summary>
        /// H3包的型号
        /// </summary>
        public static string E9000Type = null;

        /// <summary>
        /// V3包H4包名称
        /// </summary>
        public static string B3Name = null;
        /// <summary>
        /// V3包H4包的型号
        /// </summary>
        public static string B3Type = null;

        /// <summary>
        /// H1包名称
        /// </summary>
        public static string H500Name = null;
        /// <summary>
        /// H1包的型号
        /// </summary>
        public static string H500Type = null;

        /// <summary>
        /// H400包的名称
        /// </summary>
        public static string H400Name = null;
        /// <summary>
        /// H400包的型号
        /// </summary>
        public static string H400Type = null;

        /// <summary>
        /// T2000包的名称
        /// </summary>
        public static string T2000Name = null;
        /// <summary>
        /// T2000包的型号
        /// </summary>
        public static string T2000Type = null;

        /// <summary>
        /// 学习机0910
        /// </summary>
        public static string HGZXTGKTU0910 = null;
        /// <summary>
        /// 学习机1011
        /// </summary>
        public static string HGZXTGKTU1011 = null;

        /// <summary>
        /// H1_v2包的型号
        /// </summary>
        public static string h1V2Type = null;//h1_v2型号

        /// <summary>
        /// T800包名称
        /// </summary>
        public static string T800Name = null;
        /// <summary>
        /// T800包的型号
        /// </summary>
        public static string T800Type = null;

        /// <summary>
        /// 保存已经attribute得到的MyTreeNode
        /// </summary>
        public Dictionary<string, MyTreeNode> xinghaoMyTreeNode = new Dictionary<string, MyTreeNode>();
        /// <summary>
        /// 保存已经attribute得到的xinghaoBaiduMyTreeNode
        /// </summary>
        public static Dictionary<string, MyTreeNode> xinghaoBaiduMyTreeNode = new Dictionary<string, MyTreeNode>();

        /// <summary>
        /// Created unsignaled like the events above, so a waiter blocks until Set is called.
        /// </summary>
        public static ManualResetEvent autoStartMessage = new ManualResetEvent(false);

        /// <summary>
        /// Carries everything a sync thread needs, passed as the single object argument of
        /// synAddThread. One constructor fills the file list and leaves id and name empty. The
        /// other fills id and name and leaves files null.
        /// </summary>
        public struct SynThreadInfo
        {
            /// <summary>
            /// 同步的目标磁盘 eg. g:\
            /// </summary>
            public string disk;
            /// <summary>
            /// 型号
            /// </summary>
            public string type;
            /// <summary>
            /// 文件ID，下载日志导出依赖
            /// </summary>
            public String id;
            /// <summary>
            /// 需要同步的文件列表
            /// </summary>
            public List<SmartDownModel> files;
            /// <summary>
            /// 文件ID对应的文件名，下载日志导出依赖
            /// </summary>
            public String name;

            /// <summary>
            /// Before storing the list, each file's Course.Id is filled from the downloader whose
            /// URL equals the course URL. The Course objects of the passed list are changed in
            /// place. With 3 files and 50 downloads, this makes 150 URL comparisons.
            /// </summary>
            public SynThreadInfo(string diskName, string typeName, List<SmartDownModel> fileNames)
            {
                // The download collection and its count are read once, so downloaders added during
                // the loop are not looked at.
                ReadOnlyCollection<Downloader> list = DownloadManager.Instance.Downloads;
                int count = list.Count;
                for (int j = 0; j < fileNames.Count; j++)
                {
                    for (int k = 0; k < count; k++)
                    {
                        // There is no break, so when two downloaders share a URL, the later one's
                        // SourceId is the one kept.
                        if (list[k].ResourceLocation.URL == fileNames[j].Course.Url)
                        {
                            fileNames[j].Course.Id = list[k].SourceId;
                        }
                    }
                }
                disk = diskName;
                type = typeName;
                files = fileNames;
                id = "";
                name = "";
            }

            /// <summary>
            /// Single-file form: only the id and display name are stored, and files stays null.
            /// </summary>
            public SynThreadInfo(string diskName, string typeName, String fileId, String fileName)
            {
                disk = diskName;
                type = typeName;
                files = null;
                id = fileId;
                name = fileName;
            }
        }

        /// <summary>
        /// These delegate types match the signatures of methods marshalled onto the UI thread with
        /// Invoke or BeginInvoke, as BeginUpdateDelegate and EndUpdateDelegate are further down.
        /// </summary>
        private delegate void RefreshTableDelegate();
        private delegate void FreshSelfListDelegate(string xinghao);
        private delegate void NewFileDownloadThreadDelegate();
        private delegate void SetTableCourseDelegate(string text);
        private delegate void ReloadExcelFormCallBack(string oldAutoStartOrNoFlag);
        private delegate void AculateTreeNodeCountDelegate(TreeNode rootNode, MyTreeNode countNode);

        public delegate void LoadSoftXmlDelegate(TreeNode softNode);

        private delegate void AskForAutoSysFormDelegate(String name, String fileMachineIds);


        private delegate void DeleteSysCurrentPcFileInfoDelegate(List<String> deleteFileIdList);

        private delegate void LoadAfterDownXue999Delegate(object sender, EventArgs e);


        private delegate void DownSynProgressDelegate();
        private delegate void DownSynProgressUnVisibleDelegate();
        private delegate void DownSynProgressVisibleDelegate(string second, string label2, string progress, int progressN, string progress1, int progress1N);

        private delegate void SelectXinghaoFromIEDelegate(string xinghao);


        private delegate void AddRowToTableDelegate(List<Row> rowList, string content, int progress, long searchNowDate);

        private delegate void AddLoginCallBack();

        private delegate void AddNodesToTreeViewDataListDelegate(TreeNode treeNode, int index);

        private delegate void LoadWebNewsBrowserDelegate();
        private delegate void SetTableModelBaiduDelegate(string contentext, bool isAbsoluteBaidu);

        private delegate void AddTreeNodeDelegate(string value, string xinghao, int count);

        private delegate void ReloadUpdateDataFormCallBack();

        public delegate void LoadXinghaoTreeDelegate(string xinghao, bool addTreeNodeFlag, bool updateFlag);

        private delegate void CustomAction();

        private delegate void SetProgressVisbleDelegate(bool visibleFlag);

        private delegate void ShowShutDownFormCallBack();

        private delegate void RemoveTableSelectionItemDelegate();


        public delegate void LoadLeftTreeImgDelegate();

        public delegate void SetContextMenuDelegate();
        private delegate void DiskPaintDelegate(bool picFlag);
        private delegate void LblSynFileToSynFormDelegate(string fileName);

        private delegate void LblDataUpdateTipDelegate(string strTip);//textbox用到委托机制，进行非本线程的控件访问
        public delegate void BeginUpdateDelegate();
        public delegate void EndUpdateDelegate();

        #region DepressInterfaceFinishedEvent 学件解压完成事件

        /// <summary>
        /// Runs when an archive has been unpacked and checked. A bad file is sent back for
        /// download. Otherwise the handler works out whether the node came from a helper request
        /// (over) or is already pending in auto-sync (delFlag), and these choose the outcome. The
        /// file is synced to a USB disk, handed to the helper path, or only reported through
        /// needUpdateDpress or needUpdateDpress2.
        /// </summary>
        private void DepressInterface_DepressFinished(object sender, DepressInterfaceEventArgs e)
        {
            try
            {
                // A failed file check re-queues the archive for download and skips all sync logic.
                if (e.FileRight == false)
                {
                    List<string> errorFiles = new List<string>();
                    // SourceDirectory and SourceName are joined without a separator. The directory
                    // must already end with one for the path to equal a downloader's LocalFile in
                    // ErrorFileReLoadAgain.
                    errorFiles.Add(e.DepressionNodes.CurrentHeader.SourceDirectory + e.DepressionNodes.CurrentHeader.SourceName);
                    ErrorFileReLoadAgain(errorFiles);
                    return;
                }
                // over marks a node that was fetched for a helper request; delFlag marks a node
                // already in auto-sync's pending list. Both start false, so an exception in the
                // block below leaves the file on the normal sync path.
                bool over = false;
                bool delFlag = false;
                try
                {
                    // Attribute1 holds the node id in encrypted form, and the decrypted value is
                    // the key of the helper dictionary.
                    string nodeId = DecryptString(e.DepressionNodes.CurrentHeader.Attribute1);
                    if (commonDown.downloadHelpDictionary.ContainsKey(nodeId))
                    {
                        over = true;
                    }

                    // The id is recorded in over before it is removed, so one node clears one
                    // entry. When the last entry goes, the download source mode returns to init.
                    if (commonDown.downloadHelpDictionary.ContainsKey(nodeId))
                    {
                        commonDown.downloadHelpDictionary.Remove(nodeId);
                    }
                    if (commonDown.downloadHelpDictionary.Count == 0)
                    {
                        commonDown.downloadFromType = DownloadFromType.init;
                    }

                    String machineDisk = "";
                    List<String> removeDiskNameKeys = new List<String>();
                    // Each per-disk helper that holds this id has its count decremented. A disk
                    // whose count reaches 0 after it was unplugged is set aside for removal;
                    // otherwise its name is remembered. Removal happens after the loop, because a
                    // Dictionary cannot be changed while its Values are being enumerated.
                    foreach (DownloadHelperInformation dHi in downloadHelperInformationDic.Values)
                    {
                        if (dHi.DownloadHelpDictionary.ContainsKey(nodeId))
                        {
                            dHi.DownloadHelpDictionaryCount--;
                            if (dHi.DownloadHelpDictionaryCount == 0 && dHi.IsDiskUninstall)
                            {
                                removeDiskNameKeys.Add(dHi.MachineDiskName);
                            }
                            else
                            {
                                machineDisk = dHi.MachineDiskName;
                            }
                        }
                    }

                    // If no helper disk was remembered, machineDisk is still "", and
                    // Directory.Exists returns false for it. So over is cleared and the file takes
                    // the normal sync path instead of the helper path.
                    if (!Directory.Exists(machineDisk))
                    {
                        over = false;
                    }

                    if (removeDiskNameKeys.Count > 0)
                    {
                        try
                        {
                            for (int i = 0; i < removeDiskNameKeys.Count; i++)
                            {
                                downloadHelperInformationDic.Remove(removeDiskNameKeys[i]);
                            }
                        }
                        catch (Exception e1) { }
                    }

                    //******************自动同步时
                    if (softMainForm.synWork != null && softMainForm.synWork.diskDpress != null && softMainForm.synWork.diskDpress.Count > 0)
                    {
                        // Both the plain SourceId and the still-encrypted Attribute1 are looked up
                        // in the auto-sync list.
                        if (softMainForm.synWork.diskDpress.Contains(e.DepressionNodes.CurrentHeader.SourceId) || softMainForm.synWork.diskDpress.Contains(e.DepressionNodes.CurrentHeader.Attribute1))
                        {
                            delFlag = true;
                        }
                    }
                }
                catch (Exception e1) { }

                // Waits half a second before deciding what to do with the unpacked file.
                Thread.Sleep(500);
                // The file becomes a sync candidate only when downFinishedSyn is set and the node
                // is neither a helper request nor already pending in auto-sync.
                if (downFinishedSyn && !over && !delFlag)
                {
                    // Files listed in canntSynFiles skip syncing and are only reported as updated.
                    if (canntSynFiles == null || !canntSynFiles.Contains(e.DepressionNodes.CurrentHeader.DestName))
                    {
                        try
                        {
                            checkDisk chd = new checkDisk();

                            if (!over && !delFlag)
                            {
                                try
                                {
                                    // With a USB disk present, canAutoSys is reset to 0 and the
                                    // user is asked. The loop then polls every 100 ms until the
                                    // answer makes it nonzero. Only an answer of 1 with
                                    // AutoSysPath set goes on to sync; any other answer reports
                                    // the node and returns. With no USB disk, the method returns
                                    // without reporting.
                                    if (softMainForm.usbInfo.AllUSBDisk != null && !softMainForm.usbInfo.AllUSBDisk.Equals(""))
                                    {
                                        canAutoSys = 0;
                                        AskForAutoSysForm(e.DepressionNodes.CurrentHeader.DestName, e.DepressionNodes.CurrentHeader.MachineIds);
                                        while (canAutoSys == 0)
                                        {
                                            Thread.Sleep(100);
                                        }

                                        if (!(canAutoSys == 1 && AutoSysPath != null))
                                        {
                                            softMainForm.needUpdateDpress2(e.DepressionNodes);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                                catch (Exception ea)
                                {
                                    return;
                                }
                            }
                            // The node is reported as updated before its sync thread starts.
                            softMainForm.needUpdateDpress(e.DepressionNodes);

                            LblSynFileToSynFormRefresh("syning");
                            if (this.softMainForm.synWork == null)
                            {
                                this.softMainForm.synWork = new SynWork();
                                this.softMainForm.synWork.SynError += new SynWork.SynErrorEventHandler(this.softMainForm.synWork_SynError);
                            }
                            // firstSyn makes the SynOver and SynShow handlers attach only once.
                            // Attaching them again would run each handler twice per event.
                            if (firstSyn)
                            {
                                firstSyn = false;
                                this.softMainForm.synWork.SynOver += new SynWork.SynOverEventHandler(this.synWork_SynOver);
                                this.softMainForm.synWork.SynShow += new SynWork.SynShowEventHandler(this.synWork_SynShow);
                                DownSynProgress();
                            }

                            // The target is the path and machine name chosen in the sync dialog,
                            // so this uses the single-file form of SynThreadInfo.
                            SynThreadInfo synInfoEnd = new SynThreadInfo(AutoSysPath, AutoSysMachineName, e.DepressionNodes.CurrentHeader.SourceId, e.DepressionNodes.CurrentHeader.DestName);
                            Thread startThread = new Thread(this.synAddThread);
                            startThread.Start(synInfoEnd);
                            ShowSynProgress = true;
                        }
                        catch (Exception emy)
                        {
                        }

                        // Sync file info for the node is recorded on its own thread, even when
                        // starting the sync above threw.
                        try
                        {
                            DepressionNode dn = e.DepressionNodes;
                            Thread syn = new Thread(this.AddSynFileInfoThread);
                            syn.Start(dn);
                        }
                        catch (Exception emy)
                        {
                        }
                    }
                    else
                    {
                        softMainForm.needUpdateDpress(e.DepressionNodes);
                    }
                }
                else
                {
                    // For a helper request, the helper completion is raised before the node is
                    // reported. An auto-sync node is only reported.
                    if (over && !delFlag)
                    {
                        OnHelperDepressFinished(e);
                        softMainForm.needUpdateDpress2(e.DepressionNodes);
                    }
                    else
                    {
                        softMainForm.needUpdateDpress2(e.DepressionNodes);
                    }
                }
            }
            catch (Exception eee)
            {
            }
        }

        /// <summary>
        /// Re-fetches each file in filePathList. For every path, the first downloader whose
        /// LocalFile string equals it exactly (case-sensitive) is reset and added to commonDown
        /// again. An exception on one downloader is logged and the scan goes on. The persisted list
        /// is saved and the tree refreshed once, after all paths are done.
        /// </summary>
        public void ErrorFileReLoadAgain(List<String> filePathList)
        {
            List<String> addDownloaderList = new List<String>();
            List<String> autoStartDownloaderList = new List<String>();
            PersistedListSaveClass persistedList = new PersistedListSaveClass();
            ReadOnlyCollection<Downloader> myDownloads = DownloadManager.Instance.Downloads;
            int count = myDownloads.Count;

            for (int i = 0; i < filePathList.Count; i++)
            {
                for (int j = 0; j < count; j++)
                {
                    try
                    {
                        Downloader d = myDownloads[j];
                        if (d.LocalFile.ToString().Equals(filePathList[i]))
                        {
                            SmartDownModel smartDownModel = commonDown.DownloadToSmartDownModel(d);
                            //更换 下载器
                            if (d.Rubbish.Equals("1") && d.Progress >= 100)
                            {
                                RemoveOldAddNewDownload(d, smartDownModel);
                            }

                            // Every segment goes back to its initial start, so the whole file is
                            // fetched again. For example, a segment at 0..1000 restarts at 0.
                            for (int ji = 0; ji < d.Segments.Count; ji++)
                            {
                                d.Segments[ji].StartPosition = d.Segments[ji].InitialStartPosition;
                            }
                            // The downloader is added again under its course URL, and the break
                            // stops the search once the first match for this path is handled.
                            commonDown.CommonUpdateAddDown(d, smartDownModel.Course.Url);
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e.Message);
                    }
                }
            }

            // Saving once after the loop writes every reset downloader in a single pass.
            persistedList.persistedListSave();
            TreeViewDataListRefresh();
        }
        #endregion

        /// <summary>
        /// Adds a new downloader to commonDown. BeginInvoke only queues the add on the UI thread,
        /// so it may run after this method returns. Before the handle exists, the add runs directly
        /// on the calling thread. Saving the item and updating its machine ids happen only when
        /// ShouldSaveAgain is false.
        /// </summary>
        void DownloaderAdded(Downloader d, bool ShouldSaveAgain)
        {
            if (this.IsHandleCreated)
            {
                this.BeginInvoke((MethodInvoker)(() => commonDown.AddDownload(d)));
            }
            else
            {
                commonDown.AddDownload(d);
            }

            if (!ShouldSaveAgain)
            {
                PersistedListSaveClass persistedList = new PersistedListSaveClass();
                persistedList.AddUpdateDownloadItem(d);
                UpdateMachineIdsByEveryFile updateMachineIdFile = new UpdateMachineIdsByEveryFile();
                updateMachineIdFile.UpdateMachineIdsMainThread(d, commonDown.excelDirectory);
            }
        }

        /// <summary>
        /// Handles a double-click on the first selected row. A finished row is either queued for
        /// playing or synced to a USB disk. An unfinished row is started or stopped on another
        /// thread. Rows in the trash list and rows in the FreeDisk state do nothing, apart from an
        /// error message for FreeDisk.
        /// </summary>
        private void tableCellDoubleClickThread()
        {
            if (table.TableModel == null || table.TableModel.Selections.SelectedItems.Length == 0 || listName.Contains("下载DownLoad;垃圾箱"))
            { return; }
            Row row = table.TableModel.Selections.SelectedItems[0];
            if (row.Cells[TableColumName.状态].Tag != null && (TableImageState)row.Cells[TableColumName.状态].Tag == TableImageState.FreeDisk)
            {
                ReadSynIni rkv = new ReadSynIni();
                SynError(rkv.ReadIniKeys("DownloadModel", "NotChoseFileForWillSyn"));
                return;
            }

            ReadOnlyCollection<Downloader> myDownloads = DownloadManager.Instance.Downloads;
            int count = myDownloads.Count;
            try
            {
                SmartDownModel smartMode = (SmartDownModel)row.Cells[TableColumName.checkbox].Tag;
                // Progress at 100 or more counts as finished. For example, a row at 100 goes to
                // play or sync, while one at 99 goes to the start/stop branch.
                if (row.Cells[TableColumName.下载进度].Data != null && (int)row.Cells[TableColumName.下载进度].Data >= 100)
                {
                    // An Isplay value other than "0" means the file is played rather than synced.
                    if (!smartMode.Course.Isplay.Equals("0"))
                    {
                        for (int i = 0; i < count; i++)
                        {
                            Downloader d = myDownloads[i];
                            if (d.ResourceLocation.URL.Equals(smartMode.Course.Url))
                            {
                                commonDown.AddPlayList(d);
                                break;
                            }
                        }
                        deplayList();
                    }
                    else
                    {
                        string nodeId = "";
                        string fileName = "";
                        for (int i = 0; i < count; i++)
                        {
                            Downloader d = myDownloads[i];
                            if (d.ResourceLocation.URL.ToString().Equals(smartMode.Course.Url))
                            {
                                nodeId = d.SourceId;
                                fileName = d.FileName;
                                break;
                            }
                        }
                        // An empty nodeId means no downloader has this course URL, so there is
                        // nothing to sync.
                        if (nodeId == "")
                        {
                            return;
                        }

                        // Syncing starts straight away only when exactly one of the known USB
                        // disks is attached and no disk is being removed. Otherwise the user picks
                        // a disk.
                        if (softMainForm.usbInfo.OurUSBDisk != null && softMainForm.usbInfo.OurUSBDisk.Count == 1
                            && (softMainForm.usbInfo.RemoveUSBDisk == null || softMainForm.usbInfo.RemoveUSBDisk.Equals("")))
                        {
                            LblSynFileToSynFormRefresh("syning");
                            if (this.softMainForm.synWork == null)
                            {
                                this.softMainForm.synWork = new SynWork();
                                this.softMainForm.synWork.SynError += new SynWork.SynErrorEventHandler(this.softMainForm.synWork_SynError);
                            }
                            if (firstSyn)
                            {
                                firstSyn = false;
                                this.softMainForm.synWork.SynOver += new SynWork.SynOverEventHandler(this.synWork_SynOver);
                                this.softMainForm.synWork.SynShow += new SynWork.SynShowEventHandler(this.synWork_SynShow);
                                DownSynProgress();
                            }

                            // With Count equal to 1, this loop runs once. The key is joined with
                            // ":\" to form the target root, so a key of "G" gives "G:\".
                            foreach (string key in softMainForm.usbInfo.OurUSBDisk.Keys)
                            {
                                SynThreadInfo synInfo = new SynThreadInfo(key + ":\\", (string)softMainForm.usbInfo.OurUSBDisk[key], nodeId, fileName);
                                Thread startThread = new Thread(this.synAddThread);
                                startThread.Start(synInfo);
                                break;
                            }
                            ShowSynProgress = true;
                        }
                        else
                        {
                            // The chosen node is remembered so that the disk dialog can start the
                            // sync after the user picks a disk.
                            isDoubleClickSyn = true;
                            doubleClickSynId = nodeId;
                            doubleClickSynName = fileName;
                            zCMDiskShow(200, 300, 230, 8, 304, 0);
                        }
                    }
                }
                else
                {
                    //停止 开始
                    if (!listName.Contains("下载DownLoad;已下载") || listName.Equals(searchList))
                    {
                        Thread downThread = new Thread(this.tableCellDoubleClickDownLoadThread);
                        downThread.Start();
                    }
                }
            }
            catch (Exception ex3)
            {
            }
            finally
            {
                CheckBoxSelectAllRefresh(row);
                row = null;
            }
            showDiskShow();
        }

        /// <summary>
        /// Toggles a row between running and stopped, based on which commonDown collection holds
        /// its URL. A URL in downloadingList is paused, one in willDownloadItem is dequeued and
        /// paused, and one in willPauseDownLoaderStringList is restarted or queued. Any other URL
        /// is started from its downloader, or a new download is created. Table changes are
        /// bracketed by BeginUpdate and EndUpdate posted to the UI thread.
        /// </summary>
        private void tableCellDoubleClickDownLoadThread()
        {
            Row row = table.TableModel.Selections.SelectedItems[0];
            SmartDownModel smartMode = (SmartDownModel)row.Cells[TableColumName.checkbox].Tag;
            //bug2083868
            if (smartMode == null)
            {
                return;
            }

            // Rows marked DownloadWrong or FreeDisk cannot be started or stopped; a message is
            // shown instead.
            if (row.Cells[TableColumName.状态].Tag != null)
            {
                if ((TableImageState)row.Cells[TableColumName.状态].Tag == TableImageState.DownloadWrong ||
                    (TableImageState)row.Cells[TableColumName.状态].Tag == TableImageState.FreeDisk)
                {
                    ReadSynIni rkv = new ReadSynIni();
                    SynError(rkv.ReadIniKeys("DownloadModel", "NotChoseFileForWillDownload"));
                    return;
                }
            }

            DiskOperator diskInfo = new DiskOperator();
            // FileSize is a formatted size string, converted to a byte count before the free-space
            // check.
            if (!diskInfo.IsSpaceFree(ByteFormatter.ToLong(smartMode.Course.FileSize)))
            {
                ReadSynIni rkv = new ReadSynIni();
                SynError(rkv.ReadIniKeys("DownloadModel", "DiskNotEnoughConntion"));
                return;
            }
            // The early returns above come before this point, so they need no matching EndUpdate.
            this.BeginInvoke(new BeginUpdateDelegate(table.BeginUpdate));
            string url = smartMode.Course.Url;
            ReadOnlyCollection<Downloader> myDownloads = DownloadManager.Instance.Downloads;
            int count = myDownloads.Count;

            if (commonDown.downloadingList.ContainsKey(url))
            {
                for (int i = 0; i < count; i++)
                {
                    Downloader d = myDownloads[i];
                    // A match that is still below 100% and is not pausing, paused or waiting to
                    // prepare is actively running, so it is paused on its own thread. A match that
                    // is already pausing or paused only has its list entries and icon changed.
                    if ((int)d.Progress < 100 && d.State != DownloaderState.Pausing && d.State != DownloaderState.Paused && d.State != DownloaderState.NeedToPrepare &&
                        url.Equals(d.ResourceLocation.URL.ToString()))
                    {
                        List<Downloader> list = new List<Downloader>();
                        list.Add(d);
                        Thread downThread = new Thread(this.DoubleClickPauseThread);
                        downThread.Start(list);
                        commonDown.AddWillPauseDownLoaderStringList(d.ResourceLocation.URL.ToString());
                        commonDown.RemoveDownloadingList(d.ResourceLocation.URL.ToString());
                        d.LastError = null;

                        //添加双击后 刷新界面
                        try
                        {
                            // imageList[3] with the WillPause tag is the icon shown for a stopping
                            // row, and the speed text is cleared.
                            row.Cells[TableColumName.状态].Image = imageList[3];
                            row.Cells[TableColumName.状态].Tag = TableImageState.WillPause;
                            row.Cells[TableColumName.速度].Text = "";
                        }
                        catch (Exception e)
                        {
                        }
                        break;
                    }
                    else if (url.Equals(d.ResourceLocation.URL.ToString()))
                    {
                        if (d.State == DownloaderState.Pausing || d.State == DownloaderState.Paused)
                        {
                            //当文件正在 暂停时
                            try
                            {
                                //被双击 后 在list中添加一个元素 将状态改为等待变为停止
                                commonDown.AddWillPauseDownLoaderStringList(d.ResourceLocation.URL.ToString());
                                commonDown.RemoveDownloadingList(d.ResourceLocation.URL.ToString());

                                //添加双击后 刷新界面
                                row.Cells[TableColumName.状态].Image = imageList[3];
                                row.Cells[TableColumName.状态].Tag = TableImageState.WillPause;
                                row.Cells[TableColumName.速度].Text = "";
                            }
                            catch (Exception e)
                            {
                                Debug.WriteLine("DownService.DownloaderUserControl 4333: " + e.Message);
                            }
                            break;
                        }
                    }
                }
            }
            else if (commonDown.willDownloadItem.ContainsKey(url))
            {
                commonDown.AddWillPauseDownLoaderStringList(smartMode.Course.Url);
                commonDown.RemoveWillDownloadItem(smartMode.Course.Url);
                commonDown.RemoveDownloadPriorityList(smartMode.Course.Url);

                try
                {
                    row.Cells[TableColumName.状态].Image = imageList[3];
                    row.Cells[TableColumName.状态].Tag = TableImageState.WillPause;
                    for (int i = 0; i < count; i++)
                    {
                        Downloader d = myDownloads[i];
                        if ((int)d.Progress < 100 && d.State != DownloaderState.Pausing && d.State != DownloaderState.Paused && d.State != DownloaderState.NeedToPrepare &&
                                url.Equals(d.ResourceLocation.URL.ToString()))
                        {
                            List<Downloader> list = new List<Downloader>();
                            list.Add(d);
                            Thread downThread = new Thread(this.DoubleClickPauseThread);
                            downThread.Start(list);
                            d.LastError = null;
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
            else if (commonDown.willPauseDownLoaderStringList.ContainsKey(url))
            {
                // Either way the URL leaves the will-pause and pause-remove lists, and the row is
                // shown as about to start.
                if (!commonDown.IsThisFileStartNow())
                {
                    listCheck.Clear();
                    // 当总数<最大任务数时
                    listCheck.Add((SmartDownModel)row.Cells[TableColumName.checkbox].Tag);
                    Thread downThread = new Thread(this.DoubleDownLoadCourseThread);
                    downThread.Start();
                }
                else
                {
                    // 当总数>=最大任务数时
                    commonDown.AddStringToWillDownloadItem(url);
                }
                commonDown.RemoveWillPauseDownLoaderStringList(url);
                commonDown.RemovePauseRemoveEndTurnOtherList(url);//从正要暂停列表中移除url

                // 添加双击后 刷新界面
                // 当等待暂停
                // 场景描述：当下载正在进行时强制双击
                try
                {
                    row.Cells[TableColumName.状态].Image = imageList[2];
                    row.Cells[TableColumName.状态].Tag = TableImageState.Willstart;
                }
                catch (Exception e)
                {
                    Debug.WriteLine("DownService.DownloaderUserControl 6: " + e.Message);
                }
                CheckBoxSelectAllRefresh(row);
            }
            else
            {
                bool has = false;
                Dictionary<string, string> deleteFileIds = new Dictionary<string, string>();

                for (int i = 0; i < count; i++)
                {
                    Downloader d = myDownloads[i];
                    if (d.SourceId.Equals(row.Tag.ToString()) || smartMode.Course.Url.Equals(d.ResourceLocation.URL.ToString()))
                    {
                        // The file is finished and still on disk, so the row only shows Completed,
                        // or the play icon when Isplay is not "0".
                        if ((int)d.Progress >= 100 && File.Exists(d.LocalFile.ToString()))
                        {
                            // 当标识为怎么打开时需要  在容器中标识
                            if (!((SmartDownModel)row.Cells[TableColumName.checkbox].Tag).Course.Isplay.Equals("0"))
                            {
                                row.Cells[TableColumName.状态].Image = imageList[7];
                                row.Cells[TableColumName.状态].Tag = TableImageState.PlayStateMode;
                            }
                            else
                            {
                                row.Cells[TableColumName.状态].Image = imageList[4];
                                row.Cells[TableColumName.状态].Tag = TableImageState.Completed;
                            }
                            RemoveFromHasDowningMyTreeNode("CheckFinishDownloadDataOK", d);

                            for (int j = 0; j < d.Segments.Count; j++)
                            {
                                // Each segment's start is moved to its end, so none has bytes left
                                // to fetch. For example, a segment at 0..1000 becomes 1000..1000.
                                d.Segments[j].StartPosition = d.Segments[j].EndPosition;
                            }

                            // 更新最新下载文件属性
                            commonDown.AddHastTableHasDownLoadForUrl(smartMode.Course.Url, "100", "1");
                        }
                        else if ((int)d.Progress < 100 || !File.Exists(d.LocalFile.ToString()))
                        {
                            // For example, a file that reached 100% but has since been deleted
                            // from disk, with InputOutputFlag "1", is recorded for the delete
                            // event. It then has its segments reset to their initial starts, its
                            // finish flags cleared and its state set back to Prepared.
                            if ((int)d.Progress >= 100 && !File.Exists(d.LocalFile.ToString()) && d.InputOutputFlag == "1")
                            {
                                if (!deleteFileIds.ContainsKey(d.SourceId))
                                {
                                    deleteFileIds.Add(d.SourceId, d.LocalFile.ToString());
                                }
                                RemoveFromHasDowningMyTreeNode("ReDownloadData", d);

                                for (int j = 0; j < d.Segments.Count; j++)
                                {
                                    d.Segments[j].StartPosition = d.Segments[j].InitialStartPosition;
                                }

                                d.CreatedDateTime = DateTime.Now;
                                d.FinishedBefore = false;
                                d.IsFinished = "0";

                                d.SetMainThread();
                                d.SetState(DownloaderState.Prepared);

                                commonDown.AddHastTableHasDownLoadForUrl(smartMode.Course.Url, "0", "1");
                            }

                            // When IsThisFileStartNow returns false, the download starts at once.
                            // Otherwise it waits in willDownloadItem with the Willstart icon.
                            if (!commonDown.IsThisFileStartNow())
                            {
                                commonDown.AddDownloadingList(d.ResourceLocation.URL.ToString());
                                row.Cells[TableColumName.状态].Tag = TableImageState.Downing;
                                row.Cells[TableColumName.状态].Image = imageList[2];
                                d.Start();
                            }
                            else
                            {
                                commonDown.AddStringToWillDownloadItem(d.ResourceLocation.URL.ToString());
                                row.Cells[TableColumName.状态].Image = imageList[2];
                                row.Cells[TableColumName.状态].Tag = TableImageState.Willstart;
                            }
                            commonDown.RemoveWillPauseDownLoaderStringList(url);
                            commonDown.RemovePauseRemoveEndTurnOtherList(url);
                            CheckBoxSelectAllRefresh(row);
                        }

                        has = true;
                        //根据表采集来的id 调用方法修改进度信息
                        commonDown.AddHastTableHasDownLoadForUrl(d.ResourceLocation.URL.ToString(), ((int)d.Progress).ToString(), "1");
                        commonDown.RemovePauseRemoveEndTurnOtherList(d.ResourceLocation.URL.ToString());
                        // Only a Rubbish value of "0" is flipped to "1" and removed from the
                        // downloading tree nodes. Any other value leaves both as they are.
                        if (!d.Rubbish.Equals("0"))
                        {
                            break;
                        }
                        d.Rubbish = "1";
                        RemoveFromHasDowningMyTreeNode("StartSelections", d);
                        break;
                    }
                }

                // The delete event is raised once with all collected ids. Keying by SourceId keeps
                // each id only once.
                if (deleteFileIds.Count > 0)
                {
                    this.commonDown.OnDeleteEventChanged(deleteFileIds);
                }

                // No existing downloader matched, so a fresh download is created from the row's
                // model on another thread.
                if (!has)
                {
                    commonDown.RemovePauseRemoveEndTurnOtherList(url);
                    row.Cells[TableColumName.状态].Image = imageList[2];
                    row.Cells[TableColumName.状态].Tag = TableImageState.Downing;

                    listCheck.Clear();
                    listCheck.Add(smartMode);
                    Thread downThread = new Thread(this.DoubleDownLoadCourseThread);
                    downThread.Start();
                }
            }
            // With auto filtering on, the list is rebuilt on a separate thread so the row can move
            // to its new list.
            if (autofilterFlag)
            {
                Thread refreshTableThread = new Thread(this.TreeViewDataListRefresh);
                refreshTableThread.Start();
            }
            this.BeginInvoke(new EndUpdateDelegate(table.EndUpdate));
        }


        /// <summary>
        /// Reads the shared listCheck field, which callers clear and fill just before starting this
        /// thread.
        /// </summary>
        private void DoubleDownLoadCourseThread()
        {
            commonDown.DownLoadCourse(listCheck);
        }

        /// <summary>
        /// Takes object because it is started through a parameterized Thread; the argument must be
        /// a List&lt;Downloader&gt;.
        /// </summary>
        private void DoubleClickPauseThread(object o)
        {
            try
            {
                List<Downloader> list = (List<Downloader>)o;
                commonDown.PauseWillPauseDownLoaderList(list); ;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Acts only when allocation failed and AllocalFileInfo is not empty. It shows an error
        /// with the file name, lets commonDown clean up the downloader, and refreshes the list once
        /// no downloads remain in the downloading list.
        /// </summary>
        private void AllocFileSizeFailed(Downloader d, Boolean AllocLocalFileFlag, String AllocalFileInfo)
        {
            if (!AllocLocalFileFlag && !AllocalFileInfo.Equals(""))
            {
                ReadSynIni rkv = new ReadSynIni();
                SynError("文件 " + d.FileName + "下载错误:" + rkv.ReadIniKeys("DownloadModel", "AllocLocalFileFalse"));

                commonDown.CommonAllocFileSizeFailed(d);
                if (commonDown.DownloadingListCount() == 0)
                {
                    try { UpdateListThread("StateChanged"); }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e.Message);
                        Debug.WriteLine(e.StackTrace);
                    }
                }
            }
        }

        #region DepressFinish Event
        #region Defined Event
        /// <summary>
        /// Calls w with this control and the event args when w is not null. Any exception from that
        /// call is caught here, so it never reaches DepressInterface_DepressFinished.
        /// </summary>
        public void OnHelperDepressFinished(DepressInterfaceEventArgs e)
        {
            if (w != null)
            {
                try
                {
                    w(this, e);
                }
                catch
                {
                }
            }
        }
        #endregion
        #endregion
    }
}
