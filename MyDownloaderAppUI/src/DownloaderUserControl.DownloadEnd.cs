/*
 * Selects table rows for a download action and handles what follows when a download ends.
 * getSelectedSmartdownByOperator filters the XPTable rows for each action, using checked rows
 * first and falling back to highlighted rows. DownloadEnded renames a finished file and appends
 * its Downloader to endDownloadList. DownloadEndThread works through that queue one worker thread
 * after another, and calls SetOnLineLocalList to record the URL, decompress the file and update
 * the grid through TreeViewDataListRefreshBySourceId on the UI thread. The finishedSmartDownModel
 * field is written by SetOnLineLocalList and read by TreeViewDataListRefreshBySourceId, so that
 * order must hold; DownloadDataError resets a failed Downloader and queues it again.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using GARRANIXDepressLibrary;
using CommControl;
using common;
using MyDownloader.App.SingleInstancing;
using MyDownloader.Core;


//表格信息

using XPTable.Models;

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : System.Windows.Forms.UserControl,
                                                  ISingleInstanceEnforcer
    {
        /// <summary>
        /// Returns the SmartDownModel objects that the given action may act on, and never returns
        /// null. Each branch makes two passes over the grid. The first keeps checked rows whose
        /// checkbox Tag has the runtime type name SmartDownModel and whose state cell passes the
        /// branch's test. Only if that finds nothing does the second pass apply the same test,
        /// without the checkbox, to table.SelectedItems. For example, three checked rows in a state
        /// the test rejects, plus one highlighted row that passes, yield that one row. Any
        /// exception is swallowed, and the items gathered before it are returned.
        /// </summary>
        public List<SmartDownModel> getSelectedSmartdownByOperator(MyDownloader.DownService.ActionDownloaderOperator actionName)
        {

            List<SmartDownModel> smartDownModelList = new List<SmartDownModel>();
            try
            {
                // The action is first passed through SelectionOf, and the branch below is chosen
                // by the value that call returns, not by the argument as given.
                actionName = SelectionOf(actionName);
                #region 全部开始DownLoad

                // Batch restart keeps rows whose state TableImageStateNeedSyn accepts.
                if (actionName == MyDownloader.DownService.ActionDownloaderOperator.BATCHRESTARTDOWNLOAD)
                {
                    RowCollection myTable = table.TableModel.Rows;
                    // The row count is read once before the loop; this loop only reads rows and
                    // does not add or remove them.
                    int i, count2 = ((System.Collections.CollectionBase)myTable).Count;
                    for (i = 0; i < count2; i++)
                    {
                        Row nowrow = myTable[i];
                        // The null checks come before each cast. A state Tag that is not a
                        // TableImageState makes the cast throw, and the outer catch then returns
                        // the list as it stands.
                        if (nowrow.Cells[TableColumName.checkbox].Checked
                            && nowrow.Cells[TableColumName.checkbox].Tag != null
                            && nowrow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                            && nowrow.Cells[TableColumName.状态].Tag != null
                            && TableImageStateNeedSyn((MyDownloader.DownService.TableImageState)nowrow.Cells[TableColumName.状态].Tag))
                        {
                            smartDownModelList.Add((SmartDownModel)nowrow.Cells[TableColumName.checkbox].Tag);
                        }
                    }
                    // The highlighted-row fallback runs only when no checked row qualified, so
                    // checked rows always take priority over the selection.
                    if (smartDownModelList.Count == 0)
                    {
                        // SelectedItems holds the highlighted rows, whether or not their checkbox
                        // is ticked.
                        Row[] rows = table.SelectedItems;
                        foreach (Row curRow in rows)
                        {
                            if (curRow.Cells[TableColumName.checkbox].Tag != null
                                && curRow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                                && curRow.Cells[TableColumName.状态].Tag != null
                                && TableImageStateNeedSyn((MyDownloader.DownService.TableImageState)curRow.Cells[TableColumName.状态].Tag))
                            {
                                smartDownModelList.Add((SmartDownModel)curRow.Cells[TableColumName.checkbox].Tag);
                            }
                        }
                    }
                }

                #endregion

                #region 全部继续DownLoad

                else if (actionName == MyDownloader.DownService.ActionDownloaderOperator.BATCHRESUMEDOWNLOAD)
                {
                    // Batch resume uses the same two passes, with TableImageStateNeedResume as the
                    // state test.
                    RowCollection myTable = table.TableModel.Rows;
                    int i, count2 = ((System.Collections.CollectionBase)myTable).Count;
                    for (i = 0; i < count2; i++)
                    {
                        Row nowrow = myTable[i];
                        if (nowrow.Cells[TableColumName.checkbox].Checked
                            && nowrow.Cells[TableColumName.checkbox].Tag != null
                            && nowrow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                            && nowrow.Cells[TableColumName.状态].Tag != null
                            && TableImageStateNeedResume((MyDownloader.DownService.TableImageState)nowrow.Cells[TableColumName.状态].Tag))
                        {
                            smartDownModelList.Add((SmartDownModel)nowrow.Cells[TableColumName.checkbox].Tag);
                        }
                    }
                    if (smartDownModelList.Count == 0)
                    {
                        Row[] rows = table.SelectedItems;
                        foreach (Row curRow in rows)
                        {
                            if (curRow.Cells[TableColumName.checkbox].Tag != null
                                && curRow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                                && curRow.Cells[TableColumName.状态].Tag != null
                                && TableImageStateNeedResume((MyDownloader.DownService.TableImageState)curRow.Cells[TableColumName.状态].Tag))
                            {
                                smartDownModelList.Add((SmartDownModel)curRow.Cells[TableColumName.checkbox].Tag);
                            }
                        }
                    }
                }
                #endregion

                #region 下载

                else if (actionName == MyDownloader.DownService.ActionDownloaderOperator.DOWNLOAD)
                {
                    // For a plain download, a row qualifies if its state cell has both a Tag and
                    // an Image, whatever the state value is.
                    RowCollection myTable = table.TableModel.Rows;
                    int i, count2 = ((System.Collections.CollectionBase)myTable).Count;
                    for (i = 0; i < count2; i++)
                    {
                        Row nowrow = myTable[i];
                        if (nowrow.Cells[TableColumName.checkbox].Checked
                            && nowrow.Cells[TableColumName.checkbox].Tag != null
                            && nowrow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                            && nowrow.Cells[TableColumName.状态].Tag != null
                            && nowrow.Cells[TableColumName.状态].Image != null)
                        {
                            SmartDownModel smartDown = (SmartDownModel)nowrow.Cells[TableColumName.checkbox].Tag;
                            // An item whose Course.Url is already a key in
                            // commonDown.downloadHelpDictionary is skipped, so it is not handed
                            // over a second time.
                            if (!commonDown.downloadHelpDictionary.ContainsKey(smartDown.Course.Url))
                            {
                                smartDownModelList.Add(smartDown);
                            }
                        }
                    }
                    if (smartDownModelList.Count == 0)
                    {
                        Row[] rows = table.SelectedItems;
                        foreach (Row curRow in rows)
                        {
                            if (curRow.Cells[TableColumName.checkbox].Tag != null
                                && curRow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                                && curRow.Cells[TableColumName.状态].Tag != null
                                && curRow.Cells[TableColumName.状态].Image != null)
                            {
                                SmartDownModel smartDown = (SmartDownModel)curRow.Cells[TableColumName.checkbox].Tag;
                                // The same URL check applies to the highlighted-row fallback.
                                if (!commonDown.downloadHelpDictionary.ContainsKey(smartDown.Course.Url))
                                {
                                    smartDownModelList.Add(smartDown);
                                }
                            }
                        }
                    }
                }

                #endregion

                #region 暂停DownLoad

                else if (actionName == MyDownloader.DownService.ActionDownloaderOperator.PAUSE)
                {
                    // Pause keeps rows whose state TableImageStateNeedPause accepts.
                    RowCollection myTable = table.TableModel.Rows;
                    int i, count2 = ((System.Collections.CollectionBase)myTable).Count;
                    for (i = 0; i < count2; i++)
                    {
                        Row nowrow = myTable[i];
                        if (nowrow.Cells[TableColumName.checkbox].Checked
                            && nowrow.Cells[TableColumName.checkbox].Tag != null
                            && nowrow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                            && nowrow.Cells[TableColumName.状态].Tag != null
                            && TableImageStateNeedPause((MyDownloader.DownService.TableImageState)nowrow.Cells[TableColumName.状态].Tag))
                        {
                            smartDownModelList.Add((SmartDownModel)nowrow.Cells[TableColumName.checkbox].Tag);
                        }
                    }
                    if (smartDownModelList.Count == 0)
                    {
                        Row[] rows = table.SelectedItems;
                        foreach (Row curRow in rows)
                        {
                            if (curRow.Cells[TableColumName.checkbox].Tag != null
                                && curRow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                                && curRow.Cells[TableColumName.状态].Tag != null
                                && TableImageStateNeedPause((MyDownloader.DownService.TableImageState)curRow.Cells[TableColumName.状态].Tag))
                            {
                                smartDownModelList.Add((SmartDownModel)curRow.Cells[TableColumName.checkbox].Tag);
                            }
                        }
                    }
                }

                #endregion

                #region 播放DownLoad

                else if (actionName == MyDownloader.DownService.ActionDownloaderOperator.PLAY)
                {
                    // Play keeps rows whose state TableImageStateNeedPlay accepts.
                    RowCollection myTable = table.TableModel.Rows;
                    int i, count2 = ((System.Collections.CollectionBase)myTable).Count;
                    for (i = 0; i < count2; i++)
                    {
                        Row nowrow = myTable[i];
                        // When TableImageStateNeedPlay rejects the state, the second clause is
                        // evaluated. It unboxes the progress cell's Data as int, so a non-int
                        // value there throws and ends the method through the outer catch.
                        if (nowrow.Cells[TableColumName.checkbox].Checked
                            && nowrow.Cells[TableColumName.checkbox].Tag != null
                            && nowrow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                            && nowrow.Cells[TableColumName.状态].Tag != null
                            && (TableImageStateNeedPlay((MyDownloader.DownService.TableImageState)nowrow.Cells[TableColumName.状态].Tag)
                                || (nowrow.Cells[TableColumName.下载进度].Data != null && (int)nowrow.Cells[TableColumName.下载进度].Data >= 100 && nowrow.Cells[TableColumName.状态].Tag.ToString().Equals("RubbishFinished") && TableImageStateNeedPlay((MyDownloader.DownService.TableImageState)nowrow.Cells[TableColumName.状态].Tag))))
                        {
                            smartDownModelList.Add((SmartDownModel)nowrow.Cells[TableColumName.checkbox].Tag);
                        }
                    }
                    if (smartDownModelList.Count == 0)
                    {
                        Row[] rows = table.SelectedItems;
                        foreach (Row curRow in rows)
                        {
                            if (curRow.Cells[TableColumName.checkbox].Tag != null
                                && curRow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                                && curRow.Cells[TableColumName.状态].Tag != null
                                && (TableImageStateNeedPlay((MyDownloader.DownService.TableImageState)curRow.Cells[TableColumName.状态].Tag)
                                || (curRow.Cells[TableColumName.下载进度].Data != null && (int)curRow.Cells[TableColumName.下载进度].Data >= 100 && curRow.Cells[TableColumName.状态].Tag.ToString().Equals("RubbishFinished") && TableImageStateNeedPlay((MyDownloader.DownService.TableImageState)curRow.Cells[TableColumName.状态].Tag))))
                            {
                                smartDownModelList.Add((SmartDownModel)curRow.Cells[TableColumName.checkbox].Tag);
                            }
                        }
                    }
                }

                #endregion

                #region 开始DownLoad

                else if (actionName == MyDownloader.DownService.ActionDownloaderOperator.RESTART)
                {
                    // Restart also accepts rows whose state Tag is null, so rows that have no
                    // state yet can be started.
                    RowCollection myTable = table.TableModel.Rows;
                    int i, count2 = ((System.Collections.CollectionBase)myTable).Count;
                    for (i = 0; i < count2; i++)
                    {
                        Row nowrow = myTable[i];
                        if (nowrow.Cells[TableColumName.checkbox].Checked
                            && nowrow.Cells[TableColumName.checkbox].Tag != null
                            && nowrow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel"))
                        {
                            // With a null Tag the first test succeeds and the cast is never
                            // reached; otherwise TableImageStateNeedStart decides.
                            if (nowrow.Cells[TableColumName.状态].Tag == null || (nowrow.Cells[TableColumName.状态].Tag != null && TableImageStateNeedStart((MyDownloader.DownService.TableImageState)nowrow.Cells[TableColumName.状态].Tag)))
                            {
                                smartDownModelList.Add((SmartDownModel)nowrow.Cells[TableColumName.checkbox].Tag);
                            }
                        }
                    }
                    if (smartDownModelList.Count == 0)
                    {
                        Row[] rows = table.SelectedItems;
                        foreach (Row curRow in rows)
                        {
                            if (curRow.Cells[TableColumName.checkbox].Tag != null
                                && curRow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel"))
                            {
                                if (curRow.Cells[TableColumName.状态].Tag == null || (curRow.Cells[TableColumName.状态].Tag != null && TableImageStateNeedStart((MyDownloader.DownService.TableImageState)curRow.Cells[TableColumName.状态].Tag)))
                                {
                                    smartDownModelList.Add((SmartDownModel)curRow.Cells[TableColumName.checkbox].Tag);
                                }
                            }
                        }
                    }
                }

                #endregion

                #region 错误
                else if (actionName == MyDownloader.DownService.ActionDownloaderOperator.ERROR)
                {
                    // The error action does not test the state value. It compares the state cell's
                    // Image by reference with the image at index 2 of imageList.
                    RowCollection myTable = table.TableModel.Rows;
                    // This reads Count straight from the RowCollection; it is the same number the
                    // cast used in the other branches.
                    int i, count2 = myTable.Count;
                    for (i = 0; i < count2; i++)
                    {
                        Row nowrow = myTable[i];
                        if (nowrow.Cells[TableColumName.checkbox].Checked
                            && nowrow.Cells[TableColumName.checkbox].Tag != null
                            && nowrow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                            && nowrow.Cells[TableColumName.状态].Tag != null
                            && nowrow.Cells[TableColumName.状态].Image == imageList[2])
                        {
                            smartDownModelList.Add((SmartDownModel)nowrow.Cells[TableColumName.checkbox].Tag);
                        }
                    }
                    if (smartDownModelList.Count == 0)
                    {
                        Row[] rows = table.SelectedItems;
                        foreach (Row curRow in rows)
                        {
                            if (curRow.Cells[TableColumName.checkbox].Tag != null
                                && curRow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                                && curRow.Cells[TableColumName.状态].Tag != null
                                && curRow.Cells[TableColumName.状态].Image == imageList[2])
                            {
                                smartDownModelList.Add((SmartDownModel)curRow.Cells[TableColumName.checkbox].Tag);
                            }
                        }
                    }
                }
                #region 文件夹打开
                else if (actionName == MyDownloader.DownService.ActionDownloaderOperator.SELFDOWNLOAD)
                {
                    // Opening the folder keeps rows whose state TableImageStateNeedOpendir
                    // accepts.
                    RowCollection myTable = table.TableModel.Rows;
                    int i, count2 = myTable.Count;
                    for (i = 0; i < count2; i++)
                    {
                        Row nowrow = myTable[i];
                        if (nowrow.Cells[TableColumName.checkbox].Checked
                            && nowrow.Cells[TableColumName.checkbox].Tag != null
                            && nowrow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                            && nowrow.Cells[TableColumName.状态].Tag != null
                            && TableImageStateNeedOpendir((MyDownloader.DownService.TableImageState)nowrow.Cells[TableColumName.状态].Tag))
                        {
                            smartDownModelList.Add((SmartDownModel)nowrow.Cells[TableColumName.checkbox].Tag);
                        }
                    }
                    if (smartDownModelList.Count == 0)
                    {
                        Row[] rows = table.SelectedItems;
                        foreach (Row curRow in rows)
                        {
                            if (curRow.Cells[TableColumName.checkbox].Tag != null
                                && curRow.Cells[TableColumName.checkbox].Tag.GetType().Name.Equals("SmartDownModel")
                                && curRow.Cells[TableColumName.状态].Tag != null
                                && TableImageStateNeedOpendir((MyDownloader.DownService.TableImageState)curRow.Cells[TableColumName.状态].Tag))
                            {
                                smartDownModelList.Add((SmartDownModel)curRow.Cells[TableColumName.checkbox].Tag);
                            }
                        }
                    }
                }
                #endregion

                #endregion
            }
            catch (Exception)
            {
            }

            // An action that matches no branch returns an empty list.
            return smartDownModelList;
        }

        #region 下载

        /// <summary>
        /// Receives each Downloader when it stops. A download that is not in Error and has reached
        /// 100 percent is renamed and queued for post-processing. A download that stopped below 100
        /// percent, or ended in Error, is restarted at once.
        /// </summary>
        private void DownloadEnded(Downloader d)
        {
            if (d.State != DownloaderState.Error && d.Progress >= 100)
            {
                try
                {
                    try
                    {
                        // The download map is updated before the rename below, so it is updated
                        // even if the move fails.
                        commonDown.UpdateMapDownItemToDownload(d);
                        d.RemoveCheckNetErrorDic(d.ResourceLocation.URL);

                        // The FileInfo keeps the old on-disk path; LocalFile is changed below,
                        // before the move happens.
                        FileInfo f = new FileInfo(d.LocalFile.ToString());    //当前需要改名的文件
                        // Removes the in-progress marker from the path; for example
                        // C:\d\a_DOWNLOADING_.zip becomes C:\d\a.zip.
                        string fi = d.LocalFile.ToString().Replace("_DOWNLOADING_", "");

                        //获取机型文件长度数据
                        if (dictonaryMachineLength == null || dictonaryMachineLength.Count == 0)
                        {
                            // The saved list is loaded on first use, and loaded again whenever it
                            // is still empty.
                            dictonaryMachineLength = MachineFileNameLength.LoadSavedList();
                        }
                        string fi2 = fi;
                        // The lookup key is NodeMachine with all spaces removed.
                        if (dictonaryMachineLength.ContainsKey(d.NodeMachine.Replace(" ", "")))
                        {
                            // Joins the directory, the name between the last separator and the
                            // last dot, and the extension starting at the last dot. For C:\d\a.zip
                            // this gives C:\d\a.zip. If the last dot comes before the last
                            // separator, the Substring length is negative, Substring throws, and
                            // the inner catch skips the rename.
                            fi2 = fi.ToString().Substring(0, fi.LastIndexOf(Path.DirectorySeparatorChar)) + Path.DirectorySeparatorChar + fi.Substring(fi.LastIndexOf(Path.DirectorySeparatorChar) + 1, fi.LastIndexOf(".") - fi.LastIndexOf(Path.DirectorySeparatorChar) - 1) + fi.Substring(fi.LastIndexOf("."), fi.Length - fi.LastIndexOf("."));
                        }

                        // LocalFile points at the new name before the move is tried, so it keeps
                        // the new name even if both move attempts fail.
                        d.LocalFile = fi2;
                        try
                        {
                            // MoveTo throws if the target already exists. The catch then deletes
                            // the target and moves again, but only while the source file is still
                            // there; a second failure ends in the outer catch.
                            f.MoveTo(fi2);
                        }
                        catch (Exception)
                        {
                            if (f.Exists)
                            {
                                File.Delete(fi2);
                                f.MoveTo(fi2);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    // The add happens in finally, so the Downloader is queued even if the rename
                    // threw.
                    lock (endDownloadList)
                    {
                        endDownloadList.Add(d);
                        // Only the call that makes the queue non-empty starts a worker. Later
                        // arrivals are handled by the workers it starts one after another, so only
                        // one post-processing chain runs at a time.
                        if (endDownloadList.Count == 1)
                        {
                            DoDownloadOperator();
                        }
                    }
                }

            }
            else if ((d.State == DownloaderState.Stopped && d.Progress < 100) || d.State == DownloaderState.Error)           //下载错误。。
            {
                // Stopped-below-100 and Error downloads are set back to Ready and started again
                // here, without going through the queue. Exceptions from either call are ignored.
                try
                {
                    d.SetState(DownloaderState.Ready);
                    d.Start();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Each call starts one new thread that runs DownloadEndThread; the thread is not kept or
        /// joined.
        /// </summary>
        private void DoDownloadOperator()
        {
            // A new Thread is a foreground thread by default, so the process does not exit while
            // the thread is still working.
            Thread t1 = new Thread(new ThreadStart(DownloadEndThread));
            t1.Start();
        }

        /// <summary>
        /// Handles the head of endDownloadList, then starts a new worker while entries remain.
        /// </summary>
        private void DownloadEndThread()
        {
          
            try
            {
                // The head is read without the lock. It is removed only in the finally below,
                // after this worker is done with it.
                if (endDownloadList.Count == 0) return;
                Downloader d = endDownloadList[0];
                #region 定义磁盘无法同步的文件
                try
                {
                    // A file whose DownLoadedOpen is not "0" goes on canntSynFiles, which is
                    // created on first use. The same "0" test in SetOnLineLocalList decides which
                    // files are decompressed, so each file takes exactly one of the two paths.
                    if (!d.DownLoadedOpen.Equals("0"))
                    {
                        if (canntSynFiles == null)
                        {
                            canntSynFiles = new List<string>();
                        }
                        canntSynFiles.Add(d.FileName);
                    }
                }
                catch (Exception)
                {
                }
                #endregion
                try
                {

                    // The state is checked again here, because it may have changed since
                    // DownloadEnded queued this entry.
                    if (d.State != DownloaderState.Error && d.Progress >= 100)
                    {
                        #region 下载完成，记录轻音乐
                        try
                        {
                            OptionDataAutoUpdateOpra optionDataAutoUpdateOpra = new OptionDataAutoUpdateOpra();
                            OptionDataAutoUpdate optionRecord = optionDataAutoUpdateOpra.GetOptionRecord();
                            // The sound plays only when the saved option is exactly the string
                            // "true"; case matters.
                            if (optionRecord != null && optionRecord.DownLoadSound.Equals("true"))
                            {
                                downLoad_Music downLoadMusic = new downLoad_Music();
                                downLoadMusic.playSound();
                            }
                        }
                        catch (Exception)
                        {
                        }

                        #endregion                 
                        // The network-error entry for this URL is cleared here, and again inside
                        // SetOnLineLocalList; clearing it twice is harmless.
                        d.RemoveCheckNetErrorDic(d.ResourceLocation.URL);

                        //设置为本地已经下载
                        try
                        {
                            // Exceptions from recording and decompressing are swallowed, so the
                            // segment reset and save below still run.
                            SetOnLineLocalList(d);
                        }
                        catch (Exception)
                        {
                        }

                        //下载完成后更新
                        if (d.Segments.Count > 1)
                        {
                            // A multi-segment download is collapsed into one finished segment. For
                            // example, a 10485760-byte file split into three segments is saved as
                            // one segment with InitialStartPosition 0 and both StartPosition and
                            // EndPosition at 10485760.
                            d.Segments.Clear();
                            long Downed = d.FileSize;
                            MyDownloader.Core.Segment newSegment = new Segment();
                            newSegment.Index = 0;
                            newSegment.InitialStartPosition = 0;
                            newSegment.StartPosition = Downed;
                            newSegment.EndPosition = Downed;
                            d.Segments.Add(newSegment);
                        }

                        // FinishedBefore is set before the save, so the saved record already
                        // carries it.
                        d.FinishedBefore = true;
                        PersistedListSaveClass filedownlistOpr = new PersistedListSaveClass();
                        filedownlistOpr.AddUpdateDownloadItem(d);
                        try
                        {
                            // The END call to commonDown runs only while notCloseSoft is set.
                            if (notCloseSoft)
                            {
                                commonDown.PauseRemoveEndTurnOther(d.ResourceLocation.URL.ToString(), MyDownloader.DownService.PauseRemoveEndOperator.END);
                            }
                        }
                        catch (Exception)
                        { }

                        //关闭机器操作
                        if(IsFinishedShutDownMachine)
                        {
                            // The five-second sleep runs on this queue worker. The next queued
                            // download therefore waits too, because its worker is started only in
                            // the finally below.
                            Thread.Sleep(5000);
                            // The shutdown prompt appears only if no download is still running
                            // after the wait.
                            if (commonDown.DownloadingListCount() == 0)
                            { 
                                // The prompt runs on its own thread, so this worker goes on to
                                // remove its queue entry without waiting for the user.
                                Thread ctProcessCountDown = new Thread(new ThreadStart(ShutDownFormThread));
                                ctProcessCountDown.Start();
                            }
                        }
                     
                    }
                    else if (d.State == DownloaderState.Error || (d.State == DownloaderState.Stopped && d.Progress < 100))       //下载错误。。
                    {
                        try
                        {
                            // This is the same restart as in DownloadEnded, used when the state at
                            // processing time is Error or stopped below 100 percent.
                            d.SetState(DownloaderState.Ready);
                            d.Start();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    lock (endDownloadList)
                    {
                        // The Count check keeps RemoveAt from throwing if the list has become
                        // empty.
                        if (endDownloadList.Count > 0)
                        {
                            endDownloadList.RemoveAt(0);
                        }
                        if (endDownloadList.Count > 0)
                        {
                            // The next entry is handled on a new worker thread, so the lock is
                            // released at once and other threads in DownloadEnded are not held up.
                            DoDownloadOperator();
                        }
                    }

                }

                //下载完成后显示磁盘容量
                showDiskShow();

                //刷新界面总任务数
                flushTableCount();

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Records a finished URL and sets d.Rubbish. It then moves the item to the finished node,
        /// decompresses it when DownLoadedOpen is "0", and in finally updates the grid and the
        /// downloading list. The finally part runs even if any earlier step threw.
        /// </summary>
        private void SetOnLineLocalList(Downloader d)
        {
            try
            {
                try
                {
                    string[] strArr = null;
                    // Entries in commonDown's URL table are strings whose fields are separated by
                    // semicolons.
                    string[] charArr = new string[] { ";" };
                    //d.Rubbish--是否为垃圾文件操作
                    if (!d.Rubbish.Equals("0"))                               //非垃圾文件
                    {
                        // If the stored entry for this URL is, for example, "100;0", its second
                        // field is "0" and Rubbish becomes "0". A null entry makes Split throw,
                        // which skips the rest of this try block and goes straight to finally.
                        strArr = commonDown.GetHastTableHasDownLoadForUrl(d.ResourceLocation.URL.ToString()).Split(charArr, StringSplitOptions.None);      //获取当前url的信息              
                        if (strArr != null && strArr.Length >= 2 && strArr[1].Equals("0"))
                        {
                            d.Rubbish = "0";
                        }
                    }

                    // This test runs after the one above and overrides it: a URL missing from a
                    // non-null table always ends as "2".
                    if (commonDown.hastTableHasDownLoadForUrl != null && !commonDown.hastTableHasDownLoadForUrl.ContainsKey(d.ResourceLocation.URL.ToString()))
                    {
                        d.Rubbish = "2";
                    }

                    // Rubbish "0" records the URL with the fields "100" and "0", and any other
                    // value except "2" records it with "100" and "1". A value of "2" adds nothing
                    // to the table.
                    if (d.Rubbish.Equals("0"))
                    {
                        commonDown.AddHastTableHasDownLoadForUrl(d.ResourceLocation.URL.ToString(), "100", "0");        //垃圾文件                
                    }
                    else if (!d.Rubbish.Equals("2"))
                    {
                        commonDown.AddHastTableHasDownLoadForUrl(d.ResourceLocation.URL.ToString(), "100", "1");        //非垃圾文件
                    }

                    // Indexing SubNodeList[0] throws if the list is empty; the outer catch then
                    // skips straight to finally.
                    if (commonDown.hasDowningMyTreeNode != null && commonDown.hasDowningMyTreeNode.SubNodeList[0] != null)
                    {
                        //从未下载里面移除加入已经下载列表
                        try
                        {
                            // This sets the field that TreeViewDataListRefreshBySourceId later
                            // reads. If the call throws, the field keeps the model from the
                            // previous download.
                            finishedSmartDownModel = RemoveFromHasDowningMyTreeNode("FinishedData", d);
                        }
                        catch (Exception)
                        {
                        }

                        if (d.DownLoadedOpen.Equals("0"))
                        {
                            #region 判断是否为电子书
                            //获取机型不分类之前的解压文件解压包
                            string downing1 = "";
                            string downing2 = "";

                            if (finishedSmartDownModel != null)
                            {
                                downing1 = finishedSmartDownModel.Node1 == null ? "" : finishedSmartDownModel.Node1.ToString();
                                downing2 = finishedSmartDownModel.Node2 == null ? "" : finishedSmartDownModel.Node2.ToString();
                            }

                            MachineExtNamePath machineExtNamePath = new MachineExtNamePath();
                            List<MachineType> machineTypeList = machineExtNamePath.LoadSavedList(downing1, downing2);
                            //当获取到的文件为0时
                            try
                            {
                                // If the first entry has no machine types, the list is loaded
                                // again with empty keys. An empty result makes [0] throw, and the
                                // list stays as first loaded.
                                if (machineTypeList[0].MachineTypeList == null || machineTypeList[0].MachineTypeList.Count == 0)
                                {
                                    machineTypeList = machineExtNamePath.LoadSavedList("","");
                                }
                            }
                            catch(Exception)
                            {}
                            machineExtNamePath = null;
                            try
                            {
                                if (machineTypeList != null)
                                {
                                    // Collects each distinct ExtName across all machine types and
                                    // models, in order of first appearance. For example, .zip,
                                    // .epub, .zip becomes .zip, .epub.
                                    List<string> mlistStr = new List<string>();
                                    for (int n = 0; n < machineTypeList.Count; n++)
                                    {
                                        for (int m = 0; m < machineTypeList[n].MachineTypeList.Count; m++)
                                        {
                                            for (int n1 = 0; n1 < machineTypeList[n].MachineTypeList[m].ModileList.Count; n1++)
                                            {
                                                string strExt = machineTypeList[n].MachineTypeList[m].ModileList[n1].ExtName;
                                                if (!mlistStr.Contains(strExt))
                                                {
                                                    mlistStr.Add(strExt);                        //添加元素，去掉重复元素
                                                }
                                            }
                                        }
                                    }

                                    //系统文件续点下载时解压错误，最小文件判断
                                    if (d.FileSize < 2097152)
                                    {
                                        if ((DateTime.Now - d.CreatedDateTime).TotalSeconds < Convert.ToInt32(30))
                                        {
                                            Thread.Sleep(2000);
                                        }
                                    }

                                    if (finishedSmartDownModel != null)
                                    {
                                        // FileDepress is set before Depress is called, so it is
                                        // set even when Depress throws.
                                        d.FileDepress = true;
                                        // The last argument is "Y" when the text of SourceId
                                        // contains ".0", for example "12.0", and an empty string
                                        // otherwise.
                                        DepressInterface.Depress(d.LocalFile.ToString(), mlistStr, finishedSmartDownModel, d.MachineIds, d.MachinePath, d.Attribute1, d.SourceId.ToString().Contains(".0") ? "Y" : "");
                                    }

                                    mlistStr = null;
                                }
                            }
                            catch (Exception)
                            { }

                            machineTypeList = null;
                            #endregion
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // This runs even if recording or decompression failed, so the downloading list
                    // and the grid are still updated.
                    try
                    {
                        // While commonDown.isRemove is set, this thread blocks until the delete
                        // sets eventX. The list updates below wait for that.
                        if (commonDown.isRemove)
                        { 
                            eventX.WaitOne();
                        }
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        // This must come after finishedSmartDownModel is set above, because the
                        // grid row for the finished view is built from that field.
                        TreeViewDataListRefreshBySourceId(d.SourceId, d.MachineIds);
                    }
                    catch (Exception)
                    {
                    }
                    // IsFinished is set and the URL removed from the downloading list before the
                    // count is read, so the count below no longer includes this download.
                    d.IsFinished = "1";
                    commonDown.RemoveDownloadingList(d.ResourceLocation.URL);

                    commonDown.LblWillDownloadCountRefresh(commonDown.DownloadingListCount());

                    // When nothing is left downloading and the current list does not start with
                    // searchList, the whole tree view is reloaded; in every other case only the
                    // downloading states are updated.
                    if (commonDown.DownloadingListCount() == 0 && !listName.StartsWith(searchList))
                    {
                        try
                        {
                            TreeViewDataListRefresh();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        UpdateDataDownLoadingState();
                    }
                    // The network-error entry is cleared again even if the earlier steps failed.
                    d.RemoveCheckNetErrorDic(d.ResourceLocation.URL);
                }
            }
            catch (Exception)
            {
            }


        }

        //从等待下载列表中移除
        private void TreeViewDataListRefreshBySourceId(string sourceId, string machineIds)
        {
            try
            {

                if (!this.InvokeRequired)
                {
                    try
                    {
                        //下载--正下载
                        if (listName.Contains("下载DownLoad;正下载"))
                        {
                            try
                            {
                                RowCollection theRow = table.TableModel.Rows;
                                // Only the first row whose Tag text equals sourceId is removed.
                                // The break stops the loop right after RemoveAt, so the shifted
                                // indexes are never used.
                                for (int i = 0; i < theRow.Count; i++)
                                {
                                    // A row with a null Tag throws here, and the catch stops the
                                    // search without removing anything.
                                    if (theRow[i].Tag.ToString().Equals(sourceId))
                                    {
                                        theRow.Remove(theRow[i]);
                                        break;
                                    }
                                }
                                flushTableCount();       //显示总条目数 

                            }
                            catch (Exception)
                            {
                            }
                        }
                        else if (listName.Contains("下载DownLoad;已下载"))
                        {
                            // Contains is a substring test, so the row is added whenever
                            // nowXinghao appears anywhere in the joined machine IDs.
                            string strMachineId = machineIds + Util.MachineIdsPathSourceIds();

                            if (strMachineId.Contains(nowXinghao))
                            {

                                if (finishedSmartDownModel != null)
                                {
                                    try
                                    {
                                        //判断有没有重复
                                        RowCollection theRow = table.TableModel.Rows;

                                        // If a row whose Tag equals the finished course's Id
                                        // already exists, the method returns without adding a
                                        // second one.
                                        for (int i = 0; i < theRow.Count; i++)
                                        {
                                            if (theRow[i].Tag.ToString().Equals(finishedSmartDownModel.Course.Id))
                                            {
                                                return;
                                            }
                                        }

                                        // The stored time pair is used only when its first entry
                                        // differs from longlongTime. Otherwise both times stay at
                                        // now and the flag passed to addRowToTable is false. If
                                        // reading the second entry throws, the first time may
                                        // already have been replaced.
                                        bool isSheetNewLastUpdateTime = true;
                                        DateTime nowComputerTime = DateTime.Now;
                                        DateTime nowFileTime = DateTime.Now;
                                        try
                                        {
                                            if (SheetNewLastUpdateTime != null && SheetNewLastUpdateTime[0] != longlongTime)
                                            {
                                                nowComputerTime = SheetNewLastUpdateTime[0];
                                                nowFileTime = SheetNewLastUpdateTime[1];
                                            }
                                            else
                                            {
                                                isSheetNewLastUpdateTime = false;
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            isSheetNewLastUpdateTime = false;
                                        }

                                        // The new row is built from finishedSmartDownModel and the
                                        // times chosen above, and then appended at the end of the
                                        // grid.
                                        Row tr= addRowToTable(finishedSmartDownModel, isSheetNewLastUpdateTime,true,nowFileTime,nowComputerTime,"");

                                        table.TableModel.Rows.Add(tr);

                                        flushTableCount();       //显示总条目数 
                                        // The header checkbox is cleared after each added row.
                                        topCheckBox.Checked = false;       //取消复选框选中文

                                    }
                                    catch (Exception)
                                    {
                                    }

                                }
                                else
                                {
                                    // With no finished model available, the whole tab is rebuilt
                                    // from listName instead of adding a single row.
                                    setTabTableCourse(listName);
                                }

                            }
                            else if (nowXinghao.Equals("请选择机型"))
                            {
                                // When no machine is chosen, the row is added without the
                                // duplicate-Id check used in the branch above.
                                bool isSheetNewLastUpdateTime = true;
                                DateTime nowComputerTime = DateTime.Now;
                                DateTime nowFileTime = DateTime.Now;
                                try
                                {
                                    if (SheetNewLastUpdateTime != null && SheetNewLastUpdateTime[0] != longlongTime)
                                    {
                                        nowComputerTime = SheetNewLastUpdateTime[0];
                                        nowFileTime = SheetNewLastUpdateTime[1];
                                    }
                                    else
                                    {
                                        isSheetNewLastUpdateTime = false;
                                    }
                                }
                                catch (Exception)
                                {
                                    isSheetNewLastUpdateTime = false;
                                }
                                Row tr = addRowToTable(finishedSmartDownModel, isSheetNewLastUpdateTime, true, nowFileTime, nowComputerTime, "");
                                table.TableModel.Rows.Add(tr);

                                flushTableCount();       //显示总条目数 
                                topCheckBox.Checked = false;       //取消复选框选中文
                            }

                        }
                        else
                        {
                            // Views other than the downloading and downloaded lists are refreshed
                            // through UpdateListThread with the argument "dd".
                            UpdateListThread("dd");
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // The loop that follows spins without sleeping until the control has a handle,
                    // because Invoke needs one.
                    TreeViewDataListRefreshBySourceIdDelegate ct = new TreeViewDataListRefreshBySourceIdDelegate(TreeViewDataListRefreshBySourceId);
                    while (!this.IsHandleCreated) ;
                    // Synchronous, so the caller returns only after the grid has changed.
                    this.Invoke(ct, new object[] { sourceId, machineIds });

                }

            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 提示弹出下载完成后的提示窗口

        /// <summary>
        /// Thread entry that shows the shutdown prompt; ShowShutDownForm moves the work onto the UI
        /// thread itself.
        /// </summary>
        private void ShutDownFormThread()
        {
            ShowShutDownForm();
        }
        //提示弹出窗口
        private void ShowShutDownForm()
        {
            // Invoke blocks the calling thread until the dialog on the UI thread has closed.
            if (this.InvokeRequired)
            {
                ShowShutDownFormCallBack d = new ShowShutDownFormCallBack(ShowShutDownForm);
                this.Invoke(d);
            }
            else
            {
                using (MyMessageBox mbox = new MyMessageBox())
                {
                    // The prompt text and title are read from the DownloadModel section of the ini
                    // file.
                    ReadSynIni ini = new ReadSynIni();
                    mbox.show(ini.ReadIniKeys("DownloadModel", "ShutMachineContent"), ini.ReadIniKeys("DownloadModel", "ShutMachineTitle"), null);
                    //返回值显示结果
                    if (mbox.Message.Returnflag == true)
                    {
                        // Confirming shuts the machine down. Declining flips the main form's
                        // auto-close checkbox, turning the shutdown option off when it was on.
                        ShutDownClass sdc = new ShutDownClass();
                        sdc.ShutDownNow();           //执行操作
                        return;
                    }
                    else
                    {
                        //设置自动关机复选框为未选中状态
                        softMainForm.ChkBoxAutoClose.Checked = !softMainForm.ChkBoxAutoClose.Checked;
                    }
                }
            }
        }

        #endregion

        #region 下载错误

        /// <summary>
        /// Puts a failed download back into a fresh state. It stops or dequeues the download,
        /// deletes its partial file, clears its segments and remote info, gives it a new local
        /// path, adds it again as stopped, and saves it. An exception in any step not wrapped in
        /// its own try ends the whole reset in the outer catch.
        /// </summary>
        private void DownloadDataError(Downloader d)
        {
            try
            {
                // The model is taken from the Downloader before its state and LocalFile are
                // changed below, and is used again later for the new path and URL.
                SmartDownModel smartDownModel = commonDown.DownloadToSmartDownModel(d);
                try
                {
                    // A running download is paused and, after a 200 ms sleep on the calling
                    // thread, removed from the downloading list. One that is not running is
                    // removed from the waiting list and the paused list instead.
                    if (d.IsWorking())
                    {
                        d.State = DownloaderState.Paused;
                        d.Pause();
                        Thread.Sleep(200);
                        commonDown.RemoveDownloadingList(d.ResourceLocation.URL);
                    }
                    else
                    {
                        commonDown.RemoveWillDownloadItem(d.ResourceLocation.URL);
                        commonDown.RemoveWillPauseDownLoaderStringList(d.ResourceLocation.URL);
                    }
                }
                catch (Exception)
                {
                }

                // The old entry is replaced before the partial file is deleted and the fields are
                // reset.
                RemoveOldAddNewDownload(d, smartDownModel);

                #region 去除文件信息
                try
                {
                    // A failed delete is ignored, so the reset continues and the new local path
                    // below is still assigned.
                    if (File.Exists(d.LocalFile))
                    {
                        File.Delete(d.LocalFile);
                    }
                }
                catch (Exception)
                {
                }
                // Clearing RemoteFileInfo and all segments means the next start downloads from
                // byte 0; CreatedDateTime restarts the age used by the small-file wait in
                // SetOnLineLocalList.
                d.State = DownloaderState.Ready;
                d.RemoteFileInfo = null;
                d.Segments.Clear();
                d.CreatedDateTime = DateTime.Now;
                d.IsFinished = "0";

                UpdateLocalFile ulf = new UpdateLocalFile();
                // UpdateLocalFile builds the new path from the model taken at the start.
                d.LocalFile = ulf.GetNewLocalFile(smartDownModel);
                // The download is added again under its course URL and then put into the STOP
                // state, so it does not start again on its own.
                commonDown.CommonUpdateAddDown(d, smartDownModel.Course.Url);
                commonDown.PauseRemoveEndTurnOther(d.ResourceLocation.URL.ToString(), MyDownloader.DownService.PauseRemoveEndOperator.STOP);

                PersistedListSaveClass filedownlistOpr = new PersistedListSaveClass();
                // The reset record is saved, and the tree view is reloaded to show it.
                filedownlistOpr.AddUpdateDownloadItem(d);
                TreeViewDataListRefresh();

                #endregion
            }
            catch (Exception)
            {
            }
        }
        #endregion

    }
}
