/*
 * Builds a tree of course nodes for one machine model from a local OleDb data file, merging the
 * rows into the root node taken from the downloader control. getMachineReader first copies the
 * file into the environment directory if it is absent, then selects every row whose machineIds
 * contains the model. Each row walks its five Node columns downward, reusing a child whose name
 * matches or creating one. The row's course data is stored as a SmartDownModel on the node where
 * the walk stops. One constructor loads on a background thread and the other on the calling
 * thread; both signal commonDown.baiduLoadOver in a finally block when loading ends.
 */
using System;
using System.Collections.Generic;
using MyDownloader.DownService;
using common;
using System.Data.Odbc;
using System.Threading;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;
using System.Data;

namespace MyDownloader.App.UI
{
    public class BaiduFilesAddToNode
    {
        /// <summary>
        /// Root that every row is merged into; it is the control's baiduNode itself, so loaded
        /// nodes appear directly under that shared node.
        /// </summary>
        private MyTreeNode myRootTreeNode;
        /// <summary>
        /// Shared download state; only its baiduLoadOver signal is used in this class.
        /// </summary>
        private CommonDownClass commonDown;

        public int smartdownCount = 0;
        private string fileName; //机种配置库Excel文件路径
        private string sheetName; //机种配置库Excel数据表名
        /// <summary>
        /// Model string used twice: as the LIKE filter on machineIds and as Node1 of every
        /// SmartDownModel built here.
        /// </summary>
        private string xinghao;
        DownloaderUserControl downloaderUserControl;

        #region 根据机种配置库，载入同步教材  || 根据机种配置库，获得推荐教材
        /// <summary>
        /// 根据机种配置库，载入同步教材
        /// </summary>
        /// <param name="xinghao">机种型号</param>
        public BaiduFilesAddToNode(DownloaderUserControl downloaderUserControl, string xinghao)
        {
            this.downloaderUserControl = downloaderUserControl;
            this.commonDown = downloaderUserControl.commonDown;
            this.myRootTreeNode = downloaderUserControl.baiduNode;
            // The root's NodeName is replaced with the control's current search string before
            // loading starts.
            this.xinghao = xinghao; myRootTreeNode.NodeName = downloaderUserControl. baiduSearStr;
            // The data file is read from the environment directory; getMachineReader copies it
            // there from the startup Config folder when it is absent.
            this.fileName = EnvironmentDirectory.GetEnvironmentDirectory() + "xue999.EDBC";
            this.sheetName = "TB_Resources";
            // Loading runs on a separate thread, so the constructor returns before the tree is
            // filled; commonDown.baiduLoadOver is set once it is done.
            this.loadRecommandCourseSleep();
        }
        /// <summary>
        /// 根据机种配置库，获得推荐教材
        /// </summary>
        /// <param name="xinghao">机种型号</param>
        /// <param name="type">值为machineCourseRecommand</param>
        public BaiduFilesAddToNode(DownloaderUserControl downloaderUserControl, string xinghao, string type)
        {
            this.downloaderUserControl = downloaderUserControl;
            this.commonDown = downloaderUserControl.commonDown;
            this.myRootTreeNode = downloaderUserControl.baiduNode;
            this.xinghao = xinghao;
            myRootTreeNode.NodeName = downloaderUserControl.baiduSearStr;
            this.fileName = EnvironmentDirectory.GetEnvironmentDirectory() + "xue999.EDBC";
            this.sheetName = "TB_Resources";
            // Unlike the other constructor, this loads on the calling thread, so the tree is
            // filled when construction returns.
            this.loadRecommandCourse();
        }
        /// <summary>
        /// 带线程延时加载
        /// </summary>
        public void loadRecommandCourseSleep()
        {
            Thread thread = new Thread(loadRecommandCourse);
            // As a background thread it does not keep the process alive if the application exits
            // mid-load.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 根据机种配置库 载入同步教材 机种库配置文件中的数据
        /// </summary>
        public void loadRecommandCourse()
        {
            OleDbData machineOleDbData = null;
            try
            {
                    // Any exception from opening or reading ends the load early; rows merged
                    // before it stay in the tree.
                    machineOleDbData = this.getMachineReader(xinghao);
               
                System.Data.Common.DbDataReader reader = machineOleDbData.OleDbDataReader;
                // Each row starts its walk at column 0 (Node2) under the root.
                while (reader.Read())
                {
                    this.addToParentNode(reader, 0, this.myRootTreeNode,false);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // The connection is closed even when reading failed.
                if (machineOleDbData != null)
                {
                    machineOleDbData.closeCon();
                }
                // Set runs in finally so anything waiting on the signal is released whether or not
                // the load succeeded.
                if (commonDown.baiduLoadOver != null)
                {
                    commonDown.baiduLoadOver.Set();
                }
            }
        }
        /// <summary>
        /// 获得机种配置库Excel中所有相关机种的数据
        /// </summary>
        /// <param name="xinghao">机种型号</param>
        /// <returns></returns>
        public OleDbData getMachineReader( string xinghao)
        {
            #region 将win7机子上不能写入Excel的文件 复制到用户目录下可写
            // An existing copy is never overwritten here; the copy only happens when the file is
            // missing.
            if (!File.Exists(fileName))
            {
                try
                {
                    File.Copy(Application.StartupPath + "/Config/EDBLKData/xue999.EDBC", fileName, true);
                }
                catch (Exception ex)
                {
                    try
                    {
                        if (!Directory.Exists(Application.StartupPath + "\\Config\\EDBLKData\\"))
                        {
                            DirectoryInfo dirinfo = new DirectoryInfo(Application.StartupPath + "\\Config\\EDBLKData\\");
                            File.Copy(Application.StartupPath + "\\Config\\EDBLKData\\xue999.EDBC", fileName, true);
                        }
                    }
                    catch (Exception exx)
                    {
                    }
                }
            }
            #endregion

            OleDBProviderHelper accessHelper = new OleDBProviderHelper(fileName);
            // Single quotes are doubled so the model text stays inside the SQL string literal;
            // null becomes an empty string.
            string safeXinghao = (xinghao ?? "").Replace("'", "''");
            // The column order is fixed because the other methods read by position: 0-4 are
            // Node2-Node6, 5 Id, 6 Url, through 16 machineIds. LIKE '%...%' is a substring match,
            // so model A1 also matches a row listing A10, and an empty model matches every row
            // with non-null machineIds.
            string sql = "select Node2,Node3,Node4,Node5,Node6,Id ,Url ,FileName,FileSize,UpdateTime,Grade,Publisher,Subject,ISBN,Edition,machinePath,machineIds  from [" + this.sheetName + "] where machineIds like  '%" + safeXinghao + "%';";
            // The returned object holds the open connection; loadRecommandCourse closes it with
            // closeCon.
            OleDbData reader = accessHelper.ExecuteQueryReturnReaderXue999(sql);
            return reader;
        }
        /// <summary>
        /// 将行添加到获得到的节点列表
        /// </summary>
        /// <param name="reader">sql读到的行</param>
        /// <param name="columnIndex">列数，从0开始</param>
        /// <param name="myNode">添加哪个节点的子列表</param>
        public void addToParentNode(System.Data.Common.DbDataReader reader, int columnIndex, MyTreeNode myNode,bool updateFlag)
        {
            try
            {
                // The cell goes through Util.ToDBC, is trimmed and stripped of CRLF, and ';'
                // becomes '-', so the text cannot add a separator to the ';'-joined names compared
                // below.
                string columnString = Util.ToDBC(reader[columnIndex].ToString()).Trim().Replace("\r\n", "").Replace(";", "-");
                // An empty cell ends the path and the row is stored on the current node. Example:
                // Node2=A, Node3=B, Node4 empty stores the row on root>A>B.
                if (columnString.Equals(""))
                {
                    this.setSmartDownList(reader, myNode,updateFlag);
                    return;
                }
                MyTreeNode curNode = null;
                // A child matches when its Name equals the parent's Name plus ';' plus the cell
                // text, so the same text under different parents gives different nodes, and
                // repeated paths reuse existing ones.
                foreach (MyTreeNode node in myNode.SubNodeList)
                {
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
                // Column 4 (Node6) is the deepest level, so a row with all five Node columns
                // filled is stored on its leaf here; the recursion then stops because the next
                // index, 5, fails the check below.
                if (columnIndex == 4)
                {
                    //保存智能下载
                    this.setSmartDownList(reader, curNode,updateFlag);
                }
                int newColumnIndex = columnIndex + 1;
                if (newColumnIndex < 5 && myNode != null)
                {
                    this.addToParentNode(reader, newColumnIndex, curNode,updateFlag);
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
            // Adds the child without checking for duplicates; addToParentNode searches for a match
            // first.
            MyTreeNode mynode = new MyTreeNode();
            myNode.SubNodeList.Add(mynode);
            mynode.ParentNode = myNode;
            mynode.NodeName = text;
            return mynode;
        }

        /// <summary>
        /// 设置智能下载候选框对象
        /// </summary>
        /// <param name="row">候选框行数据</param>
        /// <param name="myTreeNode">候选框节点</param>
        public void setSmartDownList(System.Data.Common.DbDataReader row, MyTreeNode myTreeNode,bool updateFlag)
        {
            // Values are read by position in the query's column order; Node1 is the model string,
            // not a column.
            SmartDownModel myTreeNode_SmartDown = new SmartDownModel();
            myTreeNode_SmartDown.Course = new Course();
            myTreeNode_SmartDown.Node1 = this.xinghao;
            myTreeNode_SmartDown.Node2 = row[0].ToString();
            myTreeNode_SmartDown.Node3 = row[1].ToString();
            myTreeNode_SmartDown.Node4 = row[2].ToString();
            myTreeNode_SmartDown.Node5 = row[3].ToString();
            myTreeNode_SmartDown.Node6 = row[4].ToString();
            string id = row[5].ToString();
            // Removing an entry with the same Id first keeps the final Add into SmartDownDic from
            // throwing on a repeated Id.
            if (myTreeNode.SmartDownDic.ContainsKey(id))
            {
                myTreeNode.SmartDownDic.Remove(id);
            }
            myTreeNode_SmartDown.Course.Id = id;
            try
            {
                string url = row[6].ToString();
                // A row with an empty Url adds nothing, although any earlier entry with its Id has
                // already been removed from the dictionary.
                if (url.Equals(""))
                {
                    return;
                }
                myTreeNode_SmartDown.Course.Url = url;
                myTreeNode_SmartDown.Course.FileName = row[7].ToString();
                myTreeNode_SmartDown.Course.FileSize = row[8].ToString();
                myTreeNode_SmartDown.Course.AddTime = row[9].ToString();
                myTreeNode_SmartDown.Course.Grade = row[10].ToString();
                myTreeNode_SmartDown.Course.PublishNo = row[11].ToString();
                myTreeNode_SmartDown.Course.Subject = row[12].ToString();
                myTreeNode_SmartDown.Course.ISBN = row[13].ToString();
                myTreeNode_SmartDown.Course.Edition.ContentText = row[14].ToString();
                myTreeNode_SmartDown.MachinePath = row[15].ToString();
                myTreeNode_SmartDown.Course.MachineIds = row[16].ToString();
            }
            catch (Exception ex)
            {
            }
            // If reading a column throws, the catch falls through to here, so the partly filled
            // model is still added.
            myTreeNode.SmartDownList.Add(myTreeNode_SmartDown);
            myTreeNode.SmartDownDic.Add(myTreeNode_SmartDown.Course.Id, myTreeNode_SmartDown);
        }
        #endregion

    }

    /// <summary>
    /// Mutable holder that bundles a DataTable, a model string and two flags; the constructor only
    /// copies its arguments.
    /// </summary>
    class UpdateModel
    {
        DataTable dt;
        string xinghao;
        bool updateFlag;
        bool addFlag;
     
        public UpdateModel(DataTable dt,string xinghao,bool updateFlag,bool addFlag)
        {
            this.dt=dt;
            this.xinghao=xinghao;
            this.updateFlag=updateFlag;
            this.addFlag = addFlag;
        }
        public DataTable Dt
        {
            get { return dt; }
            set { dt = value; }
        }
        public string Xinghao
        {
            get { return xinghao; }
            set { xinghao = value; }
        }

        public bool UpdateFlag
        {
            get { return updateFlag; }
            set { updateFlag = value; }
        }

        public bool AddFlag
        {
            get { return addFlag; }
            set { addFlag = value; }
        }
    }

    /// <summary>
    /// Mutable pair of a model string and a flag.
    /// </summary>
    class AddXinghao
    {
        string xinghao;
        bool addTreeNodeFlag;
     
        public AddXinghao(string xinghao,bool addTreeNodeFlag)
        {
            this.xinghao = xinghao;
            this.addTreeNodeFlag = addTreeNodeFlag;
        }
        public string Xinghao
        {
            get { return xinghao; }
            set { xinghao = value; }
        }
        public bool AddTreeNodeFlag
        {
            get { return addTreeNodeFlag; }
            set { addTreeNodeFlag = value; }
        }
    }

    /// <summary>
    /// Mutable pair of an id string and a url string.
    /// </summary>
    class OtherSelf
    {
        string id;
        string url;

        public OtherSelf(string id, string url)
        {
            this.id = id;
            this.url = url;
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Url
        {
            get { return url; }
            set { url = value; }
        }
    }
    /// <summary>
    /// 传递同步文件的信息
    /// </summary>
    public class fileCurrentSynStruct
    {
        //当前文件的同步信息
        public synFileInfo currentSynFile;
        //全同步的时候，要执行相应操作的源文件，
        public synFileInfo sourceSynFile;
        //正在处理文件内容的处理<>
        public string processData;
        /// <summary>
        /// All three fields stay null until assigned.
        /// </summary>
        public fileCurrentSynStruct()
        {

        }
    }
}
