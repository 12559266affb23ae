/*
 * Builds and switches the machine tree shown in treeViewDataList from EDBC list files kept in the
 * same folder as commonDown.excelPath. LoadJixingExcel hands off to the parameterless
 * LoadSingleXinghao when SINGLEMACHINETYPE.EDBC exists. That path puts one named machine at the
 * top and, when MACHINETYPE.EDBC loads and passes IsAllTableExist, adds a group of types and
 * names; otherwise LoadJixingExcel builds one cached root of types and names. Both paths fill the
 * shared dictionaries jixingXinghaoDic (type to ordered names) and xinghaoJixingDic (name to
 * type), which the selection methods read to set nowXinghao and nowJixing. Selecting a name
 * through SelectSingleXinghao or selectXinghao resets the table and search state before starting
 * the per-name loaders, and the baiduSearStr node is filled on the UI thread through Invoke.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Threading;
using System.Web.Mail;
using System.Windows.Forms;
using MyDownloader.Core;
using MyDownloader.Extension;
using System.Xml;
using GARSAVO.LM.Controls.CustomControls.JGridView;
using MyDownloader.App.SingleInstancing;
using System.Collections.Concurrent;
using System.Runtime.Remoting.Contexts;
using common;
#region for word

using WebBrowerForm;
using GARSAVO.LM.Controls;
#endregion

#endregion

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : UserControl, ISingleInstanceEnforcer
    {
        #region 获取机型并加载点读机机型到TreeView
        //个推:根据excel文件路径获取对应的点读机型号
        private void LoadSingleXinghao()
        {
            // The list file sits in the same folder as commonDown.excelPath: everything before the
            // last directory separator is kept and the fixed file name is appended. A path with no
            // separator gives LastIndexOf -1, and Substring then throws.
            string SINGLEMACHINETYPEPath = commonDown.excelPath.Substring(0, commonDown.excelPath.LastIndexOf(Path.DirectorySeparatorChar)) + "/SINGLEMACHINETYPE.EDBC";
            ReadXMLClass readXmlClass = new ReadXMLClass();
            // Each entry maps a machine name (key) to its type (value); an empty result ends the
            // method before any tree or state is touched.
            Dictionary<string, string> tblMachineDir = readXmlClass.LoadMachineTypeXML(SINGLEMACHINETYPEPath);
            if (tblMachineDir.Count == 0)
                return;
            foreach (KeyValuePair<string, string> machineEntry in tblMachineDir)
            {
                string machineName = machineEntry.Key;
                string machineTypeName = machineEntry.Value;
                // singleMachine is overwritten on every pass, so with several entries the last one
                // enumerated becomes the single machine used below.
                singleMachine = machineName;
                //1.将点读机型号放到JixingXinghao字典里
                if (!this.jixingXinghaoDic.ContainsKey(machineTypeName))
                {
                    this.jixingXinghaoDic.Add(machineTypeName, new List<string>());
                    this.jixingXinghaoDic[machineTypeName].Insert(0, machineName);
                }
                if (!this.xinghaoJixingDic.ContainsKey(machineName))
                {
                    this.xinghaoJixingDic.Add(machineName, machineTypeName);
                }
            }
            //增加树节点
            {
                // The tree is rebuilt when the single machine has no cached subtree yet, or when
                // the group of other types has not been built and isExistXinghao reports true;
                // otherwise the cached nodes are reused and only the view is refreshed below.
                if (!xinghaoMyTreeNode.ContainsKey(singleMachine) || (otherMachineTreeNode == null && isExistXinghao()))
                {
                    singleTreeNode = new MyTreeNode();
                    singleTreeNode.NodeName = singleMachine;
                    singleTreeNode.Tag = "xinghao";
                    // Any old cache entry for this name is dropped so the Add below cannot throw
                    // on a duplicate key; when the cache already holds more than three subtrees it
                    // is emptied entirely before the new one goes in.
                    if (xinghaoMyTreeNode.ContainsKey(singleMachine))
                        xinghaoMyTreeNode.Remove(singleMachine);
                    if (xinghaoMyTreeNode.Count > 3)
                        xinghaoMyTreeNode.Clear();
                    xinghaoMyTreeNode.Add(singleMachine, singleTreeNode);

                    // Name is set to the node text so the view's key lookups (ContainsKey,
                    // Nodes[...]) find this top node by machine name.
                    TreeNode nt = this.treeViewDataList.Nodes.Add(singleTreeNode.NodeName);
                    nt.Name = singleTreeNode.NodeName;
                    //其它机型树节点
                    string machineTypePath = commonDown.excelPath.Substring(0, commonDown.excelPath.LastIndexOf(Path.DirectorySeparatorChar)) + "/MACHINETYPE.EDBC";
                    Dictionary<string, string> tblMachine = readXmlClass.LoadMachineTypeXML(machineTypePath);
                    // The group of other types is built only when the full list loads, is
                    // non-empty and IsAllTableExist returns true; otherwise otherMachineTreeNode
                    // keeps its previous value, which may be null.
                    if (tblMachine != null && tblMachine.Count > 0 && IsAllTableExist(tblMachine))
                    {
                        int tempRootIndex = 0;//机型插入的根节点位置
                        // machineTypeArray is the configured type order passed to
                        // getInsertedRootNodeIndex, which picks where each new type node goes
                        // among the ones already inserted.
                        string machineTypeArray = this.ReadMachineTypeSort();
                        otherMachineTreeNode = new MyTreeNode();
                        otherMachineTreeNode.NodeName = "其它机型";
                        otherMachineTreeNode.Tag = "jixing";
                        //清空已经选的智能下载
                        commonDown.selectedSmartDownList.Clear();
                        jixingXinghaoDic.Clear();
                        xinghaoJixingDic.Clear();
                        this.Node2MultiPublish.Clear();
                        foreach (KeyValuePair<string, string> machineEntry in tblMachine)
                        {
                            string machineName = machineEntry.Key;
                            string machineTypeName = machineEntry.Value;
                            //1.先判断机型节点到底在不在，不在则创建机型节点
                            MyTreeNode machineTypeNode = null;
                            // Linear search for an existing type node with the same name, so each
                            // type appears once under the group however many names it has.
                            for (int i = 0; i < otherMachineTreeNode.SubNodeList.Count; i++)
                            {
                                if (otherMachineTreeNode.SubNodeList[i].NodeName.Equals(machineTypeName))
                                {
                                    machineTypeNode = otherMachineTreeNode.SubNodeList[i];
                                    break;
                                }
                            }
                            if (machineTypeNode == null)
                            {
                                machineTypeNode = new MyTreeNode();
                                machineTypeNode.NodeName = machineTypeName;
                                machineTypeNode.Tag = "jixing";
                                //需要给机型排序，添加点读机类型的机型时按机型编码排序添加，其它机型按照配置文件来排序
                                tempRootIndex = getInsertedRootNodeIndex(machineTypeNode.NodeName, otherMachineTreeNode.SubNodeList, machineTypeArray);
                                otherMachineTreeNode.SubNodeList.Insert(tempRootIndex, machineTypeNode);
                                //2.将机型添加到树节点的同时，将该机型下的型号，添加至MachineType的jixingXinghaoDic
                                if (!this.jixingXinghaoDic.ContainsKey(machineTypeName))
                                {
                                    this.jixingXinghaoDic.Add(machineTypeName, new List<string>());
                                }
                            }
                            //2.将型号添加到机型下
                            int nodeIndex = machineTypeNode.SubNodeList.Count;
                            MyTreeNode xinghaoNode = null;
                            //如果是点读机型号，则需要按照sheet表顺序增加节点
                            if (machineTypeNode.NodeName.Equals("点读机"))
                            {
                                for (int i = 0; i < machineTypeNode.SubNodeList.Count; i++)
                                {
                                    MyTreeNode subNode = machineTypeNode.SubNodeList[i];
                                    if (allDianduji.IndexOf("," + subNode.NodeName + ",") > allDianduji.IndexOf("," + machineName + ","))
                                    {
                                        nodeIndex = i;
                                        xinghaoNode = new MyTreeNode();
                                        machineTypeNode.SubNodeList.Insert(i, xinghaoNode);
                                        break;
                                    }
                                }
                            }
                            else if (machineTypeNode.NodeName.Equals("@ibox学习机") || machineTypeNode.NodeName.Equals("步步高学习机"))
                            {
                                for (int i = 0; i < machineTypeNode.SubNodeList.Count; i++)
                                {
                                    MyTreeNode subNode = machineTypeNode.SubNodeList[i];
                                    if (allXuexiji.IndexOf(subNode.NodeName) > allXuexiji.IndexOf(machineName))
                                    {
                                        nodeIndex = i;
                                        xinghaoNode = new MyTreeNode();
                                        machineTypeNode.SubNodeList.Insert(i, xinghaoNode);
                                        break;
                                    }
                                }
                            }
                            else if (machineTypeNode.NodeName.Equals("视频学习机"))
                            {
                                for (int i = 0; i < machineTypeNode.SubNodeList.Count; i++)
                                {
                                    MyTreeNode subNode = machineTypeNode.SubNodeList[i];
                                    if (allShipingXuexiji.IndexOf(subNode.NodeName) > allShipingXuexiji.IndexOf(machineName))
                                    {
                                        nodeIndex = i;
                                        xinghaoNode = new MyTreeNode();
                                        machineTypeNode.SubNodeList.Insert(i, xinghaoNode);
                                        break;
                                    }
                                }
                            }
                            else if (machineTypeNode.NodeName.Equals("学习电脑"))
                            {
                                for (int i = 0; i < machineTypeNode.SubNodeList.Count; i++)
                                {
                                    MyTreeNode subNode = machineTypeNode.SubNodeList[i];
                                    if (allBooks.IndexOf(subNode.NodeName) > allBooks.IndexOf(machineName))
                                    {
                                        nodeIndex = i;
                                        xinghaoNode = new MyTreeNode();
                                        machineTypeNode.SubNodeList.Insert(i, xinghaoNode);
                                        break;
                                    }
                                }
                            }
                            else if (machineTypeNode.NodeName.Equals("视频外语通"))
                            {
                                for (int i = 0; i < machineTypeNode.SubNodeList.Count; i++)
                                {
                                    MyTreeNode subNode = machineTypeNode.SubNodeList[i];
                                    if (allFangyiji.IndexOf(subNode.NodeName) > allFangyiji.IndexOf(machineName))
                                    {
                                        nodeIndex = i;
                                        xinghaoNode = new MyTreeNode();
                                        machineTypeNode.SubNodeList.Insert(i, xinghaoNode);
                                        break;
                                    }
                                }
                            }
                            //其它类型的型号，直接增加到末尾
                            if (xinghaoNode == null)
                            {
                                xinghaoNode = new MyTreeNode();
                                machineTypeNode.SubNodeList.Add(xinghaoNode);
                            }
                            // Name and tag are set after placement so both the inserted and the
                            // appended node get them.
                            xinghaoNode.NodeName = machineName;
                            xinghaoNode.Tag = "xinghao";
                            //将型号和对应的机型添加至xinghaoJixingDic
                            if (!this.xinghaoJixingDic.ContainsKey(machineName))
                            {
                                this.xinghaoJixingDic.Add(machineName, machineTypeName);
                            }
                            //增加加到机型的指定位置
                            if (!jixingXinghaoDic[machineTypeName].Contains(machineName))
                                jixingXinghaoDic[machineTypeName].Insert(nodeIndex, machineName);
                        }
                        // Restores the single-list entries emptied above: each name maps back to
                        // its type and, unless already listed, is put at the front of that type's
                        // list, ahead of the ordered names from the full list.
                        foreach (KeyValuePair<string, string> singleEntry in tblMachineDir)
                        {
                            if (!this.xinghaoJixingDic.ContainsKey(singleEntry.Key))
                                this.xinghaoJixingDic.Add(singleEntry.Key, singleEntry.Value);
                            if (!this.jixingXinghaoDic.ContainsKey(singleEntry.Value))
                                this.jixingXinghaoDic.Add(singleEntry.Value, new List<string>());
                            if (!this.jixingXinghaoDic[singleEntry.Value].Contains(singleEntry.Key))
                                this.jixingXinghaoDic[singleEntry.Value].Insert(0, singleEntry.Key);
                        }
                    }
                    // Called directly here, so it runs on the current thread before the view is
                    // filled, whereas LoadJixingExcel starts it on a new thread.
                    this.GetMyTreeNodeFromH2MachineDataThread();
                }

                // Ensures the single machine's top node is present even when the rebuild above was
                // skipped.
                if (!this.treeViewDataList.Nodes.ContainsKey(singleMachine))
                {
                    TreeNode hollyNodex = this.treeViewDataList.Nodes.Add(singleTreeNode.NodeName);
                    hollyNodex.Name = singleTreeNode.NodeName;
                }
                // The group is copied into the view three levels deep (group, types, names); each
                // view node's Name is the model Tag text ("jixing" or "xinghao"), not its display
                // text.
                if (otherMachineTreeNode != null)
                {
                    if (this.treeViewDataList.Nodes.ContainsKey(otherMachineTreeNode.NodeName))
                    {
                        this.treeViewDataList.Nodes.RemoveByKey(otherMachineTreeNode.NodeName);
                    }
                    TreeNode otherTreeNode = this.treeViewDataList.Nodes.Add(otherMachineTreeNode.NodeName);
                    otherTreeNode.Name = otherMachineTreeNode.Tag == null ? null : otherMachineTreeNode.Tag.ToString();
                    otherTreeNode.Text = otherMachineTreeNode.NodeName;
                    otherTreeNode.ImageIndex = 0;
                    otherTreeNode.SelectedImageIndex = 0;
                    foreach (MyTreeNode node in otherMachineTreeNode.SubNodeList)
                    {
                        TreeNode xinghao = otherTreeNode.Nodes.Add(node.NodeName);
                        xinghao.Name = node.Tag == null ? null : node.Tag.ToString();
                        xinghao.ImageIndex = 0;
                        xinghao.SelectedImageIndex = 0;
                        foreach (MyTreeNode subNode in node.SubNodeList)
                        {
                            TreeNode stage = xinghao.Nodes.Add(subNode.NodeName);
                            stage.Name = subNode.Tag == null ? null : subNode.Tag.ToString();
                            stage.ImageIndex = 0;
                            stage.SelectedImageIndex = 0;
                        }
                    }
                }
                //先加载小树
                try
                {
                    nowXinghao = singleMachine;
                    // The indexer throws KeyNotFoundException when the single machine is missing
                    // from xinghaoJixingDic; the catch below then ends this whole step silently.
                    nowJixing = xinghaoJixingDic[singleMachine];

                    // A missing or childless cached subtree needs a full load through
                    // SelectSingleXinghao; a filled one is copied into the view directly.
                    if (!xinghaoMyTreeNode.ContainsKey(singleTreeNode.NodeName) || xinghaoMyTreeNode[singleMachine].SubNodeList.Count <= 0)
                    {
                        SelectSingleXinghao(singleMachine);
                    }
                    else
                    {
                        // Cached path: select the top node, copy the cached subtree under it with
                        // diguiAddTreeNode, expand it and run the AfterSelect handler with null
                        // sender and arguments; the flags then re-enable search and new tabs as
                        // the full load does.
                        this.treeViewDataList.SelectedNode = this.treeViewDataList.Nodes[singleMachine];
                        diguiAddTreeNode(this.treeViewDataList.Nodes[singleMachine], xinghaoMyTreeNode[singleMachine], xinghaoMyTreeNode[singleMachine].Name);
                        this.treeViewDataList.Nodes[singleMachine].Expand();
                        treeViewDataList_AfterSelect(null, null);
                        searchAble = true;
                        softMainForm.canSearch = true;
                        tabPanel.newTabEnable = true;
                        isFirstClckUpdate = true;
                        this.tabPanel.Refresh();
                    }
                    if (xinghaoJixingDic.ContainsKey(singleMachine))
                    {
                        this.softMainForm.setXinghao(singleMachine, xinghaoJixingDic[singleMachine]);
                    }
                    // picBoxData.Tag is only set when null or empty, so an existing value is kept.
                    if (this.picBoxData.Tag == null || this.picBoxData.Tag.Equals(""))
                    {
                        this.picBoxData.Tag = this.singleMachine;
                    }
                    
                    // Runs after the tree is in place: switches to the "net" mode and then
                    // disables all buttons, in that order.
                    selectModeNet("net");
                    DisableAllButton();
                }
                catch (Exception ed1)
                {
                }
            }
        }
        /// <summary>
        /// Returns the type recorded for a machine name in xinghaoJixingDic, or an empty string
        /// when the name is unknown, so callers need no separate key check.
        /// </summary>
        public string GetSingleJixing(string machine)
        {
            if (xinghaoJixingDic.ContainsKey(machine))
                return xinghaoJixingDic[machine];
            else
                return "";
        }
        /// <summary>
        /// Makes a name the current one for the single-machine view: stops filtering and running
        /// threads, resets the table, search labels and progress, then starts the per-name load.
        /// Search and new tabs are switched off here and switched back on at the end of the
        /// three-argument LoadSingleXinghao.
        /// </summary>
        private void SelectSingleXinghao(string text)
        {
            // An empty argument falls back to singleMachine.
            if(text.Equals(""))
            {
                text = singleMachine;
            }

            if (filterFlag)
            {
                filterFlag = false;
                resetFilter();
            }
            if (!IsThreadsListEmpty)
            {
                StopThreadsList();
            }
            listName = text;
            clearTable();
            setTableHeader();
            nowXinghao = text;
            // Throws KeyNotFoundException for a name not in xinghaoJixingDic; there is no catch
            // here, so the caller sees it.
            nowJixing = xinghaoJixingDic[text];
            tabPanel.newTabEnable = false;
            tabPanel.Refresh();
            softMainForm.setXinghao(nowXinghao, nowJixing);

            searchAble = false;
            softMainForm.canSearch = false;


            softMainForm.labelGrade = "";
            softMainForm.labelPublisher = "";
            softMainForm.labelSubject = "";

            table.SearchContent = "";
            getProgressLabel().Text = "0%";

            // Clears previously chosen smart downloads so they do not carry over to the new
            // machine.
            commonDown.selectedSmartDownList.Clear();
            this.myRootTreeNode = new MyTreeNode();
            TreeNode hollyNodex = new TreeNode(text);
            hollyNodex.Name = text;
            hollyNodex.ImageIndex = 0;
            hollyNodex.SelectedImageIndex = 0;
            // addTreeNodeFlag true with updateFlag false makes the loaded node the new
            // myRootTreeNode and resets the publisher.
            LoadSingleXinghao(text, true, false);
            setReturnJixingPic(false);

            // Errors while setting the picture are swallowed so they do not stop the panel switch
            // that follows.
            try
            {
                this.setPicBoxData(text);
            }
            catch (Exception ex)
            {
            }
            UpdateLblDataToShow();
            panelCourseDetailContainer.Visible = false;
            webNewsPanel.Visible = true;
        }
        /// <summary>
        /// Loads one machine name: picks its per-name add and update dictionaries, may evict a
        /// cached subtree, records the data file and starts a ThreadAddTreenode that fills the
        /// cached node. With addTreeNodeFlag and without updateFlag the cached node also becomes
        /// myRootTreeNode.
        /// </summary>
        public void LoadSingleXinghao(string xinghao, bool addTreeNodeFlag, bool updateFlag)
        {
            // A running loader for another name is stopped; one for the same name is left running
            // while a new one is started below.
            if (nowAddTreeNodeThread != null && !nowAddTreeNodeThread.Xinghao.Equals(xinghao))
            {
                nowAddTreeNodeThread.StopThread();
            }
            //不同的机型用不同的下载数据项
            if (this.AddDataHashtableMachine.ContainsKey(xinghao))
            {
                if (addTreeNodeFlag)
                {
                    AddDataHashtable = this.AddDataHashtableMachine[xinghao];
                }
            }
            else
            {
                AddDataHashtable = new Dictionary<string, string>(); ;
                this.AddDataHashtableMachine.Add(xinghao, AddDataHashtable);
            }
            // Same rule for the update dictionary kept in UpdateDataHashtableMachine.
            if (this.UpdateDataHashtableMachine.ContainsKey(xinghao))
            {
                if (addTreeNodeFlag)
                {
                    UpdateDataHashtable = this.UpdateDataHashtableMachine[xinghao];
                }
            }
            else
            {
                UpdateDataHashtable = new Dictionary<string, string>();
                this.UpdateDataHashtableMachine.Add(xinghao, UpdateDataHashtable);
            }

            //20091224过滤树节点功能简化，只要有其它树节点就移除
            try
            {
                // With more than three cached subtrees one is evicted. The first cached name of
                // the same type as the requested one is chosen and the search stops; failing that,
                // the last name other than "所有机型---" and "视频学习机H3" is chosen. Example: keys [P, Q,
                // R, S], none sharing the type, with S one of the two fixed keys, selects R.
                if (xinghaoMyTreeNode.Count > 3)
                {
                    // This local shadows the nowJixing field; an unknown name throws here and the
                    // catch skips the eviction.
                    string nowJixing = this.xinghaoJixingDic[xinghao];
                    string removeKey = "";
                    foreach (KeyValuePair<string, MyTreeNode> kp in this.xinghaoMyTreeNode)
                    {
                        string key = kp.Key;
                        string selectedJixing = "";
                        if (this.xinghaoJixingDic.ContainsKey(key))
                        {
                            selectedJixing = this.xinghaoJixingDic[key];
                        }
                        if (selectedJixing.Equals(nowJixing))
                        {
                            removeKey = key;
                            break;
                        }
                        if ((!key.Equals("所有机型---")) && (!key.Equals("视频学习机H3")) )
                        {
                            removeKey = key;
                        }
                    }
                    if (!removeKey.Equals(""))
                    {
                        removeXinghaoData(removeKey);
                    }
                }
            }
            catch (Exception ex)
            {
            }

            //将新点读机型的树节点加载到树节点内存集合中
            MyTreeNode hollyNode = null;
            // Reuses the cached subtree for the name or registers an empty one, so the thread
            // started below finds an entry in xinghaoMyTreeNode.
            if (this.xinghaoMyTreeNode.ContainsKey(xinghao))
            {
                hollyNode = this.xinghaoMyTreeNode[xinghao];
            }
            else
            {
                hollyNode = new MyTreeNode();
                hollyNode.NodeName = xinghao;
                hollyNode.Tag = "xinghao";
                this.xinghaoMyTreeNode.Add(xinghao, hollyNode);
            }
            //加载这个型号所有的待更新内容
            MyTreeNode updateMyTreeNode = this.LoadUpdateData(xinghao);
            if (addTreeNodeFlag && !updateFlag)
            {
                this.myRootTreeNode = hollyNode;
                updateTipMyTreeNode = updateMyTreeNode;
                // The publisher on this control and on the table is reset to the same fixed value
                // for each new root.
                nowPublish = "人教版";
                this.table.NowPublish = "人教版";
            }
            // The data file is the sheet name from getSheetByName plus ".EDBC" under
            // commonDown.excelDirectory.
            string dataSetName = getSheetByName(xinghao);
            string connPath = commonDown.excelDirectory + dataSetName + ".EDBC";
            if (!excelpathToXinghaoDic.ContainsKey(connPath))
            {
                excelpathToXinghaoDic.Add(connPath, xinghao);
            }
            // UpdateExcelFile runs once per file path while that path stays in machineExcelPath,
            // which records when it was first seen; later loads of the same path skip the update.
            if (!this.machineExcelPath.ContainsKey(connPath))
            {
                this.machineExcelPath.Add(connPath, DateTime.Now);
                UpdateExcelFile(connPath);
            }
            // The loader receives the cached node, both flags, the name and a DateSetArg holding
            // the sheet name, the file path and an empty third value.
            nowAddTreeNodeThread = new ThreadAddTreenode(this, updateFlag, xinghaoMyTreeNode[xinghao], addTreeNodeFlag, xinghao, new DateSetArg(dataSetName, connPath, ""));
            nowAddTreeNodeThread.StartThread();
            // These flags are set right after the thread starts, not when it finishes.
            searchAble = true;
            softMainForm.canSearch = true;
            tabPanel.newTabEnable = true;
            isFirstClckUpdate = true;
            this.tabPanel.Refresh();
        }
        //个推:读取xml机型配置文件，并加载excel到机型树节点
        public void LoadJixingExcel()
        {
            // The single-machine layout is used whenever its list file exists next to
            // commonDown.excelPath, and this method then does nothing else.
            string SINGLEMACHINETYPEPath = commonDown.excelPath.Substring(0, commonDown.excelPath.LastIndexOf(Path.DirectorySeparatorChar)) + "/SINGLEMACHINETYPE.EDBC";
            if (System.IO.File.Exists(SINGLEMACHINETYPEPath))
            {
                LoadSingleXinghao();
                return;
            }
            Hashtable xinghaoHasht = new Hashtable();
            MyTreeNode hollyNode = null;
            MyTreeNode tempNode = new MyTreeNode();
            // "所有机型---" is the cache key for the whole type tree; once present, the build below is
            // skipped and only the view is refilled from the cached nodes.
            if (this.xinghaoMyTreeNode.ContainsKey("所有机型---"))
            {
                hollyNode = xinghaoMyTreeNode["所有机型---"];
            }
            else
            {
                hollyNode = new MyTreeNode();
                // The root is cached before any loading, so a later call takes the cached branch
                // even if the build below returns early or fails.
                this.xinghaoMyTreeNode.Add("所有机型---", hollyNode);
                // Downloads the data file, then unpacks the other archives in its folder, before
                // the machine list is read.
                commonDown.DownLoadDataFile(commonDown.excelPath);
                common.CheckAndDownFile.DepressOtherZipFile(commonDown.excelPath.Substring(0, commonDown.excelPath.LastIndexOf(Path.DirectorySeparatorChar)));
                // Names absent from the table returned by GetExistMachine are collected in
                // xinghaoHasht with the value "false" for saving on a background thread at the
                // end.
                Hashtable existMachinetHash = common.MachineTypeEDBC.GetExistMachine();
                string machineTypePath = commonDown.excelPath.Substring(0, commonDown.excelPath.LastIndexOf(Path.DirectorySeparatorChar)) + "/MACHINETYPE.EDBC";
                ReadXMLClass readXmlClass = new ReadXMLClass();
                Dictionary<string, string> tblMachine = readXmlClass.LoadMachineTypeXML(machineTypePath);
                // An empty list returns here, leaving the empty cached root and an unchanged view.
                if (tblMachine.Count == 0)
                    return;
                //增加树节点
                try
                {
                    int tempRootIndex = 0;//机型插入的根节点位置
                    string machineTypeArray = this.ReadMachineTypeSort();
                    foreach (KeyValuePair<string, string> machineEntry in tblMachine)
                    {
                        string machineName = machineEntry.Key;
                        string machineTypeName = machineEntry.Value;
                        // Entries with no type, or with the type "共享资料", are left out of the tree
                        // and of both dictionaries.
                        if (machineTypeName == null || machineTypeName.Equals("") || machineEntry.Value.Equals("共享资料"))
                        {
                            continue;
                        }
                        //检查这个型号是否已经存在
                        if (!existMachinetHash.ContainsKey(machineName))
                        {
                            xinghaoHasht.Add(machineName, "false");
                        }
                        //1.先判断机型节点到底在不在，不在则创建机型节点
                        MyTreeNode machineTypeNode = null;
                        for (int i = 0; i < hollyNode.SubNodeList.Count; i++)
                        {
                            if (hollyNode.SubNodeList[i].NodeName.Equals(machineTypeName))
                            {
                                machineTypeNode = hollyNode.SubNodeList[i];
                                break;
                            }
                        }
                        // Same type-node lookup and ordering as in the single-machine path, but
                        // here the type's name list is created with a plain Add.
                        if (machineTypeNode == null)
                        {
                            machineTypeNode = new MyTreeNode();
                            machineTypeNode.NodeName = machineTypeName;
                            machineTypeNode.Tag = "jixing";
                            //需要给机型排序，添加点读机类型的机型时按机型编码排序添加，其它机型按照配置文件来排序
                            tempRootIndex = getInsertedRootNodeIndex(machineTypeNode.NodeName, hollyNode.SubNodeList, machineTypeArray);
                            hollyNode.SubNodeList.Insert(tempRootIndex, machineTypeNode);
                            //2.将机型添加到树节点的同时，将该机型下的型号，添加至MachineType的jixingXinghaoDic
                            this.jixingXinghaoDic.Add(machineTypeName, new List<string>());
                        }
                        //2.将型号添加到机型下
                        int nodeIndex = machineTypeNode.SubNodeList.Count;
                        MyTreeNode xinghaoNode = null;
                        //如果是点读机型号，则需要按照sheet表顺序增加节点
                        if (machineTypeNode.NodeName.Equals("点读机"))
                        {
                            for (int i = 0; i < machineTypeNode.SubNodeList.Count; i++)
                            {
                                MyTreeNode subNode = machineTypeNode.SubNodeList[i];
                                if (allDianduji.IndexOf("," + subNode.NodeName + ",") > allDianduji.IndexOf("," + machineName + ","))
                                {
                                    nodeIndex = i;
                                    xinghaoNode = new MyTreeNode();
                                    machineTypeNode.SubNodeList.Insert(i, xinghaoNode);
                                    break;
                                }
                            }
                        }
                        else if (machineTypeNode.NodeName.Equals("@ibox学习机") || machineTypeNode.NodeName.Equals("步步高学习机"))
                        {
                            for (int i = 0; i < machineTypeNode.SubNodeList.Count; i++)
                            {
                                MyTreeNode subNode = machineTypeNode.SubNodeList[i];
                                if (allXuexiji.IndexOf(subNode.NodeName) > allXuexiji.IndexOf(machineName))
                                {
                                    nodeIndex = i;
                                    xinghaoNode = new MyTreeNode();
                                    machineTypeNode.SubNodeList.Insert(i, xinghaoNode);
                                    break;
                                }
                            }
                        }
                        else if (machineTypeNode.NodeName.Equals("视频学习机"))
                        {
                            for (int i = 0; i < machineTypeNode.SubNodeList.Count; i++)
                            {
                                MyTreeNode subNode = machineTypeNode.SubNodeList[i];
                                if (allShipingXuexiji.IndexOf(subNode.NodeName) > allShipingXuexiji.IndexOf(machineName))
                                {
                                    nodeIndex = i;
                                    xinghaoNode = new MyTreeNode();
                                    machineTypeNode.SubNodeList.Insert(i, xinghaoNode);
                                    break;
                                }
                            }
                        }
                        else if (machineTypeNode.NodeName.Equals("学习电脑"))
                        {
                            for (int i = 0; i < machineTypeNode.SubNodeList.Count; i++)
                            {
                                MyTreeNode subNode = machineTypeNode.SubNodeList[i];
                                if (allBooks.IndexOf(subNode.NodeName) > allBooks.IndexOf(machineName))
                                {
                                    nodeIndex = i;
                                    xinghaoNode = new MyTreeNode();
                                    machineTypeNode.SubNodeList.Insert(i, xinghaoNode);
                                    break;
                                }
                            }
                        }
                        else if (machineTypeNode.NodeName.Equals("视频外语通"))
                        {
                            for (int i = 0; i < machineTypeNode.SubNodeList.Count; i++)
                            {
                                MyTreeNode subNode = machineTypeNode.SubNodeList[i];
                                if (allFangyiji.IndexOf(subNode.NodeName) > allFangyiji.IndexOf(machineName))
                                {
                                    nodeIndex = i;
                                    xinghaoNode = new MyTreeNode();
                                    machineTypeNode.SubNodeList.Insert(i, xinghaoNode);
                                    break;
                                }
                            }
                        }
                        //其它类型的型号，直接增加到末尾
                        if (xinghaoNode == null)
                        {
                            xinghaoNode = new MyTreeNode();
                            machineTypeNode.SubNodeList.Add(xinghaoNode);
                        }
                        xinghaoNode.NodeName = machineName;
                        xinghaoNode.Tag = "xinghao";
                        //将型号和对应的机型添加至xinghaoJixingDic
                        this.xinghaoJixingDic.Add(machineName, machineTypeName);
                        //增加加到机型的指定位置
                        this.jixingXinghaoDic[machineTypeName].Insert(nodeIndex, machineName);
                    }
                }
                catch (Exception ex)
                {
                }

                //树节点扩展成多线程从内存读取，先先从树节点，再查询数据库
                Thread nThread = new Thread(new ThreadStart(GetMyTreeNodeFromH2MachineDataThread));
                // The data loading runs on its own thread, so this method goes on to fill the view
                // without waiting.
                nThread.Start();
            }

            // Types become top-level view nodes with their names beneath, each Name holding the
            // Tag text. On the cached branch this refills the view from nodes built by an earlier
            // call.
            foreach (MyTreeNode node in hollyNode.SubNodeList)
            {
                TreeNode xinghao = this.treeViewDataList.Nodes.Add(node.NodeName);
                xinghao.Name = node.Tag == null ? null : node.Tag.ToString();
                xinghao.ImageIndex = 0;
                xinghao.SelectedImageIndex = 0;
                foreach (MyTreeNode subNode in node.SubNodeList)
                {
                    TreeNode stage = xinghao.Nodes.Add(subNode.NodeName);
                    stage.Name = subNode.Tag == null ? null : subNode.Tag.ToString();
                    stage.ImageIndex = 0;
                    stage.SelectedImageIndex = 0;
                }
            }
            // Only the build branch adds to xinghaoHasht, so the save thread runs only after a
            // fresh build that met names absent from the GetExistMachine table.
            if (xinghaoHasht.Count > 0)
            {
                Thread tt = new Thread(new ParameterizedThreadStart(SaveNotExistMachineFalseThread));
                tt.Start(xinghaoHasht);
            }
            // The main form receives the shared type-to-names dictionary after the tree is in
            // place.
            this.softMainForm.addXinghaoPanel(jixingXinghaoDic);
        }
        //根据节点名称插入，大的节点名称放到小的节点名称前面，


        private int getInsertedNodeIndex(string nodeName, List<MyTreeNode> nodeList)
        {
            // The last character of the name is parsed as one digit; a name not ending in a digit,
            // or an empty one, throws here, outside the try, and the exception reaches the caller.
            int stageIndex = int.Parse(nodeName.Substring(nodeName.Length - 1, 1));
            int insertIndex = 0;
            try
            {
                // Returns the index of the first node whose last digit is smaller, keeping names
                // in descending order of that digit. Example: nodes ending 3 and 1 and a new name
                // ending 2: 2 > 3 fails, 2 > 1 holds, so index 1 is returned. Nodes with a null
                // name are skipped; a node name not ending in a digit ends the search through the
                // catch.
                foreach (MyTreeNode node in nodeList)
                {
                    if (node.NodeName == null)
                    {
                        continue;
                    }
                    if (stageIndex > int.Parse(node.NodeName.Substring(node.NodeName.Length - 1, 1)))
                    {
                        insertIndex = nodeList.IndexOf(node);
                        return insertIndex;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // The list count means append at the end.
            return nodeList.Count;

        }
        /// <summary>
        /// Clears the grade, publisher and subject labels and turns search off; CanSerchNow below
        /// turns search back on.
        /// </summary>
        public void InitializeFind()
        {
            softMainForm.labelGrade = "";
            softMainForm.labelPublisher = "";
            softMainForm.labelSubject = "";
            searchAble = false;
            softMainForm.canSearch = false;
        }
        public void CanSerchNow()
        {
            searchAble = true;
            softMainForm.canSearch = true;
        }
        /// <summary>
        /// Switches the multi-machine view to one name: the whole tree view is cleared and replaced
        /// by a single root for that name, then the tree, video-node, self-defined-record and
        /// baiduSearStr loaders are started.
        /// </summary>
        public void selectXinghao(string text)
        {
            // An open search view is closed and the table shown again before anything else.
            if (serch != null)
            {
                serch.Visible = false;
                table.Visible = true;
                serch = null;
                table.headTextBox = null;
                table.baiduText = "";
            }
            if (filterFlag)
            {
                filterFlag = false;
                resetFilter();
            }
            if (!IsThreadsListEmpty)
            {
                StopThreadsList();
            }

            // An unknown name returns here, after filtering and threads have already been stopped.
            if (!this.xinghaoJixingDic.ContainsKey(text))
                return;
            listName = text;
            clearTable();
            setTableHeader();
            nowXinghao = text;
            nowJixing = xinghaoJixingDic[text];
            tabPanel.newTabEnable = false;
            tabPanel.Refresh();
            softMainForm.setXinghao(nowXinghao, nowJixing);

            InitializeFind();
            table.SearchContent = "";
            getProgressLabel().Text = "0%";
            clearTable();

            commonDown.selectedSmartDownList.Clear();
            // Clearing the view removes every top node, including any baiduSearStr node; a new
            // empty baiduNode is created so LoadXue999File fills a fresh one.
            treeViewDataList.Nodes.Clear();
            this.baiduNode = new MyTreeNode();
            this.baiduNode.Name = baiduSearStr;
            this.myRootTreeNode = new MyTreeNode();
            TreeNode hollyNodex = new TreeNode(text);
            hollyNodex.Name = text;
            hollyNodex.ImageIndex = 0;
            hollyNodex.SelectedImageIndex = 0;
            this.treeViewDataList.Nodes.Add(hollyNodex);
            treeViewDataList.SelectedNode = hollyNodex;

            loadXinghaoTree(text, true, false);
            setReturnJixingPic(true);

            loadVideoNode();
            setSelfDefiRecord();
            // LoadXue999File is started on a new thread but sends itself back to the UI thread
            // through Invoke.
            new Thread(new ThreadStart(this.LoadXue999File)).Start();
            // eventSelfDefiInfo is signalled only when the progress label already reads "100%" at
            // this point.
            if (getProgressLabel().Text.Equals("100%"))
            {
                eventSelfDefiInfo.Set();
            }
            try
            {
                this.setPicBoxData(text);
            }
            catch (Exception ex)
            {
            }
            UpdateLblDataToShow();
            // The first check is implied by the second; the block runs only in the "AllMachines"
            // mode.
            if (!singleMachine.Equals("") && singleMachine.Equals("AllMachines"))
            {
                panelCourseDetailContainer.Visible = false;
                webNewsPanel.Visible = true;
                ZGridViewItem groupItem = null;
                string imgPath = "";
                try
                {
                    // Finds the grid item whose text is the chosen name and the group whose header
                    // starts with "最近使用机型"; the group's first item then takes that item's text,
                    // image and image path. If the group has no item 0, the catch ends this step.
                    foreach (ZGridViewItem item in allPic.ZGridViewPanel.Items)
                    {
                        if (item.Text.Equals(text))
                        {
                            groupItem = item;
                            break;
                        }
                    }
                    ZGridViewGroup contoundGroup = null;
                    foreach (ZGridViewGroup group in allPic.ZGridViewPanel.Groups)
                    {
                        if (group.Header.Text.StartsWith("最近使用机型"))
                        {
                            contoundGroup = group;
                            break;
                        }
                    }
                    if (contoundGroup != null && groupItem != null)
                    {
                        contoundGroup.Items[0].Text = groupItem.Text;
                        contoundGroup.Items[0].Image = groupItem.Image;
                        contoundGroup.Items[0].ImagePath = groupItem.ImagePath;
                    }
                    if (groupItem != null)
                    {
                        imgPath = groupItem.ImagePath;
                    }
                    allPic.ZGridViewPanel.Invalidate();
                }
                catch (Exception ex)
                {
                }

                // The chosen name and the matched item's image path are written to
                // Config/MainFormPic.xml under the startup folder; with no matched item the image
                // path stays empty and the writer returns without writing.
                string soflMain_xml_path = System.Windows.Forms.Application.StartupPath + "/Config/MainFormPic.xml";
                //写入本次所选的机型及机型图片到本地xml文件单机版机型待用，
                WriteLastMachineToXML(soflMain_xml_path, text, imgPath);
            }
        }

        //写入本次所选的机型及机型图片到本地xml文件单机版机型待用
        private void WriteLastMachineToXML(string xmlPath, string machineName, string imagePath)
        {
            // Stores the chosen name and image as the item of the recent-machine group in the XML
            // file; every failure is swallowed and leaves the file as it was.
            try
            {
                if (machineName.Equals("") || imagePath.Equals(""))
                {
                    return;
                }
                XmlDocument xmlDoc = new XmlDocument();
                // With XmlResolver null, Load does not fetch external resources such as a
                // referenced DTD.
                xmlDoc.XmlResolver = null;
                try
                {
                    // A failed load leaves an empty document; SelectSingleNode then returns null
                    // and the next line throws, which the outer catch absorbs, so nothing is
                    // written.
                    xmlDoc.Load(xmlPath);
                }
                catch (Exception ex)
                {
                }
                XmlElement xelContoundGroup = null;
                // Expected shape: zGridViews holds sections whose first child carries a "text"
                // attribute. A section whose first child's text contains "最近使用机型" is remembered,
                // the last one winning when several match; sections without that shape are skipped
                // by the inner catch.
                XmlNodeList xmlNL = xmlDoc.SelectSingleNode("zGridViews").ChildNodes;
                try
                {
                    for (int i = 0; i < xmlNL.Count; i++)
                    {
                        try
                        {
                            XmlNode xmlNode = xmlNL[i];
                            String text = xmlNL[i].ChildNodes[0].Attributes["text"].Value.ToString();
                            if (text.Contains("最近使用机型"))
                            {
                                xelContoundGroup = (XmlElement)xmlNL[i];
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                //如果无最近使用节点就创建一个最近使用机型节点
                if (xelContoundGroup == null)
                {
                    // isFirstShow marks that the group had to be created on this call.
                    isFirstShow = true;    //是不是第一次在单机版使用机型
                    //创建节点元素
                    xelContoundGroup = xmlDoc.CreateElement("zGridViewGroup");
                    //循环写入节点属性
                    xelContoundGroup.SetAttribute("id", "");
                    xelContoundGroup.SetAttribute("text", "最近使用机型");
                    xelContoundGroup.SetAttribute("columnCount", "1");
                    xelContoundGroup.SetAttribute("itemDisplayStyle", "2");
                    xelContoundGroup.SetAttribute("itemWidth", "222");
                    xelContoundGroup.SetAttribute("itemHeight", "172");
                    //创建item元素
                    XmlElement xelGridViewItem = xmlDoc.CreateElement("zGridViewItem");
                    //循环写入节点属性
                    xelGridViewItem.SetAttribute("text", machineName);
                    xelGridViewItem.SetAttribute("imagePath", imagePath);

                    xelContoundGroup.AppendChild(xelGridViewItem);
                    //在categories根节点下，将新节点插入到第一个元素之前!
                    xmlDoc.SelectSingleNode("zGridViews").ChildNodes[0].InsertBefore(xelContoundGroup, xmlDoc.SelectSingleNode("zGridViews").ChildNodes[0].ChildNodes[0]);
                    xmlDoc.Save(xmlPath);
                }
                else
                {
                    // Existing group: looks up the zGridViewGroup child of the remembered section
                    // and its first zGridViewItem, overwrites its text and imagePath attributes
                    // and saves the file.
                    XmlNode xmlGroupItem = xelContoundGroup.SelectSingleNode("zGridViewGroup");
                    XmlNode xmlNode = xmlGroupItem.SelectSingleNode("zGridViewItem");
                    if (xmlNode == null)
                    {
                        xmlNode = xmlDoc.CreateElement("zGridViewItem");
                    }
                    xmlNode.Attributes["text"].Value = machineName;
                    xmlNode.Attributes["imagePath"].Value = imagePath;
                    xmlDoc.Save(xmlPath);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 判断是不是单机版机型
        /// </summary>
        /// <returns></returns>
        public bool isSingleMachine(string currentUsbXinghao)
        {
            // Returns true when a single machine is set (not empty, not "AllMachines") and either
            // the given name equals it or the full MACHINETYPE.EDBC list loads non-empty and
            // IsAllTableExist returns true; otherwise false, including whenever no single machine
            // is set.
            if (!singleMachine.Equals("") && !singleMachine.Equals("AllMachines"))
            {
                if (currentUsbXinghao.Equals(singleMachine))
                {
                    return true;
                }
                else
                {
                    string machineTypePath = commonDown.excelPath.Substring(0, commonDown.excelPath.LastIndexOf(Path.DirectorySeparatorChar)) + "/MACHINETYPE.EDBC";
                    // Uses the readXMLClass field, and reads the file again on each call.
                    Dictionary<string, string> tblMachine = readXMLClass.LoadMachineTypeXML(machineTypePath);
                    if (tblMachine != null && tblMachine.Count > 0 && IsAllTableExist(tblMachine))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Delegate used to re-run SingleMachineLoadXue999 on the UI thread.
        /// </summary>
        private delegate void SingleMachineLoadXue999Delegate();
        public void SingleMachineLoadXue999()
        {
            // When called off the UI thread, the method re-enters itself through Invoke, which
            // blocks until the UI thread has run it.
            if (!InvokeRequired)
            {
                // Only in single-machine mode is baiduNode reset and the load started.
                if (!singleMachine.Equals("") && !singleMachine.Equals("AllMachines"))
                {
                    {
                        this.baiduNode = new MyTreeNode();
                        this.baiduNode.Name = baiduSearStr;
                        new Thread(new ThreadStart(this.LoadXue999File)).Start();
                    }
                }
            }
            else
            {
                this.Invoke(new SingleMachineLoadXue999Delegate(this.SingleMachineLoadXue999));
            }
        }
        private delegate void LoadXue999FileDelegate();
        /// <summary>
        /// Fills baiduNode for nowXinghao and shows it as a top node named baiduSearStr. The work
        /// runs only on the UI thread; calls from other threads are sent back through Invoke.
        /// </summary>
        private void LoadXue999File()
        {
            if (!this.InvokeRequired)
            {

                // The constructor is called with this control, nowXinghao and "review"; the object
                // itself is not kept.
                new BaiduFilesAddToNode(this, nowXinghao, "review");
                table.baiduText = "";
                table.headTextBox = null;

                // The node is shown only when SmartDownDic, SmartDownList or SubNodeList of
                // baiduNode is non-empty; otherwise the view is left as is.
                if (baiduNode.SmartDownDic.Count > 0 || baiduNode.SmartDownList.Count > 0 || baiduNode.SubNodeList.Count > 0)
                {
                    // The top node is created once, with image index 11; later calls reuse the
                    // existing node.
                    if (!treeViewDataList.Nodes.ContainsKey(baiduSearStr))
                    {
                        TreeNode hollyNodex = this.treeViewDataList.Nodes.Add(baiduSearStr);
                        hollyNodex.Name = baiduSearStr;
                        hollyNodex.ImageIndex = 11;
                        hollyNodex.SelectedImageIndex = 11;

                    }

                    // diguiBaiduAddTreeNode copies baiduNode under the view node, then
                    // AculateTreeNodeCount runs on that view node with the same model.
                    diguiBaiduAddTreeNode(this.treeViewDataList.Nodes[baiduSearStr], baiduNode);
                    TreeNode tn = this.treeViewDataList.Nodes[baiduSearStr];
                    AculateTreeNodeCount(tn, baiduNode);
                }
            }
            else
            {
                this.Invoke(new LoadXue999FileDelegate(this.LoadXue999File));
            }
        }
        #endregion
    }
}
