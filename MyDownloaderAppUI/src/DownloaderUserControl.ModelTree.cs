/*
 * Drives the downloader control's tree view. It loads each model's course tree on a background
 * ThreadAddTreenode, keeps a small cache of loaded trees, and handles expand, select, click and
 * rename events on the view. Selection handlers pick the active root MyTreeNode (model tree,
 * single-machine tree or software tools tree) using shared fields such as nowXinghao, nowJixing
 * and myRootTreeNode. They then clear the table and pass the node to setCourseDetail,
 * setSelfDefiDetail or the picture grid. Node Name values are ';'-separated paths, and the
 * counting methods walk the MyTreeNode tree one segment at a time to append full-width bracketed
 * item counts to labels. User-defined lists live in allSelfDefiRecordDic, keyed by model and then
 * list name, and are saved on a new thread after each rename or add.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices.Expando;
using System.Threading;

using MyDownloader.Core;
using common;

using GARSAVO.LM.Controls.CustomControls.JGridView;
using BBKEDUSoftApp;
using SmallWindow;
using XPTable.Models;
using XPTable.Renderers;


using MyDownloader.App.SingleInstancing;

using XPTable.Editors;

using MyDownloader.DownService;

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : UserControl ,ISingleInstanceEnforcer
    {
        /// <summary>
        /// Rewrites the labels of rootNode's direct children, and of rootNode itself, with
        /// bracketed item counts taken from the countNode model tree; the root shows the sum of its
        /// children. The work must run on the UI thread, so calls from other threads are redirected
        /// through Invoke.
        /// </summary>
        private void AculateTreeNodeCount(TreeNode rootNode, common.MyTreeNode countNode)
        {
            if (!this.InvokeRequired)
            {
                int fatherCount = 0;
                int count;
                char[] splitStr;
                string[] myNodeNames;
                foreach (TreeNode item in rootNode.Nodes)
                {
                    count = 0;
                    splitStr = new char[] { ';' };
                    // Node names are ';'-separated paths; RemoveEmptyEntries drops empty segments,
                    // such as the one a trailing ';' would leave.
                    myNodeNames = item.Name.Split(splitStr, StringSplitOptions.RemoveEmptyEntries);
                    // Index 1 starts matching at the second segment, so the first segment is not
                    // compared; the result accumulates into count.
                    addSmartDownCount(countNode, myNodeNames, 1, ref count);
                    // The brackets are full-width characters, which is what
                    // treeViewDataListBeforeExpand tests with EndsWith to tell that counts are
                    // already shown.
                    item.Text = getNodeTextByNodeText(item.Text) + "（" + count + "）";
                    // Example: children counting 3, 0 and 5 give the root a total of 8.
                    fatherCount += count;
                }
                // The root label also drops the loading and updating status suffixes before its
                // total is appended; any exception here leaves the old root text unchanged.
                try
                {
                    rootNode.Text = getNodeTextByNodeText(rootNode.Text).Replace("  加载中...", "").Replace("  资料更新中...", "") + "（" + fatherCount + "）";
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Invoke blocks until the UI thread has run this same method with the same
                // arguments, where InvokeRequired is false.
                this.Invoke(new AculateTreeNodeCountDelegate(AculateTreeNodeCount), new object[] { rootNode, countNode });
            }
        }
        /// <summary>
        /// Makes the tree for model xinghao current, either from the cache or by starting a new
        /// loader thread. addTreeNodeFlag decides whether the shared data tables switch to this
        /// model, and, when updateFlag is false, whether the displayed root switches too.
        /// updateFlag is passed on to the loader.
        /// </summary>
        public void loadXinghaoTree(string xinghao, bool addTreeNodeFlag, bool updateFlag)
        {
            // Waits once for the pending load signal, then drops the event so later calls do not
            // wait again.
            if (loadEventOver != null)
            {
                loadEventOver.WaitOne();
                loadEventOver = null;
            }

            // A loader still working on a different model is stopped; a loader for the same model
            // keeps running.
            if (nowAddTreeNodeThread != null && !nowAddTreeNodeThread.Xinghao.Equals(xinghao))
            {
                nowAddTreeNodeThread.StopThread();
            }
            // Per-model add and update tables are created on first use and reused afterwards, so
            // their entries survive switching between models.
            if (AddDataHashtableMachine.ContainsKey(xinghao))
            {
                if (addTreeNodeFlag)
                {
                    AddDataHashtable = AddDataHashtableMachine[xinghao];
                }
            }
            else
            {
                AddDataHashtableMachine.Add(xinghao, new Dictionary<string, string>());
                if (addTreeNodeFlag) AddDataHashtable = AddDataHashtableMachine[xinghao];
            }
            if (UpdateDataHashtableMachine.ContainsKey(xinghao))
            {
                if (addTreeNodeFlag)
                {
                    UpdateDataHashtable = UpdateDataHashtableMachine[xinghao];
                }
            }
            else
            {
                UpdateDataHashtableMachine.Add(xinghao, new Dictionary<string, string>());
                if (addTreeNodeFlag) UpdateDataHashtable = UpdateDataHashtableMachine[xinghao];
            }
            // For a cached model, its root, update-tip tree and sheet time are restored instead of
            // reloaded; a missing time entry is ignored and the previous SheetNewLastUpdateTime
            // stays.
            if (xinghaoMyTreeNode.ContainsKey(xinghao))
            {
                updateTipMyTreeNode = UpdateDataMyTreeNodeDic[xinghao];
                myRootTreeNode = xinghaoMyTreeNode[xinghao];
                try
                {
                    SheetNewLastUpdateTime = allSheetNewLastUpdateTime[xinghao];
                }
                catch (Exception)
                { }
                // If the earlier loader has finished, the cached tree is redrawn right away;
                // otherwise the running loader only has AddTreeNodeFlag set.
                if (nowAddTreeNodeThread != null && !nowAddTreeNodeThread.isAlive())
                {
                    // recommandXinghaoStr is matched as a comma-delimited list, ignoring case:
                    // ",A1,H3," contains ",H3," for model h3. The first recommended-course subtree
                    // is attached once and re-parented onto this model's root.
                    if ((RecommandCourseHelp != null) && (recommandXinghaoStr.ToUpper().Contains("," + xinghao.ToUpper() + ",")))
                    {
                        if (!xinghaoMyTreeNode[xinghao].SubNodeList.Contains(RecommandCourseHelp.MyRootTreeNode.SubNodeList[0]))
                        {
                            xinghaoMyTreeNode[xinghao].SubNodeList.Add(RecommandCourseHelp.MyRootTreeNode.SubNodeList[0]);
                        }
                        RecommandCourseHelp.MyRootTreeNode.SubNodeList[0].ParentNode = xinghaoMyTreeNode[xinghao];
                    }
                    // Redraws the tree at full progress and re-enables search and new tabs,
                    // because the data is already complete.
                    addToTreenode("100%", xinghao, 0);
                    setCourseDetail(treeViewDataList.SelectedNode);
                    searchAble = true;
                    softMainForm.canSearch = true;
                    tabPanel.newTabEnable = true;
                    isFirstClckUpdate = true;
                    tabPanel.Refresh();
                    return;
                }
                else
                {
                    nowAddTreeNodeThread.AddTreeNodeFlag = true;
                }
                return;
            }
            try
            {
                // Keeps only a few model trees in memory: when more than three are cached, one is
                // evicted before another is loaded. A cached model of the same category is chosen
                // first and ends the scan. Otherwise the last enumerated model other than the two
                // pinned keys is taken. Example: with A(cat1), B(cat2), C(cat1), D(cat3) cached,
                // loading E of cat2 evicts B, and loading E of cat4 evicts D.
                if (xinghaoMyTreeNode.Count > 3)
                {
                    // Throws KeyNotFoundException if the model has no category entry; the catch
                    // below swallows it, so no eviction happens.
                    string jixing = xinghaoJixingDic[xinghao];
                    string removeXinghao = "";
                    string kxinghao;
                    string kjixing;
                    foreach (KeyValuePair<string, common.MyTreeNode> keyv in xinghaoMyTreeNode)
                    {
                        kxinghao = keyv.Key;
                        kjixing = "";
                        if (xinghaoJixingDic.ContainsKey(kxinghao))
                        {
                            kjixing = xinghaoJixingDic[kxinghao];
                        }
                        if (kjixing.Equals(jixing))
                        {
                            removeXinghao = kxinghao;
                            break;
                        }
                        else if (!kxinghao.Equals("所有机型---") && !kxinghao.Equals("视频学习机H3"))
                        {
                            removeXinghao = kxinghao;
                        }
                    }
                    if (!removeXinghao.Equals(""))
                    {
                        removeXinghaoData(removeXinghao);
                    }
                }
            }
            catch (Exception e1)
            {
                e1.ToString();
            }
            // Fresh root for this model; the loader thread fills it, and the thread start below
            // fetches it from xinghaoMyTreeNode by model name.
            common.MyTreeNode tempTreeNode = new common.MyTreeNode();
            tempTreeNode.NodeName = xinghao;//机型名
            if (!xinghaoMyTreeNode.ContainsKey(tempTreeNode.Name))
            {
                xinghaoMyTreeNode.Add(tempTreeNode.Name, tempTreeNode);
            }
            common.MyTreeNode tempUpdateNode = LoadUpdateData(xinghao);
            // Only a visible, non-update load makes the new tree the displayed one and resets the
            // publisher filter of both this control and the table to its default value.
            if (addTreeNodeFlag && !updateFlag)
            {
                myRootTreeNode = tempTreeNode;
                updateTipMyTreeNode = tempUpdateNode;
                nowPublish = "人教版";
                table.NowPublish = "人教版";
            }

            // The model's sheet name gives the data file path, commonDown.excelDirectory + sheet +
            // ".EDBC". Several models may share one path, and the first model mapped to it keeps
            // the mapping.
            string tongbushijian = getSheetByName(xinghao);
            string excelPath = commonDown.excelDirectory + tongbushijian + ".EDBC";
            if (!excelpathToXinghaoDic.ContainsKey(excelPath))
            {
                excelpathToXinghaoDic.Add(excelPath, xinghao);
            }
            // Each data file is refreshed only when it first enters machineExcelPath, which
            // records when it was first requested.
            if (!machineExcelPath.ContainsKey(excelPath))
            {
                machineExcelPath.Add(excelPath, DateTime.Now);
                UpdateExcelFile(excelPath);
            }
            common.MyTreeNode tempTabNode;
            try
            {
                //添加百度搜索功能
                if (!xinghaoBaiduMyTreeNode.ContainsKey(xinghao))
                {
                    // One Baidu search node is created per model and kept; baiduNode only changes
                    // when a new node is made.
                    tempTabNode = new common.MyTreeNode();
                    tempTabNode.NodeName = baiduSearStr;
                    xinghaoBaiduMyTreeNode.Add(xinghao, tempTabNode);
                    baiduNode = tempTabNode;
                }
                // A new unsignalled event replaces the old one on every load, even for models
                // whose search node already exists.
                commonDown.baiduLoadOver = new ManualResetEvent(false);
            }
            catch (Exception) {}
            addUpdateTimeToDic(xinghao, xinghao);
            // The loader receives this control, the cached root and the sheet/file pair. It is
            // kept in nowAddTreeNodeThread so the next call can stop or inspect it.
            nowAddTreeNodeThread = new ThreadAddTreenode(this,updateFlag, xinghaoMyTreeNode[xinghao], addTreeNodeFlag, xinghao, new DateSetArg(tongbushijian, excelPath, ""));
            nowAddTreeNodeThread.StartThread();
        }
        /// <summary>
        /// Selection handler for the category view. It resets the checked download list, collapses
        /// sibling nodes, expands the chosen node, and then decides what to show from the node's
        /// Name or Text.
        /// </summary>
        private void jixingTreeView()
        {
            topCheckBox.Checked = false;
            commonDown.selectedSmartDownList.Clear();
            TreeNode selectTreeNode = treeViewDataList.SelectedNode;
            if (selectTreeNode == null)
            {
                return;
            }

            if (selectTreeNode.Parent == null)
            {
                clearTable();
                int tempCount = treeViewDataList.Nodes.Count;

                for (int i = 0; i < tempCount; i++)
                {
                    treeViewDataList.Nodes[i].Collapse();
                }

                selectTreeNode.Expand();

                if (!selectTreeNode.Name.StartsWith(selfSetStr))
                {
                    // The first two roots work as a pair: the selected one gets icon 8 and the
                    // other goes back to 0. (Index + 1) % 2 maps 0 to 1 and 1 to 0.
                    if (selectTreeNode.Index == 0 || selectTreeNode.Index == 1)
                    {
                        selectTreeNode.ImageIndex = 8;
                        selectTreeNode.SelectedImageIndex = 8;
                        int otherIndex = (selectTreeNode.Index + 1) % 2;
                        treeViewDataList.Nodes[otherIndex].ImageIndex = 0;
                        treeViewDataList.Nodes[otherIndex].SelectedImageIndex = 0;
                    }
                    if (selectTreeNode.Name.StartsWith("下载DownLoad"))
                    {
                        setCourseDetail(selectTreeNode);
                    }
                    else if (selectTreeNode.Text.Equals("点读机") || selectTreeNode.Text.Equals("@ibox学习机") || selectTreeNode.Text.Equals("学习电脑") || selectTreeNode.Text.Equals("视频外语通") || selectTreeNode.Text.Equals("单词王") || selectTreeNode.Text.Equals("视频学习机") || selectTreeNode.Text.Equals("其它机型") || selectTreeNode.Text.Equals("步步高学习机"))
                    {
                        // One of the eight category group labels was chosen, so the picture grid
                        // of all models is shown.
                        showAllXinghaoPic();
                    }

                    // The video and system-software roots show their content directly.
                    if (selectTreeNode.Name.Equals("视频播放") || selectTreeNode.Name.Equals("机器系统或软件"))
                    {
                        setCourseDetail(selectTreeNode);
                    }
                }

            }
            else
            {
                TreeNode node = selectTreeNode;
                foreach (TreeNode childNode in node.Parent.Nodes)
                {
                    childNode.Collapse();
                }

                node.Expand();

                // User-defined nodes are named selfSetStr;model;list. Only the three-part list
                // level shows its contents; the model level clears the table.
                if (selectTreeNode.Name.StartsWith(selfSetStr + ";"))
                {

                    if (selectTreeNode.Name.Split(';').Length == 3)
                    {
                        setSelfDefiDetail(selectTreeNode);
                    }
                    else
                    {
                        clearTable();
                    }
                }
                else if (node.Name.Equals("jixing"))
                {
                    // Choosing the current category again does nothing; a different category only
                    // clears the table and the selection.
                    if (!node.Text.Equals(getJixing()))
                    {
                        selectJixing();
                    }
                }
                else if (node.Name.Equals("xinghao"))
                {
                    // A model node clears the view and then switches to that model by its label.
                    selectJixing();
                    selectXinghao(node.Text);
                }
                else
                {
                    setCourseDetail(node);
                }
                node = null;

            }
            // Scrolls the tree so the chosen node stays visible after its siblings collapse.
            selectTreeNode.EnsureVisible();
        }

        /// <summary>
        /// Clears the table and the checked download items; called when a category node is chosen.
        /// </summary>
        public void selectJixing()
        {
            clearTable();
            commonDown.selectedSmartDownList.Clear();
        }
        /// <summary>
        /// Selection handler for the model view. It mirrors jixingTreeView's collapse and expand
        /// behaviour, and for nodes under the current model it marks the selected node's icon
        /// before listing its content.
        /// </summary>
        private void xinghaoTreeView()
        {
            topCheckBox.Checked = false;
            commonDown.selectedSmartDownList.Clear();
            TreeNode selectTreeNode = treeViewDataList.SelectedNode;
            if (selectTreeNode == null)
            {
                return;
            }
            // The model is read before branching, so the prefix test below uses the model that is
            // current at selection time.
            string itemXinghao = getXinghao();

            if (selectTreeNode.Parent == null)
            {
                clearTable();
                int tempCount = treeViewDataList.Nodes.Count;
                for (int i = 0; i < tempCount; i++)
                {
                    treeViewDataList.Nodes[i].Collapse();
                }

                selectTreeNode.Expand();

                if (!selectTreeNode.Name.StartsWith(selfSetStr))
                {
                    setCourseDetail(selectTreeNode);
                }
            }
            else
            {
                foreach (TreeNode childNode in selectTreeNode.Parent.Nodes)
                {
                    childNode.Collapse();
                }

                selectTreeNode.Expand();

                if (selectTreeNode.Name.StartsWith(selfSetStr + ";"))
                {
                    if (selectTreeNode.Name.Split(';').Length == 3)
                    {
                        setSelfDefiDetail(selectTreeNode);
                    }
                    else
                    {
                        clearTable();
                    }
                }
                else if (selectTreeNode.Name.StartsWith("下载DownLoad"))
                {
                    setCourseDetail(selectTreeNode);
                }
                else
                {
                    // Nodes of the current model get the highlighted icon, 10 for video nodes and
                    // 8 otherwise; treeViewDataListBeforeSelect restores 10 or 0 when the
                    // selection leaves.
                    if (selectTreeNode.Name.StartsWith(itemXinghao))
                    {
                        if (isVedioNode(selectTreeNode))
                        {
                            selectTreeNode.ImageIndex = 10;
                            selectTreeNode.SelectedImageIndex = 10;
                        }
                        else
                        {
                            selectTreeNode.SelectedImageIndex = 8;
                            selectTreeNode.ImageIndex = 8;
                        }
                    }
                    // Lists the node's items by its label, whether or not the node belongs to the
                    // current model.
                    selectOtherList(selectTreeNode.Text);
                }
            }
            selectTreeNode.EnsureVisible();
            selectTreeNode = null;
        }

        //统计节点下智能下载项的个数
        public void addSmartDownListCount(common.MyTreeNode mynode, String[] myNodeNames, int index, ref int count)
        {
            // Adds to count the number of SmartDownList items below the tree position named by
            // myNodeNames, walking the MyTreeNode tree one segment per level from
            // myNodeNames[index]. While segments remain, only the child whose NodeName matches is
            // followed; once the path is used up, every child subtree is summed. Only leaf nodes
            // contribute their list sizes.
            List<common.MyTreeNode> subNodeList = mynode.SubNodeList;
            int subNodeListCount = subNodeList.Count;
            for (int j = 0; j < subNodeListCount; j++)
            {
                common.MyTreeNode myChildNode = subNodeList[j];
                // Example: with names {X, Math} and index 1, the child Math is matched. If Math
                // has leaves Grade1 with 3 items and Grade2 with 2, the recursion runs with index
                // 2, past the path end, and adds 5. A segment with no matching child adds nothing.
                if (index < myNodeNames.Length && myNodeNames[index].Equals(myChildNode.NodeName))
                {
                    if (myChildNode.SubNodeList.Count == 0)
                    {
                        count += myChildNode.SmartDownList.Count;

                        // The scan stops at the first matching child, so a later sibling with the
                        // same name is not counted.
                        break;
                    }
                    else
                    {
                        addSmartDownListCount(myChildNode, myNodeNames, index + 1, ref count);

                        break;
                    }
                }
                else if (index >= myNodeNames.Length)
                {
                    // Past the path end there is no break, so each child is visited.
                    if (myChildNode.SubNodeList.Count == 0)
                    {
                        count += myChildNode.SmartDownList.Count;
                    }
                    else
                    {
                        addSmartDownListCount(myChildNode, myNodeNames, index + 1, ref count);
                    }
                }
            }
            subNodeList = null;
        }

        //处理教师数据
        public void processTeacherData(common.Teacher teacher, string description)
        {
            // Splits a teacher description into three sections marked by headings on their own
            // lines: student results, teaching experience and honours. An empty or null
            // description returns before the fields are reset, so earlier values remain.
            if (description == null || description == "") return;
            // Replace makes a single pass, so four line breaks in a row only shrink to two; the
            // loop repeats until no blank lines remain.
            while (description.Contains("\r\n\r\n"))
            {
                description = description.Replace("\r\n\r\n", "\r\n");
            }

            // Each field is cleared first, so a missing heading leaves it empty.
            teacher.StudentGrade = "";
            if (description.Contains("学生成绩："))
            {
                // The offset skips a five-character heading plus its line break, seven characters
                // in all. Example: in "学生成绩：\r\nA\r\n所获荣誉：\r\nB" the results start at index 7.
                int startIndex = description.IndexOf("学生成绩：\r\n") + "所获荣誉：\r\n".Length;
                //存储学生成绩
                int endIndex = getEndIndex(description, startIndex);
                // getEndIndex returns the next heading's offset from startIndex, which is exactly
                // the length to cut; -1 means the section runs to the end. Example: after start 7,
                // "A\r\n所获荣誉：..." gives length 3, so the field is "A\r\n" with its trailing break
                // kept.
                if (endIndex != -1)
                {
                    teacher.StudentGrade = description.Substring(startIndex, endIndex);
                }
                else
                {
                    teacher.StudentGrade = description.Substring(startIndex);
                }
            }

            teacher.Experience = "";
            if (description.Contains("教学经验："))
            {
                // Same pattern for teaching experience. Sections may appear in any order, because
                // each one ends at the nearest later heading of any kind.
                int startIndex = description.IndexOf("教学经验：\r\n") + "教学经验：\r\n".Length;
                //存储教学经验
                int endIndex = getEndIndex(description, startIndex);
                if (endIndex != -1)
                {
                    teacher.Experience = description.Substring(startIndex, endIndex);
                }
                else
                {
                    teacher.Experience = description.Substring(startIndex);
                }
            }

            teacher.Honor = "";
            if (description.Contains("所获荣誉："))
            {
                int startIndex = description.IndexOf("所获荣誉：\r\n") + "所获荣誉：\r\n".Length;
                //存储所获荣誉
                int endIndex = getEndIndex(description, startIndex);
                if (endIndex != -1)
                {
                    teacher.Honor = description.Substring(startIndex, endIndex);
                }
                else
                {
                    teacher.Honor = description.Substring(startIndex);
                }
            }
        }

        /// <summary>
        /// Returns the offset, counted from startIndex, of the nearest of the three section
        /// headings in the rest of the text, or -1 if none occurs. Example: remaining text
        /// "abc所获荣誉：x" gives 3.
        /// </summary>
        private int getEndIndex(string description, int startIndex)
        {
            int result = -1;
            int[] indexArr = new int[3];
            indexArr[0] = description.Substring(startIndex).IndexOf("所获荣誉：");
            indexArr[1] = description.Substring(startIndex).IndexOf("教学经验：");
            indexArr[2] = description.Substring(startIndex).IndexOf("学生成绩：");
            if (indexArr[0] == -1 && indexArr[1] == -1 && indexArr[2] == -1)
            {
                return result;
            }
            for (int i = 0; i < 3; i++)
            {
                // A heading not found is pushed to 10000 so it never wins the minimum; a heading
                // at offset 0 gives an empty field.
                indexArr[i] = indexArr[i] >= 0 ? indexArr[i] : 10000;
            }
            result = indexArr[0] < indexArr[1] ? indexArr[0] : indexArr[1];
            result = result < indexArr[2] ? result : indexArr[2];
            return result;
        }

        /// <summary>
        /// Before a node opens, appends item counts to each child's label. Nodes whose children
        /// already show counts are skipped, except the single-machine node, which is recounted on
        /// every expand. User-defined nodes, the category node and the no-model state are left
        /// alone.
        /// </summary>
        private void treeViewDataListBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Nodes.Count > 0 && e.Node.Nodes[0].Text.EndsWith("）") && !e.Node.Name.Equals(singleMachine))
            {
                return;
            }

            string nodeName = e.Node.Name;
            if (nodeName.StartsWith(selfSetStr))
            {
                return;
            }
            if (nowXinghao.Equals("请选择机型") || nodeName.Equals("jixing"))
            {
                return;
            }
            // BeginUpdate suspends repainting while labels change; EndUpdate in finally resumes it
            // even if counting throws.
            treeViewDataList.BeginUpdate();
            try
            {
                int count;
                foreach (TreeNode node in e.Node.Nodes)
                {
                    count = 0;
                    char[] splitStr = { ';' };
                    string myNodeName = node.Name;
                    // The child Name's ';' path drives the count, starting at its second segment
                    // as in AculateTreeNodeCount.
                    String[] myNodeNames = myNodeName.Split(splitStr, StringSplitOptions.RemoveEmptyEntries);

                    // Recommended-course nodes are counted against the shared recommended tree
                    // instead of the model tree.
                    if (myNodeName.StartsWith(RecommandCourseHelp.推荐课程))
                    {
                        addSmartDownListCount(recommandCourseHelp.MyRootTreeNode, myNodeNames, 1, ref count);
                    }
                    else if (myNodeName.StartsWith(nowXinghao) || nodeName.StartsWith("机器系统或软件"))
                    {
                        // Children of the current model are counted against myRootTreeNode, and so
                        // is every child when the expanded node, named by nodeName, is the
                        // system-software root.
                        addSmartDownCount(myRootTreeNode, myNodeNames, 1, ref count);
                    }
                    else if (myNodeName.Equals("视频播放;免费视频电脑播放"))
                    {
                        count = videoList.Count;
                    }
                    else if (myNodeName.Equals("视频播放;免费视频机器播放"))
                    {
                        count = machineVideoDic.Count;
                    }
                    else if (myNodeName.Equals("视频播放"))
                    {
                        // The video root's count is the size of the PC video list plus the machine
                        // video table; children that match no branch get 0.
                        count = machineVideoDic.Count;
                        count += videoList.Count;
                    }
                    node.Text = getNodeTextByNodeText(node.Text) + "（" + count + "）";
                }

            }
            catch (Exception e1)
            { e1.ToString(); }
            finally
            {
                treeViewDataList.EndUpdate();
            }
        }

        /// <summary>
        /// Before the selection moves, the node losing it gets its normal icon back (10 for video
        /// nodes, 0 otherwise), undoing the highlight set in xinghaoTreeView. Errors are ignored,
        /// so selection always proceeds.
        /// </summary>
        private void treeViewDataListBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                string xinghao = getXinghao();
                if (!xinghao.Equals("请选择机型"))
                {
                    TreeNode selectTreeNode = treeViewDataList.SelectedNode;
                    if (selectTreeNode != null && selectTreeNode.Name.StartsWith(xinghao))
                    {
                        if (isVedioNode(selectTreeNode))
                        {
                            selectTreeNode.ImageIndex = 10;
                            selectTreeNode.SelectedImageIndex = 10;
                        }
                        else
                        {
                            selectTreeNode.ImageIndex = 0;
                            selectTreeNode.SelectedImageIndex = 0;
                        }
                    }
                }

            }
            catch (Exception e1)
            {
                e1.ToString();
            }
        }

        /// <summary>
        /// Renames a user-defined list of model xinghao to node.Text. The record table entry moves
        /// to the new key, the matching entry in the model's submenu is relabelled, and the last
        /// Name segment is replaced (selfSetStr;X;Old becomes selfSetStr;X;New) before the list is
        /// shown again.
        /// </summary>
        public void afterLabelEdit(TreeNode node, string xinghao)
        {
            Dictionary<string, Dictionary<string, string>> xinghaoRecordDic = allSelfDefiRecordDic[xinghao];
            string oldValue = getNodeTextByNodeName(node.Name);//由于字符串肯定不包含全角字符，直接用该方法就好。
            Dictionary<string, string> recordFileNames = xinghaoRecordDic[oldValue];
            // Dictionary.Add throws on an existing key, so the caller's uniqueness check must come
            // before this call.
            xinghaoRecordDic.Remove(oldValue);
            xinghaoRecordDic.Add(node.Text, recordFileNames);

            foreach (ToolStripMenuItem item in SelfToolStripMenuItem.DropDownItems)
            {
                if (item.Text.Equals(xinghao))
                {
                    foreach (ToolStripMenuItem chlItem in item.DropDownItems)
                    {
                        if (chlItem.Text.Equals(oldValue))
                        {
                            chlItem.Text = node.Text;
                            break;
                        }
                    }
                    break;
                }
            }
            // LastIndexOf(';') + 1 keeps everything up to and including the last separator.
            node.Name = node.Name.Substring(0, node.Name.LastIndexOf(';') + 1) + node.Text;
            setSelfDefiDetail(node);
        }

        /// <summary>
        /// Finishes an in-place rename of a user-defined list. The typed label is normalised with
        /// common.Util.ToDBC and must be non-empty, different from the old name, free of ';' (the
        /// Name separator) and not already used; accepted names are cut to 10 characters. Every
        /// path sets CancelEdit, so the control never applies e.Label itself; the code writes Text
        /// directly and restores the old label on rejection.
        /// </summary>
        private void treeViewDataListAfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            string preLabel = "";
            if (e.Node == null)
            {
                return;
            }
            preLabel = getNodeTextByNodeText(e.Node.Text);
            string editingLabel = "";
            // e.Label is null when the edit ends without a change, which leaves editingLabel empty
            // and the edit rejected.
            if (e.Label != null && !e.Label.Equals(""))
            {
                editingLabel = common.Util.ToDBC(e.Label);
            }
            char[] splitStr = { ';' };
            string[] nodeExes = e.Node.Name.Split(splitStr);
            // Name part 1 is the model whose list table is looked up, so the node must be a
            // user-defined list node.
            Dictionary<string, Dictionary<string, string>> xinghaoRecordDic = allSelfDefiRecordDic[nodeExes[1]];
            if (editingLabel != null && !editingLabel.Equals("") && !preLabel.Equals(editingLabel) && xinghaoRecordDic.ContainsKey(preLabel) && !editingLabel.Contains(";"))
            {
                if (!xinghaoRecordDic.ContainsKey(editingLabel))
                {
                    e.CancelEdit = true;
                    e.Node.Text = editingLabel;
                    // Example: a 12-character name keeps its first 10 characters. The shortened
                    // name is checked again because it may equal an existing list.
                    if (editingLabel.Length > 10)
                    {
                        e.Node.Text = editingLabel.Substring(0, 10);
                    }

                    if (!xinghaoRecordDic.ContainsKey(e.Node.Text))
                    {
                        afterLabelEdit(e.Node, nodeExes[1]);
                    }
                    else
                    {
                        e.CancelEdit = true;
                        e.Node.Text = preLabel;
                        setSelfDefiDetail(e.Node);
                    }
                }
                else
                {
                    e.CancelEdit = true;
                    e.Node.Text = preLabel;
                    setSelfDefiDetail(e.Node);
                }
            }
            else
            {
                e.CancelEdit = true;
                e.Node.Text = preLabel;
                setSelfDefiDetail(e.Node);
            }
            // Editing is switched off after each attempt. The selection handler is rerun with null
            // arguments, which it does not read, to refresh the view.
            treeViewDataList.LabelEdit = false;
            if (treeViewDataList.SelectedNode != null)
            {
                treeViewDataListAfterSelect(null, null);
            }
            // Saving runs on a separate thread so the UI does not wait; the thread is not joined.
            Thread mythread = new Thread(new ThreadStart(SaveSelfDefiRecord));//单线程不会造成机器卡顿
            mythread.Start();

            preLabel = null;
            editingLabel = null;
            xinghaoRecordDic = null;
            splitStr = null;
            nodeExes = null;
        }

        /// <summary>
        /// Handles a selection inside the single-machine tree. It makes singleMachine the current
        /// model and its tree the active root, and resets the search panel. Unless nothing was
        /// clicked before and no category is chosen, it then clears and rebuilds the table through
        /// xinghaoTreeView.
        /// </summary>
        private void SingleMachieAfterSelect()
        {
            TreeNode selectTreeNode = treeViewDataList.SelectedNode;
            // Sibling collapsing here covers only the exact single-machine node; other nodes are
            // handled in xinghaoTreeView.
            if (selectTreeNode.Name.Equals(singleMachine))
            {
                if (selectTreeNode.Parent == null)
                {
                    int tempCount = treeViewDataList.Nodes.Count;

                    for (int i = 0; i < tempCount; i++)
                    {
                        treeViewDataList.Nodes[i].Collapse();
                    }
                }
                else
                {
                    foreach (TreeNode node in selectTreeNode.Parent.Nodes)
                    {
                        node.Collapse();
                    }
                }
                selectTreeNode.Expand();
                // The user-defined root, or a level-1 user-defined node, shows the hint header;
                // otherwise a visible image panel is hidden.
                if (selectTreeNode.Text.Equals(selfSetStr) || (selectTreeNode.Level==1&&selectTreeNode.Name.Contains(selfSetStr)))
                {
                    setHintHeader();
                }
                else if (imagePanel != null && imagePanel.Visible)
                {
                    imagePanel.Visible = false;
                }
            }
            treeViewDataListSelectedNodeName = selectTreeNode.Name;
            listName = selectTreeNode.Name;
            myRootTreeNode = xinghaoMyTreeNode[singleMachine];
            nowXinghao = singleMachine;
            // Requires a category entry for singleMachine; a missing entry throws to the caller's
            // catch.
            nowJixing = xinghaoJixingDic[singleMachine];

            if (picBoxData.Tag == null || picBoxData.Tag.Equals(""))
            {
                picBoxData.Tag = singleMachine;
            }

            // Leaving search mode hides the search view, shows the table and clears the search
            // inputs.
            if (serch != null)
            {
                serch.Visible = false;
                table.Visible = true;
                serch.xinghao = "";
                serch.inputText = "";
                table.headTextBox = null;
                table.baiduText = "";
            }

            string selectedJixingName = getJixing();
            // If nothing has been left-clicked yet (beforeSelectedNode is set by clicks) and no
            // category is chosen, the method stops before touching the table.
            if (beforeSelectedNode == null && selectedJixingName.Equals("请选择机型"))
            {
                return;
            }
            disableBtn();
            setTabView("资料库");
            clearTable();
            table.SearchContent = "";
            if (selectTreeNode.Text.Equals(selfSetStr) || (selectTreeNode.Level == 1 && selectTreeNode.Name.Contains(selfSetStr)))
            {
                setHintHeader();
            }
            else if (imagePanel != null && imagePanel.Visible)
            {
                imagePanel.Visible = false;
            }
            setTableHeader();
            xinghaoTreeView();

        }

        /// <summary>
        /// Turns off every button on the action panel; Invalidate plus Update repaint it
        /// immediately instead of at the next paint message.
        /// </summary>
        private void DisableAllButton()
        {
            btnBackPanel.downEnable = false;
            btnBackPanel.pauseEnable = false;
            btnBackPanel.delEnable = false;
            btnBackPanel.resumeEnable = false;
            btnBackPanel.synEnable = false;
            btnBackPanel.playEnable = false;
            btnBackPanel.selectEnable = false;
            btnBackPanel.Invalidate();
            btnBackPanel.Update();
        }

        /// <summary>
        /// Central AfterSelect handler, also called directly with null arguments, so it reads only
        /// SelectedNode. When a single machine is set, it first adjusts search availability and the
        /// main form's model, and routes single-machine nodes to SingleMachieAfterSelect. Other
        /// nodes go through the shared path: popups and search are closed, filters and worker
        /// threads reset, and the active root chosen; then the category or model view builds the
        /// content. Any exception is swallowed.
        /// </summary>
        private void treeViewDataListAfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // An empty singleMachine, or the AllMachines value, means single-machine mode is
                // off.
                if (!singleMachine.Equals("") && !singleMachine.Equals("AllMachines"))
                {
                    TreeNode treeNode = treeViewDataList.SelectedNode;
                    if (!singleMachine.Equals("AllMachines"))
                    {
                        // Search is off for system-software, video and user-defined nodes, and the
                        // main form gets the noselect state; all other nodes enable search.
                        if (treeNode != null && (treeNode.Name.StartsWith("机器系统或软件") || treeNode.Name.StartsWith("视频播放") || treeNode.Name.StartsWith(selfSetStr)))
                        {
                            searchAble = false;
                            softMainForm.canSearch = false;
                            softMainForm.SetSingleSelect(singleMachine,"noselect");
                        }
                        else
                        {
                            searchAble = true;
                            softMainForm.canSearch = true;
                            if (xinghaoJixingDic.ContainsKey(singleMachine) && treeViewDataList.SelectedNode.Name.StartsWith(singleMachine))
                            {
                                softMainForm.setXinghao(singleMachine, xinghaoJixingDic[singleMachine]);
                            }
                            // When another model is current and the node belongs to it, the main
                            // form is told that model. While the placeholder prefix 请选择 is
                            // current, the single machine's name is sent with the current model's
                            // category instead.
                            if (!nowXinghao.Equals(singleMachine) && treeViewDataList.SelectedNode.Name.StartsWith(nowXinghao) && xinghaoJixingDic.ContainsKey(nowXinghao) && treeViewDataList.SelectedNode.Name.StartsWith(nowXinghao))
                            {
                                if (nowXinghao.StartsWith("请选择"))
                                {
                                    softMainForm.setXinghao(singleMachine, xinghaoJixingDic[nowXinghao]);
                                }
                                else
                                {
                                    softMainForm.setXinghao(nowXinghao, xinghaoJixingDic[nowXinghao]);
                                }
                            }
                            //百度搜索相关
                            if (treeViewDataList.SelectedNode.Name.StartsWith(baiduSearStr))
                            {
                                // For the Baidu search node, the main form gets the current model,
                                // or the single machine while the placeholder is current.
                                if (nowXinghao.StartsWith("请选择"))
                                {
                                    softMainForm.setXinghao(singleMachine, xinghaoJixingDic[singleMachine]);
                                }
                                else
                                {
                                    softMainForm.setXinghao(nowXinghao, xinghaoJixingDic[nowXinghao]);
                                }
                            }

                        }
                    }
                    // Nodes of the single machine (compared ignoring case), and the Baidu node
                    // while the single machine is current, are handled entirely by
                    // SingleMachieAfterSelect. The exact root also switches to net mode with all
                    // buttons disabled.
                    if (treeViewDataList.SelectedNode.Name.ToLower().StartsWith(singleMachine.ToLower()) || (nowXinghao.Equals(singleMachine) && treeViewDataList.SelectedNode.Name.ToLower().StartsWith(baiduSearStr.ToLower())))
                    {
                        if (treeViewDataList.SelectedNode.Name.Equals(singleMachine))
                        {
                            SingleMachieAfterSelect();
                            selectModeNet("net");
                            DisableAllButton();
                        }
                        else
                        {
                            SingleMachieAfterSelect();
                        }
                        return;
                    }
                    else
                    {
                        // Moving from the single machine to another node resets the current model
                        // and category to the 请选择机型 placeholder.
                        if (nowXinghao.Equals(singleMachine) && nowJixing.Equals(xinghaoJixingDic[singleMachine]))
                        {
                            nowXinghao = "请选择机型";
                            nowJixing = "请选择机型";
                        }
                    }
                }

                // Visible disk popups are closed through their own MouseLeave handlers.
                if (diskForShow != null && diskForShow.Visible)
                {
                    diskForShow_MouseLeave(null, null);
                }
                if (zCMDisk != null && zCMDisk.Visible)
                {
                    zCMDisk_MouseLeave(null, null);
                }

                if (serch != null)
                {
                    serch.Visible = false;
                    table.Visible = true;
                    serch.xinghao = "";
                    serch.inputText = "";
                    table.headTextBox = null;
                    table.baiduText = "";
                }

                // Filters are reset and any running list threads are stopped before the new
                // content loads.
                SetFilterDicAdd();
                if (!IsThreadsListEmpty)
                {
                    StopThreadsList();
                }
                TreeNode selectTreeNode = treeViewDataList.SelectedNode;

                treeViewDataListSelectedNodeName = selectTreeNode.Name;

                listName = selectTreeNode.Name;

                // The system-software root uses its own tree and clears the current model.
                if (!singleMachine.Equals("") && selectTreeNode.Name.StartsWith("机器系统或软件"))
                {
                    nowXinghao = "请选择机型";
                    nowJixing = "请选择机型";
                    myRootTreeNode = mySoftToolsTreeNode;
                }

                string selectedJixingName = getJixing();
                if (beforeSelectedNode == null && selectedJixingName.Equals("请选择机型"))
                {
                    return;
                }


                // A node under a cached current model makes that model's tree the active root.
                if (listName.StartsWith(nowXinghao) && xinghaoMyTreeNode.ContainsKey(nowXinghao))
                {
                    myRootTreeNode = xinghaoMyTreeNode[nowXinghao];
                }

                disableBtn();

                setTabView("资料库");
                clearTable();
                table.SearchContent = "";
                if (selectTreeNode.Text.Equals(selfSetStr)||(selectTreeNode.Level==1&&selectTreeNode.Name.Contains(selfSetStr)))
                {
                    setHintHeader();
                }
                else if (imagePanel != null && imagePanel.Visible)
                {
                    imagePanel.Visible = false;
                }

                // With no category chosen, the category view is used. The eight group labels get
                // the web news layout, and the picture grid scrolls to the matching group; two of
                // the labels share the 视频学习机 group.
                if (selectedJixingName.Equals("请选择机型"))
                {
                    if (selectTreeNode.Text.Equals("点读机") || selectTreeNode.Text.Equals("@ibox学习机") || selectTreeNode.Text.Equals("学习电脑") || selectTreeNode.Text.Equals("视频外语通") || selectTreeNode.Text.Equals("单词王") || selectTreeNode.Text.Equals("视频学习机") || selectTreeNode.Text.Equals("其它机型") || selectTreeNode.Text.Equals("步步高学习机"))
                    {
                        setNetTableHead();
                        webNewsPanel.Visible = true;
                        panelCourseDetailContainer.Visible = false;
                    }
                    else
                    {
                        setTableHeader();
                    }
                    jixingTreeView();
                    string groupName = selectTreeNode.Text;
                    if (groupName.Equals("@ibox学习机") || groupName.Equals("步步高学习机"))
                    {
                        groupName = "视频学习机";
                    }
                    if (allPic != null)
                    {
                        foreach (ZGridViewGroup group in allPic.ZGridViewPanel.Groups)
                        {
                            if (group.Header.Text.Equals(groupName))
                            {
                                allPic.Focus();
                                // The location of the group's first item finds the grid control at
                                // that point, which is then scrolled into view. Every matching
                                // group is processed, not only the first.
                                Point firstItemLocation = new Point(group.Items[0].Location.X, group.Items[0].Location.Y);
                                Control firstItemControl = allPic.ZGridViewPanel.GetChildAtPoint(firstItemLocation);
                                allPic.ScrollControlIntoView(allPic.ZGridViewPanel.Controls[allPic.ZGridViewPanel.Controls.IndexOf(firstItemControl)]);
                                allPic.ZGridViewPanel.Refresh();
                                allPic.Refresh();
                            }
                        }
                    }
                }
                else
                {
                    // With a category chosen, the model view builds the content.
                    setTableHeader();
                    xinghaoTreeView();
                }

            }
            catch (Exception e1)
            {
                e1.ToString();
            }
        }
        /// <summary>
        /// A right-click on a node of the current model (when the first root has children), or on a
        /// recent-updates node, opens a menu listing that model's user-defined lists. The lists are
        /// found under the last root by label. Any other button records the node as
        /// beforeSelectedNode for the selection handlers.
        /// </summary>
        private void treeViewDataListNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    TreeNode fromNode = e.Node;
                    string xinghao = getXinghao();
                    if ((treeViewDataList.Nodes[0].Nodes.Count > 0 && fromNode.Name.StartsWith(xinghao)) || fromNode.Name.StartsWith("最近更新"))
                    {
                        TreeNode systemNode;
                        ContextMenu menu;
                        MenuItem mainMenuItem;
                        System.Collections.IEnumerator toy = treeViewDataList.Nodes[treeViewDataList.Nodes.Count - 1].Nodes.GetEnumerator();
                        while (toy.MoveNext())
                        {
                            systemNode = (TreeNode)toy.Current;
                            if (systemNode.Text.Equals(xinghao))
                            {
                                // If this model has no lists, no menu is shown.
                                if (systemNode.Nodes.Count == 0)
                                {
                                    break;
                                }
                                menu = new ContextMenu();
                                mainMenuItem = new MenuItem();
                                mainMenuItem.Text = "添加到(" + xinghao + ")自定义列表";
                                menu.MenuItems.Add(mainMenuItem);
                                MenuItem menuItem;
                                foreach (TreeNode selfDefiNode in systemNode.Nodes)
                                {
                                    menuItem = new MenuItem();
                                    // The menu text is the list name, the last Name segment; the
                                    // Tag carries the source and target nodes for addmenuClick.
                                    menuItem.Text = selfDefiNode.Name.Substring(selfDefiNode.Name.LastIndexOf(";") + 1);
                                    menuItem.Tag = new NodeModel(fromNode, selfDefiNode);
                                    mainMenuItem.MenuItems.Add(menuItem);
                                    menuItem.Click += new EventHandler(addmenuClick);
                                }
                                menu.Show(treeViewDataList, new Point(e.X, e.Y));
                                break;
                            }
                        }
                    }
                }
                else
                {
                    beforeSelectedNode = e.Node;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds the downloadable items under the source node to the chosen user-defined list, then
        /// saves on a new thread. After getSmartDownList runs, the node's items are read from
        /// commonDown.selectedSmartDownList, so the user's own selection is copied aside first and
        /// put back afterwards.
        /// </summary>
        public void addmenuClick(object sender, System.EventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            NodeModel nodeInfo = (NodeModel)menuItem.Tag;
            TreeNode fromNode = nodeInfo.FromNode;
            TreeNode toNode = nodeInfo.ToNode;
            List<common.SmartDownModel> backupList = new List<common.SmartDownModel>();
            backupList.AddRange(commonDown.selectedSmartDownList);
            char[] splitStr = { ';' };
            // The target Name's part 1 is the model and part 2 the list name; together they select
            // the record table for that list.
            string[] toNodeExes = toNode.Name.Split(splitStr);
            Dictionary<string, Dictionary<string, string>> xinghaoRecordDic = allSelfDefiRecordDic[toNodeExes[1]];
            Dictionary<string, string> selfDefiRecord = xinghaoRecordDic[toNodeExes[2]];

            getSmartDownList(fromNode, fromNode.Name);
            foreach (common.SmartDownModel item in commonDown.selectedSmartDownList)
            {
                // Course Ids are stored as both key and value; duplicates and Ids ending in ".0"
                // are skipped. Example: Ids 12, 12 and 7.0 add only 12.
                if (!selfDefiRecord.ContainsKey(item.Course.Id) && !item.Course.Id.EndsWith(".0"))
                {
                    selfDefiRecord.Add(item.Course.Id, item.Course.Id);
                }
            }
            commonDown.selectedSmartDownList = backupList;
            Thread mythread = new Thread(new ThreadStart(SaveSelfDefiRecord));//单线程不会造成机器卡顿
            mythread.Start();

            menuItem = null;
            nodeInfo = null;
            fromNode = null;
            toNode = null;
        }
    }
}
