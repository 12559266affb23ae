/*
 * Builds the course list for a selected tree path, arranges courses into chapter trees ordered by
 * SN, and renders those trees as nested XPTable rows. getSmartDownList clears
 * commonDown.selectedSmartDownList and then has addSmartDownList or addSmartDownDic fill it by
 * walking MyTreeNode trees along the path's ';'-separated names. getUnitSmartdownDic,
 * addNodeAndSortBySn and addSmartAndSortBySn build the chapter tree under a unit.
 * addUnitRowToTable turns such a tree into header rows from addUnitToTable and data rows from
 * addRowToTable; addRowToTable also records new or updated course URLs in AddDataHashtable and
 * UpdateDataHashtable. setTableHeader's ten columns must keep the same order as the cells built in
 * addRowToTable, and LblDownLoadTipShow reads cells by those positions to show teacher details for
 * the selected row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MyDownloader.Core;
using MyDownloader.DownService;
using common;
using XPTable.Editors;
using System.Web.Services.Protocols;
using CommControl;
using MyDownloader.App.UI.Dialogs;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using Drawing = System.Drawing;
using XPTable.Models;
using GARSAVO.LM.Utilities;
using System.Web.Services;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security;
using BBKEDUSoftApp;
using ExcelFileUpdateLibrary;
using XPTable.Renderers;
using SmallWindow;

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : UserControl, MyDownloader.App.SingleInstancing.ISingleInstanceEnforcer
    {
        /// <summary>
        /// Resolves a ';'-separated node path into the shared selection list and sets typeOfDown
        /// for most branches. The first segment names the root itself, so every tree walk starts at
        /// segment 1. For example, "A;B;C" splits into ["A","B","C"], and the walk matches "B"
        /// among the root's children and then "C" below it. Empty segments are dropped by
        /// RemoveEmptyEntries.
        /// </summary>
        public void getSmartDownList(TreeNode node, string nodeName)
        {
            // Clearing both collections first means each call replaces the previous selection
            // instead of adding to it.
            commonDown.selectedSmartDownList.Clear();
            filterDic.Clear();
            string[] myNodeNames = nodeName.Split(new char[] { ';'}, StringSplitOptions.RemoveEmptyEntries);
            if (nodeName.StartsWith("下载DownLoad"))
            {
                typeOfDown = OperatorCommand.download;
                // The download branch walks commonDown.hasDowningMyTreeNode with addSmartDownList,
                // which reads each leaf's SmartDownList rather than its SmartDownDic.
                addSmartDownList(commonDown.hasDowningMyTreeNode, myNodeNames, 1);
            }
            else if (nodeName.StartsWith("最近更新"))
            {
                typeOfDown = OperatorCommand.Add;
                // The recent-updates branch maps the second segment to a child index: today 0,
                // yesterday 1, three days 2, seven days 3, thirty days 4. For example,
                // "最近更新;7天内更新" gives 3, and a path with no matching segment falls back to 4. The
                // updateTipMyTreeNode tree is expected to have at least five children.
                int index = 4;
                if (nodeName.Contains("最近更新;今天更新"))
                {
                    index = 0;
                }
                else if (nodeName.Contains("最近更新;昨天更新"))
                {
                    index = 1;
                }
                else if (nodeName.Contains("最近更新;3天内更新"))
                {
                    index = 2;
                }
                else if (nodeName.Contains("最近更新;7天内更新"))
                {
                    index = 3;
                }
                else if (nodeName.Contains("最近更新;30天内更新"))
                {
                    index = 4;
                }
                if (updateTipMyTreeNode != null)
                    commonDown.selectedSmartDownList.AddRange(updateTipMyTreeNode.SubNodeList[index].SmartDownDic.Values);
            }
            else if (nodeName.StartsWith(RecommandCourseHelp.推荐课程))
            {
                // The recommended-course branch leaves typeOfDown unchanged from whatever the
                // previous call set.
                addSmartDownList(recommandCourseHelp.MyRootTreeNode, myNodeNames, 1);
            }
            else
            {
                typeOfDown = OperatorCommand.Add;
                if (myRootTreeNode!=null)
                {
                    // When the node carries a Tag and the current publisher is not the fixed one
                    // named here, paths that pass through one of the three listed video segments
                    // are redirected to publishUnitHelp's tree.
                    if (node != null && node.Tag != null && !nowPublish.Equals("人教版"))
                    {
                        if (nodeName.Contains(";黄冈课堂;") || nodeName.Contains(";黄冈视频(基础课堂);") || nodeName.Contains(";黄冈中学视频(基础课堂);"))
                        {
                            // Segment 1 is replaced by a publisher-specific ordering name so that
                            // the walk, which starts at index 1, picks that child under
                            // publishUnitHelp's root. For example, ["r","u","x"] with nowPublish
                            // "P" becomes ["多版本排序","参考P排序(视频)","x"]. Segment 0 is renamed
                            // regardless of length.
                            if (myNodeNames.Length > 2)
                            {
                                myNodeNames[1] = "参考" + nowPublish + "排序(视频)";
                            }
                            myNodeNames[0] = "多版本排序";

                            if (publishUnitHelp != null && publishUnitHelp.MyRootTreeNode != null)
                            {
                                addSmartDownDic(publishUnitHelp.MyRootTreeNode, myNodeNames, 1);
                            }
                            // Returning here skips the normal root walk below, even when
                            // publishUnitHelp is null and nothing was collected.
                            return;
                        }
                    }
                    // Nodes whose Name starts with baiduSearStr are looked up in baiduNode instead
                    // of myRootTreeNode.
                    if (node.Name.StartsWith(baiduSearStr))
                    {
                        addSmartDownDic(baiduNode, myNodeNames, 1);
                        // An empty result triggers BaiduFilesAddToNode once, and the same path is
                        // then walked again. The walk is not retried if the second attempt also
                        // finds nothing.
                        if (commonDown.selectedSmartDownList.Count == 0)
                        {
                            new BaiduFilesAddToNode(this, nowXinghao, "error");
                            addSmartDownDic(baiduNode, myNodeNames, 1);
                        }
                    }
                    else{
                        addSmartDownDic(myRootTreeNode, myNodeNames, 1);
                    }
                }                
            }
        }

        /// <summary>
        /// 按节点路径收集课程列表
        /// </summary>
        public void addSmartDownList(MyTreeNode mynode, string[] myNodeNames, int index)
        {
            // Follows myNodeNames from position index. At each level only the first child whose
            // NodeName equals the current segment is followed, because of the break. Once the path
            // is used up, every child is descended and every leaf's SmartDownList is added. For
            // example, with ["root","U1"], "U1" is matched at index 1; if U1 has children, the
            // recursion runs with index 2 ≥ length, which collects all leaves under U1. If no
            // child matches a segment, nothing is added.
            List<MyTreeNode> nextNodeMyTreeNodes = mynode.SubNodeList;
            for (int i = 0; i < nextNodeMyTreeNodes.Count; i++)
            {
                MyTreeNode nextNode = nextNodeMyTreeNodes[i];
                if (index < myNodeNames.Length)
                {
                    if (myNodeNames[index].Equals(nextNode.NodeName))
                    {
                        // A matched node with no children is treated as a leaf even if path
                        // segments remain, so any deeper segments are ignored.
                        if (nextNode.SubNodeList.Count != 0)
                        {
                            addSmartDownList(nextNode, myNodeNames, index + 1);
                            break;
                        }
                        else
                        {
                            commonDown.selectedSmartDownList.AddRange(nextNode.SmartDownList);
                            break;
                        }
                    }
                }
                else
                {
                    if (nextNode.SubNodeList.Count != 0)
                    {
                        addSmartDownList(nextNode, myNodeNames, index + 1);
                    }
                    else
                    {
                        commonDown.selectedSmartDownList.AddRange(nextNode.SmartDownList);
                    }
                }
            }
            nextNodeMyTreeNodes = null;
        }

        /// <summary>
        /// 按章节把课程整理成树，挂到单元节点上
        /// </summary>
        /// <param name="list">单元的课程列表</param>
        public void getUnitSmartdownDic(List<SmartDownModel> list, TreeNode unitNode)
        {
            // Builds a fresh chapter tree from list and stores it in unitNode.Tag, but only when
            // Tag is already non-null. Each model is placed at up to three chapter levels and is
            // added to the SmartDownList of every level it names, so one model can appear in up to
            // three lists.
            if (unitNode.Tag != null)
            {
                myRootTreeNode.findTreeNodeByName(unitNode.Name);
                MyTreeNode unitMyTreeNode = new MyTreeNode();
                List<SmartDownModel> noChapterList = new List<SmartDownModel>();
                for (int i = 0; i < list.Count; i++)
                {
                    SmartDownModel smartDown = list[i];
                    string chapter0 = smartDown.Chapters_0;
                    string chapter1 = smartDown.Chapters_1;
                    string chapter2 = smartDown.Chapters_2;
                    // Models with all three chapter fields empty are held back and placed under
                    // the unclassified node after the chaptered models.
                    if (chapter0.Equals("") && chapter1.Equals("") && chapter2.Equals(""))
                    {
                        noChapterList.Add(smartDown);
                        continue;
                    }
                    MyTreeNode chapterNode0 = null;
                    if (!chapter0.Equals(""))
                    {
                        // A chapter node is reused by name lookup among the parent's direct
                        // children, so equal chapter names under different parents stay separate.
                        chapterNode0 = unitMyTreeNode.findSubTreeNodeByNodeName(chapter0);
                        if (chapterNode0 == null)
                        {
                            chapterNode0 = addNodeAndSortBySn(unitMyTreeNode, chapter0, smartDown.SN);
                        }
                        addSmartAndSortBySn(chapterNode0, smartDown);
                    }
                    MyTreeNode chapterNode1 = null;
                    if (!chapter1.Equals(""))
                    {
                        // Chapter 1 hangs under chapter 0 when chapter 0 is present, otherwise
                        // directly under the unit.
                        MyTreeNode parentNode1 = chapterNode0 != null ? chapterNode0 : unitMyTreeNode;
                        chapterNode1 = parentNode1.findSubTreeNodeByNodeName(chapter1);
                        if (chapterNode1 == null)
                        {
                            chapterNode1 = addNodeAndSortBySn(parentNode1, chapter1, smartDown.SN);
                        }
                        addSmartAndSortBySn(chapterNode1, smartDown);
                    }
                    if (!chapter2.Equals(""))
                    {
                        // Chapter 2 hangs under chapter 1 if present, otherwise under the unit,
                        // even when chapter 0 is set. For example, chapters ("C1","","S") put S
                        // directly under the unit, not under C1.
                        MyTreeNode parentNode2 = chapterNode1 != null ? chapterNode1 : unitMyTreeNode;
                        MyTreeNode chapterNode2 = parentNode2.findSubTreeNodeByNodeName(chapter2);
                        if (chapterNode2 == null)
                        {
                            chapterNode2 = addNodeAndSortBySn(parentNode2, chapter2, smartDown.SN);
                        }
                        addSmartAndSortBySn(chapterNode2, smartDown);
                    }
                }
                //没有章节的资料放到"未归类资料"下
                for (int i = 0; i < noChapterList.Count; i++)
                {
                    SmartDownModel smartDown = noChapterList[i];
                    // The unclassified node is created on first need and takes its position from
                    // the SN of the first model put into it.
                    MyTreeNode otherNode = unitMyTreeNode.findSubTreeNodeByNodeName("未归类资料");
                    if (otherNode == null)
                    {
                        otherNode = addNodeAndSortBySn(unitMyTreeNode, "未归类资料", smartDown.SN);
                    }
                    addSmartAndSortBySn(otherNode, smartDown);
                }
                unitNode.Tag = unitMyTreeNode;
                // The new tree is tagged with the publisher current at build time.
                unitMyTreeNode.Publish = nowPublish;
            }
        }


        /// <summary>
        /// Inserts a new child named text before the first child whose Tag, converted to int, is
        /// greater than sn, and stores sn as the new node's Tag. For example, children tagged 3, 7
        /// and 12 with sn "9" place the node at index 2. A null sn, or no larger Tag, appends the
        /// node. A child whose Tag or sn fails Convert.ToInt32 throws inside the try, and that
        /// child is skipped instead of stopping the scan.
        /// </summary>
        public MyTreeNode addNodeAndSortBySn(MyTreeNode rootNode,String text,string sn)
        {
            MyTreeNode reNewNode=null;
            for (int i = 0; i < rootNode.SubNodeList.Count; i++)
            {   
                MyTreeNode childNode = rootNode.SubNodeList[i];
                try
                {
                    if (childNode.Tag != null && sn!=null)
                    {
                        int nowSn = Convert.ToInt32(childNode.Tag);
                        int childSn = Convert.ToInt32(sn);
                        if (nowSn > childSn)
                        {
                            reNewNode=new MyTreeNode();
                            reNewNode.NodeName = text;
                            rootNode.SubNodeList.Insert(i, reNewNode);
                            reNewNode.Tag = sn;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            if (reNewNode == null)
            {
                reNewNode = new MyTreeNode();
                reNewNode.NodeName = text;
                rootNode.SubNodeList.Add(reNewNode);
                reNewNode.Tag = sn;
            }
            return reNewNode;
        }
        /// <summary>
        /// Keeps SmartDownList ascending by numeric SN, inserting before the first strictly larger
        /// SN. Equal SNs therefore keep their arrival order: with SNs 1, 4, 4, 8, a new 4 goes in
        /// at index 3, before the 8. Entries with a null or non-numeric SN are passed over, and if
        /// nothing is larger the model is appended.
        /// </summary>
        public void addSmartAndSortBySn(MyTreeNode rootNode, SmartDownModel smartdown)
        {
            for (int i = 0; i < rootNode.SmartDownList.Count; i++)
            {
                SmartDownModel smartdowninner = rootNode.SmartDownList[i];
                try
                {
                    if (smartdowninner.SN != null && smartdown.SN!=null)
                    {
                        int nowSn = Convert.ToInt32(smartdowninner.SN);
                        int childSn = Convert.ToInt32(smartdown.SN);
                        if (nowSn > childSn)
                        {
                            rootNode.SmartDownList.Insert(i, smartdown);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            rootNode.SmartDownList.Add(smartdown);
        }

        /// <summary>
        /// 给表格添加一行
        /// </summary>
        public Row addRowToTable(SmartDownModel smartDown, Boolean compareflag, bool isShowProgress, DateTime oldlastUpdatetime, DateTime lastUpdatetime, string blankStr)
        {
            //得到一行数据需要的内容
            XPTable.Models.Cell checkBoxcell = new XPTable.Models.Cell();
            XPTable.Models.Cell downProcessBarCell = new XPTable.Models.Cell();
            XPTable.Models.Cell downStateCell = new XPTable.Models.Cell();
            // Any Isplay value other than "0" gives the state cell imageList[6] before
            // SetXPTableStateImage gets the cell by ref.
            if (!smartDown.Course.Isplay.Equals("0"))
            {
                downStateCell.Image = imageList[6];
            }
            Row row = null;
            String doNewFilesName = smartDown.Course.FileName;
            // With compareflag, a course counts as new when News is already "0", or when its
            // AddTime lies within [oldlastUpdatetime, lastUpdatetime] inclusive. Either way "
            // (New) " is appended to the name and its Url is recorded once: in UpdateDataHashtable
            // when OverWrite is "1", otherwise in AddDataHashtable. The values are empty strings;
            // only the keys carry data.
            if (compareflag)
            {
                if (smartDown.Course.News.Equals("0"))
                {
                    doNewFilesName = smartDown.Course.FileName + " (New) ";
                    if (smartDown.Course.OverWrite.Equals("1"))
                    {
                        if (!UpdateDataHashtable.ContainsKey(smartDown.Course.Url))
                            UpdateDataHashtable.Add(smartDown.Course.Url, "");
                    }
                    else
                    {
                        if (!AddDataHashtable.ContainsKey(smartDown.Course.Url))
                            AddDataHashtable.Add(smartDown.Course.Url, "");
                    }
                }
                else
                {
                    // longlongTime is the fallback when reading AddTimeDataTime throws, so a bad
                    // date is tested against the window using that value instead.
                    DateTime addTime = longlongTime;
                    try
                    {
                        addTime = smartDown.Course.AddTimeDataTime;
                    }
                    catch (Exception ex)
                    {
                    }
                    if (addTime >= oldlastUpdatetime && addTime <= lastUpdatetime)
                    {
                        // Setting News to "0" on the model means later calls for the same model
                        // take the first branch, whatever window they are given.
                        smartDown.Course.News = "0";
                        doNewFilesName = smartDown.Course.FileName + " (New) ";
                        if (smartDown.Course.OverWrite.Equals("1"))
                        {
                            if (!UpdateDataHashtable.ContainsKey(smartDown.Course.Url))
                                UpdateDataHashtable.Add(smartDown.Course.Url, "");
                        }
                        else
                        {
                            if (!AddDataHashtable.ContainsKey(smartDown.Course.Url))
                                AddDataHashtable.Add(smartDown.Course.Url, "");
                        }
                    }
                }
            }
            // A false result means no row is built and null is returned, so every caller checks
            // for null before adding it.
            bool isTrue=SetXPTableStateImage(isShowProgress, smartDown.Course.Url, ref downStateCell, ref downProcessBarCell, smartDown.Course.Isplay);
            if (isTrue)
            {	
                Cell cbCell = new Cell("", false);
                // The first cell's Tag carries the model, which LblDownLoadTipShow reads back to
                // tell data rows apart.
                cbCell.Tag = smartDown;
                Cell doNewFilesNameCell = new Cell();
                try
                {
                    doNewFilesNameCell.Text = blankStr + doNewFilesName;
                }
                catch (Exception ex)
                {
                }
                Cell dataSizeCell = new Cell(smartDown.Course.FileSize);
                Cell Edition = new Cell(smartDown.Course.Edition.ContentText);
                Cell ISBNCell = new Cell(smartDown.Course.ISBN);
                Cell teacherCell = new Cell(smartDown.Course.TeacherName);
                Cell timeCell = new Cell(smartDown.Course.AddTime);
                // Cell order must match the ten columns from setTableHeader: checkbox, name, size,
                // state, progress, speed, time, edition, ISBN, teacher. checkBoxcell sits in the
                // speed column.
                row = new Row(new Cell[] { cbCell, doNewFilesNameCell, dataSizeCell, downStateCell, downProcessBarCell,  checkBoxcell, timeCell, Edition, ISBNCell, teacherCell });
                
                row.Tag = smartDown.Course.Id;
            }
            return row;
        }

        /// <summary>
        /// 单元行的选择
        /// </summary>
        public void addSmartDownDic(MyTreeNode mynode,string[] myNodeNames,int index)
        {
            // Same path walk as addSmartDownList, except that leaves contribute the values of
            // SmartDownDic instead of SmartDownList.
            List<MyTreeNode> nextNodeMyTreeNodes = mynode.SubNodeList;
            for (int i = 0; i < nextNodeMyTreeNodes.Count; i++)
            {
                MyTreeNode nextNode = nextNodeMyTreeNodes[i];
                if (index < myNodeNames.Length)
                {
                    if (myNodeNames[index].Equals(nextNode.NodeName))
                    {
                        if (nextNode.SubNodeList.Count != 0)
                        {
                            addSmartDownDic(nextNode, myNodeNames, index + 1);
                            break;
                        }
                        else
                        {
                            commonDown.selectedSmartDownList.AddRange(nextNode.SmartDownDic.Values);
                            break;
                        }
                    }
                }
                else
                {
                    if (nextNode.SubNodeList.Count != 0)
                    {
                        addSmartDownDic(nextNode, myNodeNames, index + 1);
                    }
                    else
                    {
                        commonDown.selectedSmartDownList.AddRange(nextNode.SmartDownDic.Values);
                    }
                }
            }
            nextNodeMyTreeNodes = null;
        }

        /// <summary>
        /// 添加带有单元行的行到表格中格
        /// </summary>
        public Row addUnitRowToTable(MyTreeNode rootMyTreeNode, bool compareflag, bool isShowProgress,DateTime oldlastUpdatetime, DateTime lastUpdatetime, Dictionary<string, string> linshiDic)
        {
            // Adds the root header row to the table, then nests the rest under it. The shape is
            // chosen by getNodesUnit: if any child has children of its own, rows go unit → lesson
            // → data. If children exist but none has any, rows go unit → data. With no children,
            // data rows sit straight under the root. Every data row that is built also records its
            // FileId once in linshiDic, with a null value.
            Row rootRow = addUnitToTable(rootMyTreeNode,compareflag, isShowProgress, oldlastUpdatetime,  lastUpdatetime, "");
            table.TableModel.Rows.Add(rootRow);
          

            if (rootMyTreeNode.SubNodeList.Count > 0)
            {
                // Whenever the root has children, its own leading models are listed first,
                // stopping at the first model with a non-empty Chapters_1 instead of skipping over
                // it.
                foreach (SmartDownModel smartDown in rootMyTreeNode.SmartDownList)
                {
                    if (!smartDown.Chapters_1.Equals(""))
                    {
                        break;
                    }
                    Row oddRow0 = addRowToTable(smartDown, compareflag, isShowProgress, oldlastUpdatetime, lastUpdatetime, "    ");
                    if (oddRow0 != null)
                    {
                        if (!linshiDic.ContainsKey(smartDown.FileId))
                        {
                            linshiDic.Add(smartDown.FileId, null);
                        }
                        rootRow.SubRows.Add(oddRow0);
                    }
                }
            }


            // getNodesUnit returns 0 when no child has children, so SubNodeList[index] is safe
            // once Count > 0 is checked.
            int index = getNodesUnit(rootMyTreeNode);

            if (rootMyTreeNode.SubNodeList.Count > 0 && rootMyTreeNode.SubNodeList[index].SubNodeList.Count > 0)
            {
                foreach (MyTreeNode unitMyTreeNode in rootMyTreeNode.SubNodeList)
                {
                    Row unitRow = addUnitToTable(unitMyTreeNode, compareflag, isShowProgress, oldlastUpdatetime, lastUpdatetime, "  ");
                    rootRow.SubRows.Add(unitRow);


                    // A unit's own models are listed until the first one that has Chapters_0.
                    // These rows go onto rootRow rather than unitRow.
                    foreach (SmartDownModel smartDown in unitMyTreeNode.SmartDownList)
                    {
                        if (!smartDown.Chapters_0.Equals(""))
                        {
                            break;
                        }
                        Row oddRow0 = addRowToTable(smartDown, compareflag, isShowProgress, oldlastUpdatetime, lastUpdatetime, "    ");
                        if (oddRow0 != null)
                        {
                            if (!linshiDic.ContainsKey(smartDown.FileId))
                            {
                                linshiDic.Add(smartDown.FileId, null);
                            }
                            rootRow.SubRows.Add(oddRow0);
                        }

                    }


                    foreach (MyTreeNode lessonMyTreeNode in unitMyTreeNode.SubNodeList)
                    {
                        Row lessonRow = addUnitToTable(lessonMyTreeNode, compareflag, isShowProgress, oldlastUpdatetime,  lastUpdatetime, "    ");
                        unitRow.SubRows.Add(lessonRow);

                        foreach (SmartDownModel smartDown0 in lessonMyTreeNode.SmartDownList)
                        {
                            Row oddRow = addRowToTable(smartDown0, compareflag, isShowProgress, oldlastUpdatetime, lastUpdatetime, "      ");
                            if (oddRow != null)
                            {
                                if (!linshiDic.ContainsKey(smartDown0.FileId))
                                {
                                    linshiDic.Add(smartDown0.FileId, null);
                                }
                                lessonRow.SubRows.Add(oddRow);
                            }
                        }
                    }
                }
			}
            else if (rootMyTreeNode.SubNodeList.Count > 0 && rootMyTreeNode.SubNodeList[index].SubNodeList.Count == 0)
            {

                // In the two-level shape the root's list is scanned a second time, now stopping at
                // the first model with an empty Chapters_0, so models can appear under the root in
                // both passes.
                foreach (SmartDownModel smartDown in rootMyTreeNode.SmartDownList)
                {
                    if (smartDown.Chapters_0.Equals(""))
                    {
                        break;
                    }
                    Row oddRow0 = addRowToTable(smartDown, compareflag, isShowProgress, oldlastUpdatetime, lastUpdatetime, "    ");
                    if (oddRow0 != null)
                    {
                        if (!linshiDic.ContainsKey(smartDown.FileId))
                        {
                            linshiDic.Add(smartDown.FileId, null);
                        }
                        rootRow.SubRows.Add(oddRow0);
                    }

                }

                foreach (MyTreeNode unitMyTreeNode in rootMyTreeNode.SubNodeList)
                {
                    Row unitRow = addUnitToTable(unitMyTreeNode, compareflag, isShowProgress, oldlastUpdatetime, lastUpdatetime, "  ");
                    rootRow.SubRows.Add(unitRow);

                    foreach (SmartDownModel smartDown in unitMyTreeNode.SmartDownList)
                    {
                        Row oddRow0 = addRowToTable(smartDown, compareflag, isShowProgress, oldlastUpdatetime, lastUpdatetime, "    ");
                        if (oddRow0 != null)
                        {
                            if (!linshiDic.ContainsKey(smartDown.FileId))
                            {
                                linshiDic.Add(smartDown.FileId, null);
                            }
                            rootRow.SubRows.Add(oddRow0);
                        }
                    }
                }
			}
			else
			{
				// With no child nodes, the root's models are listed with a two-space indent
				// directly under the root header.
				foreach (SmartDownModel smartDown in rootMyTreeNode.SmartDownList)
				{
					Row oddRow0 = addRowToTable(smartDown, compareflag, isShowProgress, oldlastUpdatetime, 
						lastUpdatetime, "  ");
					if (oddRow0 != null)
					{
                        if (!linshiDic.ContainsKey(smartDown.FileId))
                        {
                            linshiDic.Add(smartDown.FileId, null);
                        }
						rootRow.SubRows.Add(oddRow0);
					}
				}
			}
            return rootRow;
        }

        /// <summary>
        /// Builds a header row: a disabled, empty first cell, then the node name spanning all
        /// remaining columns. LblDownLoadTipShow relies on the disabled first cell to skip header
        /// rows. The three branches build identical text, so only blankStr varies the result.
        /// </summary>
        public Row addUnitToTable(MyTreeNode rootMyTreeNode, bool compareflag, bool isShowProgress, DateTime oldlastUpdatetime, DateTime lastUpdatetime, string blankStr)
        {
            Row row = new Row();
            Cell columnText = new Cell("");
            columnText.Enabled = false;
            row.Cells.Add(columnText);
            Cell myText = null;
            int index = getNodesUnit(rootMyTreeNode);
            if (rootMyTreeNode.SubNodeList.Count > 0 && rootMyTreeNode.SubNodeList[index].SubNodeList.Count > 0)
            {
                myText = new Cell(blankStr + rootMyTreeNode.NodeName);
            }
            else if (rootMyTreeNode.SubNodeList.Count > 0 && rootMyTreeNode.SubNodeList[index].SubNodeList.Count == 0)
            {
                myText = new Cell(blankStr + rootMyTreeNode.NodeName);
            }
            else
            {
                myText = new Cell(blankStr + rootMyTreeNode.NodeName);
            }
            // Text color follows indent depth: none is DarkOrange, two spaces Blue, four Green.
            // Deeper indents leave the cell color unset, with only the row's Blue foreground
            // applied.
            if (blankStr.Equals(""))
            {
                myText.ForeColor = Drawing.Color.DarkOrange;
            }
            else if (blankStr.Equals("  "))
            {
                myText.ForeColor = Drawing.Color.Blue;
            }
            else if (blankStr.Equals("    "))
            {
                myText.ForeColor = Drawing.Color.Green;
            }
            // With setTableHeader's ten columns, ColSpan is 9, covering every column after the
            // first.
            myText.ColSpan = table.ColumnModel.Columns.Count - 1;
            myText.WordWrap = true;
            row.Cells.Add(myText);
            row.ForeColor = Drawing.Color.Blue;
            return row;
        }

        /// <summary>
        /// 得到包含单元的位置
        /// </summary>
        /// <param name="rootMyTreeNode"></param>
        /// <returns></returns>
        private int getNodesUnit(MyTreeNode rootMyTreeNode)
        {
            // Example: children [leaf, leaf, node with children] return 2. If no child has
            // children, including when there are no children at all, it returns 0.
            for (int i = 0; i < rootMyTreeNode.SubNodeList.Count; i++)
            {
                if (rootMyTreeNode.SubNodeList[i].SubNodeList.Count > 0)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// 给表格设置表头
        /// </summary>
        private void setTableHeader()
        {
            // The list mode is selected before the column model is replaced, and the changes sit
            // between BeginUpdate and EndUpdate so the table redraws once.
            selectModeNet("list");
            table.BeginUpdate();            
            // The checkbox column is fixed at 32 px by equal minimum, maximum and stretch-minimum
            // widths.
            XPTable.Models.CheckBoxColumn smallTitle = new XPTable.Models.CheckBoxColumn("    ", 32);
            smallTitle.Alignment = ColumnAlignment.Center;
            smallTitle.StretchMininumWidth = 32;
            smallTitle.MyMaximumWidth = 32;
            smallTitle.MyMinimumWidth = 32;
            smallTitle.Sortable = false;

            // The file-name column only sets a stretch minimum of 150, leaving it as the column
            // that absorbs spare width.
            XPTable.Models.TextColumn TableFileName = new XPTable.Models.TextColumn("文件名称", 10);
            TableFileName.StretchMininumWidth = 150;
            TableFileName.Editable = false;

            XPTable.Models.TextColumn TableSize = new XPTable.Models.TextColumn("大小", 80);
            TableSize.MyMaximumWidth = TableSize.MyMinimumWidth = 80;
            TableSize.Editable = false;
            TableSize.Alignment = XPTable.Models.ColumnAlignment.Center;

            XPTable.Models.ImageColumn imageColumn = new XPTable.Models.ImageColumn("状态", 52);
            imageColumn.MyMaximumWidth = imageColumn.MyMinimumWidth = 52;
            imageColumn.Alignment = XPTable.Models.ColumnAlignment.Center;
            imageColumn.DrawText = false;
            imageColumn.Sortable = false;

            XPTable.Models.ProgressBarColumn TableProgress = new XPTable.Models.ProgressBarColumn("下载进度", 145);
            TableProgress.MyMinimumWidth = TableProgress.StretchMininumWidth = 145;
            TableProgress.MyMaximumWidth = 250;
            XPTable.Models.TextColumn TableSpeed = new XPTable.Models.TextColumn("速度", 70);
            TableSpeed.MyMinimumWidth = 70;
            TableSpeed.StretchMininumWidth = 70;
            TableSpeed.MyMaximumWidth = 80;
            TableSpeed.Alignment = ColumnAlignment.Center;
            TableSpeed.Editable = false;
            XPTable.Models.TextColumn modifyTime = new XPTable.Models.TextColumn("更新时间", 80);
            modifyTime.MyMaximumWidth = modifyTime.MyMinimumWidth = 80;
            modifyTime.Editable = false;
            modifyTime.Alignment = ColumnAlignment.Center;
            XPTable.Models.TextColumn PGWord = new XPTable.Models.TextColumn("版本信息", 130);
            PGWord.MyMinimumWidth = 130;
            PGWord.MyMaximumWidth = 280;            
            PGWord.Editable = false;
            PGWord.Alignment = ColumnAlignment.Left;

            XPTable.Models.TextColumn ISBN = new XPTable.Models.TextColumn("ISBN", 58);
            ISBN.MyMinimumWidth = 58;
            ISBN.Editable = false;


            XPTable.Models.TextColumn TableTeacher = new XPTable.Models.TextColumn("老师", 50);
            TableTeacher.MyMaximumWidth = TableTeacher.MyMinimumWidth = 50;
            TableTeacher.Editable = false;
            // Column positions here are the indices used by addRowToTable and by Cells[9] in
            // LblDownLoadTipShow, so reordering must be done in all three places.
            table.ColumnModel = new XPTable.Models.ColumnModel(new XPTable.Models.Column[] { smallTitle, TableFileName, TableSize, imageColumn,  
                TableProgress, TableSpeed, modifyTime, PGWord, ISBN, TableTeacher });
            try
            {
                // Some device types returned by getJixing hide the ISBN and edition columns, and
                // one hides the teacher column. An exception from getJixing is swallowed, so the
                // header is still finished with all columns visible.
                if (getJixing().Equals("@ibox学习机") ||getJixing().Equals("步步高学习机"))
                {
                    ISBN.Visible = false;
                    PGWord.Visible = false;
                }else if (getJixing().Equals("点读机"))
                {
                    TableTeacher.Visible = false;
                }else if (getJixing().Equals("视频学习机"))
                {
                    ISBN.Visible = false;
                    PGWord.Visible = false;
                }
                
            }
            catch (Exception ex)
            {
            }
            isUpdateListFlag = true;
            table.ColumnModel.HeaderHeight = 22;
            table.TableModel.RowHeight = 25;
            table.FullRowSelect = true;
            this.table.TableShowType =TableShowType.List;
            // The checkbox and file-name entries are removed from the header context menu, matched
            // by their header texts.
            this.table.HeaderContextMenu.removeItem("    ");
            this.table.HeaderContextMenu.removeItem("文件名称");
            table.EndUpdate();
            // Auto width runs after EndUpdate, once the new columns are in place.
            setTableAutoWidth();
        }

        /// <summary>
        /// Calls from a non-UI thread are re-sent through Invoke, which blocks until the UI thread
        /// has run this same method.
        /// </summary>
        public void setTabView(String value)
        {
            if (!this.InvokeRequired)
            {
                tabPanel.selectTab(value);
                if (value.Equals("最近更新"))
                {
                    // The recent-updates tab shows newTabPanel and shifts the table right by 30
                    // px, shrinking it by the same amount so its right edge stays at Panel1's
                    // width. topCheckBox moves from 9 to 38, staying 8 px right of the table's
                    // left edge in both layouts.
                    newTabPanel.Visible = true;
                    table.Left = 30;
                    table.Width = centerSplitContainer.Panel1.Width - 30;
                    topCheckBox.Left = 38;
                    newTabPanel.reClick();
                }
                else
                {
                    newTabPanel.Visible = false;
                    table.Left = 1;
                    table.Width = centerSplitContainer.Panel1.Width - 1;
                    topCheckBox.Left = 9;
                }

                // Invalidate followed by Update forces an immediate repaint of the split container
                // instead of waiting for the message loop.
                centerSplitContainer.Invalidate();
                centerSplitContainer.Update();
            }
            else
            {
                this.Invoke(new setTableViewDelegate(setTabView), new object[] { value });
            }
        }

        public void setNetTableHead()
        {
            #region 新202DownLoader
            // selectModeNet is only called when the renderer is not already in "net" mode.
            if (!ImageCellRenderer.StrShowType.Equals("net"))
            {
                selectModeNet("net");
            }
            this.table.BeginUpdate();

            // Four equal image columns each take a quarter of the current width, fixed by equal
            // minimum and maximum. Integer division drops the remainder: for example, 803 px gives
            // 200 per column. The first column draws no text.
            int width = table.Width / 4;
            XPTable.Models.ImageColumn TableFileName = new XPTable.Models.ImageColumn("", width);
            TableFileName.MyMinimumWidth = width;
            TableFileName.DrawText = false;
            TableFileName.Alignment = ColumnAlignment.Center;
            TableFileName.MyMaximumWidth = width;
            TableFileName.MyMinimumWidth = width;

            XPTable.Models.ImageColumn TableSize = new XPTable.Models.ImageColumn("", width);
            TableSize.MyMinimumWidth = width;
            TableSize.DrawText = true;
            TableSize.Alignment = ColumnAlignment.Center;
            TableSize.MyMaximumWidth = width;
            TableSize.MyMinimumWidth = width;

            XPTable.Models.ImageColumn imageColumn = new XPTable.Models.ImageColumn("", width);
            imageColumn.MyMinimumWidth = width;
            imageColumn.DrawText = true;
            imageColumn.Alignment = ColumnAlignment.Center;
            imageColumn.MyMaximumWidth = width;
            imageColumn.MyMinimumWidth = width;

            XPTable.Models.ImageColumn TableProgress = new XPTable.Models.ImageColumn("", width);
            TableProgress.MyMinimumWidth = width;
            TableProgress.DrawText = true;
            TableProgress.Alignment = ColumnAlignment.Center;
            TableProgress.MyMaximumWidth = width;
            TableProgress.MyMinimumWidth = width;
            table.ColumnModel = new XPTable.Models.ColumnModel(new XPTable.Models.Column[] { TableFileName, TableSize, imageColumn,  
                TableProgress });
            this.table.ColumnModel.HeaderHeight = 22;
            this.table.TableShowType = TableShowType.Net;
            this.table.HeaderContextMenu.removeItem("");
            // A new TableModel drops all existing rows; the 189 px row height applies to this
            // model only.
            table.TableModel = new TableModel();
            table.TableModel.RowHeight = 189;
            table.FullRowSelect = false;
            table.EndUpdate();
            #endregion
        }

        /// <summary>
        /// Fills the detail area for a row. A data row, whose checkbox cell carries a model in its
        /// Tag, uses the passed smartDown or else that Tag, and sets isTitle false. Otherwise the
        /// row is treated as a header: the scan runs down from the selected row to the first row
        /// whose first cell is enabled and takes that row's teacher.
        /// </summary>
        private void LblDownLoadTipShow(Row row_0, SmartDownModel smartDown)
        {
            SmartDownModel smartDown2 = new SmartDownModel();
            if ((row_0.Cells[TableColumName.checkbox].Tag != null) || (row_0.Cells[TableColumName.checkbox].Tag is SmartDownModel))
            {
                if (smartDown == null)
                {
                    smartDown2 = row_0.Cells[TableColumName.checkbox].Tag as SmartDownModel;
                }
                else
                {
                    smartDown2 = smartDown;
                }
                isTitle = false;
            }
            else
            {
                // isTitle is set true for every row passed over before the first enabled one,
                // marking that the selection began on a header.
                Row row = table.SelectedItems[0];
                for (int j = row.Index; j < table.RowCount; j++)
                {
                    if ((row.TableModel.Rows[j] != null) && (row.TableModel.Rows[j].Cells[0].Enabled))
                    {
                        // The teacher is the last of the ten columns built in setTableHeader.
                        string text = row.TableModel.Rows[j].Cells[9].Text;
                        // An empty teacher cell hides the teacher panel. For a header selection,
                        // the course name label shows the selected header's text and the
                        // description is cleared.
                        if (text == "")
                        {
                            getTeacherbPanel().Visible = false;
                            if (isTitle)
                            {
                                panelCourseDetailContainer.Visible = true;
                                lblDataName.Text = row.Cells[1].Text;
                                picBig = null;
                                //隐藏图片，隐藏课程详细信息
                                if (getTxtDataDescription() != null)
                                {
                                    getTxtDataDescription().Text = "";
                                }
                            }
                            else
                            {
                                lblDataName.Text = "暂无" + smartDown2.Course.TeacherName + "老师详细信息";
                            }
                            return;
                        }
                        // A teacher found by name takes the first matching model in the selection.
                        // If none matches, smartDown2 remains the empty new model created at the
                        // start.
                        foreach (SmartDownModel model in commonDown.selectedSmartDownList)
                        {
                            if (model.Course.TeacherName.ToString().Equals(text))
                            {
                                smartDown2 = model;
                                break;
                            }
                        }
                        break;
                    }
                    isTitle = true;
                }
                // A header whose resolved model lacks a school or a teacher shows the general hint
                // text and returns before the detail container is touched.
                if (smartDown2.Course.School.Equals("") || smartDown2.Course.TeacherName.Equals(""))
                {
                    getTeacherbPanel().Visible = false;
                    lblDataName.Text = "温馨提示：选择列表中任意一行，此处将显示这行的资料详情。";
                    return;
                }
            }
            // No school, no teacher, or a school containing the fixed name tested here hides the
            // teacher panel and sets the pie chart's back flag to true.
            if (smartDown2.Course.School.Equals("") || smartDown2.Course.TeacherName.Equals("") || smartDown2.Course.School.Contains("新东方"))   //无老师或无详细老师信息(temp)
            {
                getTeacherbPanel().Visible = false;
                disk_pieChart.BackFlag = true;
                disk_pieChart.setBackFlag(true);
            }
            else if (commonDown.teacherInfoDic.ContainsKey(smartDown2.Course.School))
            {
               
                Dictionary<string, Teacher> tmpDic = commonDown.teacherInfoDic[smartDown2.Course.School];
                if (tmpDic.ContainsKey(smartDown2.Course.TeacherName))  //有老师的详细信息
                {
                    Teacher teacher = tmpDic[smartDown2.Course.TeacherName];
                    // The breadcrumb joins the non-empty Node2 to Node5 values, plus chapters for
                    // data rows, each followed by " ＞ ". The last three characters are then cut.
                    // For example, Node2 "A", Node3 "", Node4 "B" and Node5 "" give "A ＞ B ＞ ",
                    // which becomes "A ＞ B" followed by a line break.
                    String teacherName1 = ((smartDown2.Node2.Equals("")) ? "" : smartDown2.Node2 + " ＞ ") + ((smartDown2.Node3.Equals("")) ? "" : smartDown2.Node3 + " ＞ ")
                        + ((smartDown2.Node4.Equals("")) ? "" : smartDown2.Node4 + " ＞ ") + ((smartDown2.Node5.Equals("")) ? "" : smartDown2.Node5 + " ＞ ");
                    if (!isTitle)
                    {
                        teacherName1 += ((smartDown2.Chapters_0.Equals("")) ? "" : smartDown2.Chapters_0 + " ＞ ") + ((smartDown2.Chapters_1.Equals("")) ? "" : smartDown2.Chapters_1 + " ＞ ") + ((smartDown2.Chapters_2.Equals("")) ? "" : smartDown2.Chapters_2 + " ＞ ");
                    }
                    if (teacherName1.EndsWith(" ＞ "))
                    {
                        teacherName1 = teacherName1.Substring(0, teacherName1.Length - 3);
                    }
                    if (!teacherName1.Equals(""))
                    {
                        teacherName1 += "\r\n";
                    }  
                    // Pairs of ideographic spaces used as paragraph indents are removed from the
                    // description; a header row shows none.
                    getTeacherbPanel().setTeacher(teacher,teacherName1 + (isTitle ? "" : smartDown2.Course.Content.ContentText.Trim().Replace("\u3000\u3000", "")));
                    getTeacherbPanel().Visible = true;
                    // The pie chart's back flag is set false whenever the teacher panel is shown,
                    // and true in the hidden case above.
                    disk_pieChart.BackFlag = false;
                    disk_pieChart.setBackFlag(false);
                }
                else
                {
                    getTeacherbPanel().Visible = false;
                    lblDataName.Text = "暂无" + smartDown2.Course.TeacherName + "老师详细信息";
                }
            }
            // Every path that reaches the end shows the course detail container and hides
            // webNewsPanel if the container was hidden.
            if (!panelCourseDetailContainer.Visible)
            {
                panelCourseDetailContainer.Visible = true;
                webNewsPanel.Visible = false;
            }
        }

        /// <summary>
        /// Types "0", "1" and "2" open three different guide views as a modal dialog owned by
        /// softMainForm. Any other value returns at once, and the using block still disposes the
        /// form.
        /// </summary>
        private void ShowHelpForm(string type)
        {
            using (GuideForm guideForm = new GuideForm(softMainForm))
            {
                // The main form's picture is hidden before the type is checked, so an unknown type
                // also hides it without showing a guide.
                softMainForm.setkatongPicVisbible(false);
                if (type.Equals("0"))
                {
                    guideForm.ShowSynForm();
                }
                else if (type.Equals("1"))
                {
                    guideForm.ShowFileFindForm();
                }
                else if (type.Equals("2"))
                {
                    guideForm.ShowDownHelpForm();
                }
                else
                {
                    return;
                }
                guideForm.ShowDialog(softMainForm);
            }
        }
    }
}
