/*
 * Runs the download actions of the downloader control. It shows a placeholder image over the
 * table, applies the header check box to every row and sets the model picture, resets the tree to
 * the no-model state, and starts, pauses, resumes, deletes and plays SmartDownModel lists through
 * commonDown. Most actions collect rows with getSelectedSmartdownByOperator into the shared
 * listCheck field, pass it to a commonDown.CommonAction* call, refresh the table, tree and disk
 * display, and then empty listCheck. Several actions run on new threads. NewFileDownloadThread and
 * deplayList post themselves to the UI thread with BeginInvoke once the handle exists. The
 * download-helper path records per-disk data and starts its list in helper mode. It then pauses up
 * to six other queued or running jobs, and the jobs that pause call returns are restarted 20
 * seconds later.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data.OleDb;

using MyDownloader.App.SingleInstancing;
using XPTable.Editors;
using XPTable.Events;
using XPTable.Models;
using MyDownloader.Core;
using MyDownloader.Extension;
using MyDownloader.Extension.Protocols;
using common;
using CommControl;
using GARRANIXDepressLibrary;
using BBKEDUSoftApp;
using GARSAVO.LM.Utilities;
using WebBrowerForm;
using MyDownloader.DownService;

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : UserControl ,ISingleInstanceEnforcer
    {
        /// <summary>
        /// Puts imagePanel over the table. The first call builds a PictureBox from selfSave.png
        /// under the startup folder's Skins\default\Synchronization folder, and later calls only
        /// make the existing panel visible again. Any exception, such as a missing image file, is
        /// caught and the method simply returns.
        /// </summary>
        public void setHintHeader()
        {
            try
            {
                // A panel built by an earlier call is reused, not rebuilt.
                if (imagePanel != null)
                {
                    imagePanel.Visible = true;
                }
                else if (imagePanel == null)
                {

                    imagePanel = new PictureBox();
                    string folder = Application.StartupPath;
                    string fileNam = @"selfSave.png";
                    // The path is joined with backslashes onto Application.StartupPath, so the
                    // image must sit in that folder tree beside the executable.
                    string fileFull = folder + @"\Skins\default\Synchronization\" + fileNam;
                    ((ISupportInitialize)imagePanel).BeginInit();
                    // It is anchored on all four sides, so it stretches with this control after it
                    // is added.
                    imagePanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left | AnchorStyles.Right);
                    imagePanel.Image = Image.FromFile(fileFull);
                    imagePanel.Location = new Point(204, 2);
                    // The width copies the table's width when the panel is built. The height is
                    // the control's height minus 2, which matches the Y offset of 2, so the bottom
                    // edges line up. For example, with a control height of 500 the panel spans y =
                    // 2 to 500.
                    int width = table.Width;
                    int height = this.Height - 2;
                    imagePanel.Size = new Size(width, height);
                    imagePanel.BackColor = Color.MintCream;
                    imagePanel.SizeMode = PictureBoxSizeMode.Zoom;
                    // The panel is added first and then brought to the front, so it covers the
                    // table and the other child controls.
                    this.Controls.Add(imagePanel);
                    imagePanel.Visible = true;
                    imagePanel.BringToFront();
                    ((ISupportInitialize)imagePanel).EndInit();
                }
                return;
            }
            catch (Exception e)
            {
                return;
            }
        }

        #region 列表头记录 列表图片
        /// <summary>
        /// Applies the header check box state to every enabled row's check-box cell and counts
        /// those rows into tableCheckCount, then sets picBoxData's image. On a real click (non-null
        /// sender) it first calls setCourseDetail on the selected tree node, but only when
        /// setCourseFlag is false and listName starts with nowXinghao.
        /// </summary>
        private void topCheckBoxClick(object sender, EventArgs e)
        {
            try
            {
                // The clicked state is captured before setCourseDetail runs and written back after
                // it, so that state is the one applied to the rows whatever the call does to the
                // header box.
                bool flag = topCheckBox.Checked;
                if (!setCourseFlag && sender != null && listName != null && listName.StartsWith(nowXinghao))
                {
                    setCourseDetail(treeViewDataList.SelectedNode, true);
                }
                topCheckBox.Checked = flag;
                int checkRow = 0;
                if (table.TableModel != null)
                {
                    // The count starts at zero. It stays zero when unchecking, because checkRow is
                    // reset in that branch and never increased.
                    tableCheckCount = 0;
                    if (topCheckBox.Checked)
                    {
                        RowCollection rows = table.TableModel.Rows;
                        int rowCount = rows.Count;
                        for (int row = 0; row < rowCount; row++)
                        {
                            // Only cells whose Enabled is true change, in both branches, so
                            // disabled rows keep their own check state.
                            Cell cell = rows[row].Cells[(int)TableColumName.checkbox];
                            if (cell.Enabled)
                            {
                                checkRow++;
                                cell.Checked = topCheckBox.Checked;
                            }
                        }
                        table.Focus();
                    }
                    else
                    {
                        RowCollection rows = table.TableModel.Rows;
                        int rowCount = rows.Count;
                        checkRow = 0;
                        for (int row = 0; row < rowCount; row++)
                        {
                            Cell cell = rows[row].Cells[(int)TableColumName.checkbox];
                            if (cell.Enabled)
                            {
                                cell.Checked = false;
                            }
                        }
                        // The batch download image is hidden once every row has been unchecked.
                        BathchDownImage.Visible = false;
                    }
                    // For example, with 10 rows of which 7 are enabled, checking gives
                    // tableCheckCount = 7 and unchecking gives 0.
                    tableCheckCount = checkRow;
                    // When a model is chosen and picBoxData carries a tag, that tag plus "_png" is
                    // the cache key for the model picture. Otherwise the generic 系统机器软件.png from
                    // picturePath is used.
                    if (!getXinghao().Equals("请选择机型") && picBoxData.Tag != null)
                    {
                        string jixingss = picBoxData.Tag.ToString();
                        // The picture is copied from ImageJixingDictionary into imageDictionary
                        // only on first use, and later clicks read it from the cache.
                        if (!imageDictionary.ContainsKey(jixingss + "_png") && ImageJixingDictionary.ContainsKey(jixingss))
                        {
                            imageDictionary.Add(jixingss + "_png", ImageJixingDictionary[jixingss]);
                        }
                        if (imageDictionary.ContainsKey(jixingss + "_png"))
                        {
                            picBoxData.Image = imageDictionary[jixingss + "_png"];
                        }
                    }
                    else
                    {
                        // The file is loaded once and only if it exists. If it is missing,
                        // picBoxData keeps whatever image it already had.
                        if (!imageDictionary.ContainsKey("系统机器软件_png") && File.Exists(picturePath + @"系统机器软件.png"))
                        {
                            imageDictionary.Add("系统机器软件_png", Image.FromFile(picturePath + @"系统机器软件.png"));
                        }
                        if (imageDictionary.ContainsKey("系统机器软件_png"))
                        {
                            picBoxData.Image = imageDictionary["系统机器软件_png"];
                        }
                    }
                }
            }
            catch (Exception e3)
            {
            }
        }

        /// <summary>
        /// Leaves a model's list and returns to the model-picture view. It does nothing while
        /// tabPanel.newTabEnable is false, and resetTreeNodeList clears that flag, so later clicks
        /// are ignored until the flag is set again. Exceptions during the reset are swallowed.
        /// </summary>
        private void returnJixingPicClick(object sender, EventArgs e)
        {
            if (!tabPanel.newTabEnable)
            {
                return;
            }
            try
            {
                setTabView("资料库");
                if (imagePanel != null && imagePanel.Visible)
                {
                    imagePanel.Visible = false;
                }

                // Leaving search mode: the search control is hidden and dropped, the table is
                // shown again, and the table's search text and header box are cleared.
                if (serch != null)
                {
                    serch.Visible = false;
                    table.Visible = true;
                    serch = null;
                    table.baiduText = "";    //清空搜索文本框
                    table.headTextBox = null;
                }
                // Running list loaders and the tree-node adding thread are stopped before
                // resetTreeNodeList clears and rebuilds the tree.
                if (!IsThreadsListEmpty)
                {
                    StopThreadsList();
                }
                if (nowAddTreeNodeThread != null)
                {
                    nowAddTreeNodeThread.StopThread();
                }
                if (filterFlag)
                {
                    resetFilter();
                }
                resetTreeNodeList();
                showAllXinghaoPic();
                // Set only after the rebuild, so any thread waiting on this event resumes once the
                // tree holds the reloaded nodes.
                SoftMainForm.eventAddSoftNode.Set();
            }
            catch (Exception e1)
            {
            }
        }
        /// <summary>
        /// Returns the control to the no-model state. Both model fields become "请选择机型", the
        /// progress label is hidden and zeroed, and resetJixing empties the table. The tree is then
        /// rebuilt from the loaders inside BeginUpdate/EndUpdate, and the search box is locked when
        /// no single machine is set.
        /// </summary>
        public void resetTreeNodeList()
        {
            tabPanel.newTabEnable = false;
            tabPanel.Refresh();
            nowXinghao = "请选择机型";
            nowJixing = "请选择机型";
            getProgressLabel().Visible = false;
            getProgressLabel().Text = "0%";
            // resetJixing passes nowXinghao and nowJixing to softMainForm.setXinghao, so it has to
            // run after both fields were reset above.
            resetJixing();
            // BeginUpdate and EndUpdate bracket the clear and every loader, so the tree repaints
            // once rather than for each node added.
            treeViewDataList.BeginUpdate();
            treeViewDataList.Nodes.Clear();
            LoadJixingExcel();
            loadVideoNode();
            LoadSoftExcel();
            setSelfDefiRecord();
            SingleMachineLoadXue999();
            treeViewDataList.EndUpdate();
            UpdateLblDataToShow();
            // When singleMachine is empty or "AllMachines", the main search box shows a grey
            // prompt and is disabled.
            if (singleMachine.Equals("") || singleMachine.Equals("AllMachines"))
            {
                softMainForm.NowTextBox().ForeColor = Color.Silver;
                softMainForm.NowTextBox().Text = "请先选择型号，再进行搜索";
                softMainForm.NowTextBox().Enabled = false;
            }
            softMainForm.isGuide = false;
        }
        #region 打开本机文件夹后，恢复按钮

        /// <summary>
        /// Clears the table and the selection state for the current model and passes the current
        /// model fields to the main form. An exception from setPicBoxData is caught, so the
        /// remaining clearing steps still run.
        /// </summary>
        public void resetJixing()
        {
            table.SearchContent = "加载中";
            softMainForm.setXinghao(nowXinghao, nowJixing);
            table.TableModel.Rows.Clear();
            try
            {
                setPicBoxData("请选择机型");


            }
            catch (Exception e)
            {
            }
            clearTable();
            // The shared selected list is emptied so later actions do not act on rows from the
            // previous model.
            commonDown.selectedSmartDownList.Clear();
            setReturnJixingPic(false);
            treeViewDataList_GotFocus();
            if (zCMDownload.Visible)
            {
                zCMDownload.Visible = false;
            }
        }
        #endregion
        /// <summary>
        /// For "E50", "视频学习机H2", "T2000" and "视频学习机H3" it clears H500OverFlag, H400OverFlag,
        /// T2000OverFlag and H3OverFlag respectively. Any other name only drops the model's entries
        /// from both node dictionaries.
        /// </summary>
        public void removeXinghaoData(string xinghao)
        {
            switch (xinghao)
            {
                case "E50":
                    H500OverFlag = false;
                    break;
                case "视频学习机H2":
                    H400OverFlag = false;
                    break;
                case "T2000":
                    T2000OverFlag = false;
                    break;
                case "视频学习机H3":
                    H3OverFlag = false;
                    break;
            }
            xinghaoMyTreeNode.Remove(xinghao);
            UpdateDataMyTreeNodeDic.Remove(xinghao);
        }
        #endregion
        #region 软件下载新文件
        /// <summary>
        /// Event handler that forwards to NewFileDownloadThread, which copes with being called from
        /// any thread.
        /// </summary>
        public void Instance_NewFileDownloadFrom(object o, EventArgs e)
        {
            NewFileDownloadThread();
        }
        /// <summary>
        /// A static event backed by the field w, so its handlers are shared by every instance of
        /// the control.
        /// </summary>
        public static event EventHandler<DepressInterfaceEventArgs> HelperDepressFinished
        {
            add { w += value; }
            remove { w -= value; }
        }
        
        /// <summary>
        /// On the UI thread it opens commonDown's new-file download form directly and ignores any
        /// exception. From another thread it waits for the window handle and posts itself with
        /// BeginInvoke, so the caller returns before the form opens.
        /// </summary>
        public void NewFileDownloadThread()
        {
            if (!this.InvokeRequired)
            {
                try
                {
                    commonDown.NewFileDownloadForm();
                }
                catch (Exception e)
                {
                    return;
                }
            }
            else
            {
                NewFileDownloadThreadDelegate myInvoke = new NewFileDownloadThreadDelegate(NewFileDownloadThread);
                while (!IsHandleCreated) //这行代码为了解决 System.InvalidOperationException 错误
                {
                    System.Threading.Thread.Sleep(10); //　这里主要目的是为了如原因一所说，窗口还没有初始化完成时，控件不可用的问题
                }
                this.BeginInvoke(myInvoke);
            }
        }
        #endregion
        #region 软件下载部分谏言畅享恢复下载
        /// <summary>
        /// Runs the priority pause on a new thread, passing the dictionary as the thread parameter.
        /// </summary>
        public void PauseSelectionsUThread(Dictionary<String, SmartDownModel> lowPrioritySmartDownModelDictionary)
        {
            Thread th1 = new Thread(new ParameterizedThreadStart(PauseSelectionsThread));
            th1.Start(lowPrioritySmartDownModelDictionary);
        }

        /// <summary>
        /// Unboxes the thread parameter. Anything other than this dictionary type throws
        /// InvalidCastException on that thread.
        /// </summary>
        public void PauseSelectionsThread(object o)
        {
            Dictionary<String, SmartDownModel> lowPrioritySmartDownModelDictionary = (Dictionary<String, SmartDownModel>)o;
            AutoPauseDownloadingForPriority(lowPrioritySmartDownModelDictionary);
        }

        /// <summary>
        /// commonDown pauses the given low-priority jobs and returns the jobs to restart later. The
        /// table selection, list, downloading state and disk display are then refreshed. If the
        /// returned list is not empty, listCheck takes those jobs and StartSelectionALaterThread
        /// restarts them after its delay. All exceptions are swallowed.
        /// </summary>
        private void AutoPauseDownloadingForPriority(Dictionary<String, SmartDownModel> lowPrioritySmartDownModelDictionary)
        {
            try
            {
                // The empty list is replaced at once by the list that the pause call returns.
                List<SmartDownModel> autoResumeSmartDownModelList = new List<SmartDownModel>();
                autoResumeSmartDownModelList = commonDown.CommonAutoPauseDownloadingForPriority(lowPrioritySmartDownModelDictionary);

                RemoveTableCheckSelectionItem();
                RemoveTableSelectionItem();
                // The "PauseThread" list update is posted only once nothing is left downloading.
                if (commonDown.DownloadingListCount() == 0)
                {
                    UpdateListThread("PauseThread");
                }

                UpdateDataDownLoadingState();
                showDiskShow();
                if (listCheck.Count > 0)
                {
                    listCheck.Clear();
                }
                if (autoResumeSmartDownModelList.Count > 0)
                {
                    listCheck.AddRange(autoResumeSmartDownModelList);
                    Thread th1 = new Thread(new ParameterizedThreadStart(StartSelectionALaterThread));
                    th1.Start(autoResumeSmartDownModelList);
                }
            }
            catch (Exception e)
            {
            }
        }
        private void StartSelectionALaterThread(object o)
        {
            // Waits 20 seconds, then restarts the jobs of its own list.
            Thread.Sleep(20 * 1000);
            StartSelections((List<SmartDownModel>)o);
        }
        #endregion
        #region 软件下载启动线程
        /// <summary>
        /// Starts a download-helper run on a new thread, passing the helper list object as the
        /// parameter.
        /// </summary>
        public void StartSelectionsUThread(DownloadHelperListClass downloadHelperListClass)
        {
            Thread th1 = new Thread(new ParameterizedThreadStart(StartSelectionsThread));
            th1.Start(downloadHelperListClass);
        }

        /// <summary>
        /// Runs a download-helper batch after a one-second delay. It records a per-disk
        /// DownloadHelperInformation and adds the jobs to commonDown.downloadHelpDictionary. It
        /// then starts them with downloadFromType set to DowlaodHelp, refreshes the tree, and may
        /// pause other jobs so these ones go first.
        /// </summary>
        public void StartSelectionsThread(object o)
        {
            Thread.Sleep(1*1000);
            DownloadHelperListClass downloadHelperListClass = (DownloadHelperListClass)o;
            List<SmartDownModel> smartDownModelList = downloadHelperListClass.DownList;
            List<SmartDownModel> allDiskDwonModelList = downloadHelperListClass.AllDiskDownList;
            downloadHelperDiskCount = allDiskDwonModelList.Count - smartDownModelList.Count;

            // The count becomes the number of helper entries already recorded, minus 5 when above
            // 5, and never below 0. For example, 8 entries give 3, 5 give 5, 6 give 1, and 0 gives
            // 0.
            downloadHelperDiskCount = commonDown.downloadHelpDictionary.Count;
            if (commonDown.downloadHelpDictionary.Count == 0) downloadHelperDiskCount = 0;
            if (downloadHelperDiskCount > 5) downloadHelperDiskCount = downloadHelperDiskCount - 5;
            if (downloadHelperDiskCount < 0) downloadHelperDiskCount = 0;
            DownloadHelperInformation downloadHelperInformationModel = new DownloadHelperInformation();
            downloadHelperInformationModel.MachineName = downloadHelperListClass.MachineName;
            downloadHelperInformationModel.MachineDiskName = downloadHelperListClass.MachineDiskName;
            downloadHelperInformationModel.IsDiskUninstall = false;
            // Each job is keyed by Course.Url in both the shared and the per-disk dictionary. A
            // URL already present is skipped, so duplicates are stored once.
            foreach (SmartDownModel smartDownModel in smartDownModelList)
            {
                if (!commonDown.downloadHelpDictionary.ContainsKey(smartDownModel.Course.Url))
                {
                    commonDown.downloadHelpDictionary.Add(smartDownModel.Course.Url, smartDownModel);
                }
                if (!downloadHelperInformationModel.DownloadHelpDictionary.ContainsKey(smartDownModel.Course.Url))
                {
                    downloadHelperInformationModel.DownloadHelpDictionary.Add(smartDownModel.Course.Url, smartDownModel);
                }
            }
            downloadHelperInformationModel.DownloadHelpDictionaryCount = downloadHelperInformationModel.DownloadHelpDictionary.Count;
            try
            {
                // Add throws when a record for this disk name already exists. The exception is
                // caught, so the earlier record stays and this run goes on.
                downloadHelperInformationDic.Add(downloadHelperInformationModel.MachineDiskName, downloadHelperInformationModel);
            }
            catch (Exception e)
            {
            }
            // isDowloadHelpDownFlag is true only while StartSelections runs this batch.
            DownloadFromType oldType = commonDown.downloadFromType;
            commonDown.downloadFromType = DownloadFromType.DowlaodHelp;
            isDowloadHelpDownFlag = true;
            StartSelections(smartDownModelList);
            downloadHelperDiskCount = 0;
            isDowloadHelpDownFlag = false;
            try
            {
                TreeViewDataListFroHelperRefresh();
            }
            catch ( Exception e)
            {
            }
            if (downloadHelperDiskCount==0)
            {
                downloadPauseFlag = true;
            }
            else {
                downloadPauseFlag = false;
            }
            downloadHelperDiskCount = 0;
            // Runs when the previous mode was Defalult or downloadPauseFlag is set, and something
            // is queued or downloading. It builds the set of other jobs to pause so that this
            // disk's jobs go first.
            if (oldType == DownloadFromType.Defalult || downloadPauseFlag)
            {
                if (commonDown.willDownloadItem.Count > 0 || commonDown.downloadingList.Count > 0)
                {
                    Dictionary<string, SmartDownModel> allDownModelDictionary = new Dictionary<string, SmartDownModel>();
                    foreach (SmartDownModel smartDownModel in allDiskDwonModelList)
                    {
                        if (!allDownModelDictionary.ContainsKey(smartDownModel.Course.Url))
                        {
                            allDownModelDictionary.Add(smartDownModel.Course.Url, smartDownModel);
                        }
                    }
                    Dictionary<String, SmartDownModel> lowPrioritySmartDownModelDictionary = new Dictionary<String, SmartDownModel>();
                    // Scans SubNodeList[0] for jobs that are downloading or queued and are not
                    // helper jobs. It stops once more than five are collected, so at most six are
                    // taken.
                    for (int i = 0, count = commonDown.hasDowningMyTreeNode.SubNodeList[0].SmartDownList.Count; i < count; i++)
                    {
                        String uuuurl = commonDown.hasDowningMyTreeNode.SubNodeList[0].SmartDownList[i].Course.Url;
                        if (commonDown.downloadingList.ContainsKey(uuuurl) || commonDown.willDownloadItem.ContainsKey(uuuurl))
                        {
                            if (!commonDown.downloadHelpDictionary.ContainsKey(uuuurl) && !lowPrioritySmartDownModelDictionary.ContainsKey(uuuurl))
                            {
                                lowPrioritySmartDownModelDictionary.Add(uuuurl, commonDown.hasDowningMyTreeNode.SubNodeList[0].SmartDownList[i]);
                            }
                            if (lowPrioritySmartDownModelDictionary.Count > 5)
                            {
                                break;
                            }
                        }
                    }
                    // URLs belonging to this disk's full job list are removed again. For example,
                    // if six were picked and two belong to this disk, four get paused.
                    foreach (String uurl in allDownModelDictionary.Keys)
                    {
                        lowPrioritySmartDownModelDictionary.Remove(uurl);
                    }
                    PauseSelectionsUThread(lowPrioritySmartDownModelDictionary);
                }
            }
        }
        #endregion
        #region 软件下载
        /// <summary>
        /// With a null list it uses the rows selected for Reload and shows an error from the ini
        /// file when none qualify. Otherwise it uses the given list. Either way it calls
        /// CommonActionDown, refreshes the view in finally according to the current list type,
        /// empties listCheck and updates the disk display.
        /// </summary>
        public void StartSelections(List<SmartDownModel> smartDownModelList)
        {
            try
            {
                if (smartDownModelList == null)
                {
                    listCheck = getSelectedSmartdownByOperator(ActionDownloaderOperator.Reload);
                    operatorDataCount = listCheck.Count;
                    if (operatorDataCount == 0)
                    {
                        ReadSynIni read = new ReadSynIni();
                        SynError(read.ReadIniKeys("DownloadModel", "NotChoseFileForWillDownload"));
                        return;
                    }
                }
                else
                {
                    // listCheck refers to the caller's own List object, so the Clear at the end
                    // also empties the list the caller passed in.
                    listCheck = smartDownModelList;
                }
                try
                {
                    commonDown.CommonActionDown(listCheck);
                }
                catch (Exception e)
                {
                }
                finally
                {
                    UpdateDataDownLoadingState();
                    // With autofilterFlag set, the tree refresh runs on a background thread.
                    // Otherwise the refresh depends on the list name.
                    if (autofilterFlag)
                    {
                        Thread th1 = new Thread(new ThreadStart(TreeViewDataListRefresh));
                        th1.Start();
                    }
                    else 
                    {
                        try
                        {
                            // Only the part before the first ';' is tested, so "下载DownLoad;垃圾箱" is
                            // looked up as "下载DownLoad". The four category lists drop their
                            // selections and post "startfinished". Video-play and search lists
                            // only drop selections. Any other list refreshes the tree on this
                            // thread. An exception here skips the refresh.
                            String listNameStr = listName.Split(';')[0].ToString();
                            if (allDianduji.Contains(listNameStr) || allXuexiji.Contains(listNameStr) || allBooks.Contains(listNameStr) || allFangyiji.Contains(listNameStr))
                            {
                                RemoveTableCheckSelectionItem();
                                RemoveTableSelectionItem();
                                UpdateListThread("startfinished");
                            }
                            else if (listName.StartsWith("视频播放") || listName.Equals(searchList))
                            {
                                RemoveTableCheckSelectionItem();
                                RemoveTableSelectionItem();
                            }
                            else
                            {
                                TreeViewDataListRefresh();
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    }
                    if (listCheck.Count > 0)
                    {
                        listCheck.Clear();
                    }
                }
                showDiskShow();
            }
            catch (Exception e)
            {
            }
        }
        
        /// <summary>
        /// Thread body that stores the new-file download entries through OperatorNewFileDownload.
        /// Any exception is swallowed.
        /// </summary>
        private void SaveNewFileNotWillDownloadThread(object o)
        {
            try
            {
                List<NewFileDownloadClass> newFileDownloadClassList = (List<NewFileDownloadClass>)o;
                OperatorNewFileDownload operatorNewFileDownload = new OperatorNewFileDownload();
                operatorNewFileDownload.AddNewFileDownloadClassList(newFileDownloadClassList);
                operatorNewFileDownload = null ;
            }
            catch (Exception e)
            {
            }
        }



        #endregion
        #region 下载列表中暂停文件
        /// <summary>
        /// Collects the selected rows whose state allows pausing. If there are none it shows an
        /// error from the ini file and returns; otherwise it pauses listCheck on a new thread.
        /// </summary>
        public void Pause()
        {
            listCheck = getSelectedSmartdownByOperator(ActionDownloaderOperator.Pause);
            operatorDataCount = listCheck.Count;
            if (operatorDataCount == 0)
            {
                ReadSynIni read = new ReadSynIni();
                SynError(read.ReadIniKeys("DownloadModel", "NotChoseFileForWillPause"));
                return;
            }
            Thread th1 = new Thread(new ThreadStart(PauseThread));
            th1.Start();
        }
        /// <summary>
        /// Helper-driven pause. It pauses the given list, sets downloadPauseFlag and drops the
        /// disk's helper record, then runs the shared pause body on the calling thread.
        /// </summary>
        public void PauseThread(DownloadHelperPauseListClass downloadHelperPauseListClass)
        {
            try
            {
                listCheck = downloadHelperPauseListClass.DownList;
                downloadPauseFlag = true;
                if (downloadHelperInformationDic.ContainsKey(downloadHelperPauseListClass.MachineDiskName))
                {
                    downloadHelperInformationDic.Remove(downloadHelperPauseListClass.MachineDiskName);
                }
                PauseThread();
            }
            catch (Exception e)
            {
                return;
            }
        }
        /// <summary>
        /// Shared pause body. It acts on listCheck, which the caller must fill first, and empties
        /// that list when done.
        /// </summary>
        private void PauseThread()
        {
            try
            {
                commonDown.CommonActionPause(listCheck);
                RemoveTableCheckSelectionItem();
                RemoveTableSelectionItem();
                if (commonDown.DownloadingListCount() == 0)
                {
                    UpdateListThread("PauseThread");
                }
                UpdateDataDownLoadingState();
                if (autofilterFlag)
                {
                    Thread th1 = new Thread(new ThreadStart(TreeViewDataListRefresh));
                    th1.Start();
                }
                showDiskShow();
                if (listCheck.Count > 0)
                {
                    listCheck.Clear();
                }

            }
            catch (Exception e)
            {
                return;
            }
        }
        #endregion
        #region 材料内容下载错误暂停下载文件
        /// <summary>
        /// Event handler that passes the event's Downloader on to the segment-error pause.
        /// </summary>
        public void Instance_SegmentErrorPause(object sender, DownloaderEventArgs e)
        {
            Downloader downloader = e.Downloader;
            SegmentErrorPause(downloader);
        }

        /// <summary>
        /// 材料内容下载错误暂停下载文件
        /// </summary>

        private void SegmentErrorPause(Downloader d)
        {
            // The pause runs on its own thread, so the event handler returns without waiting for
            // it.
            Thread th1 = new Thread(new ParameterizedThreadStart(SegmentErrorPauseThread));
            th1.Start(d);
        }
        /// <summary>
        /// Pauses the failed downloader through commonDown and refreshes the list state and disk
        /// display. Unlike the other actions it does not use listCheck or the table selection.
        /// </summary>
        private void SegmentErrorPauseThread(object o)
        {
            try
            {
                Downloader d = (Downloader)o;
                commonDown.CommonSegmentErrorPause(d);
                if (commonDown.DownloadingListCount() == 0)
                {
                    UpdateListThread("PauseThread");
                }
                UpdateDataDownLoadingState();
                showDiskShow();
            }
            catch (Exception e)
            {
                return;
            }
        }
        #endregion

        #region 下载列表中删除文件
        /// <summary>
        /// Calls RemoveWithFileSelections with isShow true. That path asks the single confirmation
        /// question and skips the delete-with-file dialog.
        /// </summary>
        public void RemoveWithFileSelectionsNoForm()
        {
            RemoveWithFileSelections(true);
        }
        /// <summary>
        /// Deletes the selected rows' downloads. On a "自定义设置" list it runs the custom-item delete
        /// instead. It stops with an error when nothing is selected or a sync is in progress,
        /// unchecking the rows in the sync case. With isShow true it asks one yes/no question. With
        /// isShow false it shows the delete-with-file dialog, whose answers become showRemember and
        /// remeberForm. Nothing is deleted unless typeOfDown is download and the table has a model.
        /// </summary>
        public void RemoveWithFileSelections(bool isShow)
        {
            try
            {
                if (listName.StartsWith("自定义设置"))
                {
                    deleteSelfToolStripMenuItem_Click(null, null);
                    return;
                }
                listCheck = getSelectedSmartdownByOperator(ActionDownloaderOperator.Delete);
                operatorDataCount = listCheck.Count;
                if (operatorDataCount == 0)
                {
                    ReadSynIni read = new ReadSynIni();
                    SynError(read.ReadIniKeys("DownloadModel", "NotChoseFileForWillRemove"));
                    return;
                }
                // A sync is taken to be in progress when the sync label exists and shows any text.
                if (lblSynFileToSynForm != null && !lblSynFileToSynForm.Text.Equals(""))
                {
                    ReadSynIni read = new ReadSynIni();
                    SynError(read.ReadIniKeys("DownloadModel", "FileSyningNotAllowDelete"));
                    SetRowUnCheck();
                    return;
                }
                if (isShow)
                {
                    using (MyMessageBox mb = new MyMessageBox())
                    {
                        mb.show("您确定要将这些文件彻底删除吗？", null);
                        if (!mb.Message.Returnflag)
                        {
                            return;
                        }
                    }
                }
                if (typeOfDown != OperatorCommand.download || table.TableModel == null)
                    return;
                try
                {
                    GC.Collect();
                }
                catch (Exception e6)
                {
                }

                bool remeberForm = false;
                bool showRemember = false;
                // With isShow true, remeberForm is always true. With isShow false, it comes from
                // the dialog's NoAskFlag.
                if (isShow) remeberForm = true;
                bool isRemoveFinished = false;
                PersistedListSaveClass plsc = new PersistedListSaveClass();
                common.Util.setProcessWorkingSet();
                try
                {
                    #region 删除下载列表中的文件
                    // The selection handler is unhooked while rows are removed, so it does not
                    // fire during the delete. The finally block hooks it back in on every path.
                    table.TableModel.SelectionChanged -= new SelectionEventHandler(table_SelectionChanged);
                    if (!isShow)
                    {
                        // The trash list differs only in passing true as the third argument of the
                        // dialog.
                        if (listName.Equals("下载DownLoad;垃圾箱"))
                        {
                            using (MyMessageBox msg = new MyMessageBox())
                            {
                                ReadSynIni read = new ReadSynIni();
                                msg.show(read.ReadIniKeys("DownloadModel", "DelFileAsk"), true, true, null, read.ReadIniKeys("DownloadModel", "DelWithFile"));
                                if (msg.Message.Returnflag)
                                {
                                    remeberForm = msg.Message.NoAskFlag;
                                    showRemember = true;
                                }
                                else
                                {
                                    showRemember = false;
                                }
                            }
                        }
                        else
                        {
                            using (MyMessageBox msg = new MyMessageBox())
                            {
                                ReadSynIni read = new ReadSynIni();
                                msg.show(read.ReadIniKeys("DownloadModel", "DelFileAsk"), true, false, null, read.ReadIniKeys("DownloadModel", "DelWithFile"));
                                if (msg.Message.Returnflag)
                                {
                                    remeberForm = msg.Message.NoAskFlag;
                                    showRemember = true;
                                }
                                else
                                {
                                    showRemember = false;
                                }
                            }
                        }
                    }
                    // A declined dialog deletes nothing and only clears the selection. The return
                    // still runs the finally block, which re-hooks the handler, sets eventX,
                    // clears isRemove and empties listCheck.
                    if (!isShow && !showRemember)
                    {
                        RemoveTableCheckSelectionItem();
                        RemoveTableSelectionItem();
                        return;
                    }

                    // isRemove is set for the whole delete and cleared in the finally block, even
                    // when the delete throws. eventX is reset first, so a finished download that
                    // sees isRemove waits on it until the finally block sets it.
                    eventX.Reset();
                    commonDown.isRemove = true;
                    // This flag is true only for a list starting with the trash name that is not
                    // the search list.
                    bool flag = !(listName.Equals(searchList)) && listName.StartsWith("下载DownLoad;垃圾箱");
                        isRemoveFinished = commonDown.CommonActionDelete(listCheck, commonDown.hasDowningMyTreeNode, isShow, showRemember, isRemoveFinished, remeberForm, flag);
                        try
                        {
                            UpdateDataDownLoadingState();
                            commonDown.removeLocalList.Clear();
                            commonDown.removeNotLocalList.Clear();
                        }
                        catch (Exception e5)
                        {
                        }
                    #endregion
                }
                catch (Exception e1)
                {
                }
                finally
                {
                    table.TableModel.SelectionChanged += new SelectionEventHandler(table_SelectionChanged);
                    // The refresh steps run only when CommonActionDelete reported the delete as
                    // finished. They are button states, the list or tree refresh, the count label
                    // and clearing the selection.
                    if (isRemoveFinished)
                    {
                        table_SelectionChanged(null, null);  //（更新按钮状态）
                        if (autofilterFlag)
                        {
                            Thread th1 = new Thread(new ThreadStart(TreeViewDataListRefresh));
                            th1.Start();
                        }
                        else
                        {
                            try
                            {
                                String listNameStr = listName.Split(';')[0].ToString();
                                if (allDianduji.Contains(listNameStr) || allXuexiji.Contains(listNameStr) || allBooks.Contains(listNameStr) || allFangyiji.Contains(listNameStr))
                                {
                                    RemoveTableCheckSelectionItem();
                                    RemoveTableSelectionItem();
                                    // After a delete, the category lists post "resumefinished"
                                    // rather than a delete-specific message.
                                    UpdateListThread("resumefinished");
                                }
                                else if (listName.StartsWith("视频播放") || listName.Equals(searchList))
                                {
                                    RemoveTableCheckSelectionItem();
                                    RemoveTableSelectionItem();
                                }
                                else
                                {
                                    TreeViewDataListRefresh();
                                }
                            }
                            catch (Exception e2)
                            {
                                ;
                            }
                        }
                        commonDown.LblWillDownloadCountRefresh(commonDown.DownloadingListCount());
                        ClearTableSelectionItem();
                    }
                    if (eventX != null)
                    {
                        eventX.Set();
                    }
                    commonDown.isRemove = false;
                    if (listCheck.Count > 0)
                    {
                        listCheck.Clear();
                    }
                }
                showDiskShow();
                // A garbage collection and the working-set call follow every delete that got past
                // the checks.
                GC.Collect();
                common.Util.setProcessWorkingSet();
            }
            catch (Exception e3)
            {
            }
        }

        #endregion
        #region 软件下载中恢复下载
        /// <summary>
        /// Collects the rows whose state allows resuming and shows an ini error when there are
        /// none. It then calls CommonActionResume and refreshes the view as StartSelections does,
        /// except that category lists also call RefreshTable before posting "resumefinished".
        /// Finally it empties commonDown.resumeDownloadlList and listCheck.
        /// </summary>
        public void ResumeSelectionData()
        {
            try
            {
                listCheck = getSelectedSmartdownByOperator(ActionDownloaderOperator.Resume);
                operatorDataCount = listCheck.Count;
                if (operatorDataCount == 0)
                {
                    ReadSynIni read = new ReadSynIni();
                    SynError(read.ReadIniKeys("DownloadModel", "NotChoseFileForWillResume"));
                    return;
                }
                if (operatorDataCount > 0)
                {
                    try
                    {
                        commonDown.CommonActionResume(listCheck);
                    }
                    catch (Exception e)
                    {
                    }
                    finally
                    {
                        if (autofilterFlag)
                        {
                            Thread th1 = new Thread(new ThreadStart(TreeViewDataListRefresh));
                            th1.Start();
                        }
                        else
                        {
                            try
                            {
                                String listNameStr = listName.Split(';')[0].ToString();
                                if (allDianduji.Contains(listNameStr) || allXuexiji.Contains(listNameStr) || allBooks.Contains(listNameStr) || allFangyiji.Contains(listNameStr))
                                {
                                    RemoveTableCheckSelectionItem();
                                    RemoveTableSelectionItem();
                                    RefreshTable();
                                    UpdateListThread("resumefinished");
                                }
                                else if (listName.StartsWith("视频播放") || listName.Equals(searchList))
                                {
                                    RemoveTableCheckSelectionItem();
                                    RemoveTableSelectionItem();
                                }
                                else if (!autofilterFlag)
                                {
                                    TreeViewDataListRefresh();
                                }
                            }
                            catch (Exception e2)
                            {
                                ;
                            }
                        }
                    }
                }
                UpdateDataDownLoadingState();
                commonDown.resumeDownloadlList.Clear();
                showDiskShow();
                if (listCheck.Count > 0)
                {
                    listCheck.Clear();
                }

            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Scans SubNodeList[2] of hasDowningMyTreeNode for a job whose Course.Url equals fileUrl
        /// exactly, comparing case-sensitively, and returns true at the first match.
        /// </summary>
        private bool hasDowningMyTreeNode_SubNodeList_2_Contain_smartDownModel(string fileUrl) {
            for (int i = 0, index = commonDown.hasDowningMyTreeNode.SubNodeList[2].SmartDownList.Count; i < index; i++)
            {
                if (commonDown.hasDowningMyTreeNode.SubNodeList[2].SmartDownList[i].Course.Url.Equals(fileUrl))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region 软件下载中播放文件
        /// <summary>
        /// Plays the selected rows that are in a playable state, or shows an ini error when there
        /// are none. It queues playback through commonDown, calls deplayList, and drops the
        /// selections on category lists. It does no tree refresh.
        /// </summary>
        public void playVideo()
        {
            listCheck = getSelectedSmartdownByOperator(ActionDownloaderOperator.Play);
            operatorDataCount = listCheck.Count;
            if (operatorDataCount == 0)
            {
                ReadSynIni read = new ReadSynIni();
                SynError(read.ReadIniKeys("DownloadModel", "NotChoseFileForWillPlay"));
                return;
            }
            commonDown.CommonActionPlay(listCheck);
            UpdateDataDownLoadingState();
            deplayList();
            try
            {
                String listNameStr = listName.Split(';')[0].ToString();
                if (allDianduji.Contains(listNameStr) || allXuexiji.Contains(listNameStr) || allBooks.Contains(listNameStr) || allFangyiji.Contains(listNameStr))
                {
                    RemoveTableCheckSelectionItem();
                    RemoveTableSelectionItem();
                }
            }
            catch (Exception e2) { ;}
            if (listCheck.Count > 0)
            {
                listCheck.Clear();
            }
        }
        /// <summary>
        /// Runs commonDown.playList on the UI thread. From another thread it waits for the window
        /// handle and posts itself with BeginInvoke, as NewFileDownloadThread does.
        /// </summary>
        public void deplayList()
        {
            if (!this.InvokeRequired)
            {
                commonDown.playList();
            }
            else
            {
                delegateplayList myInvoke = new delegateplayList(this.deplayList);
                while (!IsHandleCreated) //这行代码为了解决 System.InvalidOperationException 错误
                {
                    System.Threading.Thread.Sleep(10); //　这里主要目的是为了如原因一所说，窗口还没有初始化完成时，控件不可用的问题
                }
                this.BeginInvoke(myInvoke);
            }
        }
        #endregion
        #region TableImageState判断
        /// <summary>
        /// Each TableImageStateNeed* check first maps the state through StateOf and then decides
        /// whether the action applies. Pause applies to the six downloading, waiting or error
        /// states listed here.
        /// </summary>
        private bool TableImageStateNeedPause(TableImageState actionName)
        {
            actionName = StateOf(actionName);
            switch (actionName)
            {
                case TableImageState.stateDowning:
                case TableImageState.stateDownError:
                case TableImageState.stateDownForce:
                case TableImageState.stateDownLate:
                case TableImageState.stateWaitingDown:
                case TableImageState.statePlayError:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Resume applies only to stateDontRun and stateDownEnd.
        /// </summary>
        private bool TableImageStateNeedResume(TableImageState actionName)
        {
            actionName = StateOf(actionName);
            if ((actionName == TableImageState.stateDontRun) || (actionName == TableImageState.stateDownEnd))
                return true;
            return false;
        }
        /// <summary>
        /// Remove applies to every state.
        /// </summary>
        private bool TableImageStateNeedRemove(TableImageState actionName)
        {
            return true;
        }
        /// <summary>
        /// Play applies only to stateCanPlay.
        /// </summary>
        private bool TableImageStateNeedPlay(TableImageState actionName)
        {
            actionName = StateOf(actionName);
            if (actionName == TableImageState.stateCanPlay)
                return true;
            return false;
        }
        /// <summary>
        /// Start is true for any state not listed. For example, stateDowning and stateDownError
        /// both return true, while stateWaitingDown returns false.
        /// </summary>
        private bool TableImageStateNeedStart(TableImageState actionName)
        {
            actionName = StateOf(actionName);
            switch (actionName)
            {
                case TableImageState.stateWaitingDown:
                case TableImageState.statePlayError:
                case TableImageState.stateDownEnd:
                case TableImageState.stateDontRun:
                case TableImageState.stateDownFinished:
                case TableImageState.stateCanPlay:
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Sync applies only to stateDownFinished and stateCanPlay.
        /// </summary>
        private bool TableImageStateNeedSyn(TableImageState actionName)
        {
            actionName = StateOf(actionName);
            if ((actionName == TableImageState.stateDownFinished) || actionName == TableImageState.stateCanPlay)
                return true;
            return false;
        }
        /// <summary>
        /// Opening the folder applies to stateDownFinished, stateDownEnd and stateCanPlay.
        /// </summary>
        private bool TableImageStateNeedOpendir(TableImageState actionName)
        {
            actionName = StateOf(actionName);
            switch (actionName)
            {
                case TableImageState.stateDownFinished:
                case TableImageState.stateDownEnd:
                case TableImageState.stateCanPlay:
                    return true;
            }
            return false;
        }
        #endregion
    }
}
