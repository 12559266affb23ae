/*
 * Keeps part of the downloader panel's state and runs the handlers for user-defined course lists.
 * Those lists are stored in allSelfDefiRecordDic, keyed first by model name, then by list name,
 * then by course id. The same lists appear in three other places, and the handlers keep all of
 * them in step: nodes under the tree's custom-list root, the root node's context menu of models
 * that can still be added, and the model and list entries under SelfToolStripMenuItem. Table rows
 * carry SmartDownModel tags, and getSelectedSmartdown gathers them for the add and delete actions.
 * Several handlers then persist the lists through SaveSelfDefiRecord, some of them on a new
 * thread.
 */
namespace MyDownloader.App.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Collections.Generic;
    using System.Web;
    using MyDownloader.App.SingleInstancing;
    using MyDownloader.Core;
    using MyDownloader.Extension;
    using MyDownloader.Extension.Protocols;
    using MyDownloader.Extension.SpeedLimit;
    using SmallWindow;
    using System.Windows.Forms;
    using XPTable.Events;
    using XPTable.Models;
    using Timer = System.Windows.Forms.Timer;
    using MyDownloader.DownService;
    using System.Net.Sockets;
    using common;
    using System.Drawing.Design;
    using CommControl;
    using System.Web.Services.Discovery;
    using System.Web.Services.Description;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using WebBrowerForm;
    using System.Web.Security;
    using System.Security.Cryptography;
    using System.Security.Permissions;
    using System.Threading;
    using GARRANIXDepressLibrary;
    using GARSAVO.LM.Utilities;
    using GARSAVO.LM.Controls.CustomControls.JGridView;
    using System.Web.Services;
    using GARSAVO.LM.Controls.CustomControls;
    using GARSAVO.LM.Controls;

    public partial class DownloaderUserControl : UserControl, ISingleInstanceEnforcer
    {
        #region 学习机过滤的变量

        private SpeedLimitExtension speedLimit;

        #endregion

        #region 检测到流量连续下载完毕后的关机操作变量

        /// <summary>
        /// Read and written from outside the control through the IsFinishedShutDownMachine property
        /// below.
        /// </summary>
        private bool isFinishedShutDownMachine = false;
        private bool downFinishedSyn = false;

        #endregion

        #region add downline tips

        /// <summary>
        /// url de/ encry router 
        /// </summary>
        private URLDESOperClass _uRLDESOperClass;
        /// <summary>
        /// 下载时，图片的路径
        /// </summary>
        private string picturePath;
        /// <summary>
        /// Builds the DES helper on the first read and reuses that one instance afterwards.
        /// DecryptString reads this property only for non-empty input, so empty input never creates
        /// the helper.
        /// </summary>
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

        #endregion

        #region Base log machineV2.5
        private Timer tmrInitControl;
        /// <summary>
        /// The Windows Forms timer above raises Tick on the UI thread. This System.Threading timer
        /// calls back on a thread-pool thread, so control access from its callback has to be
        /// marshalled to the UI thread.
        /// </summary>
        private System.Threading.Timer tmrRefreshU;
        #endregion

        /// <summary>
        /// 资源推荐课程目录
        /// </summary>
        private RecommandCourseHelp recommandCourseHelp;
        public RecommandCourseHelp RecommandCourseHelp
        {
            get { return recommandCourseHelp; }
            set { recommandCourseHelp = value; }
        }

        /// <summary>
        /// 上传本机机型数据的tree
        /// </summary>
        public common.MyTreeNode baiduNode = null;

        /// <summary>
        /// 检测的不到的用户副本课程列表
        /// </summary>
        private List<SmartDownModel> videoList = null;

        /// <summary>
        /// 用户是否右键点击
        /// </summary>
        private bool isRightMouse = false;
        /// <summary>
        /// 主界面添加同步任务时，需要界面更新的url列表，多个url中间用逗号隔开
        /// </summary>
        public string addSmartDownToUpdateMyTreeString = null;

        public PictureBox imagePanel;
        /// <summary>
        /// 批量下载已经选中的个任务数
        /// </summary>
        public int tableCheckCount=0;
        private List<SmartDownModel> _listCheck;
        /// <summary>
        /// Creates an empty list on the first read. Assigning null through the setter does not
        /// leave the property null: the next read creates a fresh empty list again.
        /// </summary>
        private List<SmartDownModel> listCheck
        {
            get
            {
                if (_listCheck == null)
                {
                    _listCheck = new List<SmartDownModel>();
                }
                return _listCheck;
            }
            set { _listCheck = value; }
        }

        /// <summary>
        /// 执行下载任务相关命令（如：下载暂停、恢复任务相关命令）
        /// </summary>
        private OperatorCommand typeOfDown = OperatorCommand.None;
        private int operatorDataCount = 0;
        #region 添加TreeView的string值

        private Dictionary<string, string> strDic1;
        private Dictionary<string, string> strDic2;
        private Dictionary<string, string> strDic3;
        /// <summary>
        /// Builds three lookup tables keyed by category name, with every value null, so only the
        /// presence of a key carries meaning. strDic2 and strDic3 share one key. Each call replaces
        /// all three dictionaries, so a second call does not fail on duplicate keys.
        /// </summary>
        public void initStrDic()
        {
            strDic1 = new Dictionary<string, string>();
            strDic1.Add("精华中考课堂", null);
            strDic1.Add("精华高考课堂", null);
            strDic2 = new Dictionary<string, string>();
            strDic2.Add("黄冈中学内部教辅", null);
            strDic3 = new Dictionary<string, string>();
            strDic3.Add("黄冈中学内部教辅", null);
            strDic3.Add("奥数精讲", null);
            strDic3.Add("小学奥数课堂", null);
        }

        #endregion

        #region 各机型全部内容列表

        /// <summary>
        /// These five fields are caches for the properties below. A null value means the list has
        /// not been loaded yet.
        /// </summary>
        private string innallDianduji = null;
        private string innallXuexiji = null;
        private string innallShipingXuexiji = null;
        private string innallBooks = null;
        private string innallFangyiji = null;

        /// <summary>
        /// Loads the saved list once through MachineTypeNode.LoadSavedList and serves the cached
        /// string afterwards. If the loader returns null, the load is repeated on every read. This
        /// property and allXuexiji keep their spaces, while the other three strip them.
        /// </summary>
        private string allDianduji
        {
            get
            {
                if (innallDianduji == null)
                {
                    innallDianduji = MachineTypeNode.LoadSavedList("allDianduji");
                }
                return innallDianduji;
            }
        }

        private string allXuexiji
        {
            get
            {
                if (innallXuexiji == null)
                {
                    innallXuexiji = MachineTypeNode.LoadSavedList("allXuexiji");
                }
                return innallXuexiji;
            }
        }

        private string allShipingXuexiji
        {
            get
            {
                if (innallShipingXuexiji == null)
                {
                    // Replace(" ", "") removes every space character, not only leading and
                    // trailing ones. For example, "a, b" becomes "a,b", so callers matching
                    // against this string must compare with spaces removed.
                    innallShipingXuexiji = MachineTypeNode.LoadSavedList("allShipingXuexiji").Replace(" ", "");
                }
                return innallShipingXuexiji;
            }
        }

        private string allBooks
        {
            get
            {
                if (innallBooks == null)
                {
                    innallBooks = MachineTypeNode.LoadSavedList("allBooks").Replace(" ", "");
                }
                return innallBooks;
            }
        }

        private string allFangyiji
        {
            get
            {
                if (innallFangyiji == null)
                {
                    innallFangyiji = MachineTypeNode.LoadSavedList("allFangyiji").Replace(" ", "");
                }
                return innallFangyiji;
            }
        }
        #endregion

        #region 用于搜索的各列表名称

        private string _searchList;
        /// <summary>
        /// Falls back to the default prompt text when the field is null. Setting the property to
        /// null therefore restores the default on the next read.
        /// </summary>
        private string searchList
        {
            get
            {
                if (_searchList == null)
                {
                    _searchList = "---------框中搜索";
                }
                return _searchList;
            }
            set
            {
                _searchList = value;
            }
        }

        #endregion

        #region 机型节点

        /// <summary>
        /// Returns null instead of throwing when xinghaoMyTreeNode has no entry for that model key,
        /// so callers must check for null.
        /// </summary>
        public common.MyTreeNode H3MyTreeNode
        {
            get
            {
                if (xinghaoMyTreeNode.ContainsKey("视频学习机H3"))
                {
                    return xinghaoMyTreeNode["视频学习机H3"];
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion

        #region 自定义列表

        /// <summary>
        /// 添加“添加到自定义列表”的右键的下级菜单
        /// </summary>
        /// <param name="text">型号名</param>
        /// <param name="flag">是否是添加，否则就是删除</param>
        public void addOrRemoveMenuItem(string text,bool flag)
        {
           
            // The string indexer of TreeNodeCollection finds a node by its Name. The custom-list
            // root must exist under the key selfSetStr and already carry a context menu before
            // this method is called.
            TreeNode node = treeViewDataList.Nodes[selfSetStr];
            ContextMenu conMenu = node.ContextMenu;
            // The first menu item's submenu holds one entry for each model not yet added to the
            // custom lists. When flag is true, a deleted model is offered again. When flag is
            // false, a model that was just added is withdrawn.
            if (conMenu.MenuItems.Count>0)
            {
                MenuItem conItem = conMenu.MenuItems[0];
                if (flag)
                {
                    MenuItem miLibrary = new MenuItem();

                    miLibrary.Text = text;
                    miLibrary.Name = text;
                    conItem.MenuItems.Add(miLibrary);
                    // Choosing one of these entries runs menu_Click, which builds the model node
                    // under the custom-list root.
                    miLibrary.Click += new System.EventHandler(this.menu_Click);
                }
                else
                {
                    // Only the first entry with matching text is removed. If the same text appears
                    // twice, one call leaves the second entry in place.
                    for (int i = 0; i < conItem.MenuItems.Count; i++)
                    {
                        if (conItem.MenuItems[i].Text.Equals(text))
                        {
                            conItem.MenuItems.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 删除自定义列表的课程
        /// </summary>
        private void deleteSelfToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Removes the picked courses from the custom list that the selected tree node stands
            // for. The method drops matching course ids from that list's dictionary, refreshes the
            // detail view, saves, and then redraws the disk display.
            TreeNode node = treeViewDataList.SelectedNode;
            try
            {
                if (node!=null)
                {
                    List<SmartDownModel> tempList = getSelectedSmartdown();
                    // When nothing is checked or highlighted, the method shows a message read from
                    // the ini file and returns. In that case showDiskShow at the end is not
                    // reached.
                    if (tempList.Count==0)
                    {
                        ReadSynIni cir = new ReadSynIni();
                        this.SynError(cir.ReadIniKeys("DownloadModel", "NotChoseFile"));//"未选中任何课程文件!"
                        return;
                    }
                    char[] charSplit = new char[] { ';' };
                    // Custom-list node names join their parts with ';' in the form
                    // root;model;list, so index 1 is the model. For example, "root;modelA;listB"
                    // gives "modelA", and the list key comes from getNodeTextByNodeName.
                    string[] nodeStr = node.Name.Split(charSplit);
                    // If the model or the list key is missing, the indexer throws. The empty catch
                    // below then ends the removal without a refresh or a save.
                    Dictionary<string, Dictionary<string, string>> selfDic = allSelfDefiRecordDic[nodeStr[1]];
                    Dictionary<string, string> selfId = selfDic[getNodeTextByNodeName(node.Name)];
                    if (tempList.Count == 0)
                    {
                        ReadSynIni cir = new ReadSynIni();
                        this.SynError(cir.ReadIniKeys("DownloadModel", "deleteSelf"));//"将删除自定义列表下的所有课程，是否继续?"
                        foreach (Row row in table.SelectedItems)
                        {
                            tempList.Add((SmartDownModel)row.Cells[0].Tag);
                        }
                    }
                    // ContainsKey guards each Remove, so courses that are not in this list are
                    // passed over.
                    foreach (SmartDownModel smartOne in tempList)
                    {
                        if (selfId.ContainsKey(smartOne.Course.Id))
                        {
                            selfId.Remove(smartOne.Course.Id);
                        }
                    }
                    // A row counts as picked if its checkbox is checked or any of its cells is
                    // selected. Each picked row is unchecked, and any otherSelfList entry with the
                    // same URL also has its Id removed from the list.
                    for (int i = table.TableModel.Rows.Count - 1; i >= 0;i--)
                    {
                        Row row = table.TableModel.Rows[i];
                        if (row.Cells[TableColumName.checkbox].Checked || row.AnyCellsSelected)
                        {
                            row.Cells[TableColumName.checkbox].Checked = false;
                            string Url = ((SmartDownModel)row.Cells[0].Tag).Course.Url;
                            foreach (OtherSelf other in otherSelfList)
                            {
                                if (other.Url.Equals(Url))
                                {
                                    selfId.Remove(other.Id);
                                }
                            }
                        }
                    }
                    // The detail view is rebuilt from the updated dictionary before the save, so
                    // the screen shows the removal even if the save takes time.
                    setSelfDefiDetail(node);
                    // The save runs on this thread, so the UI thread does not change
                    // allSelfDefiRecordDic while the save reads it.
                    SaveSelfDefiRecord();
                    selfDic = null;
                    selfId = null;

                }
            }
            catch (Exception exp)
            {
            }
            // These steps run after the try block, so the disk display is redrawn even when an
            // exception was swallowed above.
            node = null;
            showDiskShow();
        }

        /// <summary>
        /// 获取表格选中的课程
        /// </summary>
        /// <returns>课程列表</returns>
        public List<SmartDownModel> getSelectedSmartdown()
        {
            // Checked rows take priority. Highlighted rows are used only when no checked row
            // yields a model. For example, two checked rows and three highlighted rows return just
            // the two checked ones.
            List<SmartDownModel> list = new List<SmartDownModel>();
            for (int i = 0; i < table.TableModel.Rows.Count; i++)
            {
                Row row = table.TableModel.Rows[i];
                if (row.Cells[TableColumName.checkbox].Checked)//是选中的
                {
                    // The check compares the runtime type name as a string. A tag of a subclass of
                    // SmartDownModel has a different name and is skipped.
                    if (row.Cells[TableColumName.checkbox].Tag!=null&&row.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel"))
                    {
                        list.Add((SmartDownModel)row.Cells[TableColumName.checkbox].Tag);
                    }
                }
            }
            if (list.Count==0)
            {
                Row[] selectedRow=table.SelectedItems;
                foreach (Row row in selectedRow)
                {
                    object o = row.Cells[TableColumName.checkbox].Tag;
                    if (o!=null && o.GetType().Name.Equals("SmartDownModel"))
                    {
                        list.Add((SmartDownModel)o);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 加入右键菜单，添加新的自定义列表
        /// </summary>
        /// <param name="node"></param>
        public void addMenuToTreeNode(TreeNode node)
        {
            // Gives a list node its Rename and Delete menu. Setting conMenu.Tag to the node is how
            // miRename_Click and miDelete_Click find the node, because GetContextMenu on their
            // MenuItem returns this menu.
            ContextMenu conMenu = new ContextMenu();
            MenuItem miRename=new MenuItem();
            miRename.Text = "重命名";
            miRename.Click += new System.EventHandler(this.miRename_Click);
            conMenu.MenuItems.Add(miRename);

            MenuItem miDelete = new MenuItem();
            miDelete.Text = "删除";
            miDelete.Click += new System.EventHandler(this.miDelete_Click);
            conMenu.MenuItems.Add(miDelete);

            node.ContextMenu = conMenu;
            conMenu.Tag = node;
        }

        /// <summary>
        /// 在添加到自定义列表里面的下级菜单中，增加一个型号菜单
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private ToolStripMenuItem addXinghaoStripMenuItem(string text)
        {
            // Appends a model entry under SelfToolStripMenuItem. The entry has no click handler of
            // its own; only the list entries added beneath it by addSelfToolStripMenuItem respond
            // to clicks.
            ToolStripMenuItem tsm = new ToolStripMenuItem();
            tsm.Size = new System.Drawing.Size(94, 22);
            tsm.Text = text;
            this.SelfToolStripMenuItem.DropDownItems.Add(tsm);
            return tsm;
        }

        /// <summary>
        /// 在添加到自定义列表里面的下级菜单中，删除一个型号菜单
        /// </summary>
        /// <param name="text"></param>
        private void removeXinghaoStripMenuItem(string text)
        {
            // Removes the first model entry whose text matches, together with all list entries
            // beneath it.
            for (int i = 0; i < this.SelfToolStripMenuItem.DropDownItems.Count;i++)
            {
                if (this.SelfToolStripMenuItem.DropDownItems[i].Text.Equals(text))
                {
                    this.SelfToolStripMenuItem.DropDownItems.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// 自定义添加到自定义列表的菜单
        /// </summary>
        /// <param name="tsm"></param>
        /// <param name="text"></param>
        private  void addSelfToolStripMenuItem(ToolStripMenuItem tsm,string text)
        {
            // tsm must be non-null. Callers look it up by model text among the
            // SelfToolStripMenuItem entries and pass whatever that lookup found.
            ToolStripMenuItem tsmi = new ToolStripMenuItem();
            tsmi.Size = new System.Drawing.Size(94, 22);
            tsmi.Text = text;
            tsmi.Click+=new System.EventHandler(this.toolStripMenuItem_Click);
            tsm.DropDownItems.Add(tsmi);
        }

        /// <summary>
        /// 下载助手主菜单下拉列表中各列表行的点击事件
        /// </summary>
        private void toolStripMenuItem_Click(object sender, EventArgs e)
        {
            // OwnerItem of a list entry is its model entry. The two texts therefore index the two
            // levels of allSelfDefiRecordDic: model first, then list.
            ToolStripMenuItem sn = (ToolStripMenuItem)sender;
            ToolStripMenuItem ownItem = (ToolStripMenuItem)sn.OwnerItem;
            Dictionary<string, string> itemIdDic = new Dictionary<string, string>();
            bool nowJixingXinghaoFlag = false;
            // When a single machine is configured (not empty and not "AllMachines") and both
            // current fields still hold the placeholder, they are filled from singleMachine for
            // the length of this call. This lets getXinghao see a model. The flag records that the
            // fields must be put back afterwards.
            if (!singleMachine.Equals("") && !singleMachine.Equals("AllMachines"))
            {
                if (nowJixing.Equals("请选择机型") && nowXinghao.Equals("请选择机型"))
                {
                    if (xinghaoJixingDic.ContainsKey(singleMachine))
                    {
                        nowJixing = xinghaoJixingDic[singleMachine];
                    }
                    nowXinghao = singleMachine;
                    nowJixingXinghaoFlag = true;
                }
            }
            try
            {
                // itemIdDic is the live inner dictionary, so ids added below go straight into
                // allSelfDefiRecordDic without being copied back.
                itemIdDic = allSelfDefiRecordDic[ownItem.Text][sn.Text];
                List<SmartDownModel> listSmartDown = getSelectedSmartdown();
                // On the downloaded page, every downloaded id is added regardless of which rows
                // are picked. In both branches, ids ending in ".0" are skipped and existing keys
                // are not added twice.
                if (listName.Equals("下载DownLoad;已下载"))
                {
                    List<string> listTemp = this.getDownloadedIds();
                    foreach (string stemp in listTemp)
                    {
                        if (!itemIdDic.ContainsKey(stemp) && !stemp.EndsWith(".0"))
                        {
                            itemIdDic.Add(stemp, stemp);
                        }
                    }

                }
                else
                {
                    foreach (SmartDownModel smartTemp in listSmartDown)
                    {
                        if (!itemIdDic.ContainsKey(smartTemp.Course.Id) && !smartTemp.Course.Id.EndsWith(".0"))
                        {
                            itemIdDic.Add(smartTemp.Course.Id, smartTemp.Course.Id);
                        }
                    }
                }
                SaveSelfDefiRecord();
                string xinghaoNow = getXinghao();
                // Only list nodes under the current model are refreshed, and matching uses
                // Contains. A chosen list "新建列表1" therefore also refreshes a sibling named
                // "新建列表10".
                foreach (TreeNode node in treeViewDataList.Nodes[selfSetStr].Nodes)
                {
                    if (node.Text.Contains(xinghaoNow))
                    {
                        foreach (TreeNode nodeSelfChild in node.Nodes)
                        {
                            if (nodeSelfChild.Text.Contains(sn.Text))
                            {
                                setSelfDefiDetail(nodeSelfChild);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
            }
            // The placeholder values are restored only when this call set them. The catch above
            // swallows errors, so the restore is still reached after a failure.
            if (!singleMachine.Equals("") && !singleMachine.Equals("AllMachines"))
            {
                if (nowJixingXinghaoFlag)
                {
                    nowJixing = "请选择机型";
                    nowXinghao = "请选择机型";
                    nowJixingXinghaoFlag = false;
                }
            }
            sn = null;
            ownItem = null;
            itemIdDic = null;
        }

        /// <summary>
        /// 自定义列表右键菜单的重命名的点击事件
        /// </summary>
        public void miRename_Click(object sender, EventArgs e)
        {
            // The Tag of the owning context menu carries the node. A missing Tag, or one that is
            // not a TreeNode, ends the handler with nothing changed.
            MenuItem conItem = (MenuItem)sender;
            object sourceContrl = conItem.GetContextMenu().Tag;
            if (sourceContrl == null)
            {
                return;
            }

            if (!(sourceContrl is TreeNode))
            {
                return;
            }

            TreeNode node = (TreeNode)sourceContrl;

            // The node text is normalised through getNodeTextByNodeName before editing starts.
            // This method only opens the label editor; it writes nothing to allSelfDefiRecordDic.
            node.Text = getNodeTextByNodeText(node.Text);

            treeViewDataList.LabelEdit = true;
            node.BeginEdit();
            treeViewDataList.SelectedNode = node;
        }

        /// <summary>
        /// 自定义列表右键菜单下的删除点击事件
        /// </summary>
        private void miDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Deletes one custom list. The list is removed from its model's dictionary, its
                // entry is removed under the matching model item in SelfToolStripMenuItem, the
                // tree node is removed, and the result is saved.
                MenuItem conItem = (MenuItem)sender;
                object sourceContrl = conItem.GetContextMenu().Tag;
                TreeNode node = (TreeNode)sourceContrl;
                char[] charSplit = new char[] { ';' };
                string[] nodeStr = node.Name.Split(charSplit);
                Dictionary<string, Dictionary<string, string>> selfDic = allSelfDefiRecordDic[nodeStr[1]];
                selfDic.Remove(getNodeTextByNodeName(node.Name));
                foreach (ToolStripMenuItem tsmItemXinghao in this.SelfToolStripMenuItem.DropDownItems)
                {
                    // node.Parent is read before node.Remove() is called below. Removing the node
                    // clears its Parent, after which the model text could no longer be found this
                    // way.
                    if (tsmItemXinghao.Text.Equals(node.Parent.Text))
                    {
                        for (int i = 0; i < tsmItemXinghao.DropDownItems.Count; i++)
                        {
                            if (tsmItemXinghao.DropDownItems[i].Text.Equals(getNodeTextByNodeName(node.Name)))
                            {
                                tsmItemXinghao.DropDownItems.RemoveAt(i);
                                break;
                            }
                        }
                        break;
                    }
                }
                node.Remove();
                Thread bcThread;
                // The save runs on a newly started thread, so the handler returns without waiting
                // for the save to finish.
                bcThread = new Thread(new System.Threading.ThreadStart(SaveSelfDefiRecord));
                bcThread.Start();
            }
            catch (Exception exp)
            {
            }
        }

        /// <summary>
        /// 添加新的自定义列表下级菜单的点击事件
        /// </summary>
        private void mi_Click(object sender, EventArgs e)
        {
            // miChild is created outside the try block, so the BeginEdit call at the end still has
            // a node even if a step inside the try failed.
            TreeNode miChild = new TreeNode();
            try
            {
                MenuItem conItem = (MenuItem)sender;
                object sourceContrl = conItem.GetContextMenu().Tag;
                TreeNode node = (TreeNode)sourceContrl;
                miChild.SelectedImageIndex = 3;
                miChild.ImageIndex = 3;
                node.Nodes.Add(miChild);
                // node here is a model node, so the text derived from its name is the first-level
                // key into allSelfDefiRecordDic.
                Dictionary<string, Dictionary<string, string>> selfDic = allSelfDefiRecordDic[getNodeTextByNodeName(node.Name)];
                miChild.Text = "新建列表1";
                int addFlag = 1;
                // Picks the smallest suffix n, starting at 1, for which "新建列表" + n is not yet a
                // key. For example, if lists 1 and 2 exist, the loop stops at 3.
                while (selfDic.ContainsKey(miChild.Text))
                {
                    addFlag++;
                    miChild.Text = "新建列表" + addFlag;
                }

                // The child's name extends the parent's name with ";" and the list text. This
                // keeps the root;model;list form that the split in the delete handlers relies on.
                miChild.Name = node.Name + ";" + miChild.Text;
                selfDic.Add(miChild.Text, new Dictionary<string, string>());
                // If no model entry matches node.Text, tsm stays null and the call to
                // addSelfToolStripMenuItem fails into the empty catch. Unlike the other handlers,
                // this one does not call SaveSelfDefiRecord.
                ToolStripMenuItem tsm = null;
                foreach (ToolStripMenuItem tsmItemXinghao in this.SelfToolStripMenuItem.DropDownItems)
                {
                    if (tsmItemXinghao.Text.Equals(node.Text))
                    {
                        tsm = tsmItemXinghao;
                        break;
                    }
                }
                addSelfToolStripMenuItem(tsm, miChild.Text);

                addMenuToTreeNode(miChild);
            }
            catch (Exception exp)
            {
            }
            treeViewDataList.LabelEdit = true;

            miChild.BeginEdit();

        }

        /// <summary>
        /// 自定义列表型号节点右键菜单下拉列表
        /// </summary>
        /// <param name="xinghaoNode"></param>
        public void addSelfXinghaoMenu(TreeNode xinghaoNode)
        {
            // A model node's menu offers "add a new list" and "delete this model". Setting Tag to
            // the node lets mi_Click and xinghaoDelete_Click find it.
            ContextMenu conMenu = new ContextMenu();
            MenuItem miChild = new MenuItem();
            miChild.Text = "添加新列表";
            miChild.Click += new System.EventHandler(this.mi_Click);
            conMenu.MenuItems.Add(miChild);

            MenuItem miDeleteXinghao = new MenuItem();
            miDeleteXinghao.Text = "删除该型号";
            miDeleteXinghao.Click += new System.EventHandler(this.xinghaoDelete_Click);
            conMenu.MenuItems.Add(miDeleteXinghao);

            xinghaoNode.ContextMenu = conMenu;
            conMenu.Tag = xinghaoNode;
        }
        /// <summary>
        /// 自定义列表型号右键菜单下拉列表里的删除菜单，点击删除的点击事件
        /// </summary>
        private void xinghaoDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Removes a whole model: its entry in allSelfDefiRecordDic with all its lists, its
                // SelfToolStripMenuItem entry, and its tree node. It then offers the model again
                // in the root menu (flag true) and saves on a new thread.
                MenuItem conItem = (MenuItem)sender;
                object sourceContrl = conItem.GetContextMenu().Tag;
                TreeNode node = (TreeNode)sourceContrl;
                string xinghaoText = getNodeTextByNodeName(node.Name);
                allSelfDefiRecordDic.Remove(xinghaoText);
                removeXinghaoStripMenuItem(xinghaoText);
                addOrRemoveMenuItem(xinghaoText, true);
                node.Remove();
                Thread bcThread;
                bcThread = new Thread(new System.Threading.ThreadStart(SaveSelfDefiRecord));
                bcThread.Start();
            }
            catch (Exception exp)
            {
            }
        }

        /// <summary>
        /// 自定义添加到型号的右键菜单下拉列表的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_Click(object sender, EventArgs e)
        {
            try
            {
                // The clicked MenuItem sits in the submenu of the root's context menu.
                // GetContextMenu returns that root menu, and its Tag is the custom-list root node.
                MenuItem conItem = (MenuItem)sender;
                object sourceContrl = conItem.GetContextMenu().Tag;
                TreeNode node = (TreeNode)sourceContrl;
                TreeNode miChild = new TreeNode();
                miChild.Text = conItem.Text;
                miChild.Name = node.Name + ";" + conItem.Text;
                miChild.SelectedImageIndex = 3;
                miChild.ImageIndex = 3;
                node.Nodes.Add(miChild);
                addSelfXinghaoMenu(miChild);
                // Passing flag false withdraws the model from the root menu, so the same model
                // cannot be added twice through this path.
                addOrRemoveMenuItem(miChild.Text, false);
                addXinghaoStripMenuItem(miChild.Text);
                TreeNode miChild2 = new TreeNode();
                miChild.Nodes.Add(miChild2);
                miChild2.SelectedImageIndex = 3;
                miChild2.ImageIndex = 3;
                Dictionary<string, Dictionary<string, string>> selfDic = new Dictionary<string, Dictionary<string, string>>();
                miChild2.Text = "新建列表1";
                int addFlag = 1;
                // selfDic was just created and is empty, so this loop never iterates here. The
                // first list of a new model is always suffix 1.
                while (selfDic.ContainsKey(miChild2.Text))
                {
                    addFlag++;
                    miChild2.Text = "新建列表" + addFlag;
                }

                miChild2.Name = miChild.Name + ";" + miChild2.Text;
                selfDic.Add(miChild2.Text, new Dictionary<string, string>());
                ToolStripMenuItem tsm = null;
                foreach (ToolStripMenuItem tsmItemXinghao in this.SelfToolStripMenuItem.DropDownItems)
                {
                    if (tsmItemXinghao.Text.Equals(miChild.Text))
                    {
                        tsm = tsmItemXinghao;
                        break;
                    }
                }
                addSelfToolStripMenuItem(tsm, miChild2.Text);

                addMenuToTreeNode(miChild2);

                // Dictionary.Add throws if the model key is already present. That exception would
                // be swallowed after the tree node and menus had already been built.
                allSelfDefiRecordDic.Add(conItem.Text, selfDic);
                treeViewDataList.SelectedNode = miChild2;
                Thread bcThread;
                bcThread = new Thread(new System.Threading.ThreadStart(SaveSelfDefiRecord));
                bcThread.Start();
            }
            catch (Exception exp)
            {
            }
        }

        /// <summary>
        /// 禁用不允许被编辑的右键菜单
        /// </summary>
        public void disableToolMenu()
        {
            // Decides what the "add to custom list" menu shows for the selected node. The menu
            // lists only the current model's entry, as returned by getXinghao.
            TreeNode treeNode = treeViewDataList.SelectedNode;
            if (treeNode == null)
            {
                return;
            }
            if (treeNode.Name.StartsWith(selfSetStr + ";"))
            {
                //自定义列表(型号,列表名)
                bool flag = !listName.StartsWith("最近更新;") && !listName.StartsWith("下载DownLoad;");
                string xinghaoNow = getXinghao();
                // Viewing the only list of a model, or a list of a different model than the
                // current one, leaves nowhere else to copy to, so the whole menu is hidden.
                if (treeNode.Parent.Nodes.Count == 1 || !xinghaoNow.Equals(treeNode.Parent.Text))
                {
                    if (flag)
                    {
                        SelfToolStripMenuItem.Visible = false;
                        return;
                    }
                }
                SelfToolStripMenuItem.Visible = true;
                foreach (ToolStripMenuItem tsmItemXinghao in this.SelfToolStripMenuItem.DropDownItems)
                {

                    // For example, when viewing list L1 of model A, which has lists L1 and L2, the
                    // menu shows A with only L2. This prevents adding a list's courses to itself.
                    if (tsmItemXinghao.Text.Equals(xinghaoNow))
                    {
                        tsmItemXinghao.Visible = true;
                        string myText = getNodeTextByNodeName(treeNode.Name);
                        foreach (ToolStripMenuItem tsmItem in tsmItemXinghao.DropDownItems)
                        {
                            if (myText.Equals(tsmItem.Text) && flag)
                            {
                                tsmItem.Visible = false;
                            }
                            else
                            {
                                tsmItem.Visible = true;
                            }
                        }
                    }
                    else
                    {
                        tsmItemXinghao.Visible = false;
                    }
                }
            }
            else
            {
                // For nodes that are not custom lists, the current model's entry is shown with all
                // its lists. The whole menu is hidden if that model has no entry or the entry has
                // no lists.
                SelfToolStripMenuItem.Visible = true;
                bool isFalseFlag = true;
                foreach (ToolStripMenuItem tsmItemXinghao in this.SelfToolStripMenuItem.DropDownItems)
                {
                    if (tsmItemXinghao.Text.Equals(getXinghao()))
                    {
                        tsmItemXinghao.Visible = true;
                        isFalseFlag = false;
                        foreach (ToolStripMenuItem tsmItem in tsmItemXinghao.DropDownItems)
                        {
                            tsmItem.Visible = true;
                        }
                        if (tsmItemXinghao.DropDownItems.Count == 0)
                        {
                            SelfToolStripMenuItem.Visible = false;
                        }
                    }
                    else
                    {
                        tsmItemXinghao.Visible = false;
                    }
                }
                if (isFalseFlag)
                {
                    SelfToolStripMenuItem.Visible = false;
                }
            }
        }

        #endregion

        /// <summary>
        /// The setter replaces the tree that every custom-list handler in this class reads.
        /// </summary>
        public TreeView TreeViewDataList
        {
            get { return treeViewDataList; }
            set { treeViewDataList = value; }
        }

        public bool IsFinishedShutDownMachine
        {
            get { return isFinishedShutDownMachine; }
            set { isFinishedShutDownMachine = value; }
        }

        /// <summary>
        /// 用于显示设备图片
        /// </summary>
        public ManualResetEvent eventX = new ManualResetEvent(true);

        /// <summary>
        /// //搜索完成拿到型号的图片
        /// </summary>
        public Image gradeImg;
        private ThreadAddTreenode nowAddTreeNodeThread;
        private SmartDownModel finishedSmartDownModel = null;
        
        /// <summary>
        /// 窗口显示为浮动窗口的引用
        /// </summary>
        private WindowFloat winFloat;

        public WindowFloat WinFloat
        {
            get { return winFloat; }
            set { winFloat = value; }
        }

        /// <summary>
        /// 每个screenFlag代表一种界面样式
        /// 
        /// 0:默认屏幕
        /// 1：极小屏幕
        /// 2：普通屏幕
        /// </summary>
        private int screenFlag = 0;

        public int ScreenFlag
        {
            get { return screenFlag; }
            set { screenFlag = value; }
        }

        /// <summary>
        /// 环境MyTree环境
        /// </summary>
        private BBKEDUSoftApp.SoftMainForm softMainForm = null;
        public BBKEDUSoftApp.SoftMainForm SoftMainForm
        {
            get { return softMainForm; }
            set { softMainForm = value; }
        }

        /// <summary>
        /// 用于判断是否有网络
        /// </summary>
        public bool IsNetConnection = false;
        /// <summary>
        /// 执行excel列表更新线程
        /// </summary>
        private bool isAutoUpdate = false;
        private System.Threading.Thread updateExcelFileDataThread = null;

        /// <summary>
        /// 第一次检测是否显示默认推荐课程目录，如果为dontUpdateTip直接加载，如果为dontUpdate说明更新过，excel找到其他路径
        /// </summary>
        private UpdateTipMode isFirstTimeToLoadExcelPath = UpdateTipMode.dontUpdateTip;

        /// <summary>
        /// 最近机型数据更新的标记
        /// </summary>
        private int updateNewMachineCount = 0;
        /// <summary>
        /// 工具条webBrosw打开计数器，高于100就重载一次，避免广告等Js跳出窗口
        /// </summary>
        private int webBrowserRefreshCount = 0;
        /// <summary>
        /// 下载助手软件设定保存时的提示时间和时间间隔
        /// </summary>
        private int downloadSaveFor_8_Minute = 0;
        private int MaxWorkingSetFor_37_Second = 1;


        /// <summary>
        /// 更改edus.ini文件版本号，在H2机型在，认为该主机未更新，主机数据暂不更新
        /// </summary>
        private bool isMachineH2NotUpdate = false;
        private bool isSchoolControlOpen = false;

        /// <summary>
        /// 同时判定机型数据是否更新
        /// </summary>
        private bool isNotMachineDataUpdateThread = false;


        /// <summary>
        /// 0%->100%进度条
        /// </summary>
        public event EventHandler<MyDownloader.DownService.DownloadTotalRateEventArgs> DownloadTotalRate;//添加总的数据进度事件

        public event EventHandler<DownloadDataUpdateTipEventArgs> DataUpdateTip;//添加U盘数据更新提醒事件

        /// <summary>
        /// 下载助手，初始启动时刷新tableTop界面
        /// </summary>
        public bool Isrefreshdownhelp = false;

        /// <summary>
        /// 主机删除完扩展数据文件后调用
        /// </summary>
        public event System.EventHandler<EventArgs> refreshBrowserExetend;

        /// <summary>
        /// /主程序启动时就标记为下载助手软件位true
        /// </summary>
        public bool isDowloadHelpDownFlag = true;

        #region 添加让table的checkBox互斥的变量

        private bool checkBoxClickFlag = false;

        #endregion

        /// <summary>
        /// 升级excle列表线程
        /// </summary>
        private Thread updateListThread;
        private bool xpThreadStartFlag = false;


        /// <summary>
        /// 搜索网页的窗口
        /// </summary>
        private WebBrowerForm.SearchNetForm serch;

        private bool isBeyoundsXinghao = false;

        private Dictionary<string, SmartDownModel> dicIntroduct = new Dictionary<string, SmartDownModel>();

        /// <summary>
        /// 点击包子大图显示的控件
        /// </summary>
        public picBigShow picBig;
        private Image backYesImg;
        private Image backNoImg;
        public CommControl.ZContentMenu zCMDisk;//设备切换菜单
        private bool isEnterzCMDownload = false;
        /// <summary>
        /// 状态显示的定时器
        /// </summary>
        private Timer setMenuTimer;

        /// <summary>
        /// 设备切换第一次鼠标进入时候判断状态显示的定时器
        /// </summary>
        private Timer stateTimer;

        /// <summary>
        /// 课件库启动时是否检测已下载，已下载页退出时是否保存的记录变量
        /// </summary>
        private bool filterFlag = false;

        private bool autofilterFlag = false;

        /// <summary>
        /// 课件库点返回 是不是使用浏览历史记录来后退
        /// </summary>
        private bool isUseBackKeyBrowser = false;



        #region 同步相关
        /// <summary>
        /// 同步管理界面
        /// </summary>
        private int NeedAutoSys = 0;
        private int canAutoSys = 99999;
        private CommControl.MyButton SynDisk;//同步管理
        private System.Windows.Forms.ContextMenuStrip ContextMenuStrip;
        /// <summary>
        /// 需要自动同步的机型号
        /// </summary>
        private bool IsAutoSys = false;
        private string AutoSysMachineName = "";
        /// <summary>
        /// 自动加载同步列表的主机路径
        /// </summary>
        private string AutoSysPath = "";
        /// <summary>
        /// 强制同步失败文件列表
        /// </summary>
        private List<string> canntSynFiles;

        /// <summary>
        /// 磁盘名
        /// </summary>
        private string diskRootDirectory = "";
        /// <summary>
        /// 本机课件路径
        /// </summary>
        public string synMainDiskPath = "";
        /// <summary>
        /// 同步弹出菜单
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        /// <summary>
        /// 拿存储的磁盘信息,三级列表那的三级菜单
        /// </summary>
        private Dictionary<string, List<diskShowForSyn>> listDiskSyn;
        /// <summary>
        /// 拿到磁盘
        /// </summary>
        public string diskNameForSyn;

        public delegate void SendDiskName(string diskName);

        /// <summary>
        /// Holds the callback for the SendDiskName delegate declared just above.
        /// </summary>
        private SendDiskName m_SendDiskName;

        private CommControl.diskShowForSynAllMore diskForShow=null;
        private Timer diskMenuTimer;//选择同步菜单延迟定时器
        private bool isEnterDisk = false;
        private bool isEnterSon = false;

        /// <summary>
        /// BTV的selectButton拿同步记录
        /// </summary>
        public int deleteMessageBox = -1;
        private bool NoDiskFreeSpace = false;
        private bool NoDiskFreeSpaceFormReturn = false;
        private bool SynFileNotExistErrorShowAgain = false;

        #endregion

        public bool isOncePause=false;
        private IContainer components;
        private SplitContainer splitContainer1;
        private Panel panelFunction;
        private SplitContainer splitContainer2;
        private System.Windows.Forms.Panel panelBackGround;
        private System.Windows.Forms.Panel centerPanel;
        private ImageList imageListLeft;
        private Panel panel6;
        private Panel panelFunctionRight;
        private Panel panelFunctionLeft;
        private System.Windows.Forms.Panel paneltreeViewDownLoad;
        internal NotifyIcon notifyIcon;
        private ContextMenuStrip contextMenuStripTable;
        private ToolStripMenuItem DownLoadToolStripMenuItem;
        private ToolStripMenuItem DownloadPriorityToolStripMenuItem;
        private ToolStripMenuItem SynToolStripMenuItem;
        private ToolStripMenuItem PauseToolStripMenuItem;
        private ToolStripMenuItem DeleteToolStripMenuItem;
        private ToolStripMenuItem ResumeToolStripMenuItem;
        private ToolStripMenuItem OpenDirectoryToolStripMenuItem;
        private ToolStripMenuItem SelfToolStripMenuItem;
        private ToolStripMenuItem deleteSelfToolStripMenuItem;
        private ToolStripMenuItem playToolStripMenuItem;
        private ToolStripMenuItem exportToolStripMenuItem;
        private CommControl.XpProgressBar xpProgressBar1;
        private PictureBox pictureBoxInfoBig;
        private CommControl.downSynProgress DownSynProgress1;
        Dictionary<string, string> scanDownloadingList = new Dictionary<string, string>();
        Dictionary<string, string> scanWillDownloadItem = new Dictionary<string, string>();
        MyTreeNode updateTipMyTreeNode;
        MyTreeNode myRootTreeNode;
        MyTreeNode mySoftToolsTreeNode;
        private bool setCourseFlag=false;


        public System.Windows.Forms.TreeNode beforeSelectedNode;

        #region 进度条相关的变量

        private int downloadHelperDiskCount = 0;
        private bool downloadPauseFlag = false;//标记用户暂停下载的标记
        private Dictionary<string, int> dictonaryMachineLength=new Dictionary<string,int>();
        private bool isDoubleClickSyn = false;

        /// <summary>
        /// Starts in the signalled state, so waiting on it does not block until it is reset.
        /// </summary>
        public ManualResetEvent loadEventOver = new ManualResetEvent(true);

        #endregion

        private int newscountss;
        private bool isTitle;
        private CommControl.NoBackPanel returnJixingPic;
        private TreeView treeViewDataList;
        private Panel panelDownloadImage;
        private Panel panel1;
        private Panel BathchDownImage;
        private Label progressLabel;
        public XPTable.Models.Table table;
        private TabBackPanel tabPanel;

        private ZGridView allPic;
        private BtnBackPanel btnBackPanel;
        private NewTabPanel newTabPanel;
        private ZContentMenu zCMDownload;
        private System.Windows.Forms.CheckBox topCheckBox;
        public LoginUserControl loginUserControl1;
        private System.Windows.Forms.Panel panelCourseDetailContainer;
        private Disk_pieChart disk_pieChart;
        private System.Windows.Forms.Label lblDataName;
        private RichTextBox txtDataDescription;
        private PictureBox picBoxData;
        private TeacherbPanel teacherPanel;
        private System.Windows.Forms.WebBrowser webNewsBrowser;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private NoBackPanel xpTableTopImage;
        private Panel centerSplitContainerBackPanel;
        private SplitContainer centerSplitContainer;
        private System.Windows.Forms.Panel webNewsPanel;

        #region Custom变量

        public Label lblSynFileToSynForm;

        #endregion

        public MyTreeNode singleTreeNode;
        public MyTreeNode otherMachineTreeNode;

        private bool isFirstShow = false;

        /// <summary>
        /// Wraps a static field, so a value set through any one instance is seen by every
        /// DownloaderUserControl.
        /// </summary>
        public static PublishUnitHelp PublishUnitHelp
        {
            get { return DownloaderUserControl.publishUnitHelp; }
            set { DownloaderUserControl.publishUnitHelp = value; }
        }

        /// <summary>
        /// 解密字符串
        /// </summary>
        /// <param name="willEncryptString"></param>
        /// <returns></returns>
        public string DecryptString(string willEncryptString)
        {
            // Empty input returns an empty string without creating the DES helper. Any other input
            // is passed to that helper's DecryptString.
            if (!willEncryptString.Equals(""))
            {
                return uRLDESOperClass.DecryptString(willEncryptString);
            }
            return "";
        }
    }

}
