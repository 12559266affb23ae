/*
 * Loads one model's courses on a background thread: it refreshes the in-memory course data, reads
 * the model's catalogue sheet row by row, hangs each known course on the model's tree and reports
 * progress in tenths. Afterwards it attaches the recommended-course branch for recommended models,
 * tells the control the load finished and, in update mode, passes the reread items on. StartThread
 * starts the work, StopThread asks it to end early and isAlive reports whether it still runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using common;
using MyDownloader.DownService;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// 在后台线程里从型号的目录表（.EDBC）读出课程，填进该型号的 MyTreeNode 树；
    /// 更新时只读取 DateSetArg.UpdateTime 以后加入的行
    /// </summary>
    public class ThreadAddTreenode
    {
        private DownloaderUserControl downloaderUserControl;
        private bool updateFlag;
        private MyTreeNode myTreeNode;
        private bool addTreeNodeFlag;
        private string xinghao;
        private DateSetArg dateSetArg;
        private Thread thread;
        private volatile bool stopFlag = false;
        /// <summary>
        /// Filled only in update mode, with every item reread, and handed to UpdateXMLFileByList
        /// once the read completes.
        /// </summary>
        private List<SmartDownModel> updatedList = new List<SmartDownModel>();
        private PublishUnitHelp publishUnitHelp;
        // 章节标题行读到的当前章、节，给其后的课程
        private ChaptersTitle chaptersTitle = new ChaptersTitle();
        /// <summary>
        /// Read once per loader; rows whose NODE2 is in this setting take their course from
        /// PublishUnitHelp rather than being added in AddRow.
        /// </summary>
        private string multiPublish = new ReadSynIni().ReadIniKeys("DownloadModel", "MulituePublish");
        // 更新时的重读（资料BBK或型号目录检查后）一个接一个读：都改写内存中共用的 allBBKFileDic
        private static readonly object updateReadLock = new object();

        public ThreadAddTreenode(DownloaderUserControl downloaderUserControl, bool updateFlag, MyTreeNode myTreeNode, bool addTreeNodeFlag, string xinghao, DateSetArg dateSetArg)
        {
            this.downloaderUserControl = downloaderUserControl;
            this.updateFlag = updateFlag;
            this.myTreeNode = myTreeNode;
            this.addTreeNodeFlag = addTreeNodeFlag;
            this.xinghao = xinghao;
            this.dateSetArg = dateSetArg;
            this.publishUnitHelp = new PublishUnitHelp(downloaderUserControl);
        }

        /// <summary>
        /// 型号名
        /// </summary>
        public string Xinghao
        {
            get { return this.xinghao; }
        }

        /// <summary>
        /// 读完后是否把树加到界面上
        /// </summary>
        public bool AddTreeNodeFlag
        {
            get { return this.addTreeNodeFlag; }
            set { this.addTreeNodeFlag = value; }
        }

        public void StartThread()
        {
            this.thread = new Thread(new ThreadStart(this.AddTreeNode));
            this.thread.IsBackground = true;
            this.thread.Start();
        }

        public void StopThread()
        {
            // Only a request: the loader notices it at the next row, closes the reader and returns
            // without reporting completion.
            this.stopFlag = true;
        }

        public bool isAlive()
        {
            return this.thread != null && this.thread.IsAlive;
        }

        private void AddTreeNode()
        {
            CommonDownClass commonDown = this.downloaderUserControl.commonDown;
            int count = 0;
            OleDbData oleDbData = null;
            if (this.updateFlag)
            {
                // Entered before the try, so the finally releases the lock only when it was taken;
                // update reads of different models thus run one after another.
                Monitor.Enter(updateReadLock);
            }
            try
            {
                this.downloaderUserControl.GetMyTreeNodeFromH2MachineDataThread();
                GetDataToMemory getDataToMemory = new GetDataToMemory(this.dateSetArg, this.updateFlag);
                if (this.updateFlag)
                {
                    getDataToMemory.getAllBBKData();
                }
                getDataToMemory.getRemainBBKData(this.xinghao);
                oleDbData = new ExcelOper().getMachineReader(this.dateSetArg.FileName, this.dateSetArg.SheetName, this.dateSetArg.UpdateTime);
                System.Data.Common.DbDataReader reader = oleDbData.OleDbDataReader;
                // total is the reader's row count, while count only rises for rows whose course
                // was added, so progress may stop short of the last tenth.
                int total = oleDbData.Count;
                int shown = 0;
                while (reader.Read())
                {
                    if (this.stopFlag)
                    {
                        // Returning here still runs the finally, which closes the connection and
                        // frees the lock, but the recommended-course step and the finished
                        // callback are skipped.
                        return;
                    }
                    if (this.AddRow(reader, commonDown))
                    {
                        count++;
                    }
                    // Progress is sent only at each new tenth: with total 200, count 20 gives
                    // 20*10/200 = 1 > 0, so "10%" goes out once; shown reaching 10 is never sent.
                    if (this.addTreeNodeFlag && total > 0 && count * 10 / total > shown)
                    {
                        shown = count * 10 / total;
                        if (shown < 10)
                        {
                            this.downloaderUserControl.addToTreenode(shown * 10 + "%", this.xinghao, count);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (oleDbData != null)
                {
                    oleDbData.closeCon();
                }
                if (this.updateFlag)
                {
                    Monitor.Exit(updateReadLock);
                }
            }
            // 推荐机型的树挂上推荐课程（等推荐课程读完），与 loadXinghaoTree 取缓存时一样
            RecommandCourseHelp recommand = this.downloaderUserControl.RecommandCourseHelp;
            // Reached after a normal end or an error in the read, never after a stop. The model is
            // matched between commas and ignoring case, so ",A1,B2," matches a1 but not A.
            if (recommand != null && this.downloaderUserControl.recommandXinghaoStr.ToUpper().Contains("," + this.xinghao.ToUpper() + ","))
            {
                // Blocks until the recommended courses have finished loading.
                commonDown.recommandLoadOver.WaitOne();
                // The first branch of the recommended root is added only if this tree does not
                // already hold it.
                if (recommand.MyRootTreeNode.SubNodeList.Count > 0 && !this.myTreeNode.SubNodeList.Contains(recommand.MyRootTreeNode.SubNodeList[0]))
                {
                    this.myTreeNode.SubNodeList.Add(recommand.MyRootTreeNode.SubNodeList[0]);
                }
            }
            if (!this.stopFlag)
            {
                this.downloaderUserControl.ThreadAddTreenodeFinished(this.xinghao, count, this.addTreeNodeFlag);
                // 更新时重读的行：已下载的课程有了新版本时改下新文件
                if (this.updatedList.Count > 0)
                {
                    this.downloaderUserControl.UpdateXMLFileByList(this.updatedList);
                }
            }
        }

        /// <summary>
        /// 一行挂到树上：PublishUnitHelp.addToParentNode 按 NODE2..NODE5 建节点（高中必修N 为年级名）；多版本出版社
        /// （Syn.ini [DownloadModel] MulituePublish）的行由它挂上课程，章节取自其前的章节标题行（chapters_0..2
        /// 有值的行，不是课程），节点标为“分章节显示”；其他出版社的课程它不挂，挂在这里。课程资料取自内存中的 allBBKFileDic
        /// </summary>
        private bool AddRow(System.Data.Common.DbDataReader reader, CommonDownClass commonDown)
        {
            // Column 5 holds the file ID; rows whose ID is not in allBBKFileDic add nothing and do
            // not count.
            string fileId = reader[5].ToString();
            if (!commonDown.allBBKFileDic.ContainsKey(fileId))
            {
                return false;
            }
            // This first pass builds the nodes on the real tree and, for multi-publish rows,
            // carries chapter state from row to row in chaptersTitle.
            this.publishUnitHelp.addToParentNode(reader, 1, this.myTreeNode, this.chaptersTitle, this.multiPublish);
            // 同一行在空的根上再走一遍，得出它的节点路径，找到树上的那个节点
            MyTreeNode path = new MyTreeNode();
            path.NodeName = this.myTreeNode.NodeName;
            this.publishUnitHelp.addToParentNode(reader, 1, path, new ChaptersTitle(), "");
            MyTreeNode parent = this.myTreeNode;
            // The throwaway root holds a single chain, one child per level, so following it and
            // looking each name up under the real tree ends at the node built for this row.
            while (path.SubNodeList.Count > 0)
            {
                path = path.SubNodeList[0];
                parent = parent.findSubTreeNodeByNodeName(path.NodeName);
            }
            SmartDownModel smartDown;
            // A substring test on the whole setting string, so an empty NODE2, or a name contained
            // in a listed one, also takes this branch.
            if (this.multiPublish.Contains(reader["NODE2"].ToString()))
            {
                // 章节标题行不是课程，没有挂上
                if (!parent.SmartDownDic.TryGetValue(fileId, out smartDown))
                {
                    // Returning false keeps a chapter title row out of the count and out of
                    // updatedList.
                    return false;
                }
            }
            else
            {
                smartDown = NewSmartDownModel(reader, commonDown.allBBKFileDic[fileId], this.xinghao);
                parent.addSmartDownToDic(smartDown);
            }
            if (this.updateFlag)
            {
                this.updatedList.Add(smartDown);
            }
            return true;
        }

        /// <summary>
        /// 目录表的一行（NODE1..NODE5、FILEID、MACHINEPATH、SN、chapters_0..2）和它的课程组成一个下载项；
        /// 节点名为半角，去掉换行，“;”换成“-”，空层以下为空
        /// </summary>
        internal static SmartDownModel NewSmartDownModel(System.Data.Common.DbDataReader reader, Course course, string xinghao)
        {
            SmartDownModel smartDown = new SmartDownModel();
            smartDown.Course = course;
            // Node1 is always the given model name, not column 0; columns 6 to 10 give the machine
            // path, SN and three chapter levels.
            smartDown.Node1 = xinghao;
            smartDown.MachinePath = reader[6].ToString();
            smartDown.SN = reader[7].ToString();
            smartDown.Chapters_0 = Util.ChapterStringOperator(reader[8].ToString());
            smartDown.Chapters_1 = Util.ChapterStringOperator(reader[9].ToString());
            smartDown.Chapters_2 = Util.ChapterStringOperator(reader[10].ToString());
            string[] nodeNames = new string[] { "", "", "", "" };
            // Columns 1 to 4 fill Node2 to Node5 and stop at the first empty one, so with "Grade
            // 7", "" and "Unit 1" only Node2 is set and the rest stay empty.
            for (int column = 1; column <= 4; column++)
            {
                // Trimming comes before the empty test, so a cell holding only spaces also ends
                // the path.
                string nodeName = Util.ToDBC(reader[column].ToString()).Trim().Replace("\r\n", "").Replace(";", "-");
                if (nodeName.Equals(""))
                {
                    break;
                }
                nodeNames[column - 1] = nodeName;
            }
            smartDown.Node2 = nodeNames[0];
            smartDown.Node3 = nodeNames[1];
            smartDown.Node4 = nodeNames[2];
            smartDown.Node5 = nodeNames[3];
            return smartDown;
        }
    }
}
