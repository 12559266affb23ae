/*
 * Holds a root node with a fixed name and the logic that merges query rows into it. Construction
 * starts a thread that launches a background thread whose only work is setting endFlag, so endFlag
 * becomes true shortly after construction. addToParentNode walks a row's columns 0-4 down the
 * tree, normalizing grade labels, and at an empty cell or at column 5 hands the row to
 * setSmartDownList, which attaches the stored course for the row's FILEID. Rows carrying a chapter
 * heading update the caller's ChaptersTitle instead of being added, so rows must arrive in reading
 * order for later files to get the right chapter labels.
 */
using System;
using MyDownloader.DownService;
using common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Threading;
using System.Windows.Forms;

namespace MyDownloader.App.UI
{
    public class PublishUnitHelp
    {
        private MyTreeNode myRootTreeNode;
        /// <summary>
        /// 候选框节点
        /// </summary>
        public MyTreeNode MyRootTreeNode
        {
            get { return myRootTreeNode; }
            set { myRootTreeNode = value; }
        }
        /// <summary>
        /// Taken from the static DownloadGlobalStaticClass when the object is created;
        /// setSmartDownList looks course ids up in its allBBKFileDic.
        /// </summary>
        private CommonDownClass commonDown = DownloadGlobalStaticClass.commonDown;
        URLDESOperClass uRLDESOperClass = new URLDESOperClass();
        private DownloaderUserControl downloader;
        /// <summary>
        /// Set to true by loadPublishVideos on the background thread; nothing here resets it.
        /// </summary>
        public bool endFlag = false;
        public PublishUnitHelp(DownloaderUserControl downloaderUserControl)
        {
            // myRootTreeNode has no initializer, so this check is true for any new instance and
            // the root and loader thread are created every time.
            if (this.myRootTreeNode == null)
            {
                downloader = downloaderUserControl;
                this.myRootTreeNode = new MyTreeNode();
                this.myRootTreeNode.NodeName = "多版本排序";
                // This is a foreground thread, but it only starts the background loader and then
                // ends.
                Thread loadTreeNodeThread = new Thread(loadPublishVideosSleep);
                loadTreeNodeThread.Start();
            }
        }
        /// <summary>
        /// 带线程延时加载
        /// </summary>
        public void loadPublishVideosSleep()
        {
            Thread thread = new Thread(loadPublishVideos);
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// 获得所有版本信息
        /// </summary>
        public void loadPublishVideos()
        {
            // All the loader does: mark loading as finished.
            endFlag = true;
        }

        /// <summary>
        /// 将行添加到获得到的节点列表
        /// </summary>
        /// <param name="reader">sql读到的行</param>
        /// <param name="columnIndex">列数，从0开始</param>
        /// <param name="myNode">添加哪个节点的子列表</param>
        /// <param name="chaptersTitle">该文件所属章节</param>
        public void addToParentNode(System.Data.Common.DbDataReader reader, int columnIndex, MyTreeNode myNode, ChaptersTitle chaptersTitle, string Node2MultiPublish)
        {
            try
            {
                // The cell is only converted with Util.ToDBC; it is not trimmed or cleaned of ';'
                // before the name lookup.
                string columnString = common.Util.ToDBC( reader[columnIndex].ToString());
                if (columnString.StartsWith("高中必修"))
                {
                    // Substring(4) takes everything after the four-character prefix: 高中必修3 gives
                    // 3, which maps to 高中一年级; 5 to 8 map to 高中二年级; 0 or 9 and up keep the original
                    // text. A non-numeric or empty suffix makes Convert throw, and the catch drops
                    // the rest of this row.
                    int grade = Convert.ToInt32(columnString.Substring(4));
                    if (grade <= 4 && grade > 0)
                    {
                        columnString = "高中一年级";
                    }
                    else if (grade > 4 && grade < 9)
                    {
                        columnString = "高中二年级";
                    }
                }
                // Under a node whose Name ends in ';高中二年级', a 数学 cell becomes 理数, so at that grade
                // the subject is filed under a different label.
                if (myNode.Name.EndsWith(";高中二年级") && columnString.Equals("数学"))
                {
                    columnString = columnString.Replace("数学", "理数");
                }
                // Column 5 (FILEID) comes after the node columns, so there the row is stored on the
                // node of column 4.
                if (columnString.Equals("") || columnIndex == 5)
                {
                    // myNode is the node for the previous column, so an empty Node cell stores the
                    // row one level up; for example, an empty column 3 stores it on the column-2
                    // node.
                    this.setSmartDownList(reader, myNode, chaptersTitle, Node2MultiPublish);
                    return;
                }
                MyTreeNode curNode = null;
                foreach (MyTreeNode node in myNode.SubNodeList)
                {
                    // A child matches when its Name equals the parent's Name plus ';' plus the
                    // cell text, so repeated paths reuse one node.
                    if (node.Name.Equals(myNode.Name + ";" + columnString))
                    {
                        curNode = node;
                        break;
                    }
                }
                if (curNode == null)
                {
                    curNode = this.insertIntoParentNode(columnString, myNode);
                }
                int newColumnIndex = columnIndex + 1;
                // Column 4 recurses once more into column 5, which stores the row and returns, so
                // the walk ends there.
                if (newColumnIndex < 6 && myNode != null)
                {
                    this.addToParentNode(reader, newColumnIndex, curNode, chaptersTitle, Node2MultiPublish);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 将字符串内容加入到指定节点列表
        /// </summary>
        /// <param name="text">要加的字符串内容</param>
        /// <param name="myNode">将字符串加入到哪个节点列表</param>
        /// <returns>返回生成的节点</returns>
        public MyTreeNode insertIntoParentNode(string text, MyTreeNode myNode)
        {
            MyTreeNode mynode = null;
            // Locking on the parent serializes additions to the same SubNodeList when several
            // threads insert under one node.
            lock (myNode)
            {
                text = text.Trim();
                mynode = new MyTreeNode();
                myNode.SubNodeList.Add(mynode);
                mynode.ParentNode = myNode;
                mynode.NodeName = text;
                mynode.ParentNode = myNode;
            }
            return mynode;
        }

        /// <summary>
        /// 设置智能下载候选框对象
        /// </summary>
        /// <param name="row">候选框行数据</param>
        /// <param name="myTreeNode">候选框节点</param>
        /// <param name="chaptersTitle">章节</param>
        public void setSmartDownList(System.Data.Common.DbDataReader row, MyTreeNode myTreeNode, ChaptersTitle chaptersTitle, string Node2MultiPublish)
        {
            SmartDownModel myTreeNode_SmartDown = new SmartDownModel();
            // A row whose FILEID is not a key of allBBKFileDic is skipped entirely; the model
            // takes the Course stored there instead of building one from the row.
            String fileid = row["FILEID"].ToString();
            if (!commonDown.allBBKFileDic.ContainsKey(fileid))
            {
                return;
            }
            Course tag = commonDown.allBBKFileDic[fileid];
            myTreeNode_SmartDown.Course = tag;
            try
            {
                myTreeNode_SmartDown.Node1 = row["NODE1"].ToString();
                myTreeNode_SmartDown.Node2 = row["NODE2"].ToString();
                myTreeNode_SmartDown.Node3 = row["NODE3"].ToString();
                myTreeNode_SmartDown.Node4 = row["NODE4"].ToString();
                myTreeNode_SmartDown.Node5 = row["NODE5"].ToString();
                string machinePath = "";
                // Builds a fallback path from columns 1-4, each followed by '\', stopping at the
                // first empty one: A, B, empty gives A\B\. It is used only when MACHINEPATH is
                // empty.
                for (int i = 1; i < 5; i++)
                {
                    if (row[i].ToString().Equals(""))
                    {
                        break;
                    }
                    machinePath = machinePath + row[i].ToString() + @"\";
                }
                myTreeNode_SmartDown.MachinePath = row["MACHINEPATH"].ToString().Equals("") ? machinePath : row["MACHINEPATH"].ToString();
                // Contains is a substring test on Node2MultiPublish, so only rows whose Node2
                // appears in it are stored; an empty Node2 always passes.
                if (Node2MultiPublish.Contains(myTreeNode_SmartDown.Node2))
                {
                    // A row with any chapters_ column filled is a heading: it records the
                    // processed file name of its course as the current heading in chaptersTitle
                    // and returns without adding a model. A level-0 heading clears levels 1 and 2,
                    // and a level-1 heading clears level 2.
                    if (!row["chapters_0"].ToString().Equals("") || !row["chapters_1"].ToString().Equals("") || !row["chapters_2"].ToString().Equals(""))
                    {
                        if (!row["chapters_0"].ToString().Equals(""))
                        {
                            chaptersTitle.Chapters_0 = Util.ChapterStringOperator(tag.FileName);
                            chaptersTitle.Chapters_1 = "";
                            chaptersTitle.Chapters_2 = "";
                            chaptersTitle.Chapters_2_Change = false;
                        }
                        else if (!row["chapters_1"].ToString().Equals(""))
                        {
                            chaptersTitle.Chapters_1 = Util.ChapterStringOperator(tag.FileName);
                            chaptersTitle.Chapters_2 = "";
                            chaptersTitle.Chapters_2_Change = false;
                        }
                        else if (!row["chapters_2"].ToString().Equals(""))
                        {
                            chaptersTitle.Chapters_2 = Util.ChapterStringOperator(tag.FileName);
                            chaptersTitle.Chapters_2_Change = false;
                        }
                        else
                        {
                            chaptersTitle.Chapters_2 = Util.ChapterStringOperator(tag.FileName);
                            chaptersTitle.Chapters_2_Change = true;
                        }
                        return;
                    }
                    else
                    {
                        //加载教材目录
                        string chapters1 = "";
                        string chapters0 = "";
                        // For a file row, the current headings are shifted so the deepest ends in
                        // Chapters_2 and the one above it in Chapters_1. Example: headings 0=Ch1,
                        // 1=Sec1, 2 empty give chapters1=Sec1 and chapters0=Ch1, so the model gets
                        // Chapters_2=Sec1, Chapters_1=Ch1, Chapters_0 empty.
                        if (chaptersTitle.Chapters_2.Equals("") && !chaptersTitle.Chapters_1.Equals(""))
                        {
                            chapters1 = chaptersTitle.Chapters_1;
                        }
                        if (chaptersTitle.Chapters_2_Change)
                        {
                            chapters1 = chaptersTitle.Chapters_2;
                        }
                        if (!chapters1.Equals("") && !chaptersTitle.Chapters_0.Equals(""))
                        {
                            chapters0 = chaptersTitle.Chapters_0;
                        }

                        myTreeNode_SmartDown.Chapters_2 = chapters1.Equals("") ? chaptersTitle.Chapters_2 : chapters1;
                        myTreeNode_SmartDown.Chapters_1 = chapters0.Equals("") ? chaptersTitle.Chapters_1 : chapters0;
                        myTreeNode_SmartDown.Chapters_0 = chapters0.Equals("") ? chaptersTitle.Chapters_0 : "";
                        // When only a level-0 heading is set, e.g. 0=Ch1, it moves to Chapters_2
                        // and the model ends with Chapters_2=Ch1 and the other two empty.
                        if (myTreeNode_SmartDown.Chapters_2.Equals("") && myTreeNode_SmartDown.Chapters_1.Equals("") && !myTreeNode_SmartDown.Chapters_0.Equals(""))
                        {
                            myTreeNode_SmartDown.Chapters_2 = myTreeNode_SmartDown.Chapters_0;
                            myTreeNode_SmartDown.Chapters_0 = "";
                        }
                        // Headings 0=A, 1 empty, 2=C leave a gap; A moves up to Chapters_1, giving
                        // Chapters_2=C, Chapters_1=A.
                        if (!myTreeNode_SmartDown.Chapters_2.Equals("") && myTreeNode_SmartDown.Chapters_1.Equals("") && !myTreeNode_SmartDown.Chapters_0.Equals(""))
                        {
                            myTreeNode_SmartDown.Chapters_1 = myTreeNode_SmartDown.Chapters_0;
                            myTreeNode_SmartDown.Chapters_0 = "";
                        }
                    }
                    // The node gets a fixed Tag string and the model is added through
                    // addSmartDownToDic; this happens only for non-heading rows whose Node2 is in
                    // Node2MultiPublish.
                    myTreeNode.Tag = "分章节显示";
                    myTreeNode.addSmartDownToDic(myTreeNode_SmartDown);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 對字符進行解密
        /// </summary>
        /// <param name="willEncryptString"></param>
        /// <returns></returns>
        private string DecryptString(string willEncryptString)
        {
            // Delegates to the URLDESOperClass instance created along with this object.
            return this.uRLDESOperClass.DecryptString(willEncryptString);
        }
    }
}
