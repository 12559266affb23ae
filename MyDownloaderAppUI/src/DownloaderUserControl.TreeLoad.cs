/*
 * Loads course data and builds each model's course tree for the download page. Course data is read
 * into memory once, under a static lock. Each model's tree is then built elsewhere and handed back
 * through ThreadAddTreenodeFinished and addToTreenode. These move to the UI thread, sort recent
 * courses into date buckets and attach the tree under the model's root node. Small helpers parse
 * the model index XML, order machine-type roots by a saved list, strip counts from node text, and
 * map the many action and state names used elsewhere onto one set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using common;
using GARRANIXDepressLibrary;
using MyDownloader.App.SingleInstancing;
using MyDownloader.DownService;

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : UserControl, ISingleInstanceEnforcer
    {
        /// <summary>
        /// 助手包解压完成事件（HelperDepressFinished）的委托
        /// </summary>
        private static EventHandler<DepressInterfaceEventArgs> w;

        /// <summary>
        /// 课程资料载入内存时的锁
        /// </summary>
        private static readonly object memoryDataLock = new object();

        /// <summary>
        /// 课程资料是否已载入内存（推荐课程也放进 allBBKFileDic，不能以其数量判断）
        /// </summary>
        private bool isLoadBBKData;

        /// <summary>
        /// 节点文字去掉末尾的数量，如“同步课堂（12）”得“同步课堂”
        /// </summary>
        public string getNodeTextByNodeText(string nodeText)
        {
            // The pattern uses full-width brackets anchored at the end, so only a trailing count
            // is removed; a half-width (12) or a count in the middle stays.
            return Regex.Replace(nodeText, "（\\d+）$", "");
        }

        /// <summary>
        /// 读取 ModelIndex.xml 中该型号的系列：系列名 → 该系列包含的 Node2 名（逗号分隔）。
        /// 格式：&lt;ModelIndex&gt;&lt;Model name="型号"&gt;&lt;Series name="系列"&gt;Node2,Node2&lt;/Series&gt;&lt;/Model&gt;&lt;/ModelIndex&gt;
        /// </summary>
        private Dictionary<string, string> LoadModesXML(string file, string xinghao)
        {
            Dictionary<string, string> modesDic = new Dictionary<string, string>();
            // A missing index file gives an empty dictionary, so the model simply has no series.
            if (!File.Exists(file))
            {
                return modesDic;
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(file);
            foreach (XmlNode model in xmlDoc.DocumentElement.ChildNodes)
            {
                // Elements without a matching name attribute are skipped; several Model elements
                // with the same name all contribute series.
                if (model.Attributes == null || model.Attributes["name"] == null || !model.Attributes["name"].Value.Equals(xinghao))
                {
                    continue;
                }
                foreach (XmlNode series in model.ChildNodes)
                {
                    // The first Series with a given name wins; later duplicates are ignored
                    // instead of throwing.
                    if (series.Attributes != null && series.Attributes["name"] != null && !modesDic.ContainsKey(series.Attributes["name"].Value))
                    {
                        modesDic.Add(series.Attributes["name"].Value, series.InnerText);
                    }
                }
            }
            return modesDic;
        }

        /// <summary>
        /// 把机器软件树加到“机器系统或软件”节点下（在界面线程上）
        /// </summary>
        public void LoadSoftXml(TreeNode softNode)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke needs a window handle, so a worker that arrives before the control
                // has one waits in 50 ms steps until it exists.
                while (!this.IsHandleCreated)
                {
                    Thread.Sleep(50);
                }
                this.BeginInvoke(new LoadSoftXmlDelegate(LoadSoftXml), new object[] { softNode });
                return;
            }
            // Before the software root node exists, the call does nothing.
            if (this.mySoftToolsTreeNode != null)
            {
                diguiAddTreeNode(softNode, this.mySoftToolsTreeNode);
            }
        }

        /// <summary>
        /// 机型分类的排列顺序（MachineTypeNode.xml 的 machineTypeSort，逗号分隔）
        /// </summary>
        public string ReadMachineTypeSort()
        {
            return MachineTypeNode.LoadSavedList("machineTypeSort");
        }

        /// <summary>
        /// 机型分类插入的位置：按 machineTypeArray 中的先后；不在其中的排在最后
        /// </summary>
        private int getInsertedRootNodeIndex(string nodeName, List<MyTreeNode> nodeList, string machineTypeArray)
        {
            // Commas around both the list and the name stop a name from matching inside a longer
            // one; "ab" is not found inside "abc" in ",abc,ab,".
            string sortStr = "," + machineTypeArray + ",";
            int index = sortStr.IndexOf("," + nodeName + ",");
            if (index == -1)
            {
                return nodeList.Count;
            }
            for (int i = 0; i < nodeList.Count; i++)
            {
                int other = sortStr.IndexOf("," + nodeList[i].NodeName + ",");
                // Inserts before the first existing node that is unlisted or listed later. With
                // order "A,B,C" and nodes [A, C], B sits at position 2, after A's 0 and before C's
                // 4, so it goes at index 1.
                if (other == -1 || other > index)
                {
                    return i;
                }
            }
            return nodeList.Count;
        }

        /// <summary>
        /// 把课程资料（资料BBK、APPENDBBK）读入内存，之后各型号的树从内存取课程；只读一次
        /// </summary>
        public void GetMyTreeNodeFromH2MachineDataThread()
        {
            // The static lock makes concurrent callers wait, and the flag makes later callers
            // return at once. The flag is set only after every load step returns, so an exception
            // lets a later call try again.
            lock (memoryDataLock)
            {
                if (this.isLoadBBKData)
                {
                    return;
                }
                // 课程的教师编号在 getAllBBKData 里按 teacherDic 查出学校和姓名，详细信息面板按 teacherInfoDic 查
                ReadXMLClass readXml = new ReadXMLClass();
                commonDown.teacherDic = readXml.LoadTeacherList(commonDown.excelDirectory + "TeacherDescribe.EDBC");
                commonDown.teacherInfoDic = readXml.LoadTeacherDescribesList(commonDown.excelDirectory + "TeacherDescribe.EDBC");
                GetDataToMemory getDataToMemory = new GetDataToMemory();
                getDataToMemory.getContentBBKData("CONTENT");
                getDataToMemory.getContentBBKData("EDITION");
                getDataToMemory.getAllBBKData();
                getDataToMemory.getLectureBBKData();
                this.isLoadBBKData = true;
            }
        }

        /// <summary>
        /// 显示型号树的载入进度；到 100% 时把内存中的树加到该型号的根节点下并写上数量
        /// </summary>
        public void addToTreenode(string value, string xinghao, int count)
        {
            if (this.InvokeRequired)
            {
                while (!this.IsHandleCreated)
                {
                    Thread.Sleep(50);
                }
                this.BeginInvoke(new AddTreeNodeDelegate(addToTreenode), new object[] { value, xinghao, count });
                return;
            }
            // The progress label is updated on every call. The tree is attached only on "100%",
            // and only when the model has both a built tree and a root node keyed by its name.
            getProgressLabel().Text = value;
            if (!value.Equals("100%") || !xinghaoMyTreeNode.ContainsKey(xinghao) || !treeViewDataList.Nodes.ContainsKey(xinghao))
            {
                return;
            }
            TreeNode rootNode = treeViewDataList.Nodes[xinghao];
            // The built tree is copied under the root, then the counts are written into the node
            // texts, such as 同步课堂（12）.
            diguiAddTreeNode(rootNode, xinghaoMyTreeNode[xinghao], xinghao);
            AculateTreeNodeCount(rootNode, xinghaoMyTreeNode[xinghao]);
            rootNode.Expand();
            // Signals whatever waits on eventSelfDefiInfo that this model's tree is now in place.
            eventSelfDefiInfo.Set();
        }

        /// <summary>
        /// ThreadAddTreenode 读完一个型号后（在界面线程上）：把课程按更新日期放进“最近更新”，
        /// 正在显示的型号则画出树、列出课程（重读时只重列所选节点自己的列表）并打开搜索
        /// </summary>
        internal void ThreadAddTreenodeFinished(string xinghao, int count, bool addTreeNodeFlag)
        {
            if (this.InvokeRequired)
            {
                while (!this.IsHandleCreated)
                {
                    Thread.Sleep(50);
                }
                this.BeginInvoke(new Action<string, int, bool>(ThreadAddTreenodeFinished), new object[] { xinghao, count, addTreeNodeFlag });
                return;
            }
            if (UpdateDataMyTreeNodeDic.ContainsKey(xinghao) && xinghaoMyTreeNode.ContainsKey(xinghao))
            {
                List<MyTreeNode> buckets = UpdateDataMyTreeNodeDic[xinghao].SubNodeList;
                foreach (SmartDownModel smd in xinghaoMyTreeNode[xinghao].getLeafUrlSmartDownDic().Values)
                {
                    DateTime addTime;
                    // A course with a missing or unparsable date is left out of every bucket.
                    if (smd.Course.AddTime == null || !DateTime.TryParse(smd.Course.AddTime, out addTime))
                    {
                        continue;
                    }
                    // Whole dates are compared, so a course added yesterday evening counts as 1
                    // day old even if less than 24 hours have passed.
                    int days = (DateTime.Today - addTime.Date).Days;
                    int[] limits = new int[] { 1, 2, 3, 7, 30 };
                    for (int i = 0; i < buckets.Count && i < limits.Length; i++)
                    {
                        // Buckets follow the order of the update node's children. Limits are 1, 2,
                        // 3, 7 and 30 days, and bucket 1 also requires at least 1 day. A course 0
                        // days old goes into buckets 0, 2, 3 and 4, one 1 day old into 1 to 4, one
                        // 5 days old into 3 and 4, and one 40 days old into none.
                        if (days < limits[i] && (i != 1 || days >= 1))
                        {
                            buckets[i].addUrlSmartDownToDic(smd, true);
                        }
                    }
                }
            }
            // A model loaded in the background that is not the one on screen stops here, once its
            // buckets are filled.
            if (!addTreeNodeFlag && !xinghao.Equals(nowXinghao))
            {
                return;
            }
            addToTreenode("100%", xinghao, count);
            // 重读已载入的树只更新数量和节点的课程：正显示的是所选节点自己的列表时才重列，别的列表留着
            if (addTreeNodeFlag || (treeViewDataList.SelectedNode != null && listName.Equals(treeViewDataList.SelectedNode.Name)))
            {
                setCourseDetail(treeViewDataList.SelectedNode);
            }
            // Search and the tab panel are switched on here, once the shown model's tree is in
            // place.
            searchAble = true;
            softMainForm.canSearch = true;
            tabPanel.newTabEnable = true;
            isFirstClckUpdate = true;
            tabPanel.Refresh();
            UpdateLblDataToShow();
        }

        /// <summary>
        /// 目录更新后重读的行交给 UpdateXMLFileThread（一次一批，提问不会同时弹出几个）
        /// </summary>
        internal void UpdateXMLFileByList(List<SmartDownModel> updatedList)
        {
            lock (smartDownModelUpdateListReLoad)
            {
                // The list's lock is held across add, process and clear, so one batch is handled
                // at a time; clearing afterwards stops rows from being handled twice.
                smartDownModelUpdateListReLoad.AddRange(updatedList);
                UpdateXMLFileThread();
                smartDownModelUpdateListReLoad.Clear();
            }
        }

        /// <summary>
        /// 调用处用的动作名对应到 getSelectedSmartdownByOperator 里挑选行的各段
        /// </summary>
        private static ActionDownloaderOperator SelectionOf(ActionDownloaderOperator action)
        {
            // Several names map to one selection case; Pause and DownloadPriority both pick the
            // PAUSE rows. Any action not listed is returned unchanged.
            switch (action)
            {
                case ActionDownloaderOperator.Reload:
                    return ActionDownloaderOperator.RESTART;
                case ActionDownloaderOperator.Pause:
                case ActionDownloaderOperator.DownloadPriority:
                    return ActionDownloaderOperator.PAUSE;
                case ActionDownloaderOperator.Delete:
                    return ActionDownloaderOperator.DOWNLOAD;
                case ActionDownloaderOperator.Resume:
                    return ActionDownloaderOperator.BATCHRESUMEDOWNLOAD;
                case ActionDownloaderOperator.Play:
                    return ActionDownloaderOperator.PLAY;
                case ActionDownloaderOperator.Syn:
                case ActionDownloaderOperator.OpenFile:
                case ActionDownloaderOperator.AddToMoveTo:
                    return ActionDownloaderOperator.BATCHRESTARTDOWNLOAD;
                case ActionDownloaderOperator.OpenDirectory:
                    return ActionDownloaderOperator.SELFDOWNLOAD;
            }
            return action;
        }

        /// <summary>
        /// 行的状态标记在列表刷新、状态图片和双击处各用一套名字；挑选行时归到 state* 这一套
        /// </summary>
        private static TableImageState StateOf(TableImageState state)
        {
            // Unlisted states, including the state* names themselves, pass through unchanged, so
            // applying this twice gives the same result.
            switch (state)
            {
                case TableImageState.DownLoading:
                case TableImageState.DOWN:
                case TableImageState.Downing:
                case TableImageState.正在下载且预览图片有推荐状态且状态图片可旋转:
                case TableImageState.正在下载且预览图片没有推荐状态且状态图片可旋转:
                    return TableImageState.stateDowning;
                case TableImageState.WillDownload:
                case TableImageState.Willstart:
                case TableImageState.等待中且预览图片没有推荐状态WD:
                    return TableImageState.stateWaitingDown;
                case TableImageState.Download:
                case TableImageState.WAIT:
                case TableImageState.Completed:
                case TableImageState.加载完成且预览图片没有推荐状态:
                    return TableImageState.stateDownFinished;
                case TableImageState.PlayDown:
                case TableImageState.FINISHD:
                case TableImageState.PlayStateMode:
                case TableImageState.加载完成且预览图片有推荐状态直接打开:
                    return TableImageState.stateCanPlay;
                case TableImageState.UnDownloadDelete:
                case TableImageState.MENGMENG:
                case TableImageState.已停止且预览图片没有推荐状态:
                    return TableImageState.stateDontRun;
                case TableImageState.DownloadedDelete:
                case TableImageState.COMMIT:
                case TableImageState.已停止且预览图片有推荐状态直接打开:
                    return TableImageState.stateDownEnd;
                case TableImageState.ERROR:
                case TableImageState.DownloadWrong:
                case TableImageState.FreeDisk:
                    return TableImageState.stateDownError;
            }
            return state;
        }
    }
}
