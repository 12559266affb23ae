/*
 * Refreshes the download table from the shared download state in commonDown, switches the table
 * between icon ("net") and list display, adds search-result rows sent by worker threads, finds
 * tree nodes by path, and routes searches to the network-disk search form. UpdateListThread walks
 * every row, matches it to a Downloader through mapDownloadToItem and then
 * mapDownloadToItemFinished, and writes progress, speed, status image and status Tag. It also
 * stages "rate;flag" strings that it pushes back into hastTableHasDownLoadForUrl after the loop.
 * Methods that can be called off the UI thread check InvokeRequired and re-enter themselves
 * through Invoke or BeginInvoke. addRow adds rows only while xpThreadStartFlag is set and the
 * caller's search timestamp equals searchNowDate, and StopThreadsList clears that flag so rows
 * from an older search are dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Drawing;
using System.Net.Cache;
using System.Threading;
using System.Windows.Forms;
using MyDownloader.Core;
using MyDownloader.DownService;
using MyDownloader.Extension;
using XPTable.Models;
using XPTable.Renderers;
using common;
using BBKEDUSoftApp;
using WebBrowerForm;
using CommControl;
using GARSAVO.LM.Utilities;
using ExcelFileUpdateLibrary;
using MyDownloader.App.SingleInstancing;
using SmallWindow;
using System.Security.Cryptography ;
using GARSAVO.LM.Controls.CustomControls.JGridView;
using GARSAVO.LM.Controls.CustomControls;

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : UserControl,ISingleInstanceEnforcer
    {
   
        /// <summary>
        /// Walks every table row once and matches it to its Downloader by row Tag or course URL,
        /// first in the waiting map and then in the finished map. It then writes progress, speed,
        /// status image and status Tag. Cells are written directly, without a UI-thread check. Any
        /// exception outside the per-row try blocks reaches the outer empty catch and ends the
        /// whole pass.
        /// </summary>
        public void UpdateListThread(Object o)
        {
            try
            {
                // The loop reads this live collection by index on each pass.
                RowCollection rows = table.TableModel.Rows;
              
                DownloaderChange downChange = new DownloaderChange();

                // Staging table of URL -> "rate;flag". It is filled per row and flushed into
                // hastTableHasDownLoadForUrl only after the loop ends normally. Only the first
                // value written for a URL is kept.
                Hashtable hashT = new Hashtable();
                // Example: with 3 entries in hastTableHasDownLoadForUrl, the fourth row to be
                // checked after 3 rows have matched a Downloader triggers the return below. That
                // return also skips the flush of hashT at the end of the method.
                int updateDataNum = 0;//计算已下载的行数，若下载列表数比已下载的列表多则跳出。

                //逐行对当前列表(等待列表，已下载列表，未完成列表)更新下载进度。
                for (int i = 0; i < rows.Count; i++)
                {
                    if (updateDataNum >= commonDown.hastTableHasDownLoadForUrl.Count)
                    {
                        return;
                    }
                    try
                    {
                        // Rows with no status image are skipped and are not counted in
                        // updateDataNum. If the check itself throws, the row is still processed.
                        if (rows[i].Cells[(int)TableColumName.状态].Image == null)
                        {
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {

                    }

                    Downloader d = null;

                    //更新等待列表（等待下载，连接中，已暂停）中资料下载进度
                    XPTable.Models.Row rowWill = null;//key可以作为停止下载的标识，直接搜索key

                    // A null row, or a row with no SmartDownModel in its checkbox Tag, ends the
                    // whole refresh rather than just this row. The staged flush is skipped as
                    // well.
                    XPTable.Models.Row rowSel = rows[i];
                    if (rowSel == null)
                    {
                        return;
                    }
                    SmartDownModel sdm = (rowSel.Cells[(int)TableColumName.checkbox].Tag as SmartDownModel);
                    if (sdm == null)
                    {
                        return;
                    }
                    //找到等待列表中的相应行
                    try
                    {
                        // The waiting map is locked while its keys are enumerated. A row matches
                        // when its Tag string equals the row's Tag, or when its third cell holds
                        // the course URL. The first match wins.
                        lock (commonDown.mapDownloadToItem)
                        {
                            foreach (Downloader w in commonDown.mapDownloadToItem.Keys)
                            {
                                if (commonDown.mapDownloadToItem[w] != null && commonDown.mapDownloadToItem[w].Tag != null)
                                {
                                    // If rowSel.Tag is null, ToString throws here. The catch then
                                    // moves on to the next row.
                                    if (commonDown.mapDownloadToItem[w].Tag.ToString().Equals(rowSel.Tag.ToString()) || sdm.Course.Url.Equals(commonDown.mapDownloadToItem[w].Cells[2].Text))
                                    {
                                        rowWill = commonDown.mapDownloadToItem[w];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }


                    try
                    {
                        //等待下载列表里赋值d
                        if (rowWill != null)
                        {
                            // rowWill came from the waiting map, so its Downloader is read back
                            // through the reverse map mapItemToDownload.
                            d = commonDown.mapItemToDownload[rowWill];
                        }//已下载列表里赋值d。
                        else
                        {
                            // This fallback uses the same Tag-or-URL matching against the finished
                            // map, under that map's own lock.
                            lock (commonDown.mapDownloadToItemFinished)
                            {
                                try
                                {
                                    foreach (Downloader w in commonDown.mapDownloadToItemFinished.Keys)
                                    {
                                        if (commonDown.mapDownloadToItemFinished[w] != null && commonDown.mapDownloadToItemFinished[w].Tag != null)
                                        {
                                            if (commonDown.mapDownloadToItemFinished[w].Tag.ToString().Equals(rowSel.Tag.ToString()) || sdm.Course.Url.Equals(commonDown.mapDownloadToItemFinished[w].Cells[2].Text))
                                            {
                                                rowWill = commonDown.mapDownloadToItemFinished[w];
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                            if (rowWill != null)//已下载列表里赋值d
                            {
                                d = commonDown.mapItemToDownloadFinished[rowWill];
                            }
                            else//等待下载和已下载都没就退出本次循环
                            {
                                // A row with no Downloader in either map is skipped and not
                                // counted.
                                continue;
                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        continue;
                    }
                    // A null Downloader ends the whole refresh, including the final flush.
                    if (d == null)
                    {
                        return;
                    }
                    // Example: after 500, 1000 and 1500 matched rows, the thread pauses 2 ms each
                    // time, so a 1500-row table pauses three times.
                    updateDataNum++;
                    if (updateDataNum % 500 == 0)
                    {
                        Thread.Sleep(2);
                    }

                    //有错误表示下载失败
                    if (d.LastError != null && !d.LastError.Equals(""))
                    {
                        // A non-empty LastError marks the row as failed: status image 5, speed
                        // blank, Tag ERROR. The row then skips every progress and state step
                        // below, so it is counted but never staged in hashT.
                        try
                        {
                            // Each value is compared before it is written, so unchanged cells are
                            // not reassigned. The Image comparison is by reference against the
                            // imageList entry.
                            if (rowSel.Cells[(int)TableColumName.状态].Image == null || rowSel.Cells[(int)TableColumName.状态].Image != imageList[5])
                            {
                                rowSel.Cells[(int)TableColumName.状态].Image = imageList[5];
                            }
                            // This condition is true for a null text or any non-empty text, so the
                            // cell ends up as an empty string either way.
                            if (rowSel.Cells[(int)TableColumName.速度].Text == null || !rowSel.Cells[(int)TableColumName.速度].Text.Equals(""))
                            {
                                rowSel.Cells[(int)TableColumName.速度].Text = "";
                            }
                            if (rowSel.Cells[(int)TableColumName.状态].Tag == null || (TableImageState)rowSel.Cells[(int)TableColumName.状态].Tag != TableImageState.ERROR)
                            {

                                rowSel.Cells[(int)TableColumName.状态].Tag = TableImageState.ERROR;
                            }
                            continue;
                        }
                        catch (Exception ex)
                        {
                            continue;
                        }


                    }
                    // Only URLs already present in hastTableHasDownLoadForUrl get progress and
                    // state updates. Other rows fall to the else branch, which only handles
                    // willDownloadItem.
                    if (commonDown.hastTableHasDownLoadForUrl.ContainsKey(sdm.Course.Url))
                    {
                        // The stored value is split on ';' and only its second field is used, as a
                        // flag checked by its last character ("0" or "1"). A value with no ';'
                        // gives a one-element array. The later s1s2[1] read at the
                        // AddHastTableHasDownLoadForUrl call then throws into the method's outer
                        // catch, ending the refresh.
                        String[] s1s2 = commonDown.hastTableHasDownLoadForUrl[sdm.Course.Url].ToString().Split(new string[] { ";" }, StringSplitOptions.None);
                        // The cast truncates toward zero, so a progress of 99.7 becomes 99.
                        int rate = (int)d.Progress;

                        //有数据正在等待重新连接说明下载没完成无论进度计算时是100%还是百分之几。
                        if ((Downloader.checkNetErrorDic as Dictionary<String, Object>).ContainsKey(sdm.Course.Url))
                        {
                            // Capping at 99 keeps the FinishedData branch and the COMMIT state
                            // below from being chosen while the URL awaits reconnection.
                            rate = 99;
                        }

                        #region 刷新状态筛选，FinishedData，ReDownloadData，UnfinishResumeToUnfinishDownloadData，ResumeSelectionData.
                        try
                        {

                            //下载完成移除"已下载"的按照"保存状态（TableRowState.UNFINISH）"进行状态筛选时的相关记录.
                            if (rate >= 100 && listName.Contains("下载DownLoad;正下载"))
                            {
                                RemoveFromHasDowningMyTreeNode("FinishedData", d);
                                d.IsFinished = "1";
                            }
                            else if (listName.Contains("下载DownLoad;垃圾箱") && s1s2[1].EndsWith("1"))
                            {
                                RemoveFromHasDowningMyTreeNode("ResumeSelectionData", d);
                            } //下载不完整记录到"保存"下的自定义序列"ReDownloadData","UnfinishResumeToUnfinishDownloadData"，保存按状态筛选的情况下："下载未完成+保存的已下载=已下载"
                            else if (rate < 100 && listName.Contains("下载DownLoad;已下载"))
                            {
                                RemoveFromHasDowningMyTreeNode("ReDownloadData", d);
                                d.IsFinished = "0";
                            }
                            else if (rate < 100 && d.IsFinished == "1")
                            {
                                d.IsFinished = "0";
                                //下载未完成移除"保存"下的按照"已下载状态（TableRowState.FINISH）"进行状态筛选时的相关记录.
                                RemoveFromHasDowningMyTreeNode("UnfinishResumeToUnfinishDownloadData", d);
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                        #endregion

                        // After this line Data holds the integer rate.
                        rowSel.Cells[(int)TableColumName.下载进度].Data = rate;
                        // Because Data was just set, this compares the percentage with d.Rate. Tag
                        // receives d.Rate whenever the two differ, e.g. rate 45 and d.Rate 2048
                        // gives Tag 2048.
                        if (rowSel.Cells[(int)TableColumName.下载进度].Data == null || double.Parse(rowSel.Cells[(int)TableColumName.下载进度].Data.ToString()) != d.Rate)
                        {
                            rowSel.Cells[(int)TableColumName.下载进度].Tag = d.Rate;
                        }
                        //处于下载状态时更新下载速度
                        if (d.IsWorking())
                        {
                            if (d.Rate <= 0)
                            {
                                string formatStr = String.Format("{0:0.#}", 0) + "KB/S";
                                rowSel.Cells[(int)TableColumName.速度].Text = formatStr;
                            }
                            else if (d.Rate < 1024)
                            {
                                string formatStr = String.Format("{0:0.#}", d.Rate) + "B/S";
                                rowSel.Cells[(int)TableColumName.速度].Text = formatStr;
                            }
                            else
                            {
                                string formatStr = String.Format("{0:0.#}", d.Rate / 1024) + "KB/S";
                                rowSel.Cells[(int)TableColumName.速度].Text = formatStr;
                            }
                        }
                        else
                        {
                            // For a non-working downloader the speed is cleared first. A positive
                            // rate without Error or Paused state then rewrites the speed and
                            // forces the state back to Working. It also moves the URL from the
                            // will-download list to the downloading list.
                            if (rowSel.Cells[(int)TableColumName.速度].Text == null || !rowSel.Cells[(int)TableColumName.速度].Text.Equals(""))
                            {
                                rowSel.Cells[(int)TableColumName.速度].Text = "";
                            }
                            try
                            {
                                // This is the under-1024 case, shown in B/S. The next branch takes
                                // every other non-zero rate and shows it in KB/S.
                                if (d.State != DownloaderState.Error && d.State != DownloaderState.Paused && d.Rate > 0 && d.Rate < 1024)
                                {
                                    string formatStr = String.Format("{0:0.#}", d.Rate) + "B/S";
                                    rowSel.Cells[(int)TableColumName.速度].Text = formatStr;
                                    d.State = DownloaderState.Working;
                                    try
                                    {
                                        commonDown.AddDownloadingList(d.ResourceLocation.URL);
                                        commonDown.RemoveWillDownloadItem(d.ResourceLocation.URL);
                                    }
                                    catch (System.Exception ex)
                                    {

                                    }
                                }
                                else if (d.State != DownloaderState.Error && d.State != DownloaderState.Paused && d.Rate != 0)
                                {
                                    string formatStr = String.Format("{0:0.#}", d.Rate / 1024) + "KB/S";
                                    rowSel.Cells[(int)TableColumName.速度].Text = formatStr;
                                    d.State = DownloaderState.Working;
                                    try
                                    {
                                         commonDown.AddDownloadingList(d.ResourceLocation.URL);
                                        commonDown.RemoveWillDownloadItem(d.ResourceLocation.URL);
                                    }
                                    catch (System.Exception ex)
                                    {

                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {

                            }

                        }
                        
                        
                        // The new rate is written back with the flag field left unchanged, so the
                        // next pass reads the same flag.
                        commonDown.AddHastTableHasDownLoadForUrl(sdm.Course.Url, rate.ToString(), s1s2[1]);

                        lock (hashT)
                        {
                            // Only the first value for a URL is staged; later duplicate rows with
                            // the same URL are ignored.
                            if (!hashT.ContainsKey(sdm.Course.Url))
                            {
                                hashT.Add(sdm.Course.Url, rate.ToString() + ";" + s1s2[1]);
                            }
                        }

                        try
                        {
                            //未完成的时候更新图片
                            if (s1s2[1].EndsWith("0"))
                            {
                                try
                                {

                                    if (rowSel.Cells[(int)TableColumName.状态].Image == null || rowSel.Cells[(int)TableColumName.状态].Image != imageList[0])
                                    {
                                         

                                        rowSel.Cells[(int)TableColumName.状态].Image = imageList[0];
                                    }

                                    if (rate >= 100)
                                    {
                                        if (rowSel.Cells[(int)TableColumName.状态].Tag == null || (TableImageState)rowSel.Cells[(int)TableColumName.状态].Tag != TableImageState.COMMIT)
                                        {
                                            rowSel.Cells[(int)TableColumName.状态].Tag = TableImageState.COMMIT;
                                        }
                                    }
                                    else
                                    {
                                        if (rowSel.Cells[(int)TableColumName.状态].Tag == null || (TableImageState)rowSel.Cells[(int)TableColumName.状态].Tag != TableImageState.MENGMENG)
                                        {
                                            rowSel.Cells[(int)TableColumName.状态].Tag = TableImageState.MENGMENG;
                                        }
                                    }
                                }
                                catch (System.Exception ex)
                                {

                                }
                            }
                            else
                            {
                                // Otherwise the state is chosen in this order. A finished
                                // downloader at 100% gets image 7 and FINISHD, or image 4 and WAIT
                                // when Isplay is "0". A downloading URL gets image 1 and DOWN. A
                                // waiting URL gets image 2 only. A URL queued to pause gets image
                                // 3 and PAUSE. Anything else is also shown paused.
                                if (rate >= 100 && commonDown.mapDownloadToItemFinished.ContainsKey(d))
                                {
                                    if (!(((SmartDownModel)rowSel.Cells[(int)TableColumName.checkbox].Tag).Course.Isplay.Equals("0")))
                                    {
                                        if (rowSel.Cells[(int)TableColumName.状态].Image == null || rowSel.Cells[(int)TableColumName.状态].Image != imageList[7])
                                        {
                                            rowSel.Cells[(int)TableColumName.状态].Image = imageList[7];
                                        }
                                        if (rowSel.Cells[(int)TableColumName.状态].Tag == null || (TableImageState)rowSel.Cells[(int)TableColumName.状态].Tag != TableImageState.FINISHD)
                                        {
                                            rowSel.Cells[(int)TableColumName.状态].Tag = TableImageState.FINISHD;
                                        }
                                    }
                                    else
                                    {
                                        if (rowSel.Cells[(int)TableColumName.状态].Image == null || rowSel.Cells[(int)TableColumName.状态].Image != imageList[4])
                                        {
                                            rowSel.Cells[(int)TableColumName.状态].Image = imageList[4];
                                        }
                                        if (rowSel.Cells[(int)TableColumName.状态].Tag == null || (TableImageState)rowSel.Cells[(int)TableColumName.状态].Tag != TableImageState.WAIT)
                                        {
                                            rowSel.Cells[(int)TableColumName.状态].Tag = TableImageState.WAIT;
                                        }
                                    }
                                }
                                else if (commonDown.downloadingList.ContainsKey(sdm.Course.Url))
                                {
                                    if (rowSel.Cells[(int)TableColumName.状态].Image == null || rowSel.Cells[(int)TableColumName.状态].Image != imageList[1])
                                    {
                                        rowSel.Cells[(int)TableColumName.状态].Image = imageList[1];
                                    }
                                    if (rowSel.Cells[(int)TableColumName.状态].Tag == null || (TableImageState)rowSel.Cells[(int)TableColumName.状态].Tag != TableImageState.DOWN)
                                    {
                                        rowSel.Cells[(int)TableColumName.状态].Tag = TableImageState.DOWN;
                                    }
                                    if (!commonDown.willPauseDownLoaderStringList.ContainsKey(sdm.Course.Url))
                                    {
                                        // A downloader in the downloading list that is not queued
                                        // to pause is restarted when it is not working and its
                                        // main thread is missing or no longer alive. A download
                                        // that stopped on its own is therefore resumed on the next
                                        // pass.
                                        if (!d.IsWorking() && (d.GetMainThread() == null || (d.GetMainThread() != null && !d.GetMainThread().IsAlive)))
                                        {
                                            d.Start();
                                        }
                                    }

                                }
                                else if (commonDown.willDownloadItem.ContainsKey(sdm.Course.Url))
                                {
                                    // Only the image changes here; the Tag keeps its previous
                                    // state.
                                    if (rowSel.Cells[(int)TableColumName.状态].Image == null || rowSel.Cells[(int)TableColumName.状态].Image != imageList[2])
                                    {
                                        rowSel.Cells[(int)TableColumName.状态].Image = imageList[2];
                                    }
                                }
                                else if (commonDown.willPauseDownLoaderStringList.ContainsKey(sdm.Course.Url))
                                {
                                    if (rowSel.Cells[(int)TableColumName.状态].Image == null || rowSel.Cells[(int)TableColumName.状态].Image != imageList[3])
                                    {
                                        rowSel.Cells[(int)TableColumName.状态].Image = imageList[3];
                                    }
                                    if (rowSel.Cells[(int)TableColumName.状态].Tag == null || (TableImageState)rowSel.Cells[(int)TableColumName.状态].Tag != TableImageState.PAUSE)
                                    {
                                        rowSel.Cells[(int)TableColumName.状态].Tag = TableImageState.PAUSE;
                                    }
                                    if (rowSel.Cells[(int)TableColumName.速度].Text == null || !rowSel.Cells[(int)TableColumName.速度].Text.Equals(""))
                                    {
                                        rowSel.Cells[(int)TableColumName.速度].Text = "";
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        if (rowSel.Cells[(int)TableColumName.状态].Image == null || rowSel.Cells[(int)TableColumName.状态].Image != imageList[3])
                                        {
                                            rowSel.Cells[(int)TableColumName.状态].Image = imageList[3];
                                        }
                                        if (rowSel.Cells[(int)TableColumName.状态].Tag == null || (TableImageState)rowSel.Cells[(int)TableColumName.状态].Tag != TableImageState.PAUSE)
                                        {
                                            rowSel.Cells[(int)TableColumName.状态].Tag = TableImageState.PAUSE;
                                        }
                                        if (rowSel.Cells[(int)TableColumName.速度].Text == null || !rowSel.Cells[(int)TableColumName.速度].Text.Equals(""))
                                        {
                                            rowSel.Cells[(int)TableColumName.速度].Text = "";
                                        }
                                    }
                                    catch (System.Exception ex)
                                    {

                                    }
                                 }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // An exception while choosing the image skips to the next row. The
                            // rate has already been written and staged by this point.
                            continue;
                        }


                    }
                    else
                    {
                        // A row without a stored rate but present in willDownloadItem is shown as
                        // paused with a blank speed.
                        if (commonDown.willDownloadItem.ContainsKey(sdm.Course.Url))
                        {
                            try
                            {
                                if (rowSel.Cells[(int)TableColumName.状态].Image == null || rowSel.Cells[(int)TableColumName.状态].Image != imageList[3])
                                {
                                    rowSel.Cells[(int)TableColumName.状态].Image = imageList[3];
                                }
                                if (rowSel.Cells[(int)TableColumName.状态].Tag == null || (TableImageState)rowSel.Cells[(int)TableColumName.状态].Tag != TableImageState.PAUSE)
                                {
                                    rowSel.Cells[(int)TableColumName.状态].Tag = TableImageState.PAUSE;
                                }
                                if (rowSel.Cells[(int)TableColumName.速度].Text == null || !rowSel.Cells[(int)TableColumName.速度].Text.Equals(""))
                                {
                                    rowSel.Cells[(int)TableColumName.速度].Text = "";
                                }
                            }
                            catch (System.Exception ex)
                            {

                            }

                        }
                    }
                }

                // This is reached only when the loop finishes all rows. Each staged "rate;flag"
                // string is pushed through the two-parameter setter.
                try
                {
                    //完成刷新后将并列表放入hastTableHasDownLoadForUrl中更新操作（同百度云盘上传）
                    if (hashT.Count > 0)
                    {
                        lock (hashT)
                        {
                            try
                            {
                                foreach (String temp in hashT.Keys)
                                {
                                    commonDown.AddHastTableHasDownLoadForUrlTwoParam(temp, hashT[temp].ToString());
                                }
                            }
                            catch (System.Exception ex)
                            {

                            }
                        }
                    }

                }
                catch (System.Exception ex)
                {
                    
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// From a background thread this posts itself with BeginInvoke and returns without waiting.
        /// On the UI thread it paints any pending regions (Update) and then repaints the whole
        /// table (Refresh).
        /// </summary>
        private void TableTimeRefresh()
        {
            if (this.table.InvokeRequired)
            {
                // BeginInvoke needs the control's window handle, so the caller spins until
                // IsHandleCreated is true before posting.
                TableTimeRefreshDelegate sc = new TableTimeRefreshDelegate(TableTimeRefresh);
                while (!this.IsHandleCreated) ;
                this.BeginInvoke(sc);
            }
            else
            {
                try
                {
                    table.Update();
                    table.Refresh();
                }
                catch (System.Exception ex)
                {

                }

            }
        }

        /// <summary>
        /// This follows the same marshalling pattern but polls for the handle every 50 ms. On the
        /// UI thread it reloads the course list only when softMainForm has been set.
        /// </summary>
        public void TreeViewDataListFroHelperRefresh()
        {
            if (this.InvokeRequired)
            {
                TreeViewDataListFroHelperDelegate sc = new TreeViewDataListFroHelperDelegate(TreeViewDataListFroHelperRefresh);
                while (!this.IsHandleCreated) System.Threading.Thread.Sleep(50);
                this.BeginInvoke(sc);
            }
            else
            {
                if(this.softMainForm==null)
                    return;
                reloadCourseList();
            }
        }

        /// <summary>
        /// Read-write wrapper over the diskCardName field.
        /// </summary>
        public String DiskCardName 
        {
            get { return diskCardName; }
            set { diskCardName = value; }
        }

        /// <summary>
        /// Strings longer than 30 characters are cut to their first 30 characters plus a
        /// two-character suffix. A 45-character title becomes 32 characters, and a 30-character one
        /// is returned as is.
        /// </summary>
        private string getSubString(String str)
        {
            if (str.Length > 30)
            {
                str = str.Substring(0, 30) + "…”";
            }
            return str;
        }

        delegate void FlushTableCountDele();
        /// <summary>
        /// This marshals synchronously with Invoke, so the caller blocks until the count is shown.
        /// It counts only rows whose first cell is enabled, only in Common display, and writes the
        /// text only for download lists. Example: 12 enabled rows with filterText "mp4" gives the
        /// count 12 followed by "(mp4)".
        /// </summary>
        public void flushTableCount()
        {
            if (this.table.InvokeRequired)
            {
                this.table.Invoke(new FlushTableCountDele(flushTableCount));
                return;
            }

            if (this.table.TableShowType == TableShowType.Common)
            {
                int count = 0;
                foreach (Row row in table.TableModel.Rows)
                {
                   if (row.Cells[0].Enabled == true)
                   {
                       count++;
                   }
                }
                if (listName.StartsWith("下载DownLoad;"))
                {
                    table.SearchContent = "当前情况下，文件总数为：" + count + (filterText.Equals("") ? "" : " (" + filterText + ")");
                 }
            }
        }

        /// <summary>
        /// 定义网盘标志选择信息
        /// </summary>
        /// <param name="p"></param>
        public void selectModeNet(string p)
        {
            // Any value other than "net" selects list display. Icon mode collapses the detail
            // panel, swaps the table for allPic, removes grid lines and header clicks, and hides
            // the select-all box. It also sets isUpdateListFlag to false, which list mode does not
            // reset.
            if (p.CompareTo("net") == 0)
            {
                if (panelCourseDetailContainer != null)
                {
                    panelCourseDetailContainer.Height = 0;
                }

                if (allPic != null && allPic.Visible == false)
                {
                    allPic.Visible = true;
                    table.Visible = false;
                }

                table.StrShowType = "net";
                // The renderer's show type is set through the type name, alongside the table's own
                // StrShowType, so both agree on the mode.
                ImageCellRenderer.StrShowType = "net";
                downloadImgStyle = "net";
                table.FullRowSelect = false;// "列表全行选中"表头一致.
                table.SelectionBackColor = Color.FromArgb(255, 235, 245, 255);
                table.SelectionForeColor = Color.Black;
                table.GridLines = GridLines.None;
                isUpdateListFlag = false;
                topCheckBox.Visible = false;
                table.TableShowType = TableShowType.Icon;
                table.BackColor = Color.FromArgb(255, 235, 245, 255);
                table.HeaderStyle = ColumnHeaderStyle.Nonclickable;//列表取消表头"点击"功能.

            }
            else
            {
                // The detail panel is restored to 181 only when it was collapsed to 0, so a
                // different height set elsewhere is kept.
                if (panelCourseDetailContainer != null && panelCourseDetailContainer.Height == 0)
                {
                    panelCourseDetailContainer.Height = 181;
                }

                if (allPic != null && allPic.Visible == true)
                {
                    allPic.Visible = false;
                    table.Visible = true;
                }

                 table.StrShowType = "list";
                ImageCellRenderer.StrShowType = "list";
                downloadImgStyle = "list";
                table.FullRowSelect = true;// "列表全行选中"表头一致.
                table.SelectionBackColor = Color.SkyBlue;
                table.SelectionForeColor = Color.Black;
                table.GridLines = GridLines.Rows;

                topCheckBox.Visible = true;
                topCheckBox.BringToFront();
                topCheckBox.Refresh();

                table.BackColor = Color.White;
                //列表表头显示正常"点击"功能.
                table.HeaderStyle = ColumnHeaderStyle.Clickable;
                this.table.TableShowType = TableShowType.Common;

            }

            //如果是网盘文件列表情况下不让选择
            if (serch != null && serch.webBrowser1 != null && serch.webBrowser1.Visible == true)
            {
                topCheckBox.Visible = false;
            }

            //如果列表是百度资料，以列表方式显示.
            if (table != null && treeViewDataList.SelectedNode != null && treeViewDataList.SelectedNode.Name.StartsWith(baiduSearStr) && this.table.TableShowType != TableShowType.List)
            {
                this.table.TableShowType = TableShowType.List;
            }
        }

        delegate void CheckBoxSelectAllDelegate(XPTable.Models.Row row);
        /// <summary>
        /// Clears the row's checkbox on the UI thread. From a background thread the clear is posted
        /// with BeginInvoke and done later.
        /// </summary>
        private void CheckBoxSelectAllRefresh(XPTable.Models.Row row)
        {
            if (this.table.InvokeRequired)
            {
                CheckBoxSelectAllDelegate sc = new CheckBoxSelectAllDelegate(CheckBoxSelectAllRefresh);
                while (!this.IsHandleCreated) ;
                this.BeginInvoke(sc, new object[] { row });
            }
            else
            {
                row.Cells[(int)TableColumName.checkbox].Checked = false;
            }
        }


        #region 菜单资料树加载

        /// <summary>
        /// 按节点路径逐级找出树节点
        /// </summary>
        /// <param name="pathes"></param>
        /// <returns></returns>
        public TreeNode findTreeNodeByPath(List<string> pathes)
        {
            // The search starts at the first root node with index 1, so pathes[0] is taken as that
            // root and is never compared. Example: ["root","A","B"] finds child "A" of the root
            // and then its child "B". A list of zero or one element returns the root itself.
            TreeNode rootNode = this.treeViewDataList.Nodes[0];
            return this.diguiGetTreeNode(rootNode, pathes, 1);
        }

        /// <summary>
        /// 递归向下，按路径找到资料节点
        /// </summary>
        /// <param name="rootNode"></param>
        /// <param name="pathes"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public TreeNode diguiGetTreeNode(TreeNode rootNode, List<string> pathes, int index)
        {
            // At each level only the first child whose Text equals the path segment is followed.
            // Siblings with the same text are never tried, and null is returned when no child
            // matches.
            if (index < pathes.Count)
            {
                for (int i = 0; i < rootNode.Nodes.Count; i++)
                {
                    if (rootNode.Nodes[i].Text.Equals(pathes[index]))
                    {
                        if (index == pathes.Count - 1)
                        {
                            return rootNode.Nodes[i];
                        }
                        return diguiGetTreeNode(rootNode.Nodes[i], pathes, index + 1);
                    }
                }
            }
            else
            {
                return rootNode;
            }
            return null;
        }
        #endregion

        #region 是否开始搜索，暂停搜索，清空线程跑过的行的数据。为了结合无更多按钮.

        /// <summary>
        /// 是否开始搜索
        /// </summary>
        public bool XpThreadStartFlag
        {
            // Read by addRow before and during row insertion; cleared by StopThreadsList to stop
            // an older search from adding rows.
            get { return xpThreadStartFlag; }
            set { xpThreadStartFlag = value; }
        }

        public bool IsThreadsListEmpty
        {
            get 
            {
                // The count is read under the same lock that StopThreadsList holds while clearing
                // the list.
                lock (xpThreadList)
                {
                    if (xpThreadList.Count == 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
        }
        
        /// <summary>
        /// Takes the xpThreadList lock and then the table lock. It clears xpThreadStartFlag first,
        /// so addRow calls still queued on the UI thread add nothing, and then stops and drops
        /// every thread.
        /// </summary>
        private void StopThreadsList()
        {
            //如果线程存在，则停止线程
            if (IsThreadsListEmpty != true)
            {
                lock (xpThreadList)
                {
                     lock (table)
                    {
                    //决定xpthread.run() 方法中循环停止，这样在条件满足时，前一个搜索的线程不再run()。
                    //达到搜索文件的同时切换到别的菜单显示列表输出。
                        xpThreadStartFlag = false;

                        for (int i = 0; i < xpThreadList.Count; i++)
                        {
                            xpThreadList[i].StopThread();
                        }

                        xpThreadList.Clear();
                    }
                }
            }
        }
        #endregion

        //添加行，线程实现体 xpThreadStartFlag
        public void addRow(List<XPTable.Models.Row> rowList, String content, int progress, long searchNowDate)
        {
            // Rows from a search whose timestamp no longer equals searchNowDate are dropped. Off
            // the UI thread the call is re-posted with BeginInvoke, and the check runs again when
            // it executes.
            if (xpThreadStartFlag == true && searchNowDate == this.searchNowDate)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new AddRowToTableDelegate(addRow), new object[] { rowList, content, progress, searchNowDate });
                    return;
                }

                try
                {
                    table.TableShowType = TableShowType.Common;
                    int i = 0;
                    // A non-final call adds rows 0 to 39. If rowList has fewer than 40 rows, the
                    // index read throws after the last row, the catch ends the loop, and finally
                    // still runs.
                    int count = 40;//第一次显示
                    // On the final call (progress 100) the whole list is used. When it holds 40 or
                    // more rows, the first 40 are taken as already shown. Example: 130 results
                    // adds rows 40 to 129, while 25 results adds rows 0 to 24. An empty result
                    // while online hands the search to SetTableModelBaidu.
                    if (progress == 100)
                    {
                        int countS = rowList.Count;
                        if (countS <= 0)
                        {
                            bool isRight = false;
                            isRight = common.CInternet.ConnectedToInternet();
                            if (isRight)
                            {
                                SetTableModelBaidu(content, false);
                            }
                        }
                        
                        table.SearchContent = "当前情况下，符合搜索条件的文件数为：" + countS + " -- \"" + content + "\"";
                        if (countS >= 40)
                        {
                            i = 40;
                        }
                        count = countS;
                    }
                    else
                    {
                        table.SearchContent = "搜索正在进行中，请稍后...";
                    }

                    // BeginUpdate is paired with EndUpdate in finally, so repainting resumes even
                    // after an early return or exception. Column widths, refresh and the disk
                    // display are then updated.
                    table.BeginUpdate();
                    for (; i < count; i++)
                    {
                        Row temprow = rowList[i];
                        //只有线程允许才会将相应的数据放到表格上
                        if (xpThreadStartFlag == true && searchNowDate == this.searchNowDate)
                        {
                            table.TableModel.Rows.Add(temprow);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                catch (System.Exception ex)
                {

                }
                finally
                {
                    table.EndUpdate();
                    setTableAutoWidth();
                    this.table.Refresh();
                    showDiskShow();
                }
            }
            
        }

        #region 百度文件显示

        //无效选择
        public void noSelect()
        {

            // Resets the view to the library tab, sets listName to searchList, disables buttons,
            // unchecks select-all and shows the root node's details. It then calls the tree's
            // AfterSelect handler with null arguments to rebuild the table.
            setTabView("资料库");
            listName = searchList;
            disableBtn();

            //全选购选框为FALSE
            topCheckBox.Checked = false;

            //加载文件夹(或文件)详细介绍
            setCourseDetail(treeViewDataList.Nodes[0]);

            //重建table和删除courseInfoDetailContainer上显示的文本
            treeViewDataList_AfterSelect(null, null);
        }

        /// <summary>
        /// Off the UI thread this calls itself synchronously through Invoke. On the first call it
        /// creates the search form over the table's area and wires its events. Later calls hide the
        /// table and select-all box and show the existing form. isAbsoluteBaidu chooses
        /// XptableBaiduClick over SetTextSearch.
        /// </summary>
        public void SetTableModelBaidu(String contentext, bool isAbsoluteBaidu)
        {
            if (!this.InvokeRequired)
            {
                if (serch == null)
                {
                    serch = new SearchNetForm();
                    this.serch.Name = "SearchNetForm";
                    this.serch.BorderStyle = System.Windows.Forms.BorderStyle.None;
                    this.serch.Location = this.table.Location;
                    this.serch.Size = new System.Drawing.Size(this.table.Width, this.table.Height);
                    this.serch.Cursor = System.Windows.Forms.Cursors.Default;
                    this.serch.Visible = true;
                    //添加垂直滚动条
                    this.serch.AutoScroll = true;

                    //在网盘文件列表情况下不让选择
                    topCheckBox.Visible = false;

                    //放在中间区域
                    centerSplitContainer.Panel1.Controls.Add(this.serch);

                    this.serch.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    // This handler is attached only when the form is created, so each record event
                    // reaches AddNetFileModelToTable once.
                    this.serch.urlGetRcordeEvent += new EventHandler<UrlEvent>(AddNetFileModelToTable);
                    // Each handler is removed before it is added, so repeated wiring leaves
                    // exactly one subscription per table button.
                    table.ButtonBackClick -= new EventHandler(table_ButtonBackClick);
                    table.ButtonBackClick += new EventHandler(table_ButtonBackClick);
                    table.ButtonBaiduClick -= new EventHandler<Table.BaiduButtonClickEvent>(table_ButtonBaiduClick);
                    table.ButtonBaiduClick += new EventHandler<Table.BaiduButtonClickEvent>(table_ButtonBaiduClick);
                    table.ButtonUpClick -= new EventHandler(table_ButtonUpClick);
                    table.ButtonUpClick += new EventHandler(table_ButtonUpClick);
                    table.ButtonDownClick -= new EventHandler(table_ButtonDownClick);
                    table.ButtonDownClick += new EventHandler(table_ButtonDownClick);

                    centerSplitContainer.Panel1.Controls.Add(this.serch);
                    // BringToFront places the new form above the table, which this path leaves
                    // visible.
                    this.serch.BringToFront();

                    if (!isAbsoluteBaidu)
                    {
                        this.serch.SetTextSearch(contentext, nowXinghao);
                    }
                    else
                    {
                        this.serch.XptableBaiduClick(contentext, nowXinghao);  
                    }
                }
                else
                {
                    this.table.Visible = false;
                    topCheckBox.Visible = false;
                    this.serch.Visible = true;
                    if (!isAbsoluteBaidu)
                    {
                        this.serch.SetTextSearch(contentext, nowXinghao);
                    }
                    else
                    {
                        this.serch.XptableBaiduClick(contentext, nowXinghao);  
                    }
                  
                }
            }
            else
            {
                this.Invoke(new DownloaderUserControl.SetTableModelBaiduDelegate(SetTableModelBaidu), new object[] { contentext,isAbsoluteBaidu});
            }
        }

        /// <summary>
        /// The back button shows the search form again and hides the table and select-all box, but
        /// only when all three exist.
        /// </summary>
        private void table_ButtonBackClick(object sender, EventArgs e)
        {
            if (this.serch != null && this.table!=null && this.topCheckBox!=null)
            {
                this.table.Visible = false;
                this.topCheckBox.Visible = false;
                this.serch.Visible = true;
            }
        }

        public void AutoDownXue999File()
        {
            // Runs the download handler without a sender only when the table's downSelect flag is
            // set.
            if (table.downSelect == true)
            {
                table_ButtonDownClick(null, null);
            }
        }

        public void table_ButtonUpClick(object sender, EventArgs e)
        {
            // Collects the leaf SmartDownModel entries under baiduNode and uploads them through
            // OperateXml on a new thread. The click returns at once.
            List<SmartDownModel> list = baiduNode.getLeafSmartDownList();

            OperateXml ope = new OperateXml();
            Thread thread = new Thread(new ParameterizedThreadStart(ope.UpLoadBaiduFile));
            thread.Start(list);
        }

        public void table_ButtonDownClick(object sender, EventArgs e)
        {
            // The save path is the environment directory plus a fixed file name. Each click
            // creates a new OperateXml and subscribes LoadAfterDownXue999 to its success event,
            // then starts the download on a new thread.
            String downSavePath = EnvironmentDirectory.GetEnvironmentDirectory() + "xue999.TMPDOWNING";
            OperateXml ope = new OperateXml();
            ope.downXue999SuccessEvent += new EventHandler(LoadAfterDownXue999);
            Thread thread = new Thread(new ParameterizedThreadStart(ope.DownLoadBaiduFile));
            thread.Start(downSavePath);
           
        }

        private void table_ButtonBaiduClick(object sender, Table.BaiduButtonClickEvent e)
        {
            // Empty input is ignored. Without a network connection a message box is shown and no
            // search starts; otherwise the input is searched with isAbsoluteBaidu set to true.
            if (e.InputStr.Equals(String.Empty) != true)
            {
                //首先进行网络情况判断
                bool isRight = false;
                isRight = common.CInternet.ConnectedToInternet();
                if (!isRight)
                {
                    MyMessageBox mmb = new MyMessageBox();
                    mmb.show("网络未连接,请检查网络！", false, null);
                    return;
                }
                SetTableModelBaidu(e.InputStr, true);
            }
        }

        //下载完xue999.TMPDOWNING之后加载列表
        private void LoadAfterDownXue999(object sender, EventArgs e)
        {
            // Marshals synchronously with Invoke. On the UI thread it reads the static
            // OperateXml.UpdateSmartDownModeList and sets isBeyoundsXinghao to true before
            // WriteToAccess writes the list.
            if (this.InvokeRequired)
            {
                LoadAfterDownXue999Delegate sc = new LoadAfterDownXue999Delegate(LoadAfterDownXue999);
                this.Invoke(sc, new object[] { sender, e });
            }
            else
            {
                List<SmartDownModel> list = OperateXml.UpdateSmartDownModeList;
                this.isBeyoundsXinghao = true;
                WriteToAccess(list);
            }

        }

        #endregion
    }
}
