/*
 * Takes course records that arrive from outside (a URL event or an imported list file), merges
 * them into the web-file set for the model named by nowXinghao, and redraws the XPTable and the
 * tree from that set. It also handles dragging course nodes or id lists onto self-defined folders,
 * which fills allSelfDefiRecordDic. It also sizes the table columns and saves the last-used and
 * self-defined records. AddNetFileModelToTable builds the record, SetTableInterNet shows it on the
 * UI thread, and WriteToAccess saves it. When isBeyoundsXinghao is set, WriteToAccess makes the
 * end of that save call LoadBaiduSearch, which rebuilds baiduNode and its tree branch.
 * isBeyoundsXinghao, BaiduSmartDownModelList, baiduNode and commonDown.selectedSmartDownList are
 * shared fields that these steps read and overwrite in order.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.IO;

using CommControl;
using MyDownloader.App.SingleInstancing;
using MyDownloader.Core;
using System.Threading;
using GARRANIXDepressLibrary;
using MyDownloader.Extension;
using MyDownloader.Extension.PersistedList;
using System.Data;
using System.Data.OleDb;
using SmallWindow;
using BBKEDUSoftApp;

using XPTable.Models;
using XPTable.Renderers;
using XPTable.Sorting;
using System.Runtime.Remoting;
using WebBrowerForm;
using System.Linq;
using MyDownloader.DownService;

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : UserControl, ISingleInstanceEnforcer
    {


        /// <summary>
        /// Converts one incoming file event into a SmartDownModel and merges it into
        /// BaiduSmartDownModelList, keyed by Course.Id. Any exception while building it is
        /// swallowed, and SetTableInterNet is still called. In that case the list passed on may be
        /// empty and isBeyoundsXinghao stays false.
        /// </summary>
        private void AddNetFileModelToTable(object sender, UrlEvent urlModels)
        {
            List<common.SmartDownModel> smartDownList = new List<common.SmartDownModel>();
            try
            {
                // Reset first, because SetTableInterNet and WriteToAccess read this shared flag
                // after this method and it must reflect only this event.
                isBeyoundsXinghao = false;
                common.SmartDownModel smartDown = new common.SmartDownModel();
                string xinghaoTmp = urlModels.FileModelEventArgs.MachineIds;
                // This test is case-sensitive, while the later check on the rebuilt MachineIds
                // ignores case. If nowXinghao is one of several ids, Node1 is set to it alone;
                // otherwise Node1 gets the whole id string.
                if (!xinghaoTmp.Equals("") && xinghaoTmp.Contains(nowXinghao))
                {
                    smartDown.Node1 = nowXinghao;
                }
                else
                {
                    smartDown.Node1 = xinghaoTmp;
                }
                if (urlModels.FileModelEventArgs.Node2.Equals(""))
                {
                    urlModels.FileModelEventArgs.Node2 = "其它";
                }
                // An empty MachineIds leaves Node1 empty at this point, so it falls back to
                // nowXinghao.
                if (smartDown.Node1.Equals(""))
                {
                    smartDown.Node1 = nowXinghao;
                }
                smartDown.Node2 = urlModels.FileModelEventArgs.Node2.Trim();
                smartDown.Node3 = urlModels.FileModelEventArgs.Node3.Trim();
                smartDown.Node4 = urlModels.FileModelEventArgs.Node4.Trim();
                smartDown.Node5 = urlModels.FileModelEventArgs.Node5.Trim();
                smartDown.Node6 = urlModels.FileModelEventArgs.Node6.Trim();
                smartDown.Course = new common.Course();
                smartDown.Course.MachineIds = urlModels.FileModelEventArgs.MachineIds.Trim();
                smartDown.Course.FileName = urlModels.FileModelEventArgs.FileName.Trim();
                smartDown.Course.DataAddTime = urlModels.FileModelEventArgs.FileUpdateTime.ToUniversalTime().ToString();
                smartDown.Course.DataAddTime = String.Format("{0:d}", urlModels.FileModelEventArgs.FileUpdateTime.ToUniversalTime());
                // The "X" prefix marks ids that come from this source. The same prefixed id is
                // written once for each model into SourceIds below.
                smartDown.Course.Id = "X" + urlModels.FileModelEventArgs.FileId.Trim();
                smartDown.Course.FileSize = urlModels.FileModelEventArgs.FileSize.Trim();
                smartDown.Course.PublishNo = urlModels.FileModelEventArgs.FilePublish.Trim();
                smartDown.Course.Edition.ContentText = urlModels.FileModelEventArgs.FileVersion.Trim();
                smartDown.Course.Content.ContentText = urlModels.FileModelEventArgs.FileContext.Trim();
                smartDown.Course.Grade = urlModels.FileModelEventArgs.FileGrade.Trim();
                smartDown.Course.Url = urlModels.FileModelEventArgs.FileUrl.Trim();
                smartDown.Course.ISBN = urlModels.FileModelEventArgs.ISBN.Trim();

                string xinghaoLog = "";
                string pathLog = "";
                string idLog = "";
                string NodeLog2 = smartDown.Node2;
                if (NodeLog2.Equals(""))
                {
                    NodeLog2 = "百度资料";
                }

                // Builds three parallel lists, one entry per model id, joined by the separator
                // from MachineIdsPathSourceIds(). For MachineIds "A,B", node N and id X7 with
                // separator S, the results are "A S B", "N S N" and "X7 S X7". Position i of each
                // list belongs together.
                string[] arrXinghao = smartDown.Course.MachineIds.Split(',');
                foreach (string info in arrXinghao)
                {
                    if (info.Equals(""))
                    {
                        // The loop stops at the first empty piece instead of skipping it, so
                        // "A,,B" yields only A.
                        break;
                    }
                    xinghaoLog = xinghaoLog + info.Trim() + common.Util.MachineIdsPathSourceIds();
                    pathLog = pathLog + NodeLog2.Trim() + common.Util.MachineIdsPathSourceIds();
                    idLog = idLog + smartDown.Course.Id.Trim() + common.Util.MachineIdsPathSourceIds();
                }
                // Each append leaves a trailing separator, and this cuts it off at its last
                // occurrence.
                if (xinghaoLog.EndsWith(common.Util.MachineIdsPathSourceIds()))
                {
                    xinghaoLog = xinghaoLog.Substring(0, xinghaoLog.LastIndexOf(common.Util.MachineIdsPathSourceIds()));
                }
                if (pathLog.EndsWith(common.Util.MachineIdsPathSourceIds()))
                {
                    pathLog = pathLog.Substring(0, pathLog.LastIndexOf(common.Util.MachineIdsPathSourceIds()));
                }
                if (idLog.EndsWith(common.Util.MachineIdsPathSourceIds()))
                {
                    idLog = idLog.Substring(0, idLog.LastIndexOf(common.Util.MachineIdsPathSourceIds()));
                }
                smartDown.Course.MachineIds = xinghaoLog;

                smartDown.MachinePath = pathLog;
                smartDown.Course.SourceIds = idLog;

                // Case-insensitive membership test. It decides whether the record is shown now and
                // whether the save triggers a tree reload.
                if (smartDown.Course.MachineIds.ToUpper().Contains(nowXinghao.ToUpper()))
                {
                    isBeyoundsXinghao = true;
                }

                // The dictionary is rebuilt from the leaves of baiduNode so that it mirrors the
                // current tree. Leaves sharing an id keep only the first one found.
                BaiduSmartDownModelList.Clear();
                if (baiduNode != null)
                {
                    List<common.SmartDownModel> LeafList = baiduNode.getLeafSmartDownList();
                    foreach (common.SmartDownModel tmpModel in LeafList)
                    {
                        if (!BaiduSmartDownModelList.ContainsKey(tmpModel.Course.Id))
                        {
                            BaiduSmartDownModelList.Add(tmpModel.Course.Id, tmpModel);
                        }
                    }
                }

                if (!BaiduSmartDownModelList.ContainsKey(smartDown.Course.Id))
                {
                    BaiduSmartDownModelList.Add(smartDown.Course.Id, smartDown);
                }
                else
                {
                    // An existing entry with the same id is replaced, so the newest event data
                    // wins over the tree copy.
                    BaiduSmartDownModelList.Remove(smartDown.Course.Id);
                    BaiduSmartDownModelList.Add(smartDown.Course.Id, smartDown);
                }
                smartDownList.Add(smartDown);
            }
            catch (Exception)
            {
            }
            SetTableInterNet(serch.inputText, smartDownList);
        }
        private delegate void SetTableInterNetDelegate(string inputText, List<common.SmartDownModel> smartDownList);
        /// <summary>
        /// Must run on the UI thread; when called from another thread it re-enters itself through
        /// Invoke with the same arguments. The table is only rebuilt when the record belongs to the
        /// current model, but the record is always handed to WriteToAccess.
        /// </summary>
        private void SetTableInterNet(string inputText, List<common.SmartDownModel> smartDownList)
        {
            if (!this.InvokeRequired)
            {
                if (isBeyoundsXinghao)
                {
                    try
                    {
                        if (serch != null)
                        {
                            serch.Visible = false;
                            table.Visible = true;
                        }

                        topCheckBox.Visible = true;
                        topCheckBox.Checked = false;

                        setTabView("资料库");
                        if (BaiduSmartDownModelList.Count == 0)
                        {
                            return;
                        }
                        if (treeViewDataList.Nodes.ContainsKey(baiduSearStr))
                        {
                            treeViewDataList.SelectedNode = treeViewDataList.Nodes[baiduSearStr];
                        }
                        // selectedSmartDownList is refilled in the same order as the table rows,
                        // so it stays aligned with what is shown.
                        commonDown.selectedSmartDownList.Clear();
                        table.TableModel.Rows.Clear();
                        setTableHeader();
                        table.TableShowType = TableShowType.百度资料;
                        foreach (string currentKey in BaiduSmartDownModelList.Keys)
                        {
                            common.SmartDownModel smartDown = BaiduSmartDownModelList[currentKey];
                            // AddXue999Row returns null for records it does not show. Those rows
                            // are skipped, but the model is still added to selectedSmartDownList.
                            Row addRow = AddXue999Row(smartDown, true, true, "");
                            if (addRow != null)
                            {
                                table.TableModel.Rows.Add(addRow);
                            }
                            commonDown.selectedSmartDownList.Add(smartDown);
                        }
                        table.baiduText = inputText.Trim();
                        table.searchBaiduContent = "当前情况下，文件总数为：" + BaiduSmartDownModelList.Count.ToString();
                        // EndUpdate is called here with no matching BeginUpdate in this method.
                        table.EndUpdate();
                        setTableAutoWidth();
                        table.Refresh();
                        UpdateList();
                        showDiskShow();
                    }
                    catch (Exception)
                    {
                    }
                }
                // Runs outside the try block, so the save is attempted even if redrawing the table
                // threw.
                WriteToAccess(smartDownList);
                if (table.upSelect)
                {
                    table_ButtonUpClick(null, null);
                }
                if (!isBeyoundsXinghao)
                {
                    MyMessageBox mmb = new MyMessageBox();
                    mmb.show("该资料不属于当前机型，已添加进数据库！", false, null);
                }
                // When the current selection is already inside the web branch, it is left alone so
                // the user stays where they were.
                if (treeViewDataList.Nodes.ContainsKey(baiduSearStr))
                {
                    // With no selection, or one outside the web node, the web node is selected.
                    // It keeps the selection under the web node.
                    if (treeViewDataList.SelectedNode == null || !treeViewDataList.SelectedNode.Name.StartsWith(baiduSearStr))
                    {
                        treeViewDataList.SelectedNode = treeViewDataList.Nodes[baiduSearStr];
                    }
                }
            }
            else
            {
                this.Invoke(new SetTableInterNetDelegate(SetTableInterNet), new object[] { inputText, smartDownList });
            }
        }

        private delegate void finishLoadedDelegate();
        /// <summary>
        /// Makes sure the database file exists under the environment directory, copying the shipped
        /// template from Config/EDBLKData if it is missing. Copy errors are ignored. It then saves
        /// the list through PersistedSaveData.
        /// </summary>
        private void WriteToAccess(List<common.SmartDownModel> smartDownList)
        {
            string strConn = common.EnvironmentDirectory.GetEnvironmentDirectory() + "xue999.EDBC";
            if (!File.Exists(strConn))
            {
                try
                {
                    File.Copy(System.Windows.Forms.Application.StartupPath + "/Config/EDBLKData/xue999.EDBC", strConn, true);
                }
                catch (Exception)
                {
                }
            }
            PersistedSaveData saveData = new PersistedSaveData();
            // LoadBaiduSearch runs when the save reports completion, but only for records of the
            // current model. Records for other models are stored without touching the tree.
            if (isBeyoundsXinghao)
            {
                saveData.writeOverEvent += new EventHandler(LoadBaiduSearch);
            }
            saveData.SaveDataThread(smartDownList);
        }

        /// <summary>
        /// Builds one table row of ten cells in a fixed order, and the TableColumName indices used
        /// elsewhere rely on that order. It returns null when SetXPTableStateImage reports that the
        /// record should not be shown, and callers must skip a null row.
        /// </summary>
        public XPTable.Models.Row AddXue999Row(common.SmartDownModel smartDown, bool compareflag, bool isShowProgress, string blankStr)
        {
            Cell stateCell = new Cell();
            Cell Compare = new Cell();
            Cell compareCell = new Cell();
            Row row = null;
            string fileName = smartDown.Course.FileName;
            // SetXPTableStateImage fills compareCell and stateCell through ref from the URL and
            // play flag. The cell named Compare stays empty.
            bool pageShowFlag = SetXPTableStateImage(isShowProgress, smartDown.Course.Url, ref compareCell, ref stateCell, smartDown.Course.Isplay);
            if (pageShowFlag)
            {
                Cell checkbox = new Cell("", false);
                // The model is kept on the checkbox cell, and getDownloadedIds later reads
                // Course.Url back from it. The row Tag holds only the id.
                checkbox.Tag = smartDown;
                Cell nameCell = new Cell();
                try
                {
                    // blankStr is prefixed to the name; AddXue999Row passes an empty string from
                    // this file.
                    nameCell.Text = blankStr + fileName;
                }
                catch (Exception)
                {
                }
                Cell rowSize = new Cell(smartDown.Course.FileSize);
                Cell Editiion = new Cell(smartDown.Course.Edition.ContentText);
                Cell ISBN = new Cell(smartDown.Course.ISBN);
                Cell TeacherName = new Cell(smartDown.Course.TeacherName);

                Cell DataAddTimeCell = new Cell(smartDown.Course.DataAddTime);
                row = new XPTable.Models.Row(new Cell[10] { checkbox, nameCell, rowSize, compareCell, stateCell, Compare, DataAddTimeCell, Editiion, ISBN, TeacherName });
                row.Tag = smartDown.Course.Id;
            }
            return row;
        }

        delegate void LoadBaiduSearchDelegate(object sender, EventArgs e);
        /// <summary>
        /// Rebuilds baiduNode for nowXinghao and merges it into the tree under the node named
        /// baiduSearStr. It goes through InvokeRequired/Invoke, so the save-completion event may
        /// raise it from any thread.
        /// </summary>
        private void LoadBaiduSearch(object sender, EventArgs e)
        {
            if (!this.InvokeRequired)
            {
                // Nothing is loaded while no model has been chosen.
                if (nowXinghao.StartsWith("请选择"))
                {
                    return;
                }
                // A fresh root is made and registered in xinghaoBaiduMyTreeNode, replacing any
                // stale entry under the same key.
                if (baiduNode == null)
                {
                    if (xinghaoBaiduMyTreeNode.ContainsKey(nowXinghao))
                    {
                        xinghaoBaiduMyTreeNode.Remove(nowXinghao);
                    }
                    common.MyTreeNode mytreeBaidu = new common.MyTreeNode();
                    mytreeBaidu.NodeName = baiduSearStr;
                    xinghaoBaiduMyTreeNode.Add(nowXinghao, mytreeBaidu);
                    baiduNode = xinghaoBaiduMyTreeNode[nowXinghao];
                }

                // The event is created before BaiduFilesAddToNode starts. This call then blocks
                // the UI thread until baiduLoadOver is set by code outside this file.
                commonDown.baiduLoadOver = new ManualResetEvent(false);
                new BaiduFilesAddToNode(this, nowXinghao);
                if (commonDown.baiduLoadOver != null)
                    commonDown.baiduLoadOver.WaitOne();

                int count = baiduNode.GetSmartDownCount();
                int count1 = table.RowCount;
                // The node is rebuilt in "error" mode in two cases: the load produced an empty
                // node, or it holds fewer records than the web table shows. For example, 3 records
                // in the node against 5 rows shown in the 百度资料 view triggers the rebuild.
                if ((baiduNode != null && baiduNode.SubNodeList.Count == 0 && baiduNode.SmartDownDic.Count == 0) ||
                    (count < count1 && table.TableShowType == TableShowType.百度资料))
                {
                    baiduNode = new common.MyTreeNode();
                    baiduNode.Name = baiduSearStr;
                    new BaiduFilesAddToNode(this, nowXinghao, "error");
                }
                // The tree is only touched when the node has sub-nodes. Both branches recurse
                // baiduNode into the tree node and recount it; the first one also creates the
                // top-level node with image index 11.
                if (baiduNode != null && baiduNode.SubNodeList.Count > 0)
                {
                    if (!treeViewDataList.Nodes.ContainsKey(baiduSearStr))
                    {
                        TreeNode treeParent = treeViewDataList.Nodes.Add(baiduSearStr);
                        treeParent.Name = baiduSearStr;
                        treeParent.ImageIndex = 11;
                        treeParent.SelectedImageIndex = 11;

                        diguiBaiduAddTreeNode(treeViewDataList.Nodes[baiduSearStr], baiduNode);
                        TreeNode treeParent1 = treeViewDataList.Nodes[baiduSearStr];

                        AculateTreeNodeCount(treeParent1, baiduNode);
                    }
                    else
                    {
                        diguiBaiduAddTreeNode(treeViewDataList.Nodes[baiduSearStr], baiduNode);
                        TreeNode treeParent1 = treeViewDataList.Nodes[baiduSearStr];
                        AculateTreeNodeCount(treeParent1, baiduNode);
                    }

                    // The branch is only expanded when the user already has it selected.
                    if(treeViewDataList.SelectedNode == treeViewDataList.Nodes[baiduSearStr])
                    {
                        treeViewDataList.Nodes[baiduSearStr].Expand();
                    }
                    // Registers the possibly rebuilt baiduNode for the model if no entry exists
                    // yet. An entry that is already there is not replaced.
                    if (!xinghaoBaiduMyTreeNode.ContainsKey(nowXinghao))
                    {
                        xinghaoBaiduMyTreeNode.Add(nowXinghao, baiduNode);
                    }
                }
            }
            else
            {
                this.Invoke(new LoadBaiduSearchDelegate(LoadBaiduSearch), new object[] { sender, e });
            }
        }

        /// <summary>
        /// Two steps run in sequence. First the leaf records of baiduNode are exported to a chosen
        /// .netdownlist file. Then the user always gets an open dialog, and the records imported
        /// from the chosen file are saved. All exceptions are swallowed.
        /// </summary>
        public void ExportBaiduFileList()
        {
            try
            {
                if (baiduNode != null)
                {
                    // With no leaves, a message box is shown and the import step is skipped as
                    // well.
                    List<common.SmartDownModel> smartDownList = baiduNode.getLeafSmartDownList();
                    if (smartDownList.Count <= 0)
                    {
                        MyMessageBox mmb = new MyMessageBox();
                        mmb.Show();
                        return;
                    }
                    SaveFileDialog saveFileDialock = new SaveFileDialog();
                    saveFileDialock.Filter = "txt files(*.netdownlist)|*.netdownlist|All files(*.*)|*.*";
                    saveFileDialock.RestoreDirectory = true;
                    string path = "";
                    if (saveFileDialock.ShowDialog() == DialogResult.OK)
                    {
                        path = saveFileDialock.FileName;
                        if (path == null || path.Equals(""))
                        {
                            return;
                        }
                    }
                    OperateXml op = new OperateXml(path);
                    op.ExportNetFile(smartDownList);
                }
                OpenFileDialog openFileDialock = new OpenFileDialog();
                openFileDialock.InitialDirectory = "c:\\";
                openFileDialock.Filter = "txt files(*.netdownlist)|*.netdownlist|All files(*.*)|*.*";
                openFileDialock.RestoreDirectory = true;
                openFileDialock.FilterIndex = 1;
                string path1 = "";
                if (openFileDialock.ShowDialog() == DialogResult.OK)
                {
                    path1 = openFileDialock.FileName;
                    if (path1 == null || path1.Equals(""))
                    {
                        return;
                    }
                }
                List<common.SmartDownModel> smartDownList1;
                OperateXml op1 = new OperateXml("");
                smartDownList1 = op1.ImportNetFile(path1);
                // Cleared before the save so that WriteToAccess does not subscribe
                // LoadBaiduSearch; imported records do not refresh the tree.
                isBeyoundsXinghao = false;
                WriteToAccess(smartDownList1);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Starts a search over the local and web course sets and hands the filtering to a
        /// ThreadAddXptable worker. It returns early when searchAble is false, when no model is
        /// chosen, or when the search text and all three filter labels are empty; in that last case
        /// noSelect is called.
        /// </summary>
        public void setTableModel()
        {
            if (!searchAble)
                return;
            string inputText = softMainForm.NowTextBox().Text.Trim();

            // Running workers are stopped first so that an earlier search cannot keep adding rows
            // to the table being reset here.
            if (!IsThreadsListEmpty)
            {
                StopThreadsList();
            }

            if(!getXinghao().Equals("请选择机型"))
            {
                if ((inputText != null && inputText.Trim().Equals("")) && softMainForm.labelGrade.Equals("") && softMainForm.labelSubject.Equals("") && softMainForm.labelPublisher.Equals(""))
                {
                    noSelect();
                    return;
                }
                if (imagePanel != null && imagePanel.Visible)
                {
                    imagePanel.Visible = false;
                }
                if (serch != null && serch.Visible)
                {
                    serch.Visible = false;
                    table.Visible = true;
                }

                setTabView("资料库");

                listName = searchList;
                disableBtn();
                topCheckBox.Checked = false;

                // Copies of the filter labels are kept for this search.
                labelGrade = softMainForm.labelGrade;
                labelSubject = softMainForm.labelSubject;
                labelPublisher = softMainForm.labelPublisher;

                clearTable();

                setTableHeader();

                table.SearchContent = "搜索正在进行中，请稍后...";
                inputText = inputText.Trim();

                commonDown.selectedSmartDownList.Clear();
                common.Util util = new common.Util();

                typeOfDown = OperatorCommand.初始化;

                bool hasDowned = false;
                // hasDowned is true when at least one URL is already recorded as downloaded.
                if (commonDown.hastTableHasDownLoadForUrl.Count > 0)
                {
                    hasDowned = true;
                }
                if (table.TableModel == null)
                {
                    table.TableModel = new TableModel();
                }
                bool isNewData = true;
                DateTime nowDateTime = DateTime.Now;
                DateTime maxUpdateTime = DateTime.Now;

                try
                {
                    // Both dates are taken from SheetNewLastUpdateTime only when the array exists
                    // and its first entry differs from longlongTime. Otherwise, or if reading it
                    // throws, isNewData is false and both dates keep DateTime.Now.
                    if (SheetNewLastUpdateTime != null && SheetNewLastUpdateTime[0] != longlongTime)
                    {
                        nowDateTime = SheetNewLastUpdateTime[0];
                        maxUpdateTime = SheetNewLastUpdateTime[1];
                    }
                    else
                    {
                        isNewData = false;
                    }
                }
                catch (Exception)
                {
                    isNewData = false;
                }
                RowArg recArgs = new RowArg(isNewData, hasDowned, maxUpdateTime, nowDateTime);
                char[] splitChar = { ';' };
                try
                {
                    // The model must appear between commas in recommandXinghaoStr, so the stored
                    // string needs commas on both sides of every entry. In that case the local
                    // leaves and the recommended courses are merged by URL, and the first record
                    // for a URL wins.
                    if (recommandXinghaoStr.ToUpper().Contains("," + nowXinghao.ToUpper() + ",") && recommandCourseHelp.MyRootTreeNode != null)
                    {
                        Dictionary<string, common.SmartDownModel> uri_smartDown_Dic = myRootTreeNode.getLeafUrlSmartDownDic();
                        List<common.SmartDownModel> courseNodeList = recommandCourseHelp.MyRootTreeNode.getLeafSmartDownList();
                        for (int index = (int)courseNodeList.Count, itemCount = 0; itemCount < index; itemCount++)
                        {
                            common.SmartDownModel model = courseNodeList[itemCount];
                            if (!uri_smartDown_Dic.ContainsKey(model.Course.Url))
                            {
                                uri_smartDown_Dic.Add(model.Course.Url, model);
                            }
                        }
                        commonDown.selectedSmartDownList.AddRange(uri_smartDown_Dic.Values);
                    }
                    else
                    {
                        // Otherwise the local tree is collected by addSmartDownDic, starting at
                        // part index 1 of its ';'-separated name.
                        string[] tempName = myRootTreeNode.Name.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
                        addSmartDownDic(myRootTreeNode, tempName, 1);
                    }
                    try
                    {
                        // The web node is added with the name parts of the local root. Any failure
                        // here, such as a null baiduNode, leaves the search on local records only.
                        string[] tempName = myRootTreeNode.Name.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
                        addSmartDownDic(baiduNode, tempName, 1);
                    }
                    catch (Exception)
                    {
                    }
                    string publishStr = "";
                    // The publisher list is chosen by nowJixing; machine types not listed here
                    // search with an empty publishStr.
                    if (nowJixing.Equals("点读机"))
                    {
                        publishStr = common.MachineTypeNode.LoadSavedList("dianduPublish").Trim();
                    }
                    else if (nowJixing.Equals("@ibox学习机") || nowJixing.Equals("视频学习机") || nowJixing.Equals("步步高学习机"))
                    {
                        publishStr = common.MachineTypeNode.LoadSavedList("xuexiPublish").Trim();
                    }
                    else if (nowJixing.Equals("学习电脑"))
                    {
                        publishStr = common.MachineTypeNode.LoadSavedList("xuesddPublish").Trim();
                    }
                    else if (nowJixing.Equals("视频外语通"))
                    {
                        publishStr = common.MachineTypeNode.LoadSavedList("shipinwaiyutong").Trim();
                    }

                    // The timestamp is stored in searchNowDate and also passed to the worker,
                    // which gets the candidate list from index 0 to its count.
                    searchNowDate = DateTime.Now.ToBinary();
                    ThreadAddXptable dgvCollectBgworker = new ThreadAddXptable(this, inputText, commonDown.selectedSmartDownList, 0,
                        commonDown.selectedSmartDownList.Count(), recArgs, publishStr,searchNowDate);
                    // Registering the worker lets a later StopThreadsList stop it.
                    xpThreadList.Add(dgvCollectBgworker);
                    dgvCollectBgworker.StartThread();
                }
                catch (Exception)
                {
                }
                UpdateList();
                showDiskShow();
            }
        }

        /// <summary>
        /// Fits the columns to the table width. In "list" mode the file name column gets whatever
        /// width the other visible columns leave; in any other mode all columns share the width
        /// equally.
        /// </summary>
        public void setTableAutoWidth()
        {
            /*
             * 总宽度-1
             * 左对齐的减去左列
             * 当前列表行数大于table显示的行数时 -19
             * 减去excel各列的列长
             * 剩余的宽度给文件名列
             */
            ColumnCollection columns = table.ColumnModel.Columns;
            if (ImageCellRenderer.StrShowType.Equals("list"))
            {
                // Example: width 801 gives 800; with other visible columns totalling 500 this
                // leaves 300, and 282 when a scrollbar is expected.
                int widthTmp = (table.Width - 1);
                for (int i = 0; i < columns.Count; i++)
                {
                    Column column = columns[i] as Column;
                    if (column.Visible && i != TableColumName.文件名称)
                    {
                        widthTmp = widthTmp - column.Width;
                    }
                }
                int countTmp = ((table.TableModel.Rows as RowCollection).Count);
                if ((table.TableShowType == TableShowType.智能下载 && table.recommmandShowFlag)
                            || (table.TableShowType == TableShowType.百度资料 && table.baiduShowFlag))
                {
                    // When a recommendation or web banner is shown, its pixel height is counted as
                    // rows of 25 pixels. For example, countRowHeight 50 adds 2 rows to the count.
                    countTmp = countTmp + table.countRowHeight / 25;
                }
                if (countTmp >= table.VisibleRowCount)
                {
                    widthTmp = widthTmp - 18;
                }
                // The stretch minimum is only lowered, never raised, so the name column can shrink
                // to the space that is left.
                if (columns[TableColumName.文件名称].StretchMininumWidth > widthTmp)
                {
                    columns[TableColumName.文件名称].StretchMininumWidth = widthTmp;
                }
                // setColumnWidth false stops after adjusting the minimum, leaving the current name
                // column width alone.
                if (!setColumnWidth)
                {
                    return;
                }
                columns[TableColumName.文件名称].Width = widthTmp;
                columns[TableColumName.文件名称].MyMinimumWidth = widthTmp;
            }
            else
            {
                int tableWidth = (table.Width);
                // Example: width 818 with rows filling the view leaves 800, so each column gets
                // 200 pixels as width, minimum and maximum.
                if (((table.TableModel.Rows as RowCollection).Count) >= table.VisibleRowCount)
                {
                    tableWidth = tableWidth - 18;
                }
                for (int i = 0; i < columns.Count; i++)
                {
                    columns[i].MyMaximumWidth = tableWidth / 4;
                    columns[i].MyMinimumWidth = tableWidth / 4;
                    columns[i].Width = tableWidth / 4;
                }
            }
        }

        /// <summary>
        /// Saves the current machine type and model as the last-used record. ShowType and
        /// MachineChipID are fixed strings and MachineDataCode is empty. Errors are swallowed.
        /// </summary>
        public void SaveUsedRecord()
        {
            try
            {
                common.LastUsedRecordOperator luro = new common.LastUsedRecordOperator();
                common.LastUsedRecord lur = new common.LastUsedRecord();
                lur.MachineType = getJixing();
                lur.MahcineName = getXinghao();
                lur.ShowType = "显示方式";
                lur.MachineChipID = "机器芯片ID";
                lur.MachineDataCode = "";

                luro.SaveLastUsedRecord(lur);
                luro = null;
                lur = null;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes the whole allSelfDefiRecordDic. treeViewDataList_DragDrop runs this on a new
        /// thread after every drop, so a save can overlap later edits to the dictionary.
        /// </summary>
        public void SaveSelfDefiRecord()
        {
            common.SelfDefiRecord selfDefiObject = new common.SelfDefiRecord();
            selfDefiObject.SaveSelfDefiRecord(allSelfDefiRecordDic);
            selfDefiObject = null;
        }

        /// <summary>
        /// Finds the last top-level node named selfSetStr, expands the child folder for the current
        /// model and collapses the others. If that child is missing, it is created through the
        /// matching context menu item.
        /// </summary>
        public void setRightSelfVisible()
        {
            string newMachine = getXinghao();
            TreeNode selfSetNode = null;
            for (int i = treeViewDataList.Nodes.Count - 1; i >= 0; i--)
            {
                if (treeViewDataList.Nodes[i].Name.Equals(selfSetStr))
                {
                    selfSetNode = treeViewDataList.Nodes[i];
                    break;
                }
            }
            if (selfSetNode != null)
            {
                // A self-defined node without a context menu is left as it is.
                if (selfSetNode.ContextMenu == null)
                {
                    return;
                }
                selfSetNode.Expand();
                bool isShow = false;
                foreach (TreeNode childNode in selfSetNode.Nodes)
                {
                    if (childNode.Name.Equals(selfSetStr + ";" + newMachine))
                    {
                        // An empty model folder gets one entry created through the first item of
                        // its context menu. Label editing is turned off afterwards so the new node
                        // is not left in edit mode.
                        if (childNode.Nodes.Count == 0)
                        {
                            MenuItem menu_add = childNode.ContextMenu.MenuItems[0];
                            mi_Click(menu_add, null);
                            treeViewDataList.LabelEdit = false;
                        }
                        childNode.Expand();
                        isShow = true;
                    }
                    else
                    {
                        childNode.Collapse();
                    }
                }
                if (!isShow)
                {
                    // Looks only at the sub-items of the first menu item and fires the one whose
                    // text equals the model name.
                    foreach (MenuItem childMenu in selfSetNode.ContextMenu.MenuItems[0].MenuItems)
                    {
                        if (childMenu.Text.Equals(newMachine))
                        {
                            menu_Click(childMenu, null);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drags can only start once the progress label reads "100%" and a model is chosen. The
        /// node must be under the current model, which also needs the first top-level node to have
        /// children, or under "最近更新".
        /// </summary>
        private void treeViewDataList_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (!getProgressLabel().Text.Equals("100%"))
            {
                return;
            }
            string xinghao = getXinghao();
            if (xinghao.Equals("请选择机型"))
            {
                return;
            }
            TreeNode theNode = (TreeNode)e.Item;
            string nodeName = theNode.Name;
            if ((nodeName.StartsWith(xinghao) && treeViewDataList.Nodes[0].Nodes.Count > 0) || nodeName.StartsWith("最近更新"))
            {
                // Before the drag, the model folder under the self-defined node is shown and
                // expanded so it can take the drop.
                setRightSelfVisible();
                DoDragDrop(theNode, DragDropEffects.Move);
            }
        }

        private void treeViewDataList_DragEnter(object sender, DragEventArgs e)
        {
            // Only tree nodes and lists of id strings are accepted; treeViewDataList_DragDrop
            // handles exactly these two kinds.
            if (e.Data.GetDataPresent(typeof(TreeNode)) || e.Data.GetDataPresent(typeof(List<string>)))
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Scrolls during a drag: the node after the one under the cursor is made visible (its
        /// first child when expanded, else its next sibling, else its parent's next sibling), so
        /// holding the cursor near the bottom keeps revealing nodes.
        /// </summary>
        private void treeViewDataList_DragOver(object sender, DragEventArgs e)
        {
            Point pt;
            pt = new Point();
            pt.X = e.X;
            pt.Y = e.Y;
            pt = treeViewDataList.PointToClient(pt);
            TreeNode overNode = treeViewDataList.GetNodeAt(pt);
            if (overNode == null)
            {
                return;
            }
            if (overNode.IsExpanded && overNode.Nodes.Count > 0)
            {
                overNode.Nodes[0].EnsureVisible();
            }
            else
            {
                if (overNode.NextNode != null)
                {
                    overNode.NextNode.EnsureVisible();
                }
                else
                {
                    if ((overNode.Parent != null) && (overNode.Parent.NextNode != null))
                        overNode.Parent.NextNode.EnsureVisible();
                }
            }
        }

        /// <summary>
        /// Adds course ids to a self-defined folder whose name has three ';'-separated parts:
        /// selfSetStr, model and folder key. Ids ending in ".0" and ids already present are
        /// skipped, and each id is stored as both key and value.
        /// </summary>
        private void treeViewDataList_DragDrop(object sender, DragEventArgs e)
        {
            Point pt = new Point(0, 0);
            TreeNode moveOneNode = null;
            pt.X = e.X;
            pt.Y = e.Y;
            pt = treeViewDataList.PointToClient(pt);
            TreeNode hitNode = treeViewDataList.GetNodeAt(pt);
            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                moveOneNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
                // A node cannot be dropped on itself or on one of its direct children.
                if (hitNode != null && hitNode.Parent != moveOneNode && hitNode != moveOneNode)
                {
                    if (hitNode.Name.StartsWith(selfSetStr + ";"))
                    {
                        char[] splitChar = { ';' };
                        string[] nameArray = hitNode.Name.Split(splitChar);
                        // Only folders of the current model take node drops. Both dictionary
                        // lookups need the model and folder entries to exist in
                        // allSelfDefiRecordDic.
                        if (nameArray.Length == 3 && nameArray[1].Equals(getXinghao()))
                        {
                            Dictionary<string, Dictionary<string, string>> machineDefDic = allSelfDefiRecordDic[nameArray[1]];
                            Dictionary<string, string> sourceDic = machineDefDic[nameArray[2]];
                            TreeNode orgNode = moveOneNode;
                            // getSmartDownList fills commonDown.selectedSmartDownList with the
                            // records under the dragged node, and the loop below reads that list.
                            getSmartDownList(orgNode, orgNode.Name);
                            foreach (common.SmartDownModel smartDown in commonDown.selectedSmartDownList)
                            {
                                if (!sourceDic.ContainsKey(smartDown.Course.Id) && !smartDown.Course.Id.EndsWith(".0"))
                                {
                                    sourceDic.Add(smartDown.Course.Id, smartDown.Course.Id);
                                }
                            }
                            // Selecting the folder shows its contents; when it is already
                            // selected, setSelfDefiDetail is called directly instead.
                            if (treeViewDataList.SelectedNode != hitNode)
                            {
                                treeViewDataList.SelectedNode = hitNode;
                            }
                            else
                            {
                                setSelfDefiDetail(hitNode);
                            }
                        }
                    }
                }
            }
            else if (e.Data.GetDataPresent(typeof(List<string>)))
            {
                List<string> dragUrlList = ((List<string>)e.Data.GetData(typeof(List<string>)));
                if (dragUrlList != null && dragUrlList.Count > 0 && hitNode != null)
                {
                    char[] splitChar = { ';' };
                    string[] nameArray1 = hitNode.Name.Split(splitChar);//如果再有其它项，此处需要修改 这里假定节点命名格式为 教育部机型;**;**

                    // The target is checked only by its part count here, not by the selfSetStr
                    // prefix.
                    if (nameArray1.Length == 3)
                    {
                        bool flag = false;
                        if (treeViewDataList.SelectedNode != null)
                        {
                            TreeNode selfNode = treeViewDataList.SelectedNode;
                            if (selfNode.Name.StartsWith(selfSetStr))
                            {
                                flag = nameArray1[1].Equals(getXinghao());
                            }
                        }
                        // URL drops go only to folders of the current model.
                        if (!flag && nameArray1[1].Equals(getXinghao()))
                        {
                            if (treeViewDataList.SelectedNode != null)
                            {
                                TreeNode selfNode = treeViewDataList.SelectedNode;
                                if (selfNode.Name.StartsWith(selfSetStr))
                                {
                                    return;
                                }
                            }
                            flag = true;
                        }
                        if (!flag)
                        {
                            return;
                        }
                        string machine = nameArray1[1];
                        Dictionary<string, Dictionary<string, string>> machineDefDic = allSelfDefiRecordDic[machine];
                        Dictionary<string, string> sourceDic = machineDefDic[nameArray1[2]];
                        // In the downloaded list, the dragged ids are replaced with ids taken from
                        // the download manager for the selected rows.
                        if (listName.Equals("下载DownLoad;已下载"))
                        {
                            dragUrlList = getDownloadedIds();
                        }
                        foreach (string item in dragUrlList)
                        {
                            if (!sourceDic.ContainsKey(item) && !item.EndsWith(".0"))
                            {
                                sourceDic.Add(item, item);
                            }
                        }
                        if (treeViewDataList.SelectedNode != hitNode)
                        {
                            treeViewDataList.SelectedNode = hitNode;
                        }
                        else {
                            setSelfDefiDetail(hitNode);
                        }
                    }
                }
            }
            //全选状态 转换
            for (int i = 0; i < table.TableModel.Rows.Count; i++)
            {
                Cell checkLight = table.TableModel.Rows[i].Cells[TableColumName.checkbox];
                if (checkLight.Checked || (!checkLight.Enabled))
                {
                    break;
                }
                topCheckBox.Checked = false;
            }
            // Saving runs on its own thread so the drop does not wait for the write.
            Thread saveSelfDefiRecordThread = new Thread(SaveSelfDefiRecord);
            saveSelfDefiRecordThread.Start();
        }

        /// <summary>
        /// For each selected row, finds the first downloader with the same URL and returns the
        /// source id that belongs to nowXinghao. A row counts as selected when its checkbox is
        /// checked, or when it has a tag and any selected cell. Rows with no matching downloader,
        /// or whose downloader lacks the model, add nothing.
        /// </summary>
        public List<string> getDownloadedIds()
        {
            List<string> moveIds = new List<string>();

            ReadOnlyCollection<Downloader> downloaders = DownloadManager.Instance.Downloads;

            foreach (Row row in table.TableModel.Rows)
            {
                if (row.Cells[TableColumName.checkbox].Checked)
                {
                    try
                    {
                        string resouceUrl = "";
                        if (row.Cells[TableColumName.checkbox].Tag != null)
                        {
                            // A checked row without a tag keeps an empty URL, so it matches only a
                            // downloader whose URL is also empty.
                            resouceUrl = ((common.SmartDownModel)(row.Cells[TableColumName.checkbox].Tag)).Course.Url;
                        }
                        foreach (Downloader downloader in downloaders)
                        {
                            if (resouceUrl.Equals(downloader.ResourceLocation.URL))
                            {
                                //检测在下载列表中的表达地是否是此机型
                                string machineIdTmp = downloader.MachineIds;
                                string[] machines = splitString(machineIdTmp);
                                // MachineIds and SourceIds are parallel lists, so the position of
                                // the model in one gives the id in the other. For example,
                                // "A@#@#B" with "X1@#@#X2" and model B gives index 1 and adds X2.
                                int tempIndex_no = -1;
                                for (int i = 0; i < machines.Length; i++)
                                {
                                    string tempMachine = machines[i].Trim();
                                    if (tempMachine.Equals(nowXinghao))
                                    {
                                        tempIndex_no = i;
                                        break;
                                    }
                                }
                                if (tempIndex_no == -1)
                                {
                                    break;
                                }

                                //检测id情况
                                string[] ids = splitString(downloader.SourceIds);
                                if (tempIndex_no < ids.Length)
                                {
                                    moveIds.Add(ids[tempIndex_no]);
                                }
                                // When SourceIds is shorter than the model index, the last id is
                                // used instead, unless SourceId is empty. With SourceIds "X1" and
                                // index 1, X1 is added.
                                if (tempIndex_no < ids.Length || (!downloader.SourceId.Contains("X") && downloader.SourceId.Equals("")))
                                {
                                    break;
                                }
                                moveIds.Add(ids[ids.Length - 1]);
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A failure on a checked row skips only that row.
                        continue;
                    }
                }
                else
                {
                    if (row.Cells[TableColumName.checkbox].Tag != null)
                    {
                        // Rows with no tag are ignored even when cells are selected.
                        bool cellSelected = false;
                        for (int cellIndex = 0; cellIndex < row.Cells.Count; cellIndex++)
                        {
                            if (row.IsCellSelected(cellIndex))
                            {
                                cellSelected = true;
                                break;
                            }
                        }
                        if (cellSelected)
                        {
                            try
                            {
                                string resouceUrl = "";
                                resouceUrl = ((common.SmartDownModel)(row.Cells[TableColumName.checkbox].Tag)).Course.Url;

                                foreach (Downloader downloader in downloaders)
                                {
                                    if (resouceUrl.Equals(downloader.ResourceLocation.URL))
                                    {
                                        //检测在下载列表中的表达地是否是此机型
                                        string machineIdTmp = downloader.MachineIds;
                                        string[] machines = splitString(machineIdTmp);
                                        int tempIndex_no = -1;
                                        for (int i = 0; i < machines.Length; i++)
                                        {
                                            string tempMachine = machines[i].Trim();
                                            if (tempMachine.Equals(nowXinghao))
                                            {
                                                tempIndex_no = i;
                                                break;
                                            }
                                        }
                                        if (tempIndex_no == -1)
                                        {
                                            break;
                                        }

                                        //检测id情况
                                        string[] ids = splitString(downloader.SourceIds);
                                        if (tempIndex_no < ids.Length)
                                        {
                                            moveIds.Add(ids[tempIndex_no]);
                                        }
                                        if (tempIndex_no < ids.Length || (!downloader.SourceId.Contains("X") && downloader.SourceId.Equals("")))
                                        {
                                            break;
                                        }
                                        moveIds.Add(ids[ids.Length - 1]);
                                        break;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            return moveIds;
        }

        /// <summary>
        /// Treats "@#@#" and "," both as separators and drops empty pieces, so "A@#@#B,,C" gives A,
        /// B and C.
        /// </summary>
        public string[] splitString(string text)
        {
            text = text.Replace("@#@#", ",");
            char[] splitChar = { ',' };
            return text.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
