/*
 * Builds and refreshes the course browser of the downloader control. A recursive merge copies a
 * MyTreeNode catalogue into the WinForms tree, placing each new child by the rank of its text
 * within one of several fixed ordering strings. A recursive counter totals SmartDownDic entries
 * along a name path. When a tree node is selected, setCourseDetail gathers its SmartDownModel list
 * into commonDown.selectedSmartDownList, fills the XPTable with rows, picks a display mode and
 * rewrites the node's text with a count or a status marker. reloadCourseList re-runs whichever
 * view listName names, and the progress helpers move text updates from worker threads onto the UI
 * thread before touching labels or tree nodes.
 */
namespace MyDownloader.App.UI {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using MyDownloader.Core;
    using System.Threading;
    using System.Runtime.Remoting;
    using MyDownloader.App.SingleInstancing;
    using common;
    using CommControl;
    using BBKEDUSoftApp;
    using XPTable.Models;
    using XPTable.Editors;
    using XPTable.Sorting;
    using XPTable.Events;
    using System.Web.Services.Protocols;
    using System.Security.Cryptography;
    using System.Web;

    public partial class DownloaderUserControl : UserControl, ISingleInstanceEnforcer {

        /// <summary>
        /// Adds to count the SmartDownDic sizes of the nodes reached by following myNodeNames
        /// downward from index. Count is only ever increased, so the caller sets its starting
        /// value. While index is inside the path, only the child whose NodeName equals
        /// myNodeNames[index] is followed, and the loop stops there; a matching leaf adds its own
        /// dictionary size. Once index passes the end of the path, every child is visited and all
        /// leaves below are summed. Example: path {"A","B"}, where B has two leaf children with 3
        /// and 4 entries, adds 7. A name that matches no child adds nothing.
        /// </summary>
        public void addSmartDownCount(MyTreeNode mynode, string[] myNodeNames, int index, ref int count) {
            List<MyTreeNode> ms = mynode.SubNodeList;
            int length = ms.Count;
            for (int i = 0; i < length; i++) {
                MyTreeNode mnode = ms[i];
                // The bound check comes first so myNodeNames[index] is never read past the end of
                // the path. A child whose name differs is skipped, and the loop moves on to its
                // siblings.
                if (index < myNodeNames.Length && myNodeNames[index].Equals(mnode.NodeName)) {
                    if (mnode.SubNodeList.Count != 0) {
                        addSmartDownCount(mnode, myNodeNames, index + 1, ref count);
                        break;
                    }
                    count = count + mnode.SmartDownDic.Count;
                    break;
                } else if (index >= myNodeNames.Length) {
                    if (mnode.SubNodeList.Count != 0) {
                        addSmartDownCount(mnode, myNodeNames, index + 1, ref count);
                    } else {
                        count = count + mnode.SmartDownDic.Count;
                    }
                }
            }
            ms = null;
        }

        /// <summary>
        /// Merges the children of fromNode into rootNode recursively, matching existing TreeNodes
        /// by Name, so repeated calls add only nodes not yet shown. A missing child is inserted
        /// before the first existing sibling that ranks after it in an ordering string chosen by
        /// the branches below. If no sibling ranks after it, the child is appended. xinghao is
        /// passed down unchanged and only decides which model ordering applies at the level whose
        /// rootNode.Name equals it.
        /// </summary>
        public void diguiAddTreeNode(TreeNode rootNode, MyTreeNode fromNode, string xinghao) {
            try {
                // Each model flag is true only when the requested model and the current tree node
                // name the same model. The model-specific orderings therefore apply just to the
                // direct children of that model's own node. The first three flags compare exactly;
                // the rest ignore case and spaces on both sides.
                bool flagH3 = xinghao.Equals("视频学习机H3") && rootNode.Name.Equals("视频学习机H3");
                bool flagH2 = xinghao.Equals("视频学习机H2") && rootNode.Name.Equals("视频学习机H2");
                bool flagH1 = xinghao.Equals("视频学习机H1") && rootNode.Name.Equals("视频学习机H1");
                bool flagB2 = xinghao.ToLower().Replace(" ", "").Equals(B2Name) && rootNode.Name.ToLower().Replace(" ", "").Equals(B2Name);
                bool flagB3 = xinghao.ToLower().Replace(" ", "").Equals(B3Name) && rootNode.Name.ToLower().Replace(" ", "").Equals(B3Name);
                bool flagE9000 = xinghao.ToLower().Replace(" ", "").Equals(E9000Name) && rootNode.Name.ToLower().Replace(" ", "").Equals(E9000Name);
                bool flagH500 = xinghao.ToLower().Replace(" ", "").Equals(H500Name) && rootNode.Name.ToLower().Replace(" ", "").Equals(H500Name);
                bool flagH400 = xinghao.ToLower().Replace(" ", "").Equals(H400Name) && rootNode.Name.ToLower().Replace(" ", "").Equals(H400Name);
                bool flagT800 = xinghao.ToLower().Replace(" ", "").Equals(T800Name) && rootNode.Name.ToLower().Replace(" ", "").Equals(T800Name);
                bool flagT2000 = xinghao.ToLower().Replace(" ", "").Equals(T2000Name) && rootNode.Name.ToLower().Replace(" ", "").Equals(T2000Name);
                // The children are walked in their stored order. A tie in rank never causes an
                // insert, so siblings of equal rank keep their source order.
                int mi = fromNode.SubNodeList.Count;
                for (int i = 0; i < mi; i++) {
                    MyTreeNode mnode = fromNode.SubNodeList[i];
                    TreeNode cnode = null;
                    TreeNodeCollection rnodes = rootNode.Nodes;
                    int length = rnodes.Count;
                    // Linear search by Name, the key that identifies a node across merges. Text is
                    // not used here because it may carry a count or status suffix added elsewhere.
                    for (int j = 0; j < length; j++) {
                        TreeNode node = rnodes[j];
                        if (node.Name.Equals(mnode.Name)) {
                            cnode = node;
                            break;
                        }
                    }
                    if (cnode == null) {
                        TreeNode insertNode = null;
                        // The else-if chain is ordered, and at most one rule runs. A child whose
                        // own name contains 年级 is ranked by grade before any rule based on the
                        // parent's name is tried.
                        if (mnode.NodeName.Contains("年级")) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                string s1 = "";
                                string s2 = "";
                                // Only part of the name is compared. Three- or five-character
                                // names are ranked whole. Seven-character names lose their first
                                // four characters on both sides. Names ending in "年级)" use the
                                // three characters before the closing parenthesis. Any other shape
                                // leaves s1 and s2 empty; IndexOf of an empty string returns 0 for
                                // both, so b > a fails and the node is appended. An existing
                                // sibling shorter than these offsets makes Remove or Substring
                                // throw, which ends the merge through the outer catch.
                                if (mnode.NodeName.EndsWith("年级")) {
                                    if (mnode.NodeName.Length == 3 || mnode.NodeName.Length == 5) {
                                        s1 = node.Text;
                                        s2 = mnode.NodeName;
                                    } else if (mnode.NodeName.Length == 7) {
                                        s1 = node.Text.Remove(0, 4);
                                        s2 = mnode.NodeName.Remove(0, 4);
                                    }
                                } else if (mnode.NodeName.EndsWith("年级)")) {
                                    s1 = node.Text.Substring(node.Text.Length - 4, 3);
                                    s2 = mnode.NodeName.Substring(mnode.NodeName.Length - 4, 3);
                                }
                                // A text missing from school is ranked 100000, after every listed
                                // text. Example: a new node ranked 12 against a sibling ranked 30
                                // is inserted before that sibling. An unknown new node (100000)
                                // never beats any sibling and goes to the end, as does one that
                                // only ties.
                                int b = school.IndexOf(s1) == -1 ? 100000 : school.IndexOf(s1);
                                int a = school.IndexOf(s2) == -1 ? 100000 : school.IndexOf(s2);
                                // An existing 中考总复习 sibling is ranked just after the start of 九年级
                                // in school. Grades found at or before 九年级 are therefore inserted
                                // ahead of it.
                                if (s1.Equals("中考总复习")) {
                                    b = school.IndexOf("九年级") + 1;
                                }
                                if (b > a) {
                                    // Inserting at j puts the new node directly before the first
                                    // sibling that ranks after it. Siblings stay in list order as
                                    // long as they were all added through this method.
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (fromNode.NodeName.Equals(HGZXTGKTU1011) || (mnode.NodeName.StartsWith("初") && mnode.NodeName.Length == 2)) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                int b = school5.IndexOf(node.Text) == -1 ? 100000 : school5.IndexOf(node.Text);
                                int a = school5.IndexOf(mnode.NodeName) == -1 ? 100000 : school5.IndexOf(mnode.NodeName);
                                if (b > a) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (fromNode.NodeName.Equals("黄冈中学基础课堂")) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                int b = school4.IndexOf(node.Text) == -1 ? 100000 : school4.IndexOf(node.Text);
                                int a = school4.IndexOf(mnode.NodeName) == -1 ? 100000 : school4.IndexOf(mnode.NodeName);
                                if (b > a) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (fromNode.NodeName.StartsWith("英语动漫点读") || fromNode.NodeName.StartsWith("英语点读")) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                int b = school.IndexOf(node.Text) == -1 ? 100000 : school.IndexOf(node.Text);
                                int a = school.IndexOf(mnode.NodeName) == -1 ? 100000 : school.IndexOf(mnode.NodeName);
                                if (b > a) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (fromNode.NodeName.EndsWith("年级") || fromNode.NodeName.EndsWith("班") || fromNode.NodeName.EndsWith("课程") || fromNode.NodeName.Contains("必修")) {
                            // Children of grade, class, course or required-module parents are
                            // ranked by subjectStr first. flag records whether that ranking placed
                            // the node.
                            bool flag = false;
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                int b = subjectStr.IndexOf(node.Text) == -1 ? 100000 : subjectStr.IndexOf(node.Text);
                                int a = subjectStr.IndexOf(mnode.NodeName) == -1 ? 100000 : subjectStr.IndexOf(mnode.NodeName);
                                if (b > a) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    flag = true;
                                    break;
                                }
                            }
                            // When the subject ordering placed nothing, the publisher ordering in
                            // SearchHelp.allpublish is tried, but only when it has been filled. An
                            // empty string leaves the node to be appended.
                            if (!flag) {
                                if (!SearchHelp.allpublish.Equals("")) {
                                    for (int j = 0; j < length; j++) {
                                        string str = SearchHelp.allpublish;
                                        TreeNode node = rnodes[j];
                                        int b = str.IndexOf(node.Text) == -1 ? 100000 : str.IndexOf(node.Text);
                                        int a = str.IndexOf(mnode.NodeName) == -1 ? 100000 : str.IndexOf(mnode.NodeName);
                                        if (b > a) {
                                            insertNode = rnodes.Insert(j, mnode.NodeName);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (fromNode.NodeName.Equals("点读资料") || fromNode.NodeName.Equals("视频辅导")) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                int b = school.IndexOf(node.Text) == -1 ? 100000 : school.IndexOf(node.Text);
                                int a = school.IndexOf(mnode.NodeName) == -1 ? 100000 : school6.IndexOf(mnode.NodeName);
                                if (b > a) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (fromNode.NodeName.Equals(HGZXTGKTU0910)) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                int b = school6.IndexOf(node.Text) == -1 ? 100000 : school6.IndexOf(node.Text);
                                int a = school6.IndexOf(mnode.NodeName) == -1 ? 100000 : school6.IndexOf(mnode.NodeName);
                                if (b > a) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        } 
                        else if (fromNode.NodeName.Equals("新东方新概念英语") || fromNode.NodeName.Equals("新概念英语")) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                int b = school3.IndexOf(node.Text) == -1 ? 100000 : school3.IndexOf(node.Text);
                                int a = school3.IndexOf(mnode.NodeName) == -1 ? 100000 : school3.IndexOf(mnode.NodeName);
                                if (b > a) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (fromNode.NodeName.Equals("预置词典") || fromNode.NodeName.Equals("词典音库")) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                int b = otherStr.IndexOf(node.Text) == -1 ? 100000 : otherStr.IndexOf(node.Text);
                                int a = otherStr.IndexOf(mnode.NodeName) == -1 ? 100000 : otherStr.IndexOf(mnode.NodeName);
                                if (b > a) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        } else if (fromNode.NodeName.Equals("黄冈中学内部教辅")) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                int b = testExciseStr.IndexOf(node.Text) == -1 ? 100000 : testExciseStr.IndexOf(node.Text);
                                int a = testExciseStr.IndexOf(mnode.NodeName) == -1 ? 100000 : testExciseStr.IndexOf(mnode.NodeName);
                                if (b > a) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (fromNode.NodeName.Equals("新东方小学基础词汇") || fromNode.NodeName.Equals("基础词汇") || fromNode.NodeName.Equals("新东方课堂") || fromNode.NodeName.StartsWith("新东方词汇")) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                string s1 = node.Text;
                                string s2 = mnode.NodeName;
                                int b = school2.IndexOf(s1) == -1 ? 100000 : school2.IndexOf(s1);
                                int a = school2.IndexOf(s2) == -1 ? 100000 : school2.IndexOf(s2);
                                if (b > a) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (flagH3) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                if (h3Type.IndexOf(getNodeTextByNodeName(node.Name)) > h3Type.IndexOf(mnode.NodeName)) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (flagH2) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                if (h2Type.IndexOf(getNodeTextByNodeName(node.Name)) > h2Type.IndexOf(mnode.NodeName)) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (flagH1) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                if (h1V2Type.IndexOf(getNodeTextByNodeName(node.Name)) > h1V2Type.IndexOf(mnode.NodeName)) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (flagB2) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                if (B2Type.IndexOf(getNodeTextByNodeName(node.Name)) > B2Type.IndexOf(mnode.NodeName)) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (flagB3) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                if (B3Type.IndexOf(getNodeTextByNodeName(node.Name)) > B3Type.IndexOf(mnode.NodeName)) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (flagE9000) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                if (E9000Type.IndexOf(getNodeTextByNodeName(node.Name)) > E9000Type.IndexOf(mnode.NodeName)) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (flagH500) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                if (H500Type.IndexOf(getNodeTextByNodeName(node.Name)) > H500Type.IndexOf(mnode.NodeName)) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (flagH400) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                if (H400Type.IndexOf(getNodeTextByNodeName(node.Name)) > H400Type.IndexOf(mnode.NodeName)) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (flagT800) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                if (T800Type.IndexOf(getNodeTextByNodeName(node.Name)) > T800Type.IndexOf(mnode.NodeName)) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        else if (flagT2000) {
                            for (int j = 0; j < length; j++) {
                                TreeNode node = rnodes[j];
                                if (T2000Type.IndexOf(getNodeTextByNodeName(node.Name)) > T2000Type.IndexOf(mnode.NodeName)) {
                                    insertNode = rnodes.Insert(j, mnode.NodeName);
                                    break;
                                }
                            }
                        }
                        // Either no rule applied or no sibling ranked after the new node, so it
                        // goes at the end.
                        if (insertNode == null) {
                            insertNode = rnodes.Add(mnode.NodeName);
                        }
                        // The Name copied here is what the lookup above matches on in later
                        // merges. Tag carries the source data that setCourseDetail reads.
                        insertNode.Name = mnode.Name;
                        insertNode.Tag = mnode.Tag;
                        insertNode.ImageIndex = 0;
                        insertNode.SelectedImageIndex = 0;
                        cnode = insertNode;
                    } else if (mnode.Tag is String) {
                        // A node listed by chapter may have new courses: it is grouped again when shown.
                        cnode.Tag = mnode.Tag;
                    }
                    // Recursion goes into the matched or newly created child, so the whole subtree
                    // is merged. Any exception aborts the rest of the merge and is traced, and
                    // nodes added so far stay in place.
                    diguiAddTreeNode(cnode, mnode, xinghao);
                }
            } catch (Exception ex) {
                // Logged only; the caller gets no signal that the merge stopped early.
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
        }


        /// <summary>
        /// Rebuilds whichever view listName currently names: the model picture views, the download
        /// or recent-update tabs, the search list, a self-defined node, or otherwise the selected
        /// node's course table. Nothing is rebuilt when no branch matches and no node is selected.
        /// Open hover panels are closed first, through their own leave handlers called with null
        /// arguments.
        /// </summary>
        public void reloadCourseList() {
            if (diskForShow != null && diskForShow.Visible) {
                diskForShow_MouseLeave(null, null);
            }
            if (zCMDisk != null && zCMDisk.Visible) {
                zCMDisk_MouseLeave(null, null);
            }
            // setColumnWidth is false for the whole rebuild and set back only at the end. If a
            // branch throws, it stays false.
            setColumnWidth = false;
            if (listName.Equals("jixing") || listName.Equals("wangge")) {
                showAllXinghaoPic();
            } else if (listName.StartsWith("下载DownLoad")) {
                setTabTableCourse(listName);
            } else if (listName.StartsWith("最近更新")) {
                setTabTableCourse(listName);
            } else if (listName.Equals(searchList)) {
                setTableModel();
            } else if (treeViewDataList.SelectedNode != null && treeViewDataList.SelectedNode.Name.StartsWith(selfSetStr)) {
                setSelfDefiDetail(treeViewDataList.SelectedNode);
                topCheckBox.Checked = false;
            } else if (treeViewDataList.SelectedNode != null) {
                setCourseDetail(treeViewDataList.SelectedNode);
            }
            setColumnWidth = true;
        }

        public delegate void SetProgressTextDelegate(string value);
        /// <summary>
        /// Sets the progress label text from any thread. Off the UI thread it polls every 5 ms
        /// until the control's handle exists, because Invoke needs one. It then blocks until the UI
        /// thread has run this same method. If the handle is never created, the caller waits
        /// forever. Setting the text does not make the label visible.
        /// </summary>
        public void setProgressText(string value) {
            if (InvokeRequired) {
                while (!IsHandleCreated) {
                    Thread.Sleep(5);
                }
                Invoke(new SetProgressTextDelegate(setProgressText), new object[] { value });
            } else {
                getProgressLabel().Text = value;
            }
        }

        /// <summary>
        /// Creates the progress label on first use, hidden and showing "0%", and adds it to panel1.
        /// Later calls return that same instance, so every caller shares one label.
        /// </summary>
        public Label getProgressLabel() {
            if (progressLabel == null) {
                progressLabel = new Label();
                progressLabel.AutoSize = true;
                progressLabel.ForeColor = Color.Green;
                progressLabel.Name = "progressLabel";
                progressLabel.Text = "0%";
                progressLabel.Visible = false;
                panel1.Controls.Add(progressLabel);
                progressLabel.Location = new Point(56, 3);
                progressLabel.Size = new Size(17, 12);
            }
            return progressLabel;
        }

        public delegate void AddSelfProgressDelegate(string value, string xinghao, bool addTreeNodeFlag);

        /** 添加自定义进度条
         */
        public void addSelfProgress(string value, string xinghao, bool addTreeNodeFlag) {
            // Worker threads post the update with BeginInvoke and return without waiting. A final
            // "100%" waits, polling every 50 ms, for the control's handle so the completion text
            // is applied. Any other value is dropped when no handle exists yet.
            if (InvokeRequired) {
                if (value.Equals("100%")) {
                    while (!IsHandleCreated) {
                        Thread.Sleep(50);
                    }
                } else if (!IsHandleCreated) {
                    return;
                }
                BeginInvoke(new AddSelfProgressDelegate(addSelfProgress), new object[] { value, xinghao, addTreeNodeFlag });
                return;
            }
            try {
                // The self-defined entries live under the last root node of the tree. Intermediate
                // progress is drawn only while that node is expanded; "100%" is applied even when
                // it is collapsed. An empty tree makes the index -1 and throws, and the empty
                // catch ignores that like any other failure here.
                TreeNode pNode = treeViewDataList.Nodes[treeViewDataList.Nodes.Count - 1];
                if (pNode.IsExpanded || value.Equals("100%")) {
                    TreeNode cNode = null;
                    foreach (TreeNode node in pNode.Nodes) {
                        // Children are named selfSetStr + ";" + model, and the visible text is
                        // everything after the first ';'. Example: a node named
                        // "<selfSetStr>;T800" at "45%" shows "T800      45%" in green, and at
                        // "100%" it shows "T800" in black.
                        if (node.Name.Equals(selfSetStr + ";" + xinghao)) {
                            cNode = node;
                            break;
                        }
                    }
                    if (cNode != null) {
                        if (value.Equals("100%")) {
                            cNode.ForeColor = Color.Black;
                            cNode.Text = cNode.Name.Substring(cNode.Name.IndexOf(";") + 1);
                        } else {
                            cNode.ForeColor = Color.Green;
                            cNode.Text = cNode.Name.Substring(cNode.Name.IndexOf(";") + 1) + "      " + value;
                        }
                    }
                }
            } catch (Exception e) {
            }
        }

        /// <summary>
        /// Sets setCourseFlag, which later one-argument setCourseDetail calls reuse. The full list
        /// therefore stays shown on following selections until the flag is cleared. It then
        /// rebuilds the header and the selected node's table with every row.
        /// </summary>
        public void table_SeeAllClick(object sender, bool flag) {
            setCourseFlag = true;
            setTableHeader();
            setCourseDetail(treeViewDataList.SelectedNode, true);
        }

        /// <summary>
        /// Passes the stored setCourseFlag as showAll, so a "see all" choice made through
        /// table_SeeAllClick carries over to later selections.
        /// </summary>
        public void setCourseDetail(TreeNode node) {
            setCourseDetail(node, setCourseFlag);
        }

        /// <summary>
        /// Stops the running worker list first, even when node is null, then records node.Name in
        /// listName and rebuilds the table for it. The SmartDownModel list is gathered into
        /// commonDown.selectedSmartDownList, regrouped by unit when needed, and turned into rows.
        /// The node text then gets a count or a status suffix. The finally block refreshes the
        /// table even after an exception. A null node returns before the try, so none of that runs.
        /// </summary>
        public void setCourseDetail(TreeNode node, bool showAll) {
            if (!IsThreadsListEmpty) {
                StopThreadsList();
            }
            if (node == null) {
                return;
            }
            // Switches to the 资料库 tab unless tab index 1 is already active.
            if (tabPanel.OldBtnIndex != 1) {
                setTabView("资料库");
            }
            string str = node.Name;
            listName = str;
            disableBtn();
            // dic collects the distinct Course.Id values of rows actually added. Its size is the
            // file count shown when a filter is active.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try {
                treeViewDataList.Refresh();
                // Rows are added straight to table.TableModel, so it is created here when absent.
                if (table.TableModel == null) {
                    table.TableModel = new XPTable.Models.TableModel();
                }
                // The shared selection and filterDic are emptied on every call, so the list
                // reflects only this node.
                commonDown.selectedSmartDownList.Clear();
                filterDic.Clear();
                // The two free-video entries and their parent take fixed lists instead of the
                // catalogue. The parent shows the PC list, plus the machine list when it has both
                // children. Every other node is filled by getSmartDownList.
                if (str.Equals("视频播放;免费视频电脑播放")) {
                    if (commonDown.selectedSmartDownList == null) {
                        commonDown.selectedSmartDownList = new List<SmartDownModel>();
                    }
                    commonDown.selectedSmartDownList.AddRange(videoList);
                } else if (str.Equals("视频播放;免费视频机器播放")) {
                    if (commonDown.selectedSmartDownList == null) {
                        commonDown.selectedSmartDownList = new List<SmartDownModel>();
                    }
                    commonDown.selectedSmartDownList.AddRange(machineVideoDic.Values);
                }
                else if (str.Equals("视频播放")) {
                    if (commonDown.selectedSmartDownList == null) {
                        commonDown.selectedSmartDownList = new List<SmartDownModel>();
                    }
                    commonDown.selectedSmartDownList.AddRange(videoList);
                    if (node.Nodes.Count == 2) {
                        commonDown.selectedSmartDownList.AddRange(machineVideoDic.Values);
                    }
                }
                else {
                    getSmartDownList(node, node.Name);
                }
                // Regrouping by unit happens when the node's Tag is a string, or a MyTreeNode
                // whose Publish differs from nowPublish. A null Publish never triggers it.
                bool flagPublish = false;
                if (node.Tag != null && node.Tag is String) {
                    flagPublish = true;
                } else if (node.Tag != null && node.Tag is MyTreeNode) {
                    MyTreeNode mnode = node.Tag as MyTreeNode;
                    if (mnode.Publish != null && !mnode.Publish.Equals(nowPublish)) {
                        flagPublish = true;
                    }
                }
                if (flagPublish) {
                    getUnitSmartdownDic(commonDown.selectedSmartDownList, node);
                }
                table.BeginUpdate();
                bool isHasDownLoad = false;
                // isHasDownLoad is true when any URL is recorded in hastTableHasDownLoadForUrl; it
                // is passed to every addRowToTable call.
                if (commonDown.hastTableHasDownLoadForUrl.Count > 0) {
                    isHasDownLoad = true;
                }
                clearTable();
                // Both update times default to now. They are used only when SheetNewLastUpdateTime
                // exists and its first entry is not longlongTime; entry 0 is then the new time and
                // entry 1 the old one. Any exception while reading them, such as a one-element
                // array, turns the times off.
                bool hasSheetTime = true;
                DateTime newSheetTime = System.DateTime.Now;
                DateTime oldSheetTime = System.DateTime.Now;
                try {
                    if (SheetNewLastUpdateTime != null && SheetNewLastUpdateTime[0] != longlongTime) {
                        newSheetTime = SheetNewLastUpdateTime[0];
                        oldSheetTime = SheetNewLastUpdateTime[1];
                    } else {
                        hasSheetTime = false;
                    }
                } catch (Exception) {
                    hasSheetTime = false;
                }
                // Nodes of the 2009-2010 course show every row. For a level-4 node, the first
                // model fills the title, feature, recommendation and target header and switches to
                // LearnTarget mode, whose SearchContent holds only the bare row count. Otherwise
                // SearchContent is the usual file-count sentence. Models for which addRowToTable
                // returns null are not counted.
                if (str.Contains("黄冈中学提高课堂(2009-2010年课程)")) {
                    table.TableShowType = TableShowType.BlockShow;
                    showAll = true;
                    int j = 0;
                    int length = commonDown.selectedSmartDownList.Count;
                    for (int i = 0; i < length; i++) {
                        SmartDownModel downModel = commonDown.selectedSmartDownList[i];
                        if (i == 0 && node.Level == 4) {
                            table.CourseTitle = downModel.CourseTitle;
                            table.Coursefeature = downModel.Coursefeature;
                            table.CourseRecommand = downModel.CourseRecommand;
                            table.TeachTarget = getNodeTextByNodeName(str);
                            table.TableShowType = TableShowType.LearnTarget;
                        }
                        Row row = addRowToTable(downModel, hasSheetTime, isHasDownLoad, oldSheetTime, newSheetTime, "");
                        if (row != null) {
                            table.TableModel.Rows.Add(row);
                            j++;
                        }
                    }
                    
                    if (table.TableShowType == TableShowType.LearnTarget) {
                        table.SearchContent = j.ToString();
                    } else {
                        table.SearchContent = "当前情况下，文件总数为：" + j + (filterText.Equals("") ? "" : " (" + filterText + ")");
                    }
                } else if (str.Contains("百度")) {
                    table.TableShowType = TableShowType.NotShow;
                    table.ButtonBaiduClick -= new EventHandler<XPTable.Models.Table.BaiduButtonClickEvent>(table_ButtonBaiduClick);
                    table.ButtonBaiduClick += new EventHandler<XPTable.Models.Table.BaiduButtonClickEvent>(table_ButtonBaiduClick);
                    table.ButtonBackClick -= new EventHandler(table_ButtonBackClick);
                    table.ButtonBackClick += new EventHandler(table_ButtonBackClick);
                    table.ButtonUpClick -= new EventHandler(table_ButtonUpClick);
                    table.ButtonUpClick += new EventHandler(table_ButtonUpClick);
                    table.ButtonDownClick -= new EventHandler(table_ButtonDownClick);
                    table.ButtonDownClick += new EventHandler(table_ButtonDownClick);
                    showAll = true;

                    int j = 0;
                    int length = commonDown.selectedSmartDownList.Count;
                    for (int i = 0; i < length; i++) {
                        SmartDownModel downModel = commonDown.selectedSmartDownList[i];
                        Row row = addRowToTable(downModel, hasSheetTime, isHasDownLoad, oldSheetTime, newSheetTime, "");
                        if (row != null) {
                            table.TableModel.Rows.Add(row);
                            j++;
                        }
                    }
                    table.searchBaiduContent = "当前情况下，文件总数为：" + j + (filterText.Equals("") ? "" : " (" + filterText + ")");
                    // The count appended to the node text is the full list size, which can exceed
                    // the rows added when some models produced no row.
                    node.Text = getNodeTextByNodeText(node.Text).Replace("  加载中...", "").Replace("  资料更新中...", "") + "（" + commonDown.selectedSmartDownList.Count + "）";

                } else {
                    // A node carrying a MyTreeNode tag is shown unit by unit, one
                    // addUnitRowToTable call per sub node. A unit that throws is skipped, and the
                    // rest still appear.
                    if (node.Tag != null && node.Tag is MyTreeNode) {// 全部显示
                        showAll = true;
                        table.TableShowType = TableShowType.BlockShow;
                        MyTreeNode mnode = node.Tag as MyTreeNode;
                        foreach (MyTreeNode mn in mnode.SubNodeList) {
                            try {
                                addUnitRowToTable(mn, hasSheetTime, isHasDownLoad, oldSheetTime, newSheetTime, dic);
                            } catch (Exception e) {
                            }
                        }
                    } else {
                        table.TableShowType = TableShowType.BlockShow;
                        // Without showAll the table is capped at 200 rows, but lists of up to 200
                        // items and leaf nodes are shown in full anyway. Example: 350 items under
                        // a node with children add rows 0 to 199, show the 200-row notice, and
                        // later trim the list to 200.
                        if ((!showAll && commonDown.selectedSmartDownList.Count < 201) || node.Nodes.Count == 0) {
                            showAll = true;
                        }
                        int m = commonDown.selectedSmartDownList.Count;
                        for (int i = 0; i < m; i++) {
                            if (!showAll && i == 200) {
                                break;
                            }
                            SmartDownModel downModel = commonDown.selectedSmartDownList[i];
                            // addRowToTable may return null; such a model adds no row and no id to
                            // dic.
                            Row row = addRowToTable(downModel, hasSheetTime, isHasDownLoad, oldSheetTime, newSheetTime, "");
                            if (row != null) {
                                if (!dic.ContainsKey(downModel.Course.Id)) {
                                    dic.Add(downModel.Course.Id, null);
                                }
                                table.TableModel.Rows.Add(row);
                            }
                        }
                    }
                    // An empty list leaves texts ending in "中..." unchanged. For a node whose text
                    // starts with the current model: a text already ending in "）" gets a count, 0
                    // here, when filtering, and otherwise the updating marker; a text without a
                    // count gets the loading marker. Other nodes get a count at once.
                    if (commonDown.selectedSmartDownList.Count == 0) {
                        if (!node.Text.EndsWith("中...")) {
                            if (node.Text.StartsWith(getXinghao())) {
                                if (node.Text.EndsWith("）")) {
                                    if (filterFlag) {
                                        int i = 0;
                                        if (!showAll || !filterText.Equals("")) {
                                            i = commonDown.selectedSmartDownList.Count;
                                        }
                                        // Both status markers are removed before the count is
                                        // appended in full-width brackets, so a marker never stays
                                        // next to the count.
                                        node.Text = getNodeTextByNodeText(node.Text).Replace("  加载中...", "").Replace("  资料更新中...", "") + "（" + i + "）";
                                    } else if (!node.Text.EndsWith("  资料更新中...")) {
                                        node.Text = getNodeTextByNodeText(node.Text) + "  资料更新中...";
                                    }
                                } else {
                                    node.Text = getNodeTextByNodeText(node.Text) + "  加载中...";
                                }
                            } else {
                                int i = 0;
                                if (!showAll || !filterText.Equals("")) {
                                    i = commonDown.selectedSmartDownList.Count;
                                }
                                node.Text = getNodeTextByNodeText(node.Text).Replace("  加载中...", "").Replace("  资料更新中...", "") + "（" + i + "）";
                            }
                        }
                    } else {
                        // A non-empty list shows its full size on the node, taken before any trim
                        // to 200.
                        int i = commonDown.selectedSmartDownList.Count;
                        if (!showAll || !filterText.Equals("")) {
                            i = commonDown.selectedSmartDownList.Count;
                        }
                        node.Text = getNodeTextByNodeText(node.Text).Replace("  加载中...", "").Replace("  资料更新中...", "") + "（" + i + "）";
                    }
                    // When filtering, the shown total is the number of distinct course ids among
                    // the added rows. Otherwise it is the size of the whole list.
                    if (showAll) {
                        if (!filterFlag) {
                            string str1 = "当前情况下，文件总数为：" + commonDown.selectedSmartDownList.Count + (filterText.Equals("") ? "" : " (" + filterText + ")");
                            table.SearchContent = str1;
                        } else {
                            string str1 = "当前情况下，文件总数为：" + dic.Count + (filterText.Equals("") ? "" : " (" + filterText + ")");
                            table.SearchContent = str1;
                        }
                    } else {
                        table.SearchContent = "当前列表只显示 200 条资料，点击查看全部";
                        if (commonDown.selectedSmartDownList != null && commonDown.selectedSmartDownList.Count > 200) {
                            // After the trim, commonDown.selectedSmartDownList holds at most the
                            // first 200 models, the same ones the table was built from.
                            commonDown.selectedSmartDownList.RemoveRange(200, commonDown.selectedSmartDownList.Count - 200);
                        }
                    }
                }
            } catch (Exception ex) {
                // Errors are traced only; the finally block still redraws whatever rows were
                // added.
                System.Diagnostics.Trace.TraceError(ex.ToString());
            } finally {
                // These steps run whether or not building the rows failed, so the disk panel,
                // list, column widths and table are refreshed in every case that reaches the try.
                showDiskShow();
                UpdateList();
                RefreshTable();
                table.EndUpdate();
                setTableAutoWidth();
                table.Refresh();
                dic.Clear();
            }
        }

        /// <summary>
        /// Decides whether a model passes the filter selection shown on softMainForm. Everything
        /// passes when no model has been chosen or when all four labels are empty. Otherwise each
        /// non-empty label must contain, as a substring, the matching value of the course: node2
        /// for the model, grade and subject names from Util, and the publisher found by number.
        /// Example: a grade label holding two grade names passes a course of either grade, and an
        /// empty looked-up value passes because Contains("") is true. Once flag turns false, the
        /// later checks are skipped.
        /// </summary>
        bool isShowFile(SmartDownModel sdm) {
            if (nowXinghao.Equals("请选择机型")) {
                return true;
            }
            if (softMainForm.labelGrade.Equals("") && softMainForm.labelSubject.Equals("") && softMainForm.labelPublisher.Equals("") && softMainForm.labelModel.Equals("")) {
                return true;
            }
            Course c = sdm.Course;
            string pub = Util.FindPublishByNumber(c.PublishNo.Equals("") ? "" : c.PublishNo);
            string gra = Util.GradeIntToString(c.Grade);
            string sub = Util.FindIntToSubject(c.Subject);
            string node2 = sdm.Node2;
            bool flag = true;
            if (flag && !softMainForm.labelModel.Equals("")) {
                flag &= softMainForm.labelModel.Contains(node2);
            }
            if (flag && !softMainForm.labelGrade.Equals("")) {
                flag &= softMainForm.labelGrade.Contains(gra);
            }
            if (flag && !softMainForm.labelSubject.Equals("")) {
                flag &= softMainForm.labelSubject.Contains(sub);
            }
            if (flag && !softMainForm.labelPublisher.Equals("")) {
                flag &= softMainForm.labelPublisher.Contains(pub);
            }
            return flag;
        }
        /// <summary>
        /// Returns the text after the last ';' of a tree node name, or the whole name when it has
        /// none. Example: "a;b;c" gives "c". The merge above uses it to rank siblings under a model
        /// node by their own segment.
        /// </summary>
        public string getNodeTextByNodeName(string nodeName) {
            if (!nodeName.Contains(";")) {
                return nodeName;
            }
            return nodeName.Substring(nodeName.LastIndexOf(";") + 1);
        }
    }
}
