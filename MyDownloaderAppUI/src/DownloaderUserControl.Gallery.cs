/*
 * Runs the model picture grid that sits over the file table, and fills the side tree with video,
 * software and custom-list nodes. A grid click goes to SigleMachine_Click, which either picks a
 * model, jumps to a child node of the current model's tree root, opens help or a target, or
 * returns to the file table. The video, software and custom-list loaders run on worker threads and
 * hand off through wait handles in a set order. LoadSoftXmlThread first waits on
 * SoftMainForm.eventAddSoftNode, then releases the video, custom-list and teacher waits. Tree
 * edits and menu building are moved onto the UI thread with Invoke or BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.Remoting.Messaging;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

using BBKEDUSoftApp;

using common;
using CommControl;
using GARSAVO.LM.Controls.CustomControls.JGridView;

using MyDownloader.App.SingleInstancing;
using MyDownloader.App.UI;
using MyDownloader.Core;

using XPTable.EventArgs;
using XPTable.Events;
using XPTable.Models;
using XPTable.Sorting;




namespace MyDownloader.App.UI
{
	public partial class DownloaderUserControl : UserControl, ISingleInstanceEnforcer
	{
        /// <summary>
        /// Click handler for the picture grid, and what it does depends on singleMachine at click
        /// time. "AllMachines" means the grid shows every model, so a click picks a model.
        /// Otherwise an item whose text differs from singleMachine is a shortcut, a help entry or a
        /// launch target. An item whose text equals singleMachine acts as "back" to the file table.
        /// </summary>
        private void SigleMachine_Click(object sender, ZGridViewItemEventArgs e)
        {
            try
            {
                if (singleMachine.Equals("AllMachines")) //全部机型图片
                {
                    // In the all-models grid the item text is passed straight to selectXinghao as
                    // the model.
                    selectXinghao(e.ZGridViewItem.Text);
                    return;
                }
                else if (!e.ZGridViewItem.Text.Equals(singleMachine))
                {
                    // Each shortcut block finds the tree root whose key is singleMachine and
                    // selects its child whose text starts with the given prefix. If several
                    // children match, the loop keeps going, so the last match stays selected. If
                    // no root has that key, the indexer gives null, the exception is caught and
                    // the click just returns.
                    if (e.ZGridViewItem.Text.Equals("E50tongbuyingyu"))
                    {
                        try
                        {
                            foreach (TreeNode node in treeViewDataList.Nodes[singleMachine].Nodes)
                            {
                                if (node.Text.StartsWith("同步英语"))
                                {
                                    treeViewDataList.SelectedNode = node;
                                }
                            }
                            // Runs the after-select logic directly, with null sender and args,
                            // once the matching node has been selected.
                            treeViewDataListAfterSelect(null, null);
                        }
                        catch (Exception ex)
                        {
                        }
                        return;
                    }
                    if (e.ZGridViewItem.Text.Equals("T800dianduziliao"))
                    {
                        try
                        {
                            foreach (TreeNode node in treeViewDataList.Nodes[singleMachine].Nodes)
                            {
                                if (node.Text.StartsWith("点读资料"))
                                {
                                    treeViewDataList.SelectedNode = node;
                                }
                            }
                            treeViewDataListAfterSelect(null, null);
                        }
                        catch (Exception ex)
                        {
                        }
                        return;
                    }
                    // This item searches for the same "同步英语" prefix as the "E50tongbuyingyu" item
                    // above.
                    if (e.ZGridViewItem.Text.Equals("H400tuijianneirong"))
                    {
                        try
                        {
                            foreach (TreeNode node in treeViewDataList.Nodes[singleMachine].Nodes)
                            {
                                if (node.Text.StartsWith("同步英语"))
                                {
                                    treeViewDataList.SelectedNode = node;
                                }
                            }
                            treeViewDataListAfterSelect(null, null);
                        }
                        catch (Exception ex)
                        {
                        }
                        return;
                    }
                    if (e.ZGridViewItem.Text.Equals("yingyudiandu"))
                    {
                        try
                        {
                            foreach (TreeNode node in treeViewDataList.Nodes[singleMachine].Nodes)
                            {
                                if (node.Text.StartsWith("英语点读"))
                                {
                                    treeViewDataList.SelectedNode = node;
                                }
                            }
                            treeViewDataListAfterSelect(null, null);
                        }
                        catch (Exception ex)
                        {
                        }
                        return;
                    }
                    if (e.ZGridViewItem.Text.Equals("yuwensuitangfudao"))
                    {
                        try
                        {
                            foreach (TreeNode node in treeViewDataList.Nodes[singleMachine].Nodes)
                            {
                                if (node.Text.StartsWith("语文随堂辅导"))
                                {
                                    treeViewDataList.SelectedNode = node;
                                }
                            }
                            treeViewDataListAfterSelect(null, null);
                        }
                        catch (Exception ex)
                        {
                        }
                        return;
                    }
                    if (e.ZGridViewItem.Text.Equals("shuxuesuitangfudao"))
                    {
                        try
                        {
                            foreach (TreeNode node in treeViewDataList.Nodes[singleMachine].Nodes)
                            {
                                if (node.Text.StartsWith("数学随堂辅导"))
                                {
                                    treeViewDataList.SelectedNode = node;
                                }
                            }
                            treeViewDataListAfterSelect(null, null);
                        }
                        catch (Exception ex)
                        {
                        }
                        return;
                    }
                    if (e.ZGridViewItem.Text.Equals("xindongfangketang"))
                    {
                        try
                        {
                            foreach (TreeNode node in treeViewDataList.Nodes[singleMachine].Nodes)
                            {
                                if (node.Text.StartsWith("新东方课堂"))
                                {
                                    treeViewDataList.SelectedNode = node;
                                }
                            }
                            treeViewDataListAfterSelect(null, null);
                        }
                        catch (Exception ex)
                        {
                        }
                        return;
                    }

                    // Items that fall through all the shortcuts are sorted by their group's
                    // header. Items in the "帮助" group open the help form with the item text as the
                    // topic.
                    if ((e.ZGridViewItem.Group.Header.Text).Equals("帮助"))
                    {
                        ShowHelpForm(e.ZGridViewItem.Text);
                    }
                    else
                    {
                        try
                        {
                            // Any other item text is passed to the shell as a file, link or
                            // command to open. A failure to start it is caught and ignored.
                            Process.Start(e.ZGridViewItem.Text);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                else//如果是返回
                {
                    // Back branch: hide the grid, show the file table again and close any open
                    // disk pop-ups through their own mouse-leave handlers.
                    allPic.Visible = false;
                    if (table != null)
                    {
                        table.Visible = true;
                    }
                    if (diskForShow != null && diskForShow.Visible)
                    {
                        diskForShow_MouseLeave(null, null);
                    }
                    if (zCMDisk != null && zCMDisk.Visible)
                    {
                        zCMDisk_MouseLeave(null, null);
                    }

                    // Filter state is reset and running worker threads are stopped before the
                    // model's tree is shown again.
                    SetFilterDicAdd();
                    if (!IsThreadsListEmpty)
                    {
                        StopThreadsList();
                    }

					// Throws if singleMachine has no entry in xinghaoJixingDic. The outer catch
					// then ends the click, but the grid has already been hidden above.
					nowJixing = this.xinghaoJixingDic[singleMachine];
					nowXinghao = singleMachine;

					treeViewDataList.SelectedNode = this.treeViewDataList.Nodes[singleMachine];
                    // With no cached MyTreeNode tree for this model, the tree list is reset and
                    // the rest of the back handling is skipped.
                    if (xinghaoMyTreeNode.ContainsKey(singleMachine))
                    {
                        myRootTreeNode = xinghaoMyTreeNode[singleMachine];
                    }
                    else
                    {
                        resetTreeNodeList();
                        return;
                    }
                    TreeNode myNode = treeViewDataList.SelectedNode;
                    
                    // The selected root's Name is stored both as the selected-node name and as
                    // listName, which the table code later reads.
                    this.treeViewDataListSelectedNodeName = myNode.Name;
					listName = myNode.Name;

                    string nowJiXing = getJixing();

                    // If nothing was selected before and getJixing still returns the "请选择机型"
                    // prompt text, no model is chosen, so the table is left alone.
                    if (beforeSelectedNode == null)
                    {
                        if (nowJiXing.Equals("请选择机型"))
                        {
                            return;
                        }
                    }

                    //禁掉刷新，上一页，安装三个。(文件列表)
                    disableBtn();

                    // Switches to the "资料库" tab before clearing and refilling the table.
                    setTabView("资料库");

                    //清除资料表中的内容，用于不同型号直接点击
                    clearTable();

                    // Clears any leftover search text so the reloaded list is not filtered.
                    table.SearchContent = "";

                    // A custom-list node (the root text itself, or a level-1 node whose Name
                    // contains selfSetStr) gets the hint header. Otherwise a visible image panel
                    // is hidden so it does not cover the table.
                    if ((myNode.Text).Equals((selfSetStr))
                        || ((myNode.Level == 1) && (myNode.Name).Contains((selfSetStr))))
                    {
                        setHintHeader();
                    }
                    else if (imagePanel != null && imagePanel.Visible)
                    {
                        imagePanel.Visible = false;
                    }

                    //替换名字头
                    this.setTableHeader();

                    // Rebuilds the tree view for the model that was just restored.
                    xinghaoTreeView();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 外网图片展示
        /// </summary>
        public void showAllXinghaoPic()
        {
            // Shows the picture grid in place of the file table. It sets the tab, the network
            // table header and listName "wangge", then clears the table rows.
            setTabView("资料库");

            setNetTableHead();

            listName = "wangge";
            //禁掉刷新，上一页，安装三个。(文件列表)
            disableBtn();

            this.table.TableModel.Rows.Clear();
            // On the first call any existing grid is removed from the panel and dropped, so it
            // gets rebuilt from XML below.
            if (isFirstShow)
            {
                if (this.centerSplitContainer.Panel1.Controls.Contains(allPic))
                {
                    this.centerSplitContainer.Panel1.Controls.Remove(allPic);
                }
                allPic = null;
                isFirstShow = false;
            }

            // A specific model loads the grid layout keyed by that model name. An empty or
            // "AllMachines" value goes to the else branch.
            if (!singleMachine.Equals("AllMachines") && !singleMachine.Equals(""))
            {
                table.Visible = false;
                // The grid is built only when allPic is null. Otherwise the existing grid, with
                // whatever XML it was loaded from, is just brought to the front.
                if (allPic == null)
                {
                    allPic = new ZGridView();
                    allPic.BackColor = Color.White;
                    // The layout is read from XML under the application start-up folder, keyed by
                    // singleMachine.
                    allPic.ZGridViewPanel.FromXML(Application.StartupPath, singleMachine);

                    allPic.Name = "allPicStyle";

                    allPic.BorderStyle = BorderStyle.None;

                    // Placed at the table's position and size so it covers the table exactly.
                    allPic.Location = new Point(table.Location.X, table.Location.Y);
                    allPic.Size = new System.Drawing.Size(table.Width, table.Height);

                    allPic.Cursor = System.Windows.Forms.Cursors.Default;
                    allPic.Visible = true;
                    allPic.BringToFront();

                    centerSplitContainer.Panel1.Controls.Add(allPic);

                    //使控件随Panel1变化而变化
                    allPic.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

                    //加载具体项页面
                    allPic.ZGridViewPanel.ZGridViewItemClick += SigleMachine_Click;
                    allPic.ZGridViewPanel.MouseEnter += new EventHandler(ZGridViewPanel_MouseEnter);
                }
                allPic.BringToFront();
                allPic.Visible = true;
            }
            else
            {
                table.Visible = false;
                // An empty singleMachine is turned into "AllMachines" before the XML is loaded.
                // SigleMachine_Click then treats clicks as model selection.
                singleMachine = "AllMachines";
                if (allPic == null)
                {
                    allPic = new ZGridView();
                    allPic.BackColor = Color.White;
                    allPic.ZGridViewPanel.FromXML(Application.StartupPath, singleMachine);

                    allPic.Name = "allPicStyle";

                    allPic.BorderStyle = BorderStyle.None;

                    allPic.Location = new Point(table.Location.X, table.Location.Y);
                    allPic.Size = new System.Drawing.Size(table.Width, table.Height);

                    allPic.Cursor = System.Windows.Forms.Cursors.Default;
                    allPic.Visible = true;
                    allPic.BringToFront();

                    centerSplitContainer.Panel1.Controls.Add(allPic);

                    //使控件随Panel1变化而变化
                    allPic.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

                    //加载具体项页面
                    allPic.ZGridViewPanel.ZGridViewItemClick += SigleMachine_Click;
                    allPic.ZGridViewPanel.MouseEnter += new EventHandler(ZGridViewPanel_MouseEnter);
                }
                allPic.BringToFront();
                allPic.Visible = true;
            }
        }

        /// <summary>
        /// Model images keyed by model name, loaded on first access while the dictionary is empty.
        /// Each file under Skins\default\Models is added only if it exists. H1, H2 and H3 are
        /// stored under "视频学习机"-prefixed keys and S1 under "时尚版S1"; the other keys match their file
        /// names.
        /// </summary>
        public Dictionary<string, Image> ImageJixingDictionary
        {
            get
            {
                // If a load throws, the remaining files are skipped and the images already added
                // stay. Since the count is then above zero, later calls do not retry. If nothing
                // was added, the next access tries again.
                if (imageJixingDictionary.Count == 0)
                {
                    try
                    {
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\BOOK3.png"))
                        {
                            imageJixingDictionary.Add("BOOK3", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\BOOK3.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\BOOK2.png"))
                        {
                            imageJixingDictionary.Add("BOOK2", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\BOOK2.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\H2.png"))
                        {
                            imageJixingDictionary.Add("视频学习机H2", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\H2.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\H1.png"))
                        {
                            imageJixingDictionary.Add("视频学习机H1", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\H1.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\S1.png"))
                        {
                            imageJixingDictionary.Add("时尚版S1", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\S1.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\9688.png"))
                        {
                            imageJixingDictionary.Add("9688", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\9688.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\9588.png"))
                        {
                            imageJixingDictionary.Add("9588", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\9588.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\9388.png"))
                        {
                            imageJixingDictionary.Add("9388", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\9388.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\T900.png"))
                        {
                            imageJixingDictionary.Add("T900", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\T900.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\T800.png"))
                        {
                            imageJixingDictionary.Add("T800", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\T800.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\T600.png"))
                        {
                            imageJixingDictionary.Add("T600", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\T600.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\T500A.png"))
                        {
                            imageJixingDictionary.Add("T500A", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\T500A.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\T500+.png"))
                        {
                            imageJixingDictionary.Add("T500+", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\T500+.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\T500.png"))
                        {
                            imageJixingDictionary.Add("T500", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\T500.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\T400.png"))
                        {
                            imageJixingDictionary.Add("T400", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\T400.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\T300.png"))
                        {
                            imageJixingDictionary.Add("T300", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\T300.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\T200.png"))
                        {
                            imageJixingDictionary.Add("T200", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\T200.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\H3.png"))
                        {
                            imageJixingDictionary.Add("视频学习机H3", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\H3.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\E9000.png"))
                        {
                            imageJixingDictionary.Add("E9000", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\E9000.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\E50.png"))
                        {
                            imageJixingDictionary.Add("E50", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\E50.png"));
                        }
                        if (System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Models\\T2000.png"))
                        {
                            imageJixingDictionary.Add("T2000", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Models\\T2000.png"));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                return imageJixingDictionary;
            }
        }
        /// <summary>
        /// Gives the grid focus as soon as the mouse enters it, so it gets keyboard and mouse-wheel
        /// input without a click first.
        /// </summary>
        private void ZGridViewPanel_MouseEnter(object sender, EventArgs e)
        {
            allPic.Focus();
        }

        /// <summary>
        /// Adds the "视频播放" root node to the tree. Node Names are ";"-joined paths, for example
        /// "视频播放;免费视频电脑播放".
        /// </summary>
        public void loadVideoNode()
        {
            TreeNode videoNodeTemp = treeViewDataList.Nodes.Add("视频播放");
            videoNodeTemp.Name = "视频播放";
            videoNodeTemp.ImageIndex = 1;
            videoNodeTemp.SelectedImageIndex = 1;
            TreeNode videoNode = videoNodeTemp.Nodes.Add("免费视频电脑播放");
            videoNode.Name = "视频播放;免费视频电脑播放";
            videoNode.ImageIndex = 9;
            videoNode.SelectedImageIndex = 9;
            // The second, machine-play child is added only when nowXinghao contains "视频学习机".
            if (nowXinghao != null && nowXinghao.Contains("视频学习机"))
            {
                TreeNode videoNode2 = videoNodeTemp.Nodes.Add("免费视频机器播放");
                videoNode2.Name = "视频播放;免费视频机器播放";
                videoNode2.ImageIndex = 9;
                videoNode2.SelectedImageIndex = 9;
            }

            // The first call starts a low-priority background loader and leaves the node text
            // alone. loadVidelList sets videoList to an empty list at once, so calls made during
            // loading neither start a second thread nor show a count.
            if (videoList == null)
            {
                Thread thread = new Thread(loadVidelList);
                thread.IsBackground = true;

                //是线程的调度级别
                thread.Priority = ThreadPriority.BelowNormal;
                thread.Start();
            }
            else if (videoList.Count > 0)
            {
                // Adds the item count in full-width brackets to the root text. For example, 12
                // videos give "（12）". For a "视频学习机" model with 5 machine videos, the count becomes
                // 5 + 12 = "（17）".
                string rootTitle = getNodeTextByNodeText(videoNodeTemp.Text);
                string rootTitle1 = rootTitle + "（" + videoList.Count + "）";
                if (getXinghao().StartsWith("视频学习机")
                    && machineVideoDic != null && machineVideoDic.Count > 0)
                {
                    rootTitle1 = rootTitle + "（" + (machineVideoDic.Count + videoList.Count) + "）";
                }
                videoNodeTemp.Text = rootTitle1;
            }

        }
        //视频播放
        public void loadVidelList()
        {
            // Blocks until LoadSoftXmlThread sets eventVideoInfo. The field is then nulled, so
            // later runs do not wait.
            if (eventVideoInfo != null)
            {
                eventVideoInfo.WaitOne();
                eventVideoInfo = null;
            }

            // Set to an empty list before loading, so loadVideoNode sees a non-null list and does
            // not start another loader.
            videoList = new List<SmartDownModel>();
            string ExcelName = "视频播放";
            string videopath = this.commonDown.excelDirectory + ExcelName + ".EDBC";
            this.commonDown.DownLoadDataFile(videopath);
            ExcelOper eo = new ExcelOper();
            // Marks the "视频播放" data as readable in the shared dictionary, adding the key only
            // once.
            if (!commonDown.readAccessOKDic.ContainsKey("视频播放"))
            {
                commonDown.readAccessOKDic.Add("视频播放", true);
            }

            // Each data path is registered with its first-seen time, and UpdateExcelFile runs only
            // on that first registration.
            if (!machineExcelPath.ContainsKey(videopath))
            {
                machineExcelPath.Add(videopath, DateTime.Now);
                UpdateExcelFile(videopath);
            }

            if (!excelpathToXinghaoDic.ContainsKey(videopath))
            {
                excelpathToXinghaoDic.Add(videopath, ExcelName);
            }
            // Keeps the directory of the downloaded path and appends "/视频播放.EDBC". For example
            // "D:\data\视频播放.EDBC" becomes "D:\data/视频播放.EDBC". The XML reader then parses the
            // video list from that file.
            videopath = videopath.Substring(0, videopath.LastIndexOf(System.IO.Path.DirectorySeparatorChar)) + "/视频播放.EDBC";
            ReadXMLClass xr = new ReadXMLClass();
            videoList = xr.LoadVideoMachineDatasList(videopath);
        }

        //加载机器软件下的文件
        public void LoadSoftExcel()
        {
            // Any existing "机器系统或软件" root is removed and added again, so the software tree is
            // rebuilt from scratch.
            string softRootPath = "机器系统或软件";
            if (treeViewDataList.Nodes.ContainsKey(softRootPath))
            {
                this.treeViewDataList.Nodes.RemoveByKey(softRootPath);
            }
            TreeNode n = this.treeViewDataList.Nodes.Add(softRootPath);
            n.Name = softRootPath;
            n.ImageIndex = 2;
            n.SelectedImageIndex = 2;
            // The new root node is passed as the thread argument. This thread is not marked as a
            // background thread, unlike the video loader.
            Thread loadSOftXmlThread = new Thread(LoadSoftXmlThread);
            loadSOftXmlThread.Start(n);
        }

        /// <summary>
        /// 线程重新加载软件
        /// </summary>
        /// <param name="softNode">软件工具根节点</param>
        public void LoadSoftXmlThread(object softNode)
        {
            // SOFTTOOLS.EDBC, from the same directory as commonDown.excelPath, is parsed only
            // once, and the result is cached in mySoftToolsTreeNode.
            if (mySoftToolsTreeNode == null)
            {
                string nodeName = commonDown.excelPath.Substring(0,
                    commonDown.excelPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar)) + "/SOFTTOOLS.EDBC";
                ReadXMLClass xr = new ReadXMLClass();
                this.mySoftToolsTreeNode = xr.LoadSoftToolsList(nodeName);
            }
            // With no model chosen (empty singleMachine), the software-tools tree becomes the
            // active root tree.
            if (singleMachine.Equals("")) //显示机器软件或者工具
            {
                this.myRootTreeNode = this.mySoftToolsTreeNode;
            }
            // Waits for the main form's signal, then resets it so the next reload waits for a
            // fresh signal.
            SoftMainForm.eventAddSoftNode.WaitOne();
            SoftMainForm.eventAddSoftNode.Reset();
            // Releases the video loader, the custom-list loader and the teacher loader, in that
            // order. eventSelfDefiInfo has no null check, so it must exist by this point.
            if (eventVideoInfo != null)
            {
                eventVideoInfo.Set();
            }
            eventSelfDefiInfo.Set();
            if (eventTeacherInfo != null)
            {
                eventTeacherInfo.Set();
            }
            LoadSoftXml((TreeNode)softNode);
            // After the software tree is loaded, a full collection runs and the process working
            // set is trimmed to cut memory use.
            GC.Collect();
            common.Util.setProcessWorkingSet();
        }

        /// <summary>
        /// 下载xml数据并且加载树（老数据无需理会）
        /// </summary>
        /// <param name="rootNode">根节点</param>
        /// <param name="fromNode">解析的MyTreeNode</param>
        public delegate void diguiAddTreeNodeDelegate(TreeNode rootNode, MyTreeNode fromNode);
        /// <summary>
        /// Merges a parsed MyTreeNode tree into a TreeView node, matching children by Name. A child
        /// that already exists is reused and only missing children are added, with image index 2,
        /// so merging the same data twice adds nothing new.
        /// </summary>
        public void diguiAddTreeNode(TreeNode rootNode, MyTreeNode fromNode)
        {
	        //如果不需要线程
            if (!InvokeRequired)
            {
                try
                {
                    // If an exception occurs, the merge stops partway and the nodes added so far
                    // stay in the tree.
                    for (int j = 0, count = fromNode.SubNodeList.Count; j < count; j++)
                    {
                        MyTreeNode myTreeNode = fromNode.SubNodeList[j];
                        TreeNode childTreeNode = null;

                        TreeNodeCollection tnc = rootNode.Nodes;
                        //判断树中是否已经有节点
                        for (int i = 0, tncCnt = tnc.Count; i < tncCnt; i++)
                        {
                            TreeNode tnt = tnc[i];
                            if (tnt.Name.Equals(myTreeNode.Name))
                            {
                                childTreeNode = tnt;
                                break;
                            }
                        }
                        //如果没有已经添加过的节点，则进行添加
                        if (childTreeNode == null)
                        {
                            TreeNode tn = tnc.Add(myTreeNode.NodeName);
                            tn.Name = myTreeNode.Name;
                            tn.Tag = myTreeNode.Tag;
                            tn.ImageIndex = 2;
                            tn.SelectedImageIndex = 2;
                            childTreeNode = tn;
                        }
                        diguiAddTreeNode(childTreeNode, myTreeNode);
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // From a worker thread the call is sent synchronously to the UI thread. The
                // recursion then stays on the UI thread, so only the top call crosses threads.
                this.Invoke(new diguiAddTreeNodeDelegate(diguiAddTreeNode), new object[] { rootNode, fromNode });
            }
        }

        public delegate void diguiBaiduAddTreeNodeDelegate(TreeNode rootNode, MyTreeNode fromNode);
        /// <summary>
        /// Same name-matched merge as diguiAddTreeNode, except that new nodes get image index 0.
        /// </summary>
        public void diguiBaiduAddTreeNode(TreeNode rootNode, MyTreeNode fromNode)
        {
            //如果不需要线程
            if (!InvokeRequired)
            {
                try
                {
                    for (int j = 0, count = fromNode.SubNodeList.Count; j < count; j++)
                    {
                        MyTreeNode myTreeNode = fromNode.SubNodeList[j];
                        TreeNode childTreeNode = null;

                        TreeNodeCollection tnc = rootNode.Nodes;
                        //判断树中是否已经有节点
                        for (int i = 0, tncCnt = tnc.Count; i < tncCnt; i++)
                        {
                            TreeNode tnt = tnc[i];
                            if (tnt.Name.Equals(myTreeNode.Name))
                            {
                                childTreeNode = tnt;
                                break;
                            }
                        }
                        //如果没有已经添加过的节点，则进行添加
                        if (childTreeNode == null)
                        {
                            TreeNode tn = tnc.Add(myTreeNode.NodeName);
                            tn.Name = myTreeNode.Name;
                            tn.Tag = myTreeNode.Tag;
                            tn.ImageIndex = 0;
                            tn.SelectedImageIndex = 0;
                            childTreeNode = tn;
                        }
                        diguiBaiduAddTreeNode(childTreeNode, myTreeNode);
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                this.Invoke(new diguiBaiduAddTreeNodeDelegate(diguiBaiduAddTreeNode), new object[] { rootNode, fromNode });
            }
        }

        /// <summary>
        /// 加载自定义设置并且显示自定义设置菜单
        /// </summary>
        public void setSelfDefiRecord()
        {
            // Adds the custom-list root to the tree at once, then loads its records on a worker
            // thread.
            DateTime nowTime = DateTime.Now;
            TreeNode selfSet = new TreeNode();
            selfSet.Name = selfSetStr;
            selfSet.Text = selfSetStr;
            selfSet.ImageIndex = 3;
            selfSet.SelectedImageIndex = 3;

            this.treeViewDataList.Nodes.Add(selfSet);

            // Reset happens before the thread starts. If LoadSoftXmlThread set this handle
            // earlier, the reset clears that signal and the thread waits for the next Set.
            eventSelfDefiInfo.Reset();
            Thread th = new Thread(setSelfDefiRecordThread);
            th.Start();
        }

        /// <summary>
        /// 加载自定义设置Thread
        /// </summary>
        public void setSelfDefiRecordThread()
        {
            // Waits until LoadSoftXmlThread releases eventSelfDefiInfo.
            eventSelfDefiInfo.WaitOne();
            DateTime nowTime = DateTime.Now;

            // Records are read from storage only while the dictionary is empty.
            if (allSelfDefiRecordDic.Count == 0)
            {
                SelfDefiRecord self = new SelfDefiRecord();
                allSelfDefiRecordDic = self.GetSelfDefiRecordDic();
                // If storage has no records, a single entry with one empty "默认列表" list is created.
                // It goes under singleMachine, or under "视频学习机H2" when singleMachine is empty or
                // "AllMachines".
                if (allSelfDefiRecordDic.Count == 0)
                {
                    Dictionary<string, Dictionary<string, string>> melfDefiRecordDic = new Dictionary<string, Dictionary<string, string>>();

                    melfDefiRecordDic.Add("默认列表", new Dictionary<string, string>());
                    if (singleMachine.Equals("") || singleMachine.Equals("AllMachines"))
                    {
                        allSelfDefiRecordDic.Add("视频学习机H2", melfDefiRecordDic);
                    }
                    else
                    {
                        allSelfDefiRecordDic.Add(singleMachine, melfDefiRecordDic);
                    }
                }
            }
            setSelfDefiRecordView();
        }

        public delegate void SetSelfDefiRecordViewDelegate();
        /// <summary>
        /// Builds the custom-list subtree, its context menu and the SelfToolStripMenuItem drop-down
        /// from allSelfDefiRecordDic.
        /// </summary>
        public void setSelfDefiRecordView()
        {
            if (InvokeRequired)
            {
                SetSelfDefiRecordViewDelegate d = setSelfDefiRecordView;

                // Polls every 50 ms until the control has a window handle, because BeginInvoke
                // needs one. It then queues the rebuild on the UI thread without waiting.
                while (!IsHandleCreated)
                {
                    System.Threading.Thread.Sleep(50);
                }

                BeginInvoke(d);
            }
            else
            {
                TreeNode st = null;
                try
                {
                    // The root is found by its Text equal to selfSetStr, and created here if
                    // setSelfDefiRecord did not add it.
                    foreach (TreeNode tn in this.treeViewDataList.Nodes)
                    {
                        if (tn.Text.Equals(selfSetStr))
                        {
                            st = tn;
                            break;
                        }
                    }
                    if (st == null)
                    {
                        st = new TreeNode();
                        st.Name = selfSetStr;
                        st.Text = selfSetStr;
                        st.ImageIndex = 3;
                        st.SelectedImageIndex = 3;

                        this.treeViewDataList.Nodes.Add(st);
                    }
                    // A root that already has one child per model record is taken as built, and
                    // nothing is rebuilt.
                    if (st.Nodes.Count == allSelfDefiRecordDic.Count)
                    {
                        return;
                    }

                    ContextMenu cmStSet = new ContextMenu();
                    MenuItem myMI = new MenuItem();
                    myMI.Text = "添加新型号";
                    cmStSet.MenuItems.Add(myMI);
                    st.ContextMenu = cmStSet;
                    cmStSet.Tag = st;
                    // addOrRemoveMenuItem is called with true for every model in xinghaoJixingDic.
                    // Below, it is called with false for each model that has a record.
                    foreach (string xinghao in xinghaoJixingDic.Keys)
                    {
                        addOrRemoveMenuItem(xinghao, true);
                    }

                    SelfToolStripMenuItem.DropDownItems.Clear();
                    //新添加型号添加到页面
                    foreach (KeyValuePair<string, Dictionary<string, Dictionary<string, string>>> kp in allSelfDefiRecordDic)
                    {
                        TreeNode mytn = new TreeNode();
                        mytn.Name = selfSetStr + ";" + kp.Key;
                        mytn.Text = kp.Key;
                        mytn.ImageIndex = 3;
                        mytn.SelectedImageIndex = 3;
                        addSelfXinghaoMenu(mytn);
                        st.Nodes.Add(mytn);

                        addOrRemoveMenuItem(mytn.Text, false);

                        ToolStripMenuItem kids = addXinghaoStripMenuItem(mytn.Text);
                        foreach (string listName in kp.Value.Keys)
                        {
                            TreeNode tn = new TreeNode();
                            tn.Name = mytn.Name + ";" + listName;
                            tn.Text = listName;
                            tn.ImageIndex = 3;
                            tn.SelectedImageIndex = 3;
                            addMenuToTreeNode(tn);
                            mytn.Nodes.Add(tn);
                            addSelfToolStripMenuItem(kids, listName);
                        }
                    }
                }
                catch (Exception ex)
                {                   
                }
                st = null;

            }
        }

        /// <summary>
        /// 判断type的整个列表
        /// </summary>
        /// <param name="otherMachineDictionary"></param>
        /// <returns></returns>
        bool IsAllTableExist(Dictionary<string, string> otherMachineDictionary)
        {
            // Returns false for a null or empty dictionary. Otherwise each key is mapped through
            // getSheetByName to Config/EDBLKData/<sheet>.EDBC under the start-up path. The result
            // is true only if every such file exists, and the check stops at the first missing
            // one.
            if (otherMachineDictionary == null || otherMachineDictionary.Count == 0)
            {
                return false;
            }
            bool isAllExist = true;
            foreach (string otherName in otherMachineDictionary.Keys)
            {
                //判断整个列表是否存在，存在显示，不存在则不显示
                string otherNameSheet = getSheetByName(otherName);

                string othernameDBC = Application.StartupPath + "/Config/EDBLKData/" + otherNameSheet + ".EDBC";
                if (!System.IO.File.Exists(othernameDBC))
                {
                    isAllExist = false;
                    break;
                }
            }
            return isAllExist;
        }
    }
}
