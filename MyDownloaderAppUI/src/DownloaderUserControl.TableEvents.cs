/*
 * Builds and decorates the download table from tree selections, and handles mouse events on the
 * table and on the preview picture. setSelfDefiDetail rebuilds the rows for a saved custom list:
 * it resolves stored keys to SmartDownModel objects through several tree dictionaries, drops
 * repeated URLs, then sets the button panel through disableBtn. SetXPTableStateImage turns a URL's
 * progress record in commonDown into a status icon and tag, and decides whether the row passes the
 * active download filters, recording each match in filterDic. The mouse handlers change cursors,
 * swap machine images, queue finished playable items for playback, and choose which context-menu
 * items are visible from listName or the selected tree node. All of them share control-level
 * state: listName, nowJixing/nowXinghao, the filter dictionaries and table.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommControl;
using common;
using ExcelFileUpdateLibrary;
using MyDownloader.App;
using MyDownloader.App.SingleInstancing;
using XPTable.Models;
using GARRANIXDepressLibrary;
using MyDownloader.Core;
using MyDownloader.DownService;
using MyDownloader.Extension;
using MyDownloader.Extension.Protocols;
using XPTable.Editors;
using XPTable.Events;
using XPTable.Renderers;
using XPTable.Sorting;
using GARSAVO.LM.Controls;
using System.Data.SqlClient;

#endregion



namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : System.Windows.Forms.UserControl, MyDownloader.App.SingleInstancing.ISingleInstanceEnforcer
    {
        /// <summary>
        /// Expects a node name of the form "&lt;selfSetStr&gt;;&lt;machine&gt;;&lt;list key&gt;";
        /// for example, "&lt;selfSetStr&gt;;M1;L" shows saved list L of machine M1. It returns
        /// without touching the table if the name has another prefix or fewer than three parts, or
        /// if M1's tree is not loaded yet (that case starts loading it). Otherwise it clears and
        /// refills the table, rebuilds commonDown.selectedSmartDownList to match the rows, and
        /// appends the row count to the node text.
        /// </summary>
        public void setSelfDefiDetail(TreeNode node)
        {
            // This runs before any of the checks below, so running threads are stopped even when
            // the node turns out not to be a custom list.
            if (!IsThreadsListEmpty)
            {
                StopThreadsList();
            }
            // The trailing ';' is required, so a name equal to selfSetStr alone is rejected. The
            // tab only switches to "资料库" once this check passes.
            if (!node.Name.StartsWith(selfSetStr + ";")) return;
            setTabView("资料库");
            string nodeName = node.Name;
            string[] listNameArray = nodeName.Split(';');
            // Index 1 is the machine and index 2 is the list key; any parts after these are
            // ignored.
            if (listNameArray.Length < 3)
            {
                return;
            }
            string machine = listNameArray[1];

            // If the machine's tree has not been loaded, this call only starts loading it and
            // leaves the table as it was.
            if (!xinghaoMyTreeNode.ContainsKey(machine))
            {
                loadXinghaoTree(machine, false, false);
                return;
            }
            System.Collections.Generic.Dictionary<string, common.SmartDownModel> dicG200 = xinghaoMyTreeNode[machine].getLeafSmartDownDic();
            System.Collections.Generic.Dictionary<string, common.SmartDownModel> dicBaidu = null;
            if (xinghaoBaiduMyTreeNode.ContainsKey(machine)) dicBaidu = xinghaoBaiduMyTreeNode[machine].getLeafSmartDownDic();
            // recommandXinghaoStr is matched as a comma-wrapped, case-insensitive list. For
            // example, ",A1,B2," matches machine "b2" but not machine "B", because the commas
            // around the name must match too.
            if (recommandXinghaoStr.ToUpper().Contains("," + machine.ToUpper() + ","))
            {
                // dicIntroduct is a field, so when the machine is not in the recommended list it
                // keeps whatever the previous call left in it. When recommandCourseHelp is null,
                // it stays an empty dictionary.
                if (dicIntroduct == null)
                {
                    dicIntroduct = new Dictionary<string, SmartDownModel>();
                }
                if (dicIntroduct != null && dicIntroduct.Count > 0) dicIntroduct.Clear();
                if (recommandCourseHelp != null)
                    dicIntroduct = recommandCourseHelp.MyRootTreeNode.getLeafSmartDownDic();
            }
            // Left null when there is no published-unit tree, and the lookup below then skips that
            // source.
            Dictionary<string, SmartDownModel> dnzxDic = null;
            if (publishUnitHelp != null && publishUnitHelp.MyRootTreeNode != null)
            {
                dnzxDic = publishUnitHelp.MyRootTreeNode.getLeafSmartDownDic();
            }
            try
            {
                // listName is set before disableBtn because disableBtn chooses the button states
                // from it. Custom list names fall through to its final branch, which leaves play
                // disabled.
                listName = nodeName;
                disableBtn();
                commonDown.selectedSmartDownList.Clear();
                // The machine is indexed without a check. A missing entry throws, the catch below
                // swallows the exception, and the finally block still refreshes the table, but the
                // node text is not updated.
                System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> machineDic = allSelfDefiRecordDic[listNameArray[1]];
                if (machineDic.ContainsKey(listNameArray[2]) && machineDic[listNameArray[2]].Count > 0)
                {
                    // Holds the URLs already shown as rows; the values are never used.
                    System.Collections.Generic.Dictionary<string, string> isDicUrlOne = new System.Collections.Generic.Dictionary<string, string>();
                    // Paired with EndUpdate in the finally block, so the table leaves update mode
                    // even when an exception is thrown.
                    table.BeginUpdate();
                    bool haslocal = false;
                    // Tells addRowToTable whether any progress records exist at all.
                    if (commonDown.hastTableHasDownLoadForUrl.Count > 0)
                        haslocal = true;
                    if (table.TableModel == null)
                        table.TableModel = new TableModel();
                    clearTable();
                    bool isUpdateTime = true;
                    // Both times default to now. SheetNewLastUpdateTime[0] is used as this
                    // update's time and [1] as the previous one. A longlongTime value in slot 0, a
                    // null array or any exception turns the time comparison off.
                    System.DateTime thisUpdateTime = DateTime.Now;
                    System.DateTime lastUpdateTime = DateTime.Now;
                    try
                    {
                        if (SheetNewLastUpdateTime != null && SheetNewLastUpdateTime[0] != longlongTime)
                        {
                            thisUpdateTime = SheetNewLastUpdateTime[0];
                            lastUpdateTime = SheetNewLastUpdateTime[1];
                        }
                        else { isUpdateTime = false; }
                    }
                    catch (Exception) { isUpdateTime = false; }
                    table.TableShowType = TableShowType.OnlyCellText;
                    // Collects the id and URL of entries hidden because their URL is already
                    // shown.
                    otherSelfList.Clear();
                    // Each saved key is looked up in a fixed order: the machine tree, then
                    // recommended courses, then the extra tree, then the published units. A key
                    // that none of them holds is skipped.
                    foreach (string key in machineDic[listNameArray[2]].Keys)
                    {
                        SmartDownModel sm = null;
                        if (dicG200.ContainsKey(key))
                        {
                            sm = dicG200[key];
                        }
                        else if (dicIntroduct != null && dicIntroduct.Count > 0 && dicIntroduct.ContainsKey(key))
                        {
                            if (dicIntroduct.ContainsKey(key))
                                sm = dicIntroduct[key];
                        }
                        else if (dicBaidu != null && dicBaidu.Count > 0 && dicBaidu.ContainsKey(key))
                        {
                            if (dicBaidu.ContainsKey(key))
                                sm = dicBaidu[key];
                        }
                        else if (dnzxDic != null && dnzxDic.ContainsKey(key))
                        {
                            sm = dnzxDic[key];
                        }
                        else continue;
                        if (sm == null) continue;
                        // Only the first key per URL becomes a row. For example, if keys k1 and k2
                        // both resolve to URL U, k1 is shown and k2 is recorded in otherSelfList.
                        if (isDicUrlOne.ContainsKey(sm.Course.Url))
                        {
                            otherSelfList.Add(new OtherSelf(sm.Course.Id, sm.Course.Url));
                            continue;
                        }
                        // addRowToTable may return null. The URL is then not recorded, so a later
                        // key with the same URL can still produce a row.
                        XPTable.Models.Row row = addRowToTable(sm, isUpdateTime, haslocal, lastUpdateTime, thisUpdateTime, "");
                        if (row != null)
                        {
                            isDicUrlOne.Add(sm.Course.Url, null);
                            commonDown.selectedSmartDownList.Add(sm);
                            table.TableModel.Rows.Add(row);
                        }
                    }
                    showDiskShow();
                }
                else
                {
                    // A list key that is missing or has no entries leaves an empty table.
                    if (table.TableModel == null)
                        table.TableModel = new TableModel();
                    clearTable();
                }
                UpdateList(); 
                // The count is selectedSmartDownList.Count, which equals the number of rows added,
                // and is shown in full-width parentheses after the base text from
                // getNodeTextByNodeText, for example "name（12）".
                node.Text = getNodeTextByNodeText(node.Text) + "（" + commonDown.selectedSmartDownList.Count + "）";
            }
            catch (Exception)
            {

            }
            finally
            {
                // The early returns happen before the try block, so this finally block runs only
                // once the table has been cleared. The filter text is shown in parentheses only
                // when it is non-empty.
                table.SearchContent = "当前情况下，文件总数为：" + table.TableModel.Rows.Count + (filterText.Equals("") ? "" : " (" + filterText + ")"); 
                RefreshTable();
                table.EndUpdate();
                setTableAutoWidth();
                table.Refresh();
               
            }
        }

        /// <summary>
        /// Sets the status icon and tag on cellImage and the percentage on progressCell (both
        /// passed by ref) from the URL's record in hastTableHasDownLoadForUrl, read as
        /// "percent;flag". It returns true when the row passes the filters switched on in
        /// downloadFilterDic. For example, "45;1" for a URL in downloadingList gives imageList[1]
        /// and DownLoading, and returns true if "正下载" is on. A URL already in filterDic only passes
        /// again through "全部".
        /// </summary>
        public bool SetXPTableStateImage(bool isShowProgress,
            string fileUrl, ref XPTable.Models.Cell cellImage,ref XPTable.Models.Cell progressCell,string isplay)
        {
            bool isSelectItem = false;
            if (isShowProgress && commonDown.hastTableHasDownLoadForUrl.ContainsKey(fileUrl))
            {
                // These defaults take effect if the lookup or ToString throws: the row is treated
                // as 0% and not deleted.
                string[] splitFlag = new string[] { ";" };
                string[] progressStatus = new string[] { "0", "1" };
                try
                {
                    //完成进度以及状态
                    progressStatus = commonDown.hastTableHasDownLoadForUrl[fileUrl].ToString().Split(splitFlag, StringSplitOptions.None);
                }
                catch (Exception) { }
                int percentnum = 0;//完成的进度
                try
                {
                    // A non-numeric percentage also ends as 0 through the catch. A negative number
                    // is kept and matches none of the icon branches below, so no image is set.
                    if ((progressStatus[0]).Equals("0"))
                    {
                        percentnum = 0;
                    }
                    else
                    {                        
                        percentnum = int.Parse(progressStatus[0]);
                    }
                }
                catch (Exception) { percentnum = 0; }
                progressCell.Data = percentnum;//完成的进度
                //如果数据库中含有完多待删除的数据
                if (commonDown.pauseRemoveEndTurnOtherList.Contains(fileUrl) && progressStatus[1].EndsWith("1"))
                {
                    //完成进度以及状态
                    commonDown.AddHastTableHasDownLoadForUrl(fileUrl, percentnum.ToString(), "0");
                }

                    try
                    {
                        // A flag ending in "0" wins over the percentage. The percentage only
                        // decides between the two deleted tags: below 100 gives UnDownloadDelete,
                        // and 100 or more gives DownloadedDelete.
                        if (progressStatus[1].EndsWith("0"))//0表示已删除，1表示如果下载已完成则记录在已下载状态中
                        {
                            cellImage.Image = imageList[0];
                            cellImage.Tag = percentnum < 100 ? TableImageState.UnDownloadDelete : TableImageState.DownloadedDelete;

                            if (downloadFilterDic["已删除"] && !filterDic.ContainsKey(fileUrl))
                            {
                                isSelectItem = true;
                                filterDic.Add(fileUrl, "");
                            }
                        }
                        else if (percentnum >= 0 && percentnum < 100)
                        {
                            if (commonDown.downloadingList.ContainsKey(fileUrl))
                            {
                                cellImage.Image = imageList[1];
                                cellImage.Tag = TableImageState.DownLoading;

                                if (downloadFilterDic["正下载"] && !filterDic.ContainsKey(fileUrl))
                                {
                                    isSelectItem = true;
                                    filterDic.Add(fileUrl, "");
                                }
                            }
                            else if (commonDown.willDownloadItem.ContainsKey(fileUrl))
                            {
                                cellImage.Image = imageList[2];
                                cellImage.Tag = TableImageState.WillDownload;

                                if (downloadFilterDic["等待下载"] && !filterDic.ContainsKey(fileUrl))
                                {
                                    isSelectItem = true;
                                    filterDic.Add(fileUrl, "");
                                }
                            }
                            else if (commonDown.willPauseDownLoaderStringList.ContainsKey(fileUrl))
                            {
                                cellImage.Image = imageList[3];
                                cellImage.Tag = TableImageState.OnPause;

                                if (downloadFilterDic["暂停下载"] && !filterDic.ContainsKey(fileUrl))
                                {
                                    isSelectItem = true;
                                    filterDic.Add(fileUrl, "");
                                }
                            }
                            else
                            {
                                cellImage.Image = imageList[3];
                                cellImage.Tag = TableImageState.OnPause;

                                if (downloadFilterDic["暂停下载"] && !filterDic.ContainsKey(fileUrl))
                                {
                                    isSelectItem = true;
                                    filterDic.Add(fileUrl, "");
                                }
                            }
                        }
                        else if (percentnum>=100)
                        {
                            if (isplay==("0"))
                            {
                                cellImage.Image = imageList[4];
                                cellImage.Tag = TableImageState.Download;
                            }
                            else
                            {
                                cellImage.Image = imageList[7];
                                cellImage.Tag = TableImageState.PlayDown;
                            }
                            

                            if (downloadFilterDic["已下载"] && !filterDic.ContainsKey(fileUrl))
                            {
                                isSelectItem = true;
                                filterDic.Add(fileUrl, "");
                            }
                        }
                    }
                    catch (Exception) { }
            }
            //如果连下载队列都没有---表示一种状态
            else if (commonDown.willDownloadItem.ContainsKey(fileUrl))
            {
                try
                {
                    cellImage.Image = imageList[3];
                    cellImage.Tag = TableImageState.OnPause;

                    if (downloadFilterDic["暂停下载"] && !filterDic.ContainsKey(fileUrl))
                    {
                        isSelectItem = true;
                        filterDic.Add(fileUrl, "");
                    }
                }
                catch (Exception) { }
            }
            //以上都不是时
            else
            {
                if (downloadFilterDic["未下载"] && !filterDic.ContainsKey(fileUrl))
                {
                    isSelectItem = true;
                    filterDic.Add(fileUrl, "");
                }
            }

            //新增升级时操作
            //新增资料的
            if (downloadFilterDic["新增资料"] && AddDataHashtable.ContainsKey(fileUrl) && !filterDic.ContainsKey(fileUrl))
            {
                isSelectItem = true;
                filterDic.Add(fileUrl, "");
            }
            else if (downloadFilterDic["升级资料"] && UpdateDataHashtable.ContainsKey(fileUrl) && !filterDic.ContainsKey(fileUrl))
            {
                isSelectItem = true;
                filterDic.Add(fileUrl, "");
            }
            else if (downloadFilterDic["全部"])
                isSelectItem = true;

            return isSelectItem;
        }

        

        private void treeViewDataList_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            treeViewDataListNodeMouseClick(sender, e);
        }

        public void addmenu_Click(object sender, EventArgs e)
        {
            addmenuClick(sender, e);
        }
       
        /// <summary>
        /// Sets the seven button-panel flags from listName. Every flag is off when no machine is
        /// chosen while "jixing" or "wangge" is listed, or while the allPic overlay is visible.
        /// Exact list names are tested before the "最近更新" prefix.
        /// </summary>
        public void disableBtn()
        {
            if ((nowJixing.Equals("请选择机型") && nowXinghao.Equals("请选择机型") && (listName.Equals("jixing")
              || listName.Equals("wangge"))) || (allPic != null && allPic.Visible))
            {
                btnBackPanel.downEnable = false;
                btnBackPanel.pauseEnable = false;
                btnBackPanel.delEnable = false;
                btnBackPanel.resumeEnable = false;
                btnBackPanel.synEnable = false;
                btnBackPanel.playEnable = false;
                btnBackPanel.selectEnable = false;
            }
            else if (listName.Equals("视频播放"))
            {
                btnBackPanel.downEnable = true;
                btnBackPanel.pauseEnable = true;
                btnBackPanel.delEnable = true;
                btnBackPanel.resumeEnable = true;
                btnBackPanel.playEnable = true;
                btnBackPanel.synEnable = true;
                btnBackPanel.selectEnable = true;
            }
            else if (listName.Equals("视频播放;免费视频电脑播放"))
            {
                btnBackPanel.downEnable = true;
                btnBackPanel.pauseEnable = true;
                btnBackPanel.delEnable = true;
                btnBackPanel.resumeEnable = true;
                btnBackPanel.playEnable = true;
                btnBackPanel.synEnable = false;
                btnBackPanel.selectEnable = true;

            }
            else if (listName.Equals("视频播放;免费视频机器播放"))
            {
                btnBackPanel.downEnable = true;
                btnBackPanel.pauseEnable = true;
                btnBackPanel.delEnable = true;
                btnBackPanel.resumeEnable = true;
                btnBackPanel.playEnable = false;
                btnBackPanel.synEnable = true;
                btnBackPanel.selectEnable = true;

            }
            else if (listName.Equals("下载DownLoad;正下载"))
            {
                btnBackPanel.downEnable = true;
                btnBackPanel.pauseEnable = true;
                btnBackPanel.delEnable = true;
                btnBackPanel.resumeEnable = false;
                btnBackPanel.synEnable = false;
                btnBackPanel.playEnable = false;
                btnBackPanel.selectEnable = true;
            }
            else if (listName.Equals("下载DownLoad;已下载"))
            {
                btnBackPanel.downEnable = false;
                btnBackPanel.pauseEnable = false;
                btnBackPanel.delEnable = true;
                btnBackPanel.resumeEnable = false;
                btnBackPanel.synEnable = true;
                btnBackPanel.playEnable = false;
                btnBackPanel.selectEnable = true;
            }
            else if (listName.Equals("下载DownLoad;垃圾箱"))
            {
                btnBackPanel.downEnable = false;
                btnBackPanel.pauseEnable = false;
                btnBackPanel.delEnable = true;
                btnBackPanel.resumeEnable = true;
                btnBackPanel.synEnable = false;
                btnBackPanel.playEnable = false;
                btnBackPanel.selectEnable = true;
            }
            else if (listName.StartsWith("最近更新"))
            {
                btnBackPanel.downEnable = true;
                btnBackPanel.pauseEnable = true;
                btnBackPanel.delEnable = true;
                btnBackPanel.resumeEnable = true;
                btnBackPanel.synEnable = true;
                btnBackPanel.playEnable = false;
                btnBackPanel.selectEnable = true;
            }
            else
            {
                btnBackPanel.downEnable = true;
                btnBackPanel.pauseEnable = true;
                btnBackPanel.delEnable = true;
                btnBackPanel.resumeEnable = true;
                btnBackPanel.synEnable = true;
                btnBackPanel.playEnable = false;
                if (listName.StartsWith(selfSetStr))//删除自定义也播放操作
                    btnBackPanel.playEnable = false;
                btnBackPanel.selectEnable = true;
            }
            // Invalidate followed by Update repaints the panel immediately, so the new flags are
            // visible before the handler returns.
            btnBackPanel.Invalidate();
            btnBackPanel.Update();
        }
        /// <summary>
        /// Copies the machine image from ImageJixingDictionary into imageDictionary under picName +
        /// "_png" the first time. It then shows the image and stores picName in Tag, which the
        /// hover preview reads. When there is no image, the background is cleared and Tag is set to
        /// "", which turns the preview off. Exceptions are swallowed.
        /// </summary>
        public void setPicBoxData(string picName)
        {
            try
            {
                if (!imageDictionary.ContainsKey(picName + "_png") && ImageJixingDictionary.ContainsKey(picName))
                {
                    imageDictionary.Add(picName + "_png", ImageJixingDictionary[picName]);
                }
                if (imageDictionary.ContainsKey(picName + "_png"))
                {
                        picBoxData.BackgroundImage = imageDictionary[picName + "_png"];
                    picBoxData.Tag = picName;
                    picBoxData.SizeMode = PictureBoxSizeMode.StretchImage;
                }
                else
                {
                    picBoxData.BackgroundImage = null;
                    picBoxData.Tag = "";
                }
            }
            catch (System.Exception)
            {
            }
        }
     
        /// <summary>
        /// Shows the enlarged preview picBig. It does nothing for the "非本机型资料" description, for
        /// download lists while no machine is chosen, or while isTitle is set.
        /// </summary>
        private void picBoxData_MouseEnter(object sender, EventArgs e)
        {
            if (getTxtDataDescription().Text.Equals("非本机型资料") || (getXinghao().Equals("请选择机型") && listName.StartsWith("下载DownLoad;")))
            {
                return;
            }
            if (isTitle)
            {
                return;
            }
            bool flag = false;
          
            // Only an ImageLocation equal to "" sets the flag; a null ImageLocation leaves it
            // false.
            flag = (picBoxData != null && picBoxData.ImageLocation != null && picBoxData.ImageLocation.Equals(""));
           
                //点击了某行，则取此行的型号
                if (!flag && picBoxData.Image != null  && table.TableModel.Selections.SelectedItems.Length!=0)
                {
                    // With rows selected and an Image loaded, the key comes from getJixing. If
                    // that key has no image, nothing is shown, and the Tag branch is not tried
                    // either.
                    string selectKey = "";
                    selectKey = getJixing();
                    // picBig is created once and added to softMainForm. The screen point is
                    // overwritten entirely: x is fixed at 351 and y = form height − 140 − picBig
                    // height. For example, with a height of 700 and 200 the result is 360.
                    if (picBig == null)
                    {
                        Point p = this.PointToScreen(table.Location);
                        picBig = new picBigShow();
                        picBig.Visible = false;
                        softMainForm.Controls.Add(picBig);
                        picBig.Anchor=((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
                        p.X = 351;
                        p.Y = softMainForm.Height - 140 - picBig.Height;
                        picBig.Location = p;
                    }

                    if (ImageJixingDictionary.ContainsKey(selectKey))
                    {
                        picBig.setPicFilePath(ImageJixingDictionary[selectKey]);
                        picBig.BringToFront();
                        picBig.Visible = true;
                        return;
                    }
                }
            else  if (picBoxData.Tag != null && !picBoxData.Tag.ToString().Equals(""))
            {
                string selectKey = picBoxData.Tag.ToString();
                if (picBig == null)
                {
                    Point p = this.PointToScreen(table.Location);
                    picBig = new picBigShow();
                    picBig.Visible = false;
                    softMainForm.Controls.Add(picBig);
                    picBig.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
                    p.X = 351;
                    p.Y = softMainForm.Height - 140 - picBig.Height;
                    picBig.Location = p;
                }
                picBig.setPicName(selectKey, ImageJixingDictionary[selectKey]);
                picBig.BringToFront();
                picBig.Visible = true;
            }
        }
     
        private void picBoxData_MouseClick(object sender, MouseEventArgs e)
        {
            // Reuses the hover logic; that handler ignores its arguments, so passing null is fine.
            picBoxData_MouseEnter(null,null);
        }
     
        private void picBoxData_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (picBig != null)
                {
                    picBig.Visible = false;
                    picBig.SendToBack();
                }
            }
            catch (System.Exception)
            {

            }
        }

        public void returnJixingPic_Click(object sender, EventArgs e)
        {
            returnJixingPicClick(sender,e);
        }

        

        /// <summary>
        /// Always returns false, so no node is treated as a video node here.
        /// </summary>
        private bool isVedioNode(TreeNode treeNode)
        {
            return false;
        }

        /// <summary>
        /// Adds only the filter keys that are missing and keeps existing values. "全部" starts on and
        /// the others start off. SetXPTableStateImage indexes these keys directly, so this must run
        /// before it.
        /// </summary>
        private void SetFilterDicAdd()
        {
            if (!downloadFilterDic.ContainsKey("未下载")) downloadFilterDic.Add("未下载", false);
            if (!downloadFilterDic.ContainsKey("正下载")) downloadFilterDic.Add("正下载", false);
            if (!downloadFilterDic.ContainsKey("已下载")) downloadFilterDic.Add("已下载", false);
            if (!downloadFilterDic.ContainsKey("已删除")) downloadFilterDic.Add("已删除", false);
            if (!downloadFilterDic.ContainsKey("暂停下载")) downloadFilterDic.Add("暂停下载", false);
            if (!downloadFilterDic.ContainsKey("等待下载")) downloadFilterDic.Add("等待下载", false);
            if (!downloadFilterDic.ContainsKey("升级资料")) downloadFilterDic.Add("升级资料", false);
            if (!downloadFilterDic.ContainsKey("新增资料")) downloadFilterDic.Add("新增资料", false);
            if (!downloadFilterDic.ContainsKey("全部")) downloadFilterDic.Add("全部", true);
        }

        /// <summary>
        /// Refreshes the data label only on the first-time tip path and only while no machine is
        /// selected.
        /// </summary>
        private void DownloaderUserControl_Load(object sender, EventArgs e)
        {
            if (isFirstTimeToLoadExcelPath == UpdateTipMode.firstTimeTipMode)
            {
                if (getXinghao().Equals("请选择机型"))
                {
                    UpdateLblDataToShow();
                }
            }
        }

    #region 点击列触发事件

     

        /// <summary>
        /// In "net" mode, cells with a Xinghao are machine tiles. On hover, the tile's "_yes" image
        /// is loaded once from the skin folder, cached in imageDictionary and shown, and the cursor
        /// becomes a hand. In list mode, the hand appears only over the status column of a finished
        /// row (progress Data equal to boxed int 100) whose Isplay is not "0".
        /// </summary>
        private void table_CellMouseEnter(object sender, XPTable.Events.CellMouseEventArgs e)
        {
            try
            {
                if (ImageCellRenderer.StrShowType.Equals("net"))
                {
                    if (e.Cell.Xinghao != null)
                    {
                        try
                        {
                            string machineName = e.Cell.Xinghao;
                            if (!imageDictionary.ContainsKey(machineName + "_yes_png") && System.IO.File.Exists(Application.StartupPath + "\\Skins\\default\\Synchronization\\MachinePic\\" + machineName + "_yes.png"))
                            {
                                imageDictionary.Add(machineName + "_yes_png", Image.FromFile(Application.StartupPath + "\\Skins\\default\\Synchronization\\MachinePic\\" + machineName + "_yes.png"));
                            }
                            if (imageDictionary.ContainsKey(machineName + "_yes_png"))
                            {
                                e.Cell.Image = imageDictionary[machineName + "_yes_png"];
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        table.Cursor = Cursors.Hand;
                    }
                    else
                    {
                        table.Cursor = Cursors.Default;
                    }
                }
                else
                {
                    XPTable.Models.Row row = e.Cell.Row;
                    if (row.Cells[0].Tag != null)
                    {
                        common.SmartDownModel sm = row.Cells[0].Tag as common.SmartDownModel;
                        // Data.Equals(100) compares with an int, which is the type
                        // SetXPTableStateImage stores, so a value stored with another numeric type
                        // would not match.
                        if (!sm.Course.Isplay.Equals("0") && row.Cells[TableColumName.下载进度].Data != null && row.Cells[TableColumName.下载进度].Data.Equals(100))
                        {
                            System.Drawing.Point cp = table.PointToClient(Control.MousePosition);
                            int colIndex = table.ColumnIndexAt(cp.X, cp.Y);
                            if (colIndex == TableColumName.状态)
                            {
                                table.Cursor = Cursors.Hand;
                            }
                            else
                            {
                                table.Cursor = Cursors.Default;
                            }
                        }
                        else
                        {
                            table.Cursor = Cursors.Default;
                        }
                    }
                    else
                    {
                        table.Cursor = Cursors.Default;
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Restores the "xinghao_no" image on machine tiles. If that key is missing, the exception
        /// is swallowed after the cursor has already been reset.
        /// </summary>
        private void table_CellMouseLeave(object sender, XPTable.Events.CellMouseEventArgs e)
        {
            table.Cursor = Cursors.Default;
            if (ImageCellRenderer.StrShowType.Equals("net"))
            {
                try
                {
                    if (e.Cell.Xinghao != null)
                    {
                        e.Cell.Image = imageDictionary["xinghao_no"];
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        private void table_CellClick(object sender, XPTable.Events.CellMouseEventArgs e)
        {
            try
            {
                // table_MouseDown sets isRightMouse on any non-left press, so the click that
                // follows it is ignored once and the flag is cleared.
                if (isRightMouse)
                {
                    isRightMouse = false;
                    return;
                }
                if (ImageCellRenderer.StrShowType.Equals("net"))
                {
                    XPTable.Models.Cell cell = e.Cell;
                    if (cell.Xinghao != null)
                    {
                        //判断是否需要切换型号
                        selectJixing();
                        // selectJixing runs before the machine from the clicked tile is selected.
                        selectXinghao(cell.Xinghao);
                    }
                }
                else
                {
                    XPTable.Models.Row row = e.Cell.Row;
                    if (row.Cells[0]==null || row.Cells[0].Tag == null)
                    {
                        return;
                    }
                    System.Drawing.Point cp = table.PointToClient(Control.MousePosition);
                    int colIndex = table.ColumnIndexAt(cp.X, cp.Y);
                    common.SmartDownModel sm = row.Cells[0].Tag as common.SmartDownModel;
                    // Only the status column of a finished row whose Isplay is not "0" starts
                    // playback. The first downloader with the same URL is queued, and deplayList
                    // runs even if none matched.
                    if (!sm.Course.Isplay.Equals("0") && row.Cells[TableColumName.下载进度].Data != null && row.Cells[TableColumName.下载进度].Data.Equals(100) && colIndex == TableColumName.状态)
                    {
                        foreach (Downloader d in DownloadManager.Instance.Downloads)
                        {
                            if (d.ResourceLocation.URL.Equals(sm.Course.Url))
                            {
                                commonDown.AddPlayList(d);
                                break ;
                            }
                        }
                        deplayList();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the ten table menu items together. disableToolMenu is called after the flags are
        /// set.
        /// </summary>
        private void ContextMenuStripTableVisible(bool flag)
        {
            DownLoadToolStripMenuItem.Visible = flag;
            DownloadPriorityToolStripMenuItem.Visible = flag;
            SynToolStripMenuItem.Visible = flag;
            playToolStripMenuItem.Visible = flag;
            PauseToolStripMenuItem.Visible = flag;
            DeleteToolStripMenuItem.Visible = flag;
            ResumeToolStripMenuItem.Visible = flag;
            OpenDirectoryToolStripMenuItem.Visible = flag;
            deleteSelfToolStripMenuItem.Visible = flag;
            exportToolStripMenuItem.Visible = flag;
            disableToolMenu();
        }

        /// <summary>
        /// A left press only records the row and focus and returns. Any other button rebuilds the
        /// context menu: every item is hidden first, then items are shown by listName and, failing
        /// those names, by the selected node's name. table_MouseUp then shows the menu.
        /// </summary>
        private void table_MouseDown(object sender, MouseEventArgs e)
        {
            if (zCMDisk != null && zCMDisk.Visible == true)
            {
                zCMDisk.Hide();
                zitem_MouseLeave(null,null);
            }

            if (e.Button == MouseButtons.Left)
            {
                this.clickRowIndex = this.table.RowIndexAt(e.X, e.Y);
                this.table_GotFocus(null, null);
                return;
            }
            bool tempFlag = false;
            // In single-machine mode with nothing selected, that machine is set as current for the
            // duration of this handler, so getXinghao and the nowXinghao check below see it. The
            // end of the handler restores "请选择机型".
            if (!singleMachine.Equals("") && !singleMachine.Equals("AllMachines") && nowJixing.Equals("请选择机型") && nowXinghao.Equals("请选择机型"))
            {
                //自动切换处于单机登录状态
                if (xinghaoJixingDic.ContainsKey(singleMachine))
                {
                    nowJixing = xinghaoJixingDic[singleMachine];
                }
                nowXinghao = singleMachine;
                tempFlag = true;
            }
            this.clickRowIndex = this.table.RowIndexAt(e.X, e.Y);
            this.table_GotFocus(null, null);
            isRightMouse = true;
            int currentSelectRowIndex = this.table.RowIndexAt(e.X, e.Y);//当前右键选中的item(row)
            //列表的项数 大于 0 
            ContextMenuStripTableVisible(false);
            SelfToolStripMenuItem.Visible = false;
           
            // A press below the last row gives an out-of-range index, so every item stays hidden.
            if (currentSelectRowIndex >= 0 && currentSelectRowIndex <= this.table.TableModel.Rows.Count - 1)
            {
                disableOpenDirectoryToolStripMenuItem();

                if (listName.Equals(searchList))//我的列表
                {
                    DownLoadToolStripMenuItem.Visible = true;
                    DownloadPriorityToolStripMenuItem.Visible = true;
                    PauseToolStripMenuItem.Visible = true;
                    DeleteToolStripMenuItem.Visible = true;
                    SynToolStripMenuItem.Visible = true;
                    
                    ResumeToolStripMenuItem.Visible = true;
                    exportToolStripMenuItem.Visible = true;
                    SelfToolStripMenuItem.Visible = true;
                   
                }
                else if (listName.Equals("下载DownLoad;正下载"))
                {
                    DownLoadToolStripMenuItem.Visible = true;
                    DownloadPriorityToolStripMenuItem.Visible = true;
                    PauseToolStripMenuItem.Visible = true;
                    DeleteToolStripMenuItem.Visible = true;
                    OpenDirectoryToolStripMenuItem.Visible = false;
                }
                else if (listName.Equals("下载DownLoad;已下载"))
                {
                    SynToolStripMenuItem.Visible = true;
                    DeleteToolStripMenuItem.Visible = true;
                    if (!nowXinghao.Equals("请选择机型"))
                    {
                        SelfToolStripMenuItem.Visible = true;
                    }
                    exportToolStripMenuItem.Visible = true;
                }
                else if (listName.Equals("下载DownLoad;垃圾箱"))
                {
                    ResumeToolStripMenuItem.Visible = true;
                    DeleteToolStripMenuItem.Visible = true;
                }

                else if (listName.StartsWith("最近更新"))
                {
                    DownLoadToolStripMenuItem.Visible = true;

                    DownloadPriorityToolStripMenuItem.Visible = true;
                    PauseToolStripMenuItem.Visible = true;
                    DeleteToolStripMenuItem.Visible = true;
                    SynToolStripMenuItem.Visible = true;

                    ResumeToolStripMenuItem.Visible = true;
                    exportToolStripMenuItem.Visible = true;
                    SelfToolStripMenuItem.Visible = true;
                }
                else
                {
                    TreeNode node = treeViewDataList.SelectedNode;
             

                    if (node != null)
                    {
                        string mySelfName = getXinghao();
                        // Node checks run in order, so a custom-list prefix wins over later rules
                        // such as the machine-name prefix.
                        if (node.Name.StartsWith(selfSetStr)) //我自定义的列表
                        {
                            ContextMenuStripTableVisible(true);
                            playToolStripMenuItem.Visible = false;
                            DeleteToolStripMenuItem.Visible = false;

                            exportToolStripMenuItem.Visible = true;
                        }
                        else if (node.Name.Equals("视频播放"))
                        {
                            ContextMenuStripTableVisible(true);
                            deleteSelfToolStripMenuItem.Visible = false;
                            SelfToolStripMenuItem.Visible = false;
                            exportToolStripMenuItem.Visible = true;
                        }
                        else if (node.Name.Equals("视频播放;免费视频电脑播放"))
                        {
                            ContextMenuStripTableVisible(true);
                            SynToolStripMenuItem.Visible = false;
                            deleteSelfToolStripMenuItem.Visible = false;
                            SelfToolStripMenuItem.Visible = false;
                            exportToolStripMenuItem.Visible = false;
                        }
                        else if (node.Name.Equals("视频播放;免费视频机器播放"))
                        {
                            ContextMenuStripTableVisible(true);
                            playToolStripMenuItem.Visible = false;
                            deleteSelfToolStripMenuItem.Visible = false;
                            SelfToolStripMenuItem.Visible = false;
                            exportToolStripMenuItem.Visible = true;
                        }
                        else if (node.Name.StartsWith("机器系统或软件"))
                        {
                            ContextMenuStripTableVisible(true);
                            playToolStripMenuItem.Visible = false;
                            SelfToolStripMenuItem.Visible = false;
                            deleteSelfToolStripMenuItem.Visible = false;
                            exportToolStripMenuItem.Visible = true;
                        }
                        else if (node.Name.StartsWith(baiduSearStr))
                        {
                            playToolStripMenuItem.Visible = false;
                            DownLoadToolStripMenuItem.Visible = true;
                            DownloadPriorityToolStripMenuItem.Visible = true;
                            PauseToolStripMenuItem.Visible = true;
                            DeleteToolStripMenuItem.Visible = true;
                            SynToolStripMenuItem.Visible = true;

                            ResumeToolStripMenuItem.Visible = true;
                            exportToolStripMenuItem.Visible = true;
                            SelfToolStripMenuItem.Visible = true;
                        }
                        else if (node.Name.StartsWith(mySelfName) || node.Name.Contains("黄冈中学提高课堂(2010-2011年课程)"))
                        {
                            ContextMenuStripTableVisible(true);
                            playToolStripMenuItem.Visible = false;
                            deleteSelfToolStripMenuItem.Visible = false;

                            exportToolStripMenuItem.Visible = true;
                        }
                        else
                        {
                            ContextMenuStripTableVisible(true);
                            playToolStripMenuItem.Visible = false;
                            deleteSelfToolStripMenuItem.Visible = false;

                            exportToolStripMenuItem.Visible = true;
                        }
                    }
                }              
            }  

            // Undoes the temporary machine switch only when this handler made it.
            if (!singleMachine.Equals("") && !singleMachine.Equals("AllMachines"))
            {
                if (tempFlag)
                {
                    nowJixing = "请选择机型";
                    nowXinghao = "请选择机型";
                    tempFlag = false;
                }
            }
        }


        /// <summary>
        /// Open directory is offered only for exactly one selected row; with no TableModel the item
        /// keeps its current visibility.
        /// </summary>
        public void disableOpenDirectoryToolStripMenuItem()
        {
            if (this.table.TableModel != null)
            {
                if (this.table.TableModel.Selections.SelectedItems.Length == 1)
                {
                    OpenDirectoryToolStripMenuItem.Visible = true;
                }
                else
                {
                    OpenDirectoryToolStripMenuItem.Visible = false;
                }
            }
        }

        /// <summary>
        /// A left release in column 0 marks a checkbox click before LeftClickShowDown runs. For
        /// other buttons the menu prepared in table_MouseDown is shown at the cursor, but only when
        /// at least one item is selected.
        /// </summary>
        private void table_MouseUp(object sender, MouseEventArgs e)
        {

            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                int column = this.table.ColumnIndexAt(e.X, e.Y);
                if (column==0)
                {
                    this.checkBoxClickFlag = true;
                }
                this.LeftClickShowDown();
                return;
            }
            if (getSelectedSmartdown().Count > 0)
            {
                this.contextMenuStripTable.Show(System.Windows.Forms.Cursor.Position);              
            }
        }
        #endregion        
    }
}
