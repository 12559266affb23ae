/*
 * Keeps the download list, the catalogue tree and the catalogue data files in step when the
 * catalogue changes. Data-file paths are updated one at a time on a worker thread that works
 * through the shared willOperatorDataExcelClassList queue. Startup reads model names and type
 * lists from settings and builds the left tree. When a list of changed courses is pending,
 * UpdateXMLFileThread asks the user as the stored options say, points matching downloads at their
 * new URL and file, swaps the entries in the shared downing tree node, and queues files not yet
 * downloading. Most methods that touch controls check InvokeRequired and post themselves back to
 * the UI thread, so worker threads can call them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using MyDownloader.Core;

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : UserControl, MyDownloader.App.SingleInstancing.ISingleInstanceEnforcer
    {
        /// <summary>
        /// Worker for one queued data-file path. It updates the file, drops the head of
        /// willOperatorDataExcelClassList and, if paths remain, hands on to
        /// RecursionOperatorDataExcelUpdate. Only when the queue is empty does it clear
        /// updateExcelFileDataThread. The head is removed only after the update has run, so the
        /// code treats index 0 as the path that was just processed.
        /// </summary>
        private void UpdateExcelFileDataThread(object o)
        {
            // The thread argument is the file path; a null argument throws here, before the try,
            // and ends the worker.
            string excelPath = o.ToString();
            ExcelFileUpdateLibrary.OperatorDataExcelClass operatorExcel = new ExcelFileUpdateLibrary.OperatorDataExcelClass();
            // A failed update still lets the queue go on to the next path.
            try
            {
                operatorExcel.FromDateDataToExcel(excelPath);
            }
            catch (Exception)
            {
            }
            // The updater is disposed whether the update succeeded or threw.
            operatorExcel.Dispose();
            operatorExcel = null;
            Thread.Sleep(1000);
            // The removal happens under the list's own lock, so it can't interleave with other
            // code that locks the same list.
            lock (willOperatorDataExcelClassList)
            {
                try
                {
                    if (willOperatorDataExcelClassList.Count > 0)
                    {
                        willOperatorDataExcelClassList.RemoveAt(0);
                    }
                }
                catch (Exception)
                {
                }
            }
            // The count is read again after the lock is released. A non-empty queue goes on with
            // the next path and skips the cleanup below.
            if (willOperatorDataExcelClassList.Count > 0)
            {
                RecursionOperatorDataExcelUpdate();
                return;
            }
            try
            {
                // This runs only once the queue is empty, so the field is cleared only when no
                // path is left for this worker.
                updateExcelFileDataThread = null;
                common.Util.GCCollectionForProcess();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Registers two data files: the main one at commonDown.excelPath and a fixed-name sibling
        /// in the same folder. Each path is added to machineExcelPath once, and only that first
        /// time does it get an UpdateExcelFile call, so repeated calls don't queue the same update
        /// again. Each path is also mapped once in excelpathToXinghaoDic to its sheet name. Then
        /// the tree is loaded and built.
        /// </summary>
        public void LeftTreeViewDataShow()
        {
            if (!machineExcelPath.ContainsKey(commonDown.excelPath))
            {
                machineExcelPath.Add(commonDown.excelPath, DateTime.Now);
                UpdateExcelFile(commonDown.excelPath);
            }
            if (!excelpathToXinghaoDic.ContainsKey(commonDown.excelPath))
            {
                excelpathToXinghaoDic.Add(commonDown.excelPath, "BBKDownloadSum");
            }
            // The sibling path keeps everything before the last directory separator and appends a
            // slash and the fixed name. For example, "D:\cat\sum.EDBC" becomes "D:\cat" followed
            // by "/" and the name. A path with no separator gives -1 from LastIndexOf, and
            // Substring throws.
            string materialExcelPath = commonDown.excelPath.Substring(0, commonDown.excelPath.LastIndexOf(Path.DirectorySeparatorChar)) + "/资料BBK.EDBC";
            if (!machineExcelPath.ContainsKey(materialExcelPath))
            {
                machineExcelPath.Add(materialExcelPath, DateTime.Now);
                UpdateExcelFile(materialExcelPath);
            }
            if (!excelpathToXinghaoDic.ContainsKey(materialExcelPath))
            {
                excelpathToXinghaoDic.Add(materialExcelPath, "资料BBK");
            }
            LoadJixingExcel();
            InitTreeViewDownLoad();
        }

        /// <summary>
        /// Points myRootTreeNode at the node for singleMachine when xinghaoMyTreeNode has one.
        /// Otherwise the previous root is left as it was.
        /// </summary>
        private void SetTreeNodeFocus()
        {
            if (xinghaoMyTreeNode.ContainsKey(singleMachine))
            {
                myRootTreeNode = xinghaoMyTreeNode[singleMachine];
            }
        }

        /// <summary>
        /// Runs the tree-building steps in a fixed order. The last step, UpdateLblDataToShow,
        /// starts a thread that refreshes the update tip label.
        /// </summary>
        private void InitTreeViewDownLoad()
        {
            showAllXinghaoPic();
            loadVideoNode();
            LoadSoftExcel();
            SingleMachineLoadXue999();
            SetTreeNodeFocus();
            setSelfDefiRecord();
            UpdateLblDataToShow();
        }

        /// <summary>
        /// Starts a worker only when the event carries a non-empty table, so the per-download
        /// updates stay off the raising thread.
        /// </summary>
        public void Instance_LoadXMLDataFinished(object sender, DownloaderEventArgs e)
        {
            Hashtable downloaderHashtable = e.DownloaderHashtable;
            if (downloaderHashtable != null && downloaderHashtable.Count > 0)
            {
                Thread loadThread = new Thread(new ParameterizedThreadStart(LoadXMLDataFinishedThread));
                loadThread.Start(downloaderHashtable);
            }
        }

        /// <summary>
        /// Waits in 500 ms steps until commonDown.excelDirectory is set and DownloadManager holds
        /// at least one download. Then it runs UpdateMachineIdsMainThread for each download whose
        /// SourceId, as a string, is a key of the event's table. Any exception ends the worker
        /// silently.
        /// </summary>
        private void LoadXMLDataFinishedThread(object o)
        {
            try
            {
                Hashtable downloaderHashtable = (Hashtable)o;
                ReadOnlyCollection<Downloader> downloads = DownloadManager.Instance.Downloads;
                int downloadCount = downloads.Count;
                // The wait goes on while either condition is unmet. For example, a set directory
                // with zero downloads keeps polling, and if neither is ever met the loop does not
                // end.
                while (commonDown.excelDirectory.Equals("") || downloadCount == 0)
                {
                    Thread.Sleep(500);
                    downloads = DownloadManager.Instance.Downloads;
                    downloadCount = downloads.Count;
                }
                // downloadCount is fixed at the value from the last poll, so only that many
                // entries are visited.
                UpdateMachineIdsByEveryFile updateMachineIds = new UpdateMachineIdsByEveryFile();
                for (int index = 0; index < downloadCount; index++)
                {
                    if (downloaderHashtable.ContainsKey(downloads[index].SourceId.ToString()))
                    {
                        updateMachineIds.UpdateMachineIdsMainThread(downloads[index], commonDown.excelDirectory);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// o.ToString() throws on a null argument, and the catch then skips the refresh.
        /// </summary>
        private void LoadCourseFromXmlAfterThread(object o)
        {
            try
            {
                o.ToString();
                TreeViewDataListRefresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts a background refresh only when the table already has rows or
        /// commonDown.isOnceScan is set.
        /// </summary>
        public void Instance_TreeViewDataListRefresh(object o, EventArgs e)
        {
            if ((table != null && table.TableModel != null && table.TableModel.Rows.Count > 0) || commonDown.isOnceScan)
            {
                Thread refreshThread = new Thread(new ThreadStart(TreeViewDataListRefresh));
                refreshThread.Start();
            }
        }

        public void SoftMainForm_TreeViewDataListRefresh()
        {
            TreeViewDataListRefresh();
        }

        /// <summary>
        /// On the UI thread it reloads the course list. It returns early when a main form exists
        /// and its current menu choice is not the download centre. From another thread it waits in
        /// 50 ms steps for the handle and posts itself with BeginInvoke, so the caller returns
        /// before the reload runs.
        /// </summary>
        public void TreeViewDataListRefresh()
        {
            if (!this.InvokeRequired)
            {
                if (softMainForm != null && BBKEDUSoftApp.ClickOperatorCommandGlobal.judgeClickMenu != BBKEDUSoftApp.ClickOperatorCommand.DownloadCenter)
                {
                    return;
                }
                reloadCourseList();
                return;
            }
            TreeViewDataListRefreshDelegate refreshDelegate = new TreeViewDataListRefreshDelegate(TreeViewDataListRefresh);
            while (!this.IsHandleCreated)
            {
                Thread.Sleep(50);
            }
            this.BeginInvoke(refreshDelegate);
        }

        /// <summary>
        /// Builds a fresh parent node with five period child nodes in fixed order. Index 4 is the
        /// 30-day node that UpdateLblDataUpdateTipThread counts. The node is stored in
        /// UpdateDataMyTreeNodeDic only the first time for a model; later calls still return a new
        /// node, but it is not stored.
        /// </summary>
        private common.MyTreeNode LoadUpdateData(string xinghao)
        {
            common.MyTreeNode updateNode = new common.MyTreeNode();
            updateNode.NodeName = "最近更新";
            common.MyTreeNode todayNode = new common.MyTreeNode();
            todayNode.NodeName = "今天更新";
            updateNode.SubNodeList.Add(todayNode);
            common.MyTreeNode yesterdayNode = new common.MyTreeNode();
            yesterdayNode.NodeName = "昨天更新";
            updateNode.SubNodeList.Add(yesterdayNode);
            common.MyTreeNode threeDaysNode = new common.MyTreeNode();
            threeDaysNode.NodeName = "3天更新";
            updateNode.SubNodeList.Add(threeDaysNode);
            common.MyTreeNode sevenDaysNode = new common.MyTreeNode();
            sevenDaysNode.NodeName = "7天更新";
            updateNode.SubNodeList.Add(sevenDaysNode);
            common.MyTreeNode thirtyDaysNode = new common.MyTreeNode();
            thirtyDaysNode.NodeName = "30天更新";
            updateNode.SubNodeList.Add(thirtyDaysNode);
            if (!UpdateDataMyTreeNodeDic.ContainsKey(xinghao))
            {
                UpdateDataMyTreeNodeDic.Add(xinghao, updateNode);
            }
            return updateNode;
        }

        /// <summary>
        /// On the UI thread it inserts the node at index, and a failed insert, such as one with an
        /// index past the end, is ignored. From another thread it waits for the handle and posts
        /// itself with the same node and index.
        /// </summary>
        private void AddNodesToTreeViewDataListRefresh(TreeNode treeNode, int index)
        {
            if (!treeViewDataList.InvokeRequired)
            {
                try
                {
                    treeViewDataList.Nodes.Insert(index, treeNode);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                AddNodesToTreeViewDataListDelegate addDelegate = new AddNodesToTreeViewDataListDelegate(AddNodesToTreeViewDataListRefresh);
                do
                {
                } while (!this.IsHandleCreated);
                this.BeginInvoke(addDelegate, new object[] { treeNode, index });
            }
        }

        /// <summary>
        /// Worker that passes a table to MachineTypeEDBC.SaveNotExistMachineFalse. A wrong argument
        /// type or a failed save is swallowed.
        /// </summary>
        private void SaveNotExistMachineFalseThread(object o)
        {
            try
            {
                Hashtable machineHashtable = (Hashtable)o;
                common.MachineTypeEDBC.SaveNotExistMachineFalse(machineHashtable);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears the table's selection and hides the batch-download image, marshalling to the UI
        /// thread when needed. Nothing happens while TableModel is null.
        /// </summary>
        public void RemoveTableSelectionItem()
        {
            if (!table.InvokeRequired)
            {
                if (table.TableModel != null)
                {
                    try
                    {
                        table.TableModel.Selections.Clear();
                        BathchDownImage.Visible = false;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                RemoveTableSelectionItemDelegate removeDelegate = new RemoveTableSelectionItemDelegate(RemoveTableSelectionItem);
                do
                {
                } while (!this.IsHandleCreated);
                this.BeginInvoke(removeDelegate);
            }
        }

        /// <summary>
        /// Unchecks every row's checkbox cell and hides the batch-download image. It reuses
        /// RemoveTableSelectionItemDelegate, since both methods take no arguments.
        /// </summary>
        private void RemoveTableCheckSelectionItem()
        {
            if (!table.InvokeRequired)
            {
                if (table.TableModel != null)
                {
                    try
                    {
                        for (int rowIndex = 0; rowIndex < table.TableModel.Rows.Count; rowIndex++)
                        {
                            if (table.TableModel.Rows[rowIndex].Cells[TableColumName.checkbox].Checked)
                            {
                                table.TableModel.Rows[rowIndex].Cells[TableColumName.checkbox].Checked = false;
                            }
                        }
                        BathchDownImage.Visible = false;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                RemoveTableSelectionItemDelegate removeDelegate = new RemoveTableSelectionItemDelegate(RemoveTableCheckSelectionItem);
                do
                {
                } while (!this.IsHandleCreated);
                this.BeginInvoke(removeDelegate);
            }
        }

        /// <summary>
        /// Empties the rows, clears the selection and resets tableCheckCount to 0. Unlike the
        /// methods above, it does not check InvokeRequired itself; only RemoveTableSelectionItem
        /// marshals.
        /// </summary>
        public void clearTable()
        {
            if (table.TableModel != null)
            {
                table.TableModel.Rows.Clear();
                RemoveTableSelectionItem();
                tableCheckCount = 0;
                BathchDownImage.Visible = false;
            }
        }

        /// <summary>
        /// Returns a local picture path under Config/VideoData in the startup folder. An empty or
        /// null Pic gives the fixed test.png. When the file is missing, it first tries to download
        /// it and a .jpg variant. The same path is returned whether or not those downloads succeed.
        /// </summary>
        public string getImgSrc(common.SmartDownModel sdm)
        {
            string videoDataPath = Application.StartupPath + "/Config/VideoData/";
            if (sdm.Course.Pic == null || sdm.Course.Pic.Equals(""))
            {
                return videoDataPath + "test.png";
            }
            if (!File.Exists(videoDataPath + sdm.Course.Pic))
            {
                string picName = sdm.Course.Pic;
                try
                {
                    // Only the name after the last backslash joins the URL (e.g. "a\\b.png" gives
                    // "b.png"). With no backslash the full name is used.
                    picName = sdm.Course.Pic.Substring(sdm.Course.Pic.LastIndexOf("\\") + 1);
                }
                catch (Exception)
                {
                }
                string picUrl = "";
                try
                {
                    // The picture URL is the course URL's folder plus picName: a Url ending
                    // ".../x/v.mp4" with Pic "p.png" gives ".../x/p.png". A Url without "/" makes
                    // Substring throw, and picUrl stays "".
                    picUrl = sdm.Course.Url.Substring(0, sdm.Course.Url.LastIndexOf("/")) + "/" + picName;
                }
                catch (Exception)
                {
                }
                common.SavePhotoFromUrlClass savePhoto = new common.SavePhotoFromUrlClass();
                savePhoto.SavePhotoFromUrl(videoDataPath + sdm.Course.Pic, picUrl);
                // When picName has no ".png", jpgName equals picName, and the second download
                // fetches the same URL.
                string jpgName = picName.Replace(".png", ".jpg");
                // Replace acts on every occurrence of picName in the URL, not only the final
                // segment.
                string jpgUrl = picUrl.Replace(picName, jpgName);
                savePhoto.SavePhotoFromUrl(videoDataPath + jpgName, jpgUrl);
            }
            return videoDataPath + sdm.Course.Pic;
        }

        /// <summary>
        /// The text argument is not used; the details shown come from the tree's current selection.
        /// </summary>
        public void selectOtherList(string text)
        {
            TreeNode selectedNode = treeViewDataList.SelectedNode;
            setCourseDetail(selectedNode);
            selectedNode = null;
        }

        /// <summary>
        /// Returns the two last-update time strings that ReadXMLClass reads from Stat.EDBC in the
        /// file's folder. Three fixed sheet names each map to their own code list. Any other sheet
        /// name is looked up through MACHINETYPE.EDBC in the same folder. A file name containing
        /// "$" returns null.
        /// </summary>
        private string[] GetUpdateLastTimeFromMachineName(string fileName, string sheetName)
        {
            if (fileName.Contains("$"))
            {
                return null;
            }
            // Every branch below replaces this array, since the first test covers all sheet names
            // except the three handled after it.
            string[] lastTimes = new string[2];
            string statPath = fileName.Substring(0, fileName.LastIndexOf(Path.DirectorySeparatorChar)) + "/Stat.EDBC";
            ReadXMLClass readXml = new ReadXMLClass();
            if (!sheetName.Equals("推荐课程") && !sheetName.Equals("选修课程") && !sheetName.Equals("校园版资料"))
            {
                string machineTypePath = fileName.Substring(0, fileName.LastIndexOf(Path.DirectorySeparatorChar)) + "/MACHINETYPE.EDBC";
                lastTimes = readXml.GetUpdateLastTimeFromMachineName(statPath, machineTypePath, sheetName);
            }
            else if (sheetName.Equals("选修课程"))
            {
                lastTimes = readXml.LoadStatsDateTimeByCodeList(statPath, "17951");
            }
            else if (sheetName.Equals("推荐课程"))
            {
                lastTimes = readXml.LoadStatsDateTimeByCodeList(statPath, "4");
            }
            else if (sheetName.Equals("校园版资料"))
            {
                lastTimes = readXml.LoadStatsDateTimeByCodeList(statPath, "5");
            }
            return lastTimes;
        }

        /// <summary>
        /// Stores the parsed update times for a model in SheetNewLastUpdateTime and
        /// allSheetNewLastUpdateTime. excelDirectory is joined to the file name without a
        /// separator, so the folder used is the part of the joined string before its last
        /// separator.
        /// </summary>
        public void addUpdateTimeToDic(string xinghao, string sheetName)
        {
            DateTime[] updateTimes = new DateTime[2];
            string[] lastTimes = GetUpdateLastTimeFromMachineName(commonDown.excelDirectory + "BBKDownloadSum.EDBC", sheetName);
            try
            {
                // A null array (the "$" case), a null entry or a bad format throws. The catch then
                // sets both times to longlongTime, even when the first parse had already
                // succeeded.
                updateTimes[0] = DateTime.Parse(lastTimes[0].ToString());
                updateTimes[1] = DateTime.Parse(lastTimes[1].ToString());
            }
            catch (Exception)
            {
                updateTimes[0] = longlongTime;
                updateTimes[1] = longlongTime;
            }
            SheetNewLastUpdateTime = updateTimes;
            // Removing and then adding replaces any earlier pair for the same model, so repeated
            // calls keep one entry.
            if (allSheetNewLastUpdateTime.ContainsKey(xinghao))
            {
                allSheetNewLastUpdateTime.Remove(xinghao);
            }
            allSheetNewLastUpdateTime.Add(xinghao, updateTimes);
        }

        /// <summary>
        /// Posts loadXinghaoTree for the fixed model name unless its node is already loaded. Unlike
        /// the other posts, it does not wait for the handle first, and BeginInvoke needs the handle
        /// to exist.
        /// </summary>
        public void loadH3Data()
        {
            if (!xinghaoMyTreeNode.ContainsKey("视频学习机H3"))
            {
                this.BeginInvoke(new LoadXinghaoTreeDelegate(loadXinghaoTree), new object[] { "视频学习机H3", false, false });
            }
        }

        /// <summary>
        /// Same as loadH3Data, for a model name given by the caller.
        /// </summary>
        public void loadH_Data(string modelName)
        {
            if (!xinghaoMyTreeNode.ContainsKey(modelName))
            {
                this.BeginInvoke(new LoadXinghaoTreeDelegate(loadXinghaoTree), new object[] { modelName, false, false });
            }
        }

        /// <summary>
        /// Reads the DownloadModel settings into fields. recommandXinghaoStr changes only when the
        /// key is non-empty. Node2MultiPublish is cleared and refilled from a comma list with empty
        /// items dropped, so "a,,b" gives keys "a" and "b".
        /// </summary>
        public void initDownloadValue()
        {
            initStrDic();
            common.ReadSynIni readSynIni = new common.ReadSynIni();
            B2Name = readSynIni.ReadIniKeys("DownloadModel", "B2NETNAME");
            B3Name = readSynIni.ReadIniKeys("DownloadModel", "B3NETNAME");
            E9000Name = readSynIni.ReadIniKeys("DownloadModel", "E9000NETNAME");
            H500Name = readSynIni.ReadIniKeys("DownloadModel", "H500NETNAME");
            H400Name = readSynIni.ReadIniKeys("DownloadModel", "H400NETNAME");
            T800Name = readSynIni.ReadIniKeys("DownloadModel", "T800NETNAME");
            T2000Name = readSynIni.ReadIniKeys("DownloadModel", "T2000NETNAME");
            string recommandXinghao = readSynIni.ReadIniKeys("DownloadModel", "RecommandXinghao");
            if (!recommandXinghao.Equals(""))
            {
                recommandXinghaoStr = recommandXinghao;
            }
            string multiPublish = readSynIni.ReadIniKeys("DownloadModel", "MulituePublish");
            char[] separators = new char[] { ',' };
            string[] multiPublishArr = multiPublish.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            Node2MultiPublish.Clear();
            foreach (string publishName in multiPublishArr)
            {
                Node2MultiPublish.Add(publishName, null);
            }
            HGZXTGKTU0910 = readSynIni.ReadIniKeys("DownloadModel", "HGZXTGKTU0910");
            HGZXTGKTU1011 = readSynIni.ReadIniKeys("DownloadModel", "HGZXTGKTU1011");
            addSmartDownToUpdateMyTreeString = readSynIni.ReadIniKeys("DownloadModel", "addSmartDownToUpdateMyTree");
            h1V2Type = common.MachineTypeNode.LoadSavedList("h1V2Type");
            h2Type = common.MachineTypeNode.LoadSavedList("h2Type");
            h3Type = common.MachineTypeNode.LoadSavedList("h3Type");
            // Full-width parentheses become ASCII ones, so "X（Y）" becomes "X(Y)". The h1V2, h2 and
            // h3 lists are not normalized this way.
            B2Type = common.MachineTypeNode.LoadSavedList("B2Type").Replace("（", "(").Replace("）", ")");
            B3Type = common.MachineTypeNode.LoadSavedList("B3Type").Replace("（", "(").Replace("）", ")");
            E9000Type = common.MachineTypeNode.LoadSavedList("E9000Type").Replace("（", "(").Replace("）", ")");
            H500Type = common.MachineTypeNode.LoadSavedList("H500Type").Replace("（", "(").Replace("）", ")");
            H400Type = common.MachineTypeNode.LoadSavedList("H400Type").Replace("（", "(").Replace("）", ")");
            T800Type = common.MachineTypeNode.LoadSavedList("T800Type").Replace("（", "(").Replace("）", ")");
            T2000Type = common.MachineTypeNode.LoadSavedList("T2000Type").Replace("（", "(").Replace("）", ")");
        }

        /// <summary>
        /// Looks for the child named selfSetStr + ";" + xinghao under the last root node, and only
        /// when that node is expanded. The child turns black and its text becomes the part after
        /// the first ";" of its name; "S;M1" shows "M1". An empty tree makes the index -1 and
        /// throws, and the catch ignores it.
        /// </summary>
        public void selfProgressReturn(string xinghao)
        {
            try
            {
                TreeNode lastNode = treeViewDataList.Nodes[treeViewDataList.Nodes.Count - 1];
                if (lastNode.IsExpanded)
                {
                    TreeNode foundNode = null;
                    foreach (TreeNode childNode in lastNode.Nodes)
                    {
                        if (childNode.Name.Equals(selfSetStr + ";" + xinghao))
                        {
                            foundNode = childNode;
                            break;
                        }
                    }
                    if (foundNode != null)
                    {
                        foundNode.ForeColor = System.Drawing.Color.Black;
                        foundNode.Text = foundNode.Name.Substring(foundNode.Name.IndexOf(";") + 1);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the part before the first ";", so "M1;x;y" gives "M1". A name without ";" is
        /// returned unchanged.
        /// </summary>
        public string getXinghaoByNodeName(string name)
        {
            if (name.Contains(";"))
            {
                return name.Substring(0, name.IndexOf(";"));
            }
            return name;
        }

        /// <summary>
        /// The started thread only marshals to the UI thread, where UpdateLblDataUpdateTipThread
        /// does the work.
        /// </summary>
        public void UpdateLblDataToShow()
        {
            Thread tipThread = new Thread(new ThreadStart(UpdateLblDataUpdateTipThread));
            tipThread.Start();
        }

        /// <summary>
        /// Builds the tip text and raises it through LblDataUpdateTipRefresh. While nowJixing holds
        /// the placeholder text, the tip is empty.
        /// </summary>
        public void UpdateLblDataUpdateTipThread()
        {
            if (!this.InvokeRequired)
            {
                try
                {
                    string tip = "";
                    if (!nowJixing.Equals("请选择机型"))
                    {
                        if (updateTipMyTreeNode != null)
                        {
                            // The count of the 30-day node, at index 4 as built by LoadUpdateData,
                            // goes into the message. For example, 12 entries give the message with
                            // 12, and 0 gives the "updating" message.
                            tip = updateTipMyTreeNode.SubNodeList[4].SmartDownDic.Count.ToString();
                        }
                        if (tip.Equals("0"))
                        {
                            tip = "当前型号正在更新数据中...";
                        }
                        else
                        {
                            tip = "当前型号最近30天内总共有" + tip + "条数据更新";
                        }
                    }
                    LblDataUpdateTipRefresh(tip);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                UpdateLblDataUpdateTipThreadDelegate tipDelegate = new UpdateLblDataUpdateTipThreadDelegate(UpdateLblDataUpdateTipThread);
                while (!this.IsHandleCreated)
                {
                    Thread.Sleep(50);
                }
                this.BeginInvoke(tipDelegate);
            }
        }

        /// <summary>
        /// Shows the auto-download choice dialog on the UI thread. It uses Invoke, so a worker
        /// caller blocks until the dialog closes. The two reLoadExcel fields change only when the
        /// user confirms; a cancel leaves them as they were.
        /// </summary>
        private void ReloadExcelForm(string oldAutoStartOrNoFlag)
        {
            if (this.InvokeRequired)
            {
                ReloadExcelFormCallBack callBack = new ReloadExcelFormCallBack(ReloadExcelForm);
                this.Invoke(callBack, new object[] { oldAutoStartOrNoFlag });
                return;
            }
            using (CommControl.MyMessageBox messageBox = new CommControl.MyMessageBox())
            {
                int radioIndex = 0;
                // The preselected radio follows the stored mode: "true" gives index 1, "false"
                // gives index 2, and anything else, such as "first", gives 0.
                if (oldAutoStartOrNoFlag.Equals("true"))
                {
                    radioIndex = 1;
                }
                else if (oldAutoStartOrNoFlag.Equals("false"))
                {
                    radioIndex = 2;
                }
                common.ReadSynIni readSynIni = new common.ReadSynIni();
                messageBox.show(readSynIni.ReadIniKeys("DownloadModel", "autoDownTipYesTitle"), readSynIni.ReadIniKeys("DownloadModel", "autoDownTipNoTitle"), readSynIni.ReadIniKeys("DownloadModel", "autoDownTipTitle"), null, radioIndex, false);
                if (messageBox.Message.Returnflag)
                {
                    // The chosen index maps back to a mode: 0 gives "first", 1 gives "true", and
                    // any other index gives "false". The no-ask checkbox becomes "true" or
                    // "false".
                    reLoadExcel_AutoStartOrNoFlag = messageBox.Message.RadioIndex == 0 ? "first" : messageBox.Message.RadioIndex == 1 ? "true" : "false";
                    reLoadExcel_UpdateDataDownSuggest = messageBox.Message.NoAskFlag ? "true" : "false";
                }
            }
        }

        /// <summary>
        /// Asks the user yes or no, on the UI thread through a blocking Invoke, before downloads
        /// are replaced.
        /// </summary>
        private void ReloadUpdateDataForm()
        {
            if (this.InvokeRequired)
            {
                ReloadUpdateDataFormCallBack callBack = new ReloadUpdateDataFormCallBack(ReloadUpdateDataForm);
                this.Invoke(callBack);
                return;
            }
            using (CommControl.MyMessageBox messageBox = new CommControl.MyMessageBox())
            {
                common.ReadSynIni readSynIni = new common.ReadSynIni();
                messageBox.show(readSynIni.ReadIniKeys("DownloadModel", "autoDownTipYesNoContent"), null);
                // Stored as bool.ToString(), which is "True" or "False".
                useChoose_AutoStartOrNoFlag = messageBox.Message.Returnflag.ToString();
            }
        }

        public void UpdateXMLFileSuperThread()
        {
            Thread updateThread = new Thread(new ThreadStart(UpdateXMLFileThread));
            updateThread.Start();
        }

        /// <summary>
        /// Applies one pending update list. First it checks the stored options and may ask the
        /// user. Pass one rewrites DownloadManager downloads whose course changed. Pass two swaps
        /// changed entries in the downing tree node that the manager does not hold, and collects
        /// their new files. knownUrls holds every URL already dealt with, so pass two skips what
        /// pass one saw.
        /// </summary>
        private void UpdateXMLFileThread()
        {
            Thread.Sleep(2000);
            // The rows of one update pass, filled by UpdateXMLFileByList.
            List<common.SmartDownModel> updateList = smartDownModelUpdateListReLoad;
            // An empty list returns at once; there is nothing to clear.
            if (updateList.Count == 0)
            {
                return;
            }
            string updateDataDownSuggest = "";
            string autoStartOrNoFlag = "";
            common.OptionDataAutoUpdateOpra optionOpra = new common.OptionDataAutoUpdateOpra();
            // With no stored option record, no dialog is shown and the update goes ahead.
            common.OptionDataAutoUpdate option = optionOpra.GetOptionRecord();
            if (option != null)
            {
                updateDataDownSuggest = option.UpdateDataDownSuggest.ToLower();
                autoStartOrNoFlag = option.AutoStartOrNoFlag.ToLower();
                // The user is asked when suggestions are off or the mode is still "first". The
                // choice made in the dialog decides whether to stop.
                if (updateDataDownSuggest.Equals("false") || autoStartOrNoFlag.Equals("first"))
                {
                    ReloadExcelForm(autoStartOrNoFlag);
                    // Empty values in both fields end the pass without saving the options.
                    if (reLoadExcel_AutoStartOrNoFlag.Equals("") && reLoadExcel_UpdateDataDownSuggest.Equals(""))
                    {
                        return;
                    }
                    option.AutoStartOrNoFlag = reLoadExcel_AutoStartOrNoFlag;
                    option.UpdateDataDownSuggest = reLoadExcel_UpdateDataDownSuggest;
                    optionOpra.SaveOptionRecord(option);
                    // A saved "false" stops here; "first" or "true" carries on with the update.
                    if (reLoadExcel_AutoStartOrNoFlag.Equals("false"))
                    {
                        return;
                    }
                }
                else if (autoStartOrNoFlag.Equals("false"))
                {
                    return;
                }
            }

            List<Downloader> updatedDownloaders = new List<Downloader>();
            Dictionary<string, string> knownUrls = new Dictionary<string, string>();
            // askUser makes the yes/no dialog appear at most once per pass, at the first download
            // that needs replacing.
            bool askUser = true;
            bool userRefused = false;
            try
            {
                // Maps SourceId to the old local path of each finished download being replaced;
                // OnDeleteEventChanged receives it after pass one.
                Dictionary<string, string> finishedFiles = new Dictionary<string, string>();
                ReadOnlyCollection<Downloader> downloads = DownloadManager.Instance.Downloads;
                int downloadCount = downloads.Count;
                for (int index = 0; index < downloadCount && !userRefused; index++)
                {
                    Downloader downloader = downloads[index];
                    // Each manager URL is recorded, including those skipped just below, so pass
                    // two never touches a URL the manager holds.
                    string oldUrl = downloader.ResourceLocation.URL.ToString();
                    if (!knownUrls.ContainsKey(oldUrl))
                    {
                        knownUrls.Add(oldUrl, "");
                    }
                    // Downloads flagged "0" are never replaced.
                    if (downloader.InputOutputFlag == "0")
                    {
                        continue;
                    }
                    for (int updateIndex = 0; updateIndex < updateList.Count; updateIndex++)
                    {
                        common.SmartDownModel updateModel = updateList[updateIndex];
                        try
                        {
                            if (!updateModel.Course.Id.Equals(downloader.SourceId))
                            {
                                continue;
                            }
                            // A download is replaced when the URL changed, or when it was created
                            // before the update's add time and OverWrite is "1". For example, with
                            // the same URL, created on day 1 and updated on day 5 with "1", it is
                            // replaced; with "0" it is kept.
                            if (!updateModel.Course.Url.Equals(oldUrl) || (downloader.CreatedDateTime < updateModel.Course.AddTimeDataTime && updateModel.Course.OverWrite.Equals("1")))
                            {
                                string oldLocalFile = downloader.LocalFile.ToString();
                                if (askUser)
                                {
                                    // A "False" answer sets userRefused, and the break here plus
                                    // the outer loop's condition stop pass one. Refusal can only
                                    // come at the first match, before any download changes, so a
                                    // refused pass leaves updatedDownloaders empty.
                                    ReloadUpdateDataForm();
                                    if (useChoose_AutoStartOrNoFlag.Equals("false", StringComparison.OrdinalIgnoreCase))
                                    {
                                        userRefused = true;
                                        break;
                                    }
                                    askUser = false;
                                }
                                // A running download is paused and, after 200 ms, removed from the
                                // downloading list under its old URL.
                                if (downloader.IsWorking())
                                {
                                    downloader.Pause();
                                    Thread.Sleep(200);
                                    commonDown.RemoveDownloadingList(oldUrl);
                                }
                                else if (downloader.Rubbish.Equals("1"))
                                {
                                    // A finished download is recorded once per SourceId for the
                                    // later delete event. An unfinished one is taken out of the
                                    // waiting and paused URL lists.
                                    if (downloader.Progress >= 100d)
                                    {
                                        if (!finishedFiles.ContainsKey(downloader.SourceId))
                                        {
                                            finishedFiles.Add(downloader.SourceId, oldLocalFile);
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            commonDown.RemoveWillDownloadItem(oldUrl);
                                            commonDown.RemoveWillPauseDownLoaderStringList(oldUrl);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                // This must run before ResourceLocation.URL is overwritten below,
                                // because RemoveOldAddNewDownload reads the old URL from the
                                // downloader.
                                RemoveOldAddNewDownload(downloader, updateList[updateIndex]);
                                try
                                {
                                    // oldLocalFile was captured before LocalFile is replaced, so
                                    // the old file is the one deleted; a failed delete is ignored.
                                    if (File.Exists(oldLocalFile))
                                    {
                                        File.Delete(oldLocalFile);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                if (downloader.FileName != updateModel.Course.FileName)
                                {
                                    downloader.FileName = updateModel.Course.FileName;
                                }
                                downloader.ResourceLocation.URL = updateModel.Course.Url;
                                downloader.MachinePath = updateModel.MachinePath;
                                downloader.NodeMachine = updateModel.Node1;
                                downloader.NodeFunction = updateModel.Node2;
                                downloader.PicPath = updateModel.Course.Pic;
                                downloader.Teacher = updateModel.Course.TeacherName;
                                downloader.School = updateModel.Course.School;
                                downloader.SmartFileSize = updateModel.Course.FileSize;
                                downloader.FileNetUpdateTime = updateModel.Course.AddTime;
                                downloader.FileInformation = updateModel.Course.Content.ContentText;
                                // These resets make the download start again from nothing.
                                // CreatedDateTime becomes now, so the same update with the same
                                // URL fails the time test in later passes unless its add time is
                                // later than now.
                                downloader.FinishedBefore = false;
                                downloader.Attribute4 = updateModel.Course.MD5Value;
                                downloader.State = DownloaderState.NeedToPrepare;
                                downloader.RemoteFileInfo = null;
                                downloader.Segments.Clear();
                                downloader.CreatedDateTime = DateTime.Now;
                                downloader.IsFinished = "0";
                                UpdateLocalFile updateLocalFile = new UpdateLocalFile();
                                downloader.LocalFile = updateLocalFile.GetNewLocalFile(updateModel);
                                commonDown.CommonUpdateAddDown(downloader, updateModel.Course.Url);
                                updatedDownloaders.Add(downloader);
                                // The new URL replaces the old one in knownUrls. If the new URL
                                // was already known, the old one stays as well.
                                if (!knownUrls.ContainsKey(updateModel.Course.Url))
                                {
                                    knownUrls.Remove(oldUrl);
                                    knownUrls.Add(updateModel.Course.Url, "");
                                }
                                // Each download takes at most one update: the first matching entry
                                // in the list.
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // The delete event goes out only when the user did not refuse and at least one
                // finished file was replaced.
                if (!userRefused && finishedFiles.Count > 0)
                {
                    commonDown.OnDeleteEventChanged(finishedFiles);
                }
            }
            catch (Exception)
            {
            }
            // The changed downloads are saved only when there are any and the user did not refuse.
            if (!userRefused && updatedDownloaders.Count > 0)
            {
                PersistedListSaveClass persistedListSave = new PersistedListSaveClass();
                persistedListSave.UpdateDownloadItemListThread(updatedDownloaders);
            }

            // Pass two runs whether or not the user refused in pass one.
            List<NewFileDownloadClass> newFileList = new List<NewFileDownloadClass>();
            try
            {
                common.MyTreeNode downingNode = commonDown.hasDowningMyTreeNode;
                // The count is read on every iteration, because entries are removed and appended
                // inside the loop.
                for (int downIndex = 0; downIndex < downingNode.SubNodeList[0].SmartDownList.Count; downIndex++)
                {
                    common.SmartDownModel downingModel = downingNode.SubNodeList[0].SmartDownList[downIndex];
                    string downingUrl = downingModel.Course.Url;
                    // URLs held by the manager, or already handled in this pass, are skipped.
                    if (knownUrls.ContainsKey(downingUrl))
                    {
                        continue;
                    }
                    for (int updateIndex = 0; updateIndex < updateList.Count; updateIndex++)
                    {
                        common.SmartDownModel updateModel = updateList[updateIndex];
                        // Updates whose URL is already known, whether applied in pass one or
                        // queued earlier here, are not used again.
                        if (knownUrls.ContainsKey(updateModel.Course.Url))
                        {
                            continue;
                        }
                        bool isOlder = false;
                        try
                        {
                            // An entry with an empty add time skips this update. A failed
                            // comparison leaves isOlder false, so only a changed URL can then
                            // trigger a swap.
                            if (downingModel.Course.DataAddTime.Equals(""))
                            {
                                continue;
                            }
                            isOlder = downingModel.DataAddTimeDateTime <= updateModel.Course.AddTimeDataTime;
                        }
                        catch (Exception)
                        {
                        }
                        if (!updateModel.Course.Id.Equals(downingModel.Course.Id))
                        {
                            continue;
                        }
                        // The rule is the same as in pass one, with one more test: the overwrite
                        // flags must differ. A downing entry with "0" and an older add time is
                        // replaced by an update with "1"; if both have "1", only a changed URL
                        // replaces it.
                        if (!updateModel.Course.Url.Equals(downingModel.Course.Url) || (isOlder && updateModel.Course.OverWrite.Equals("1") && !updateModel.Course.OverWrite.Equals(downingModel.Course.OverWrite)))
                        {
                            // The waiting and paused URL lists move from the old URL to the new
                            // one.
                            try
                            {
                                commonDown.RemoveWillDownloadItem(downingUrl);
                                commonDown.AddStringToWillDownloadItem(updateModel.Course.Url);
                                commonDown.RemoveWillPauseDownLoaderStringList(downingUrl);
                                commonDown.AddWillPauseDownLoaderStringList(updateModel.Course.Url);
                            }
                            catch (Exception)
                            {
                            }
                            // Only entries marked in hastTableHasDownLoadForUrl are swapped in the
                            // tree. The entry at downIndex is removed, and downIndex-- makes the
                            // loop revisit the shifted slot. The new model is appended at the end
                            // and later skipped at the knownUrls check, because its URL is
                            // recorded below.
                            if (commonDown.hastTableHasDownLoadForUrl.ContainsKey(downingUrl))
                            {
                                try
                                {
                                    commonDown.hastTableHasDownLoadForUrl.Remove(downingUrl);
                                    if (!commonDown.hastTableHasDownLoadForUrl.ContainsKey(updateModel.Course.Url))
                                    {
                                        commonDown.hastTableHasDownLoadForUrl.Add(updateModel.Course.Url, "0;1");
                                    }
                                    else
                                    {
                                        commonDown.hastTableHasDownLoadForUrl[updateModel.Course.Url] = "0;1";
                                    }
                                    downingNode.SubNodeList[0].SmartDownList.RemoveAt(downIndex);
                                    downingNode.SubNodeList[0].SmartDownDic.Remove(downingUrl);
                                    downIndex--;
                                    if (!downingNode.SubNodeList[0].SmartDownDic.ContainsKey(updateModel.Course.Url))
                                    {
                                        downingNode.SubNodeList[0].SmartDownDic.Add(updateModel.Course.Url, updateModel);
                                        downingNode.SubNodeList[0].SmartDownList.Add(updateModel);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            if (knownUrls.ContainsKey(updateModel.Course.Url))
                            {
                                break;
                            }
                            // A record for the new file, with Modal false and Rubbish "1", goes to
                            // the background worker once the pass ends.
                            NewFileDownloadClass newFile = new NewFileDownloadClass();
                            newFile.NewDownLoadUrl = updateModel.Course.Url;
                            newFile.NewDownLoadSmartDownModel = updateModel;
                            newFile.Modal = false;
                            newFile.Rubbish = "1";
                            newFileList.Add(newFile);
                            if (knownUrls.ContainsKey(updateModel.Course.Url))
                            {
                                break;
                            }
                            // Recording the URL keeps another downing entry with the same update
                            // from queuing the file a second time.
                            knownUrls.Add(updateModel.Course.Url, "");
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // New-file records are processed on their own thread, so this pass does not wait for
            // them.
            if (newFileList.Count > 0)
            {
                Thread newFileThread = new Thread(new ParameterizedThreadStart(UpdateNewFileDownloadClassListThread));
                newFileThread.Start(newFileList);
            }
            // The tree and list refresh only when pass one changed at least one download.
            if (updatedDownloaders.Count > 0)
            {
                TreeViewDataListRefresh();
                UpdateListThread("UpdateXMLFileThread");
            }
            // Only a pass that gets this far clears the shared list; the early returns above leave
            // it as it was.
            smartDownModelUpdateListReLoad.Clear();
        }

        /// <summary>
        /// Worker that hands the collected new-file records to OperatorNewFileDownload. A wrong
        /// argument type or a failure is swallowed.
        /// </summary>
        private void UpdateNewFileDownloadClassListThread(object o)
        {
            try
            {
                List<NewFileDownloadClass> newFileList = (List<NewFileDownloadClass>)o;
                OperatorNewFileDownload operatorNewFile = new OperatorNewFileDownload();
                operatorNewFile.UpdateNewFileDownloadClassListByFILEID(newFileList);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Moves one download's bookkeeping from its old URL, still in d.ResourceLocation.URL, to
        /// the update's URL. The URL marker is reset to "0;1" under the new key. The tree entry is
        /// swapped while the lock is held.
        /// </summary>
        private void RemoveOldAddNewDownload(Downloader d, common.SmartDownModel smartDownModelUpdate)
        {
            string oldUrl = d.ResourceLocation.URL;
            if (commonDown.hastTableHasDownLoadForUrl.ContainsKey(oldUrl))
            {
                try
                {
                    commonDown.hastTableHasDownLoadForUrl.Remove(oldUrl);
                    if (!commonDown.hastTableHasDownLoadForUrl.ContainsKey(smartDownModelUpdate.Course.Url))
                    {
                        commonDown.hastTableHasDownLoadForUrl.Add(smartDownModelUpdate.Course.Url, "0;1");
                    }
                    else
                    {
                        commonDown.hastTableHasDownLoadForUrl[smartDownModelUpdate.Course.Url] = "0;1";
                    }
                }
                catch (Exception)
                {
                }
            }
            common.MyTreeNode downingNode = commonDown.hasDowningMyTreeNode;
            lock ("hasDowningMyTreeNode")
            {
                // An entry in the done list (SubNodeList[1]) moves back to the downing list
                // (SubNodeList[0]), since it must be fetched again; any other is replaced in place
                // in the downing list. The list is told by where the entry is, not by the
                // progress: a download that has just ended stays in the downing list until its
                // finish handler moves it, and one left out of both is never found when it ends.
                if (downingNode.SubNodeList[1].SmartDownDic.ContainsKey(oldUrl))
                {
                    for (int index = 0; index < downingNode.SubNodeList[1].SmartDownList.Count; index++)
                    {
                        if (downingNode.SubNodeList[1].SmartDownList[index].Course.Url.Equals(oldUrl))
                        {
                            try
                            {
                                downingNode.SubNodeList[1].SmartDownList.RemoveAt(index);
                                downingNode.SubNodeList[1].SmartDownDic.Remove(oldUrl);
                                downingNode.SubNodeList[0].SmartDownDic.Add(smartDownModelUpdate.Course.Url, smartDownModelUpdate);
                                downingNode.SubNodeList[0].SmartDownList.Add(smartDownModelUpdate);
                                break;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                else
                {
                    for (int index = 0; index < downingNode.SubNodeList[0].SmartDownList.Count; index++)
                    {
                        if (downingNode.SubNodeList[0].SmartDownList[index].Course.Url.Equals(oldUrl))
                        {
                            try
                            {
                                // The replacement is appended at the end of the downing list, not
                                // put back at the old index.
                                downingNode.SubNodeList[0].SmartDownList.RemoveAt(index);
                                downingNode.SubNodeList[0].SmartDownDic.Remove(oldUrl);
                                downingNode.SubNodeList[0].SmartDownDic.Add(smartDownModelUpdate.Course.Url, smartDownModelUpdate);
                                downingNode.SubNodeList[0].SmartDownList.Add(smartDownModelUpdate);
                                break;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the tip-changed event with the text built by UpdateLblDataUpdateTipThread.
        /// </summary>
        private void LblDataUpdateTipRefresh(string strTip)
        {
            OnDataUpdateTipChanged(strTip);
        }

        /// <summary>
        /// An empty name gives ""; any other name goes through Util.FromStringToTableNameString. A
        /// null name throws on Equals.
        /// </summary>
        public string getSheetByName(string name)
        {
            string sheetName = "";
            if (!name.Equals(string.Empty))
            {
                sheetName = common.Util.FromStringToTableNameString(name);
            }
            return sheetName;
        }
    }
}
