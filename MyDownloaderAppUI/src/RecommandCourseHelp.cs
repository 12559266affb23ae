/*
 * Builds an in-memory tree of recommended courses from the rows of a local data file, then copies
 * it into the control's TreeView. Each row's NODE2–NODE5 columns give a path below a root node.
 * The row's file id picks a course from commonDown.allBBKFileDic, which is wrapped in a
 * SmartDownModel and attached to the deepest non-empty node. The constructor starts a background
 * thread for the full load. When that load ends, refreshTreeView is marshalled to the UI thread
 * for some device models, and commonDown.recommandLoadOver is set. A dated overload adds only rows
 * whose ADDTIME is at or after a given value.
 */
using System;
using System.Data.OleDb;
using MyDownloader.DownService;
using common;
using System.Windows.Forms;
using System.Threading;

namespace MyDownloader.App.UI
{
    public class RecommandCourseHelp
    {
        /// <summary>
        /// Filled on a worker thread by the loaders and later merged into the TreeView; later dated
        /// loads add to this same tree rather than rebuilding it.
        /// </summary>
        private MyTreeNode myRootTreeNode;
        public MyTreeNode MyRootTreeNode
        {
            set { myRootTreeNode = value; }
            get { return myRootTreeNode; }
        }
        /// <summary>
        /// Sort order for the root's children: insertIntoParentNode places a new name by its
        /// character position in this string, so listed names come first in list order and unlisted
        /// ones go last.
        /// </summary>
        private string mytreenode1 = "中考课程,高考课程,初一课程,初二课程,初三课程,高一课程,高二课程,高三课程";
        /// <summary>
        /// Same kind of ordering string, used for children of a node whose Level() is 1.
        /// </summary>
        private string mytreenode2 = "语文,数学,理数,文数,英语,物理,化学,生物,政治,历史,地理";
        /// <summary>
        /// Counts every model added by setSmartDownList, across all nodes and loads;
        /// refreshTreeView shows it in the root's label.
        /// </summary>
        public int smartdownCount = 0;
        DownloaderUserControl downloaderUserControl;
        private CommonDownClass commonDown;
        /// <summary>
        /// Used as the root's NodeName and matched against the Name of the first TreeView node
        /// before merging.
        /// </summary>
        public static string 推荐课程 = "推荐课程";
        /// <summary>
        /// Path of the data file, set in the constructor and opened by both getMachineReader
        /// overloads.
        /// </summary>
        private string fileName;
        private string sheetName;

        public RecommandCourseHelp(DownloaderUserControl downloaderUserControl)
        {
            // The field has no initializer, so this test holds at every construction.
            if (myRootTreeNode == null)
            {
                this.downloaderUserControl = downloaderUserControl;
                commonDown = downloaderUserControl.commonDown;
                myRootTreeNode = new MyTreeNode();
                myRootTreeNode.NodeName = 推荐课程;
                fileName = commonDown.excelDirectory + "推荐课程.EDBC";
                sheetName = "推荐课程";
                
                if (!Util.isLoadRecormand)
                {
                    GetDataToMemory gdata = new GetDataToMemory();
                    gdata.getRecormandData();
                }
               
                // Starts the full load on a background thread, so the rest of the constructor runs
                // alongside it and the tree may still be empty when the constructor returns.
                loadRecommandCourseSleep();
                string excelFilePath = commonDown.excelDirectory + sheetName + ".EDBC";
                downloaderUserControl.machineExcelPath.Add(excelFilePath, DateTime.Now);
                if (!commonDown.readAccessOKDic.ContainsKey("推荐课程"))
                {
                    commonDown.readAccessOKDic.Add("推荐课程", true);
                }
                downloaderUserControl.UpdateExcelFile(excelFilePath);
            }
        }
        private delegate void RefreshTreeViewDelegate();

        /// <summary>
        /// Runs the full, unfiltered load without blocking the caller; IsBackground lets the
        /// process exit without waiting for it.
        /// </summary>
        public void loadRecommandCourseSleep()
        {
            Thread thread = new Thread(new ThreadStart(loadRecommandCourse));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Returns a reader over every row, sorted by ORDERNUM then SN, which fixes the order of
        /// each node's course list and so its SN numbers. The select's column order is used by
        /// index: 0–3 in addToParentNode, and 4, 5, 7, 8, 9 in setSmartDownList.
        /// </summary>
        public OleDbData getMachineReader()
        {
            OleDBProviderHelper oleDBProviderHelper = new OleDBProviderHelper(fileName);
            string sqlcmd = "select NODE2,NODE3,NODE4,NODE5,MACHINEPATH ,  FILEID ,SN,ORDERNUM,courseTitle,COURSEINFOMATION"
                + "   from [" + sheetName + "] order by [ORDERNUM],[SN]";
            OleDbData oleDbdata = oleDBProviderHelper.ExecuteQueryReturnReader(sqlcmd);
            return oleDbdata;
        }
        /// <summary>
        /// Reads every row into the tree with updateFlag false. An exception ends the loop silently
        /// but keeps the rows read so far, and finally closes the connection either way.
        /// </summary>
        public void loadRecommandCourse()
        {
            OleDbData oleDbdata = null;
            try
            {
                oleDbdata = getMachineReader();
                System.Data.Common.DbDataReader reader = oleDbdata.OleDbDataReader;
                while (reader.Read())
                {
                    addToParentNode(reader, 0, myRootTreeNode, false);
                }
            }
            catch (Exception e) { }
            finally
            {
                if (oleDbdata != null)
                {
                    oleDbdata.closeCon();
                }
            }
            // This is a substring test on one string, so any part of a listed model name, such as
            // H1, also passes; for other models the TreeView is not refreshed here.
            if ("BOOK2,BOOK3,视频学习机H1,视频学习机H2,视频学习机H3".Contains(downloaderUserControl.getXinghao()))
            {
                refreshTreeView();
            }
            // Set after the loop and the optional refresh whether or not reading failed, so a
            // waiter learns the load has finished.
            if (commonDown.recommandLoadOver != null)
            {
                commonDown.recommandLoadOver.Set();
            }
        }

        /// <summary>
        /// Same query limited to rows whose ADDTIME is at or after oldDateTime taken as text.
        /// Single quotes are doubled so the value stays inside the SQL string literal, e.g. O'x
        /// becomes O''x.
        /// </summary>
        public OleDbData getMachineReader(Object oldDateTime)
        {
            OleDBProviderHelper oleDBProviderHelper = new OleDBProviderHelper(fileName);

            string safeDateTime = Convert.ToString(oldDateTime).Replace("'", "''");

            string sqlcmd = "select NODE2 ,NODE3 ,NODE4,NODE5,MACHINEPATH , FILEID,SN,ORDERNUM,courseTitle,COURSEINFOMATION "
                + " from [" + sheetName + "] where "
                + "  ADDTIME >= '" + safeDateTime + "'"
                + "order by [ORDERNUM],[SN]";


            OleDbData oleDbdata = oleDBProviderHelper.ExecuteQueryReturnReader(sqlcmd);
            return oleDbdata;
        }
        /// <summary>
        /// Adds only the newer rows to the existing tree with updateFlag true; unlike the full
        /// load, it neither refreshes the TreeView nor sets recommandLoadOver.
        /// </summary>
        public void loadRecommandCourse(Object oldDateTime)
        {
            OleDbData oleDbdata = null;
            try
            {
                oleDbdata = getMachineReader(oldDateTime);
                System.Data.Common.DbDataReader reader = oleDbdata.OleDbDataReader;
                while (reader.Read())
                {
                    addToParentNode(reader, 0, myRootTreeNode, true);
                }
            }
            catch (Exception e) { }
            finally
            {
                if (oleDbdata != null)
                {
                    oleDbdata.closeCon();
                }
            }
        }
        public void loadRecommandCourseSleep(Object oldDateTime)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(loadRecommandCourse));
            thread.IsBackground = true;
            thread.Start(oldDateTime);
        }
        public void refreshTreeView()
        {
            // On a worker thread, this waits in 50 ms steps until the control has a window handle,
            // which BeginInvoke needs. It then queues this same method on the UI thread and
            // returns.
            if (downloaderUserControl.InvokeRequired)
            {
                while (!downloaderUserControl.IsHandleCreated)
                {
                    Thread.Sleep(50);
                }
                downloaderUserControl.BeginInvoke(new RefreshTreeViewDelegate(this.refreshTreeView));
                return;
            }
            // The merge happens only when the tree has more than one top-level node and the first
            // is named 推荐课程; otherwise nothing changes.
            if ((downloaderUserControl.TreeViewDataList.Nodes.Count > 1))
            {
                TreeNode tn = downloaderUserControl.TreeViewDataList.Nodes[0];
                {
                    if (!tn.Name.Equals(推荐课程))
                    {
                        return;
                    }

                    diguiAddTreeNode(tn, myRootTreeNode);
                    // The label becomes the text from getNodeTextByNodeText followed by the model
                    // count in full-width brackets, e.g. （12）.
                    tn.Text = downloaderUserControl.getNodeTextByNodeText(tn.Text) + "（" + smartdownCount + "）";
                    if (!tn.IsExpanded)
                    {
                        tn.EnsureVisible();
                        tn.Expand();
                    }
                    if (downloaderUserControl.listName != null && downloaderUserControl.listName.Equals(推荐课程))
                    {
                        downloaderUserControl.reloadCourseList();
                    }
                }
            }
        }

        /// <summary>
        /// Copies fromNode's children under rootNode recursively, reusing existing TreeNodes whose
        /// Name matches, so a second run adds only new nodes. Children with Type 1 are skipped
        /// together with their whole subtree. An exception stops the copy silently and leaves the
        /// nodes added so far.
        /// </summary>
        public void diguiAddTreeNode(TreeNode rootNode, MyTreeNode fromNode)
        {
            try
            {
                for (int i = 0, count = fromNode.SubNodeList.Count; i < count; i++)
                {
                    MyTreeNode childTreeNode = fromNode.SubNodeList[i];
                    TreeNode myCurrentNode = null;
                    TreeNodeCollection temlist = rootNode.Nodes;
                    for (int j = 0, countj = temlist.Count; j < countj; j++)
                    {
                        TreeNode temNode = temlist[j];
                        if (temNode.Name.Equals(childTreeNode.Name))
                        {
                            myCurrentNode = temNode;
                            break;
                        }
                    }
                    if (childTreeNode.Type != 1)
                    {
                        if (myCurrentNode == null)
                        {
                            myCurrentNode = temlist.Add(childTreeNode.NodeName);
                            myCurrentNode.Name = childTreeNode.Name;
                            myCurrentNode.Tag = childTreeNode.Tag;
                            myCurrentNode.ImageIndex = 10;
                            myCurrentNode.SelectedImageIndex = 10;
                        }
                        diguiAddTreeNode(myCurrentNode, childTreeNode);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Walks one row down the path columns: columnIndex 0–3 reads NODE2–NODE5, finding or
        /// creating the matching child of myNode. The course goes to myNode at the first empty
        /// column, or to the NODE5 node if all four are filled. For example, 高考课程, 数学, empty, empty
        /// attaches it to 数学 below 高考课程.
        /// </summary>
        public void addToParentNode(System.Data.Common.DbDataReader reader, int columnIndex, MyTreeNode myNode, bool updateFlag)
        {
            try
            {
                // ';' becomes '-' because ';' separates the parts of a node's Name path.
                string currentNodeName = Util.ToDBC(reader[columnIndex].ToString()).Trim().Replace("\r\n", "").Replace(";", "-");
                if (currentNodeName.Equals(string.Empty))
                {
                    setSmartDownList(reader, myNode, updateFlag);
                    return;
                }
                MyTreeNode current = null;
                foreach (MyTreeNode tempNode in myNode.SubNodeList)
                {
                    if (tempNode.Name.Equals(myNode.Name + ";" + currentNodeName))
                    {
                        current = tempNode;
                        break;
                    }
                }
                if (current == null)
                {
                    current = insertIntoParentNode(currentNodeName, myNode);
                }
                // Column 3 is the deepest level, so the course is attached here and the recursion
                // stops below it.
                if (columnIndex == 3)
                {
                    setSmartDownList(reader, current, updateFlag);
                }
                int newcolumnIndex = columnIndex + 1;
                if (newcolumnIndex < 4 && myNode != null)
                {
                    addToParentNode(reader, newcolumnIndex, current, updateFlag);
                }
            }
            catch (Exception ex)
            {

            }


        }

        /// <summary>
        /// Under parents at Level() 0 or 1, the new child is inserted before the first child whose
        /// name sits later in the catalog string; names missing from the catalog count as 100000.
        /// Example: children 初一课程 (position 10) and 高一课程 (25), new 初三课程 (20): 10−20 &lt; 0, then
        /// 25−20 = 5 &gt; 0, so it goes between them. Two unlisted names give 0, so the new one is
        /// appended.
        /// </summary>
        public MyTreeNode insertIntoParentNode(string text, MyTreeNode myNode)
        {
            MyTreeNode newTnode = null;
            int level = myNode.Level();
            if (level == 0 || level == 1)
            {
                for (int i = 0, count = myNode.SubNodeList.Count; i < count; i++)
                {
                    MyTreeNode childnode = myNode.SubNodeList[i];

                    String catalog = (level == 1 ? mytreenode2 : mytreenode1);
                    int cindex = (catalog.IndexOf(childnode.NodeName) == -1 ? 100000 : catalog.IndexOf(childnode.NodeName))
                        - (catalog.IndexOf(text) == -1 ? 100000 : catalog.IndexOf(text));
                    if (cindex > 0)
                    {
                        newTnode = new MyTreeNode();
                        myNode.SubNodeList.Insert(i, newTnode);
                        break;
                    }
                }
            }
            if (newTnode == null)
            {
                newTnode = new MyTreeNode();
                myNode.SubNodeList.Add(newTnode);
            }
            newTnode.ParentNode = myNode;
            newTnode.NodeName = text;
            return newTnode;
        }


        /// <summary>
        /// Wraps the course with the column 5 (FILEID) id in a SmartDownModel and adds it to
        /// myTreeNode; ids absent from allBBKFileDic are skipped.
        /// </summary>
        public void setSmartDownList(System.Data.Common.DbDataReader row, MyTreeNode myTreeNode, bool updateFlag)
        {

            string courseId = row[5].ToString();
            if (!commonDown.allBBKFileDic.ContainsKey(courseId))
            {
                return;
            }

            // An earlier dictionary entry for this id is dropped before the new one is added; the
            // list keeps what it already holds.
            if (myTreeNode.SmartDownDic.ContainsKey(courseId))
            {
                myTreeNode.SmartDownDic.Remove(courseId);
            }
            SmartDownModel smartDownModel = new SmartDownModel();
            smartDownModel.Course = commonDown.allBBKFileDic[courseId];
            try
            {
                string url = smartDownModel.Course.Url;
                // An empty Url returns here before the model is added or counted.
                if (url.Equals(""))
                {
                    return;
                }
                // Name part 0 (the root) always gives 推荐课程, and parts 1–3 give the NODE2–NODE4
                // values; any further part is not copied.
                string[] currentNodeList = myTreeNode.Name.Split(new char[] { ';' });
                for (int i = 0; i < currentNodeList.Length; i++)
                {

                    if (i == 0)
                    {
                        smartDownModel.Node1 = "推荐课程";
                    }
                    else if (i == 1)
                    {
                        smartDownModel.Node2 = currentNodeList[i];
                    }
                    else if (i == 2)
                    {
                        smartDownModel.Node3 = currentNodeList[i];
                    }
                    else if (i == 3)
                    {
                        smartDownModel.Node4 = currentNodeList[i].Replace("\r\n", "").Replace(";", "-");
                    }
                }
                // Numbers the models 1, 2, 3… within this node in reading order.
                smartDownModel.SN = (myTreeNode.SmartDownList.Count + 1).ToString();

                // Prefixes the shared course's FileName unless it already starts with 第 and
                // contains 讲 and two spaces, so a course reached again keeps its first number.
                // E.g. SN 3 and X gives 第3讲  X, stored in allBBKFileDic itself.
                string dname = commonDown.allBBKFileDic[courseId].FileName;
                if (!dname.StartsWith("第") || !dname.Contains("讲  "))
                {
                    commonDown.allBBKFileDic[courseId].FileName = "第" + smartDownModel.SN + "讲  " + dname;
                }

                // Node4 is set only when the node path has four parts. Otherwise it stays null,
                // and an empty folder name is used in its place.
                string node4 = smartDownModel.Node4 ?? "";
                // 文数 and 理数 share the folder 数学, and 历史, 地理 and 政治 share 史地政生; other values pass
                // through.
                if (node4.Equals("文数") || node4.Equals("理数"))
                {
                    node4 = "数学";
                }
                else if (node4.Equals("历史") || node4.Equals("地理") || node4.Equals("政治"))
                {
                    node4 = "史地政生";
                }

                string subjectTemp;
                // An empty Subject is derived once and stored back on the shared course.
                if (commonDown.allBBKFileDic[courseId].Subject.Equals(""))
                {
                    subjectTemp = Util.FindSubjectTostring(smartDownModel.Node3, smartDownModel.Node4, smartDownModel.Node5, commonDown.allBBKFileDic[courseId].FileName);
                    commonDown.allBBKFileDic[courseId].Subject = subjectTemp;
                }

                smartDownModel.MachinePath = row[4].ToString();

                // Places MACHINEPATH under the mapped folder, e.g. Node4 理数 and a\b give 数学\a\b.
                smartDownModel.MachinePath = node4 + "\\" + smartDownModel.MachinePath;
                smartDownModel.Ordernum = row[7].ToString();
                smartDownModel.CourseTitle = row[8].ToString().Replace("\r\n", "");
                // Cuts the title at its first ASCII '(', e.g. 函数(上) becomes 函数.
                if (smartDownModel.CourseTitle.Contains("("))
                {
                    smartDownModel.CourseTitle = smartDownModel.CourseTitle.Substring(0, smartDownModel.CourseTitle.IndexOf("("));
                }
                string coursef = row[9].ToString();

                // Split on '$' with empty parts dropped: A$B sets feature A and recommendation B,
                // and A alone sets feature A with an empty recommendation. Any other count leaves
                // both unset.
                if (!coursef.Equals(""))
                {
                    String[] clist = coursef.Split(new char[] {'$'}, StringSplitOptions.RemoveEmptyEntries);
                    if (clist.Length == 2)
                    {
                        smartDownModel.Coursefeature = clist[0];
                        smartDownModel.CourseRecommand = clist[1];
                    }
                    else if(clist.Length == 1)
                    {
                        smartDownModel.Coursefeature = clist[0];
                        smartDownModel.CourseRecommand = "";
                    }

                }
            }
            catch(Exception e)
            {

            }
            // Reached even when the try threw, so a partly filled model is still added and
            // counted; only the two early returns skip this.
            myTreeNode.SmartDownList.Add(smartDownModel);
            myTreeNode.SmartDownDic.Add(smartDownModel.Course.Id, smartDownModel);
            this.smartdownCount++;
        }
        private URLDESOperClass _uRLDESOperClass;
        private URLDESOperClass uRLDESOperClass
        {
            get
            {
                if (_uRLDESOperClass == null)
                {
                    _uRLDESOperClass = new URLDESOperClass();
                }
                return _uRLDESOperClass;
            }
        }
        /// <summary>
        /// Empty input returns empty without creating the decryptor; a null argument throws from
        /// the Equals call.
        /// </summary>
        private string DecryptString(string willEncryptString)
        {
            if (!willEncryptString.Equals(""))
                return uRLDESOperClass.DecryptString(willEncryptString);
            return "";
        }

    }
}
