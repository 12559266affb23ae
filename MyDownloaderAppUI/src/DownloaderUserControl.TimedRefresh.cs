/*
 * Runs timed upkeep for the download control and moves course entries between its download lists.
 * TmrRefreshDo refreshes the speed display on every call and uses counters for rarer jobs:
 * re-bucketing smart-download entries when the day changes, reloading the browser, saving
 * unfinished downloads, trimming the working set, requesting Excel updates and, once those update
 * threads end, reloading through ReLoadExcelData. Several jobs run on new threads that write
 * machineExcelPath and excelpathToXinghaoDic alongside the tick. RemoveFromHasDowningMyTreeNode
 * shifts entries among three sub-lists of commonDown.hasDowningMyTreeNode by operation name; the
 * rest starts queued downloads, raises events and handles menu and options actions.
 */
namespace MyDownloader.App.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing;
    using GARSAVO.LM.Controls;
    using System.Threading;
    using System.IO.Ports;

    using XPTable.Events;
    using GARSAVO.LM.Utilities;
    using common;
    using GARRANIXDepressLibrary;
    using MyDownloader.Extension.Protocols;
    using MyDownloader.Core;
    using MyDownloader.DownService;
    using MyDownloader.App.SingleInstancing;
    using XPTable.Editors;
    using System.Collections.ObjectModel;

    public partial class DownloaderUserControl : UserControl, ISingleInstanceEnforcer
    {

        /// <summary>
        /// Loads skin images from the "MyDownloader" folder under the default view path into the
        /// split containers, panels and imageDictionary. One Image object is shared by several
        /// controls, so disposing it for one would affect them all. Every load sits in one try. A
        /// missing file stops all the remaining steps, with the earlier assignments already made.
        /// So does a second call whose imageDictionary.Add meets an existing key. The exception is
        /// discarded.
        /// </summary>
        private void LoadImage()
        {        
            try
            {
                SkinViewPath SkinView = new SkinViewPath();
                picturePath = SkinView.GetDefaultViewPathShow() + "/MyDownloader/";
                Image img = Image.FromFile(picturePath + "panelBottomTop.png");
                this.splitContainer2.BackgroundImage = img;
                this.splitContainer1.BackgroundImage = img;
                this.splitContainer1.Panel2.BackgroundImage = img;
                this.centerSplitContainer.BackgroundImage = img;

                img = Image.FromFile(picturePath + "spliterbgright.png");
                this.splitContainer1.Panel1.BackgroundImage = img;
                this.splitContainer2.Panel2.BackgroundImage = img;
                this.splitContainer2.Panel1.BackgroundImage = img;
                this.centerSplitContainer.Panel1.BackgroundImage = img;
                this.centerSplitContainer.Panel2.BackgroundImage = img;

                this.panelFunction.BackgroundImage = Image.FromFile(picturePath + "spliterbgleft.jpg");
                panelDownloadImage.BackgroundImage = Image.FromFile(picturePath + "tableTopLeft.png");
                xpTableTopImage.BackgroundImage = Image.FromFile(picturePath + "tableTopRight.png");

                // returnJixingPic takes the BackNoImg field rather than a file loaded here.
                returnJixingPic.BackgroundImage = BackNoImg;

                imageDictionary.Add("xinghao_no", Image.FromFile(picturePath + "xinghao_no.png"));
                imageDictionary.Add("batdown", Image.FromFile(picturePath + "batdown.png"));
                imageDictionary.Add("batsyn",Image.FromFile(picturePath + "batsyn.png"));
                imageDictionary.Add("singledown", Image.FromFile(picturePath + "singledown.png"));
                imageDictionary.Add("singlesyn", Image.FromFile(picturePath + "singlesyn.png"));

                SkinView = null; 
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The message must be a string array; any other payload makes this cast throw, and nothing
        /// here catches it. Empty arrays are dropped before ReceivedMessageToDown.
        /// </summary>
        public void OnMessageReceived(MessageEventArgs e)
        {
            string[] mes = (string[])e.Message;
            if (mes.Length > 0)
            {
              ReceivedMessageToDownArg (mes);
            }
        }

        /// <summary>
        /// Public entry that checks the length again, so direct callers passing an empty array also
        /// never reach ReceivedMessageToDown; a null array throws on Length.
        /// </summary>
        public void ReceivedMessageToDownArg(string[] args)
        {
            if (args.Length > 0)
            {
                ReceivedMessageToDown(args);
            }
        }

        /// <summary>
        /// Only moves focus to this control; the event data is not used.
        /// </summary>
        public void OnNewInstanceCreated(EventArgs e)
        {
            this.Focus();
        }

        public bool IsSchoolControlOpen
        {
            get
            {
                return isSchoolControlOpen;
            }
            set
            {
                isSchoolControlOpen = value;
            }
        }

        /// <summary>
        /// Tick body. Every call refreshes the rate display. The other jobs run off counters tested
        /// with post-increment, so "counter++ == N" fires when the counter held N before the call,
        /// i.e. on the (N+1)th call after a reset to 0. Not every job resets its counter. Most
        /// blocks ignore their exceptions, so one failing job does not stop the ones after it.
        /// </summary>
        private void TmrRefreshDo()
        {
            TimeRefresh();
            // Only the day of month is compared, which catches every change when checked each tick
            // (the 31st and the 1st differ too). todayNow is set to midnight before re-bucketing,
            // so ages in UpdateSmartDownInUpdateMyTree are measured from the new date.
            if (DateTime.Now.Day != todayNow.Day)
            {
                todayNow = DateTime.Today;
                UpdateSmartDownInUpdateMyTree();
            }

            #region 定期刷新首页
            // With the reset after a successful Refresh, the browser reloads once every 12001
            // calls, followed by a forced garbage collection.
            if (webBrowserRefreshCount++ == 12000)
            {
                try
                {
                    webNewsBrowser.Refresh();
                    webBrowserRefreshCount = 0;
                    System.GC.Collect();
                }
                catch (Exception) { }
            }
            #endregion
            
            #region 新机型的机型ID更新
            // One-shot job: on the 21st call with isShouldUpdateNewMachine set,
            // UpdateNewMachineForMachineIds starts on its own thread and the flag is cleared. The
            // counter is left above 20, so setting the flag again alone will not trigger it.
            if (isShouldUpdateNewMachine)
            {
                if (updateNewMachineCount++ == 20)
                {
                    Thread updateNewMachineT = new Thread(UpdateNewMachineForMachineIds);
                    updateNewMachineT.Start();

                    isShouldUpdateNewMachine = false;
                }
            }
            #endregion

            #region 定期保存下载队列数据
            // Saves unfinished downloads on a new thread once every 321 calls, so the tick itself
            // does not wait on persistence.
            if (downloadSaveFor_8_Minute++ == 320)
            {
                Thread dSaveT = new Thread(DownloadSaveFor_8_Minute);
                dSaveT.Start();

                downloadSaveFor_8_Minute = 0;
                GC.Collect();
            }
            #endregion

            #region 定期清理工作集
            // The counter cycles through 0..25 here: at 25 the process working set is trimmed and
            // the counter reset, giving one trim per 26 calls.
            if (MaxWorkingSetFor_37_Second++ == 25)
            {
                common.Util.setProcessWorkingSet();
                MaxWorkingSetFor_37_Second = 0;
            }
            #endregion

            #region 检查需要更新EXCEL的文件
            try
            {
                // Tested after the trim block, so the counter equals 15 exactly once per 26-call
                // cycle; e.g. 14 on entry becomes 15 above and this check runs. That keeps the
                // Excel check away from the trim call.
                if (MaxWorkingSetFor_37_Second == 15)
                {
                    // Due names go into a separate table and are written back after the loop,
                    // because assigning into machineExcelPath while enumerating its Keys would
                    // throw InvalidOperationException.
                    Hashtable allMachineExTimeTable = new Hashtable();
                    foreach (string machineName in machineExcelPath.Keys)
                    {
                        DateTime time = (DateTime)machineExcelPath[machineName];
                        TimeSpan ts = DateTime.Now - time;
                        // Entries with an empty name are skipped. Only files older than
                        // ReloadDataUpdateTick seconds are refreshed.
                        if (!machineName.Equals("") && ts.TotalSeconds >= ReloadDataUpdateTick)
                        {
                            // The time stored is now, so this name is not due again until
                            // ReloadDataUpdateTick seconds have passed.
                            allMachineExTimeTable.Add(machineName, DateTime.Now);
                            //---强制更新EXCEL文件名
                            UpdateExcelFile(machineName);
                        }
                    }

                    foreach (string machineName in allMachineExTimeTable.Keys)
                    {
                        machineExcelPath[machineName] = allMachineExTimeTable[machineName];
                    }
                }
            }
            catch (Exception) { }
            #endregion



            #region 当有EXCEL文件更新完成，重新调整树菜单与右边的"推荐课程"内容
            // Ended update threads are first copied into a new dictionary, since ReLoadExcelData
            // removes entries from updateExcelFileThreadDic and that cannot happen inside this
            // foreach. Only the keys are used; the values are null.
            Dictionary<string, Thread> stoppedThread = new Dictionary<string, Thread>();
            foreach (KeyValuePair<string, Thread> kv in updateExcelFileThreadDic)
            {
                Thread t = kv.Value;
                if (!t.IsAlive)
                {
                    stoppedThread.Add(kv.Key, null);
                }
            }
            try
            {
                if (stoppedThread.Count > 0)
                {
                    ReLoadExcelData(stoppedThread);
                    // After the first batch of ended updates, NotMachineDataUpdateThread runs
                    // once; it sets isNotMachineDataUpdateThread so later ticks skip this call.
                    if (!isNotMachineDataUpdateThread)
                    {
                        NotMachineDataUpdateThread();
                    }
                }
            }
            catch (Exception) { }
            #endregion
        }

        #region 每天更新一下智能分类
        /// <summary>
        /// Re-sorts the smart-download entries of every node in UpdateDataMyTreeNodeDic into age
        /// sub-nodes, where a sub-node's index is its age bucket. For each sub-node the dictionary
        /// values are copied to a list first, because moving an entry changes that dictionary. An
        /// entry already in its bucket's sub-node stays put; a failure on one entry is ignored and
        /// the next one is tried.
        /// </summary>
        public void UpdateSmartDownInUpdateMyTree()
        {
            foreach (String nodeName in UpdateDataMyTreeNodeDic.Keys)
            {
                List<MyTreeNode> subNodes = UpdateDataMyTreeNodeDic[nodeName].SubNodeList;
                for(int i= 0 ;i<subNodes.Count;i++)
                {
                    List<SmartDownModel> stmdList = new List<SmartDownModel>();
                    foreach (String url in subNodes[i].SmartDownDic.Keys)
                    {
                        stmdList.Add(subNodes[i].SmartDownDic[url]);
                    }
                    for(int k=0;k<stmdList.Count;k++)
                    {
                        SmartDownModel smd = stmdList[k];
                        try
                        {
                            DateTime smdAddTime = longlongTime;
                            try
                            {
                                // An AddTime that cannot be parsed keeps longlongTime, so the age
                                // is measured from that value.
                                smdAddTime = DateTime.Parse(smd.Course.AddTime);
                            }
                            catch (Exception) { }
                            TimeSpan ts = todayNow - smdAddTime;
                            // ts.Days truncates toward zero and todayNow is midnight, so a course
                            // added later today gives zero or a negative count and lands in bucket
                            // 0.
                            int days = ts.Days;
                            // Buckets by whole days: 0 or less gives 0, 1 gives 1, 2 gives 2, 3–6
                            // gives 3, 7–29 gives 4, 30 or more stays 5. Example: added 10 days
                            // before todayNow gives ts.Days 10 and key 4.
                            int key = 5;//30天左右
                            if(days < 1){
                                key = 0;
                            }
                            else if(days >= 1 && days < 2){
                                key = 1;
                            }
                            else if(days < 3){
                                key = 2;
                            }
                            else if(days < 7){
                                key = 3;
                            }
                            else if(days < 30){
                                key = 4;
                            }

                            #region 1天内的增加到当天最新智能分类内容，1天外的增加到对应的时间日期小分类
                            if (i != key)
                            {
                                try
                                {
                                    // Buckets 0 and 1 remove the entry from sub-node i, add it to
                                    // sub-node key with false, and add it with true to every
                                    // sub-node from index 2 to the end. Bucket 5 only removes it
                                    // from sub-node i. Buckets 2 to 4 remove it and add it to
                                    // sub-node key with false.
                                    if (key == 0 || key == 1)
                                    {
                                        subNodes[i].subUrlSmartDownFomDic(smd, true);
                                        subNodes[key].addUrlSmartDownToDic(smd, false);
                                        //所有的月份，年月份，年份增加
                                        for (int element = 2; element < subNodes.Count; element++)
                                        {
                                            subNodes[element].addUrlSmartDownToDic(smd, true);
                                        }
                                    }

                                    else if(key == 5)
                                        subNodes[i].subUrlSmartDownFomDic(smd, true);
                                    else
                                    {
                                        if(key != 5)
                                            subNodes[i].subUrlSmartDownFomDic(smd, true);
                                        subNodes[key].addUrlSmartDownToDic(smd, false);
                                    }
                                }
                                catch (Exception) { }
                                
                            }
                            #endregion
                        }
                        catch (Exception) { }
                    }
                }
            }
        }
        #endregion

        #region 没有定义最后更新时间的表的刷新
        /// <summary>
        /// Runs on its own thread and first waits 10 seconds. It then registers the name with the
        /// current time and requests the update only when machineExcelPath lacks it, so a tracked
        /// name is not requested twice. Errors are ignored.
        /// </summary>
        private void UpdateH2NotFromSelfThread(object o)
        {
            try
            {
                Thread.Sleep(10000);
                string machineName = o.ToString();
                if (!machineExcelPath.ContainsKey(machineName))
                {
                    machineExcelPath.Add(machineName, DateTime.Now);
                    UpdateExcelFile(machineName);
                }
            }
            catch(Exception){}
        }

        /// <summary>
        /// Starts UpdateH2NotFromSelfThread with the file name as its thread parameter and returns
        /// at once.
        /// </summary>
        private void UpdateH2NotFromSelf(string updateExcelFile)
        {
            Thread UpdateH2 = new Thread(UpdateH2NotFromSelfThread);
            UpdateH2.Start(updateExcelFile);
        }

        #endregion

        #region 数据库中的存在新机型的更新
        /// <summary>
        /// 更新数据库中的新机型对应的机型ID
        /// </summary>
        private void UpdateNewMachineForMachineIds()
        {
            /// 更新数据库表中的新机型所对应的机型的机型ID信息
            try
            {
                // Runs on the thread started by the tick. The new names are the keys of this
                // table; when it is empty nothing else happens, including no queue save.
                Hashtable allNotExist = MachineTypeEDBC.GetNotExistMachine();
                if (allNotExist.Count > 0)
                {
                    //未存在新机型的键值
                    Hashtable allNotExistXinghaoKeys = new Hashtable();
                    List<string> allNotExist_Xinghao = new List<string>();
                    foreach (string used in allNotExist.Keys)
                    {
                        allNotExistXinghaoKeys.Add(used, used);
                        allNotExist_Xinghao.Add(used);
                    }
                    if(allNotExist_Xinghao.Count>0)
                    {
                        ReadOnlyCollection<Downloader> allDownloading = DownloadManager.Instance.Downloads;
                        int downloadingCount = allDownloading.Count;
                        List<UpdateMachineIds> updateMachineIdsList = new List<UpdateMachineIds>();
                        UpdateMachineIdsByEveryFileForNewMachine upEveryFile4NewMachine = new UpdateMachineIdsByEveryFileForNewMachine();

                        int i = 0;
                        for (; i < downloadingCount; i++)
                        {
                            // Every download is passed to UpdateMachineIdsMainThread with the new
                            // names. A result is kept only if its download's IsFinished is "1" and
                            // it has both a non-empty FileURL and MachineIds.
                            UpdateMachineIds up = upEveryFile4NewMachine.UpdateMachineIdsMainThread(allDownloading[i], commonDown.excelDirectory, allNotExist_Xinghao);
                            if(allDownloading[i].IsFinished.Equals("1") && !up.FileURL.Equals("") && !up.MachineIds.Equals(""))
                            {
                                updateMachineIdsList.Add(up);
                            }
                        }

                        // The loop always exits with i equal to downloadingCount, so this runs
                        // once every download was visited; an exception inside the loop goes to
                        // the outer catch and skips this and every later step.
                        if (i == downloadingCount)
                        {
                            //把更新的机型的存在状态为真
                            Hashtable allUpdate = new Hashtable();
                            for (int u = 0; u < allNotExist_Xinghao.Count; u++)
                            {
                                allUpdate.Add(allNotExist_Xinghao[u], allNotExist_Xinghao[u]);
                            }
                            // The table passed here maps each new name to itself.
                            MachineTypeEDBC.SaveNotExistToExistMachineFalse(allUpdate);
                        }

                        // Only a non-empty result list is handed to DepressionConfigue.
                        if (updateMachineIdsList.Count > 0)
                        {
                            DepressionConfigue depCon = new DepressionConfigue();
                            depCon.UpdateMachineIdsForNewMachine(updateMachineIdsList);
                        }
                        //保存一下下载队列数据
                        DownloadSaveFor_8_Minute();
                    }
                }
            }
            catch (Exception){ }
        }

        #endregion



        #region 写及读.DID文件

        /// <summary>
        /// Gathers the downloads whose FinishedBefore is false and hands them to
        /// PersistedListSaveClass in one call; when all are finished nothing is written. It runs on
        /// the tick's save thread and at the end of UpdateNewMachineForMachineIds, so two calls can
        /// run at the same time.
        /// </summary>
        private void DownloadSaveFor_8_Minute()
        {
            //可能有的队列没有被保存，补加一下   
            ReadOnlyCollection<Downloader> allDownloader4List = DownloadManager.Instance.Downloads;
            int count4List = allDownloader4List.Count;
            List<Downloader> allDownloaderList = new List<Downloader>();
            for (int i = 0; i < count4List; i++)
            {
                Downloader d = allDownloader4List[i];
                if (!d.FinishedBefore)
                {
                    allDownloaderList.Add(d);
                }
            }
            if (allDownloaderList.Count > 0)
            {
                PersistedListSaveClass p = new PersistedListSaveClass();
                p.AddUpdateDownloadItemList(allDownloaderList);
            }
        }

        #endregion

        #region 更新xinghaoList里还未有更新时间的共享表
        /// <summary>
        /// Starts GetAllMachineName on a new thread and sets the flag the tick checks, so the tick
        /// does not start it again while the flag stays set.
        /// </summary>
        private void NotMachineDataUpdateThread()
        {
            Thread GetAllMachineNameT = new Thread(GetAllMachineName);
            GetAllMachineNameT.Start();
            isNotMachineDataUpdateThread = true;
        }

        private void GetAllMachineName()
        {
            // With no hasDowningMyTreeNode the method returns before waiting or registering
            // anything.
            if (commonDown.hasDowningMyTreeNode == null)
                return;
            try
            {
                // 6 * 10000 ms is a 60-second wait.
                Thread.Sleep(6 * 10000);
                //加入最新课程资源
                string path4SearchFileLib = commonDown.excelDirectory + "SearchFileLib.EDBC";
                // Registers the SearchFileLib.EDBC path once and requests its update. Mapping it
                // in excelpathToXinghaoDic gives ReLoadExcelData a non-empty name for the path.
                // Because the path contains "SearchFileLib", that method then only drops its
                // thread entry.
                if (!machineExcelPath.ContainsKey(path4SearchFileLib))
                {
                    machineExcelPath.Add(path4SearchFileLib, DateTime.Now);
                    UpdateExcelFile(path4SearchFileLib);
                }
                if (!excelpathToXinghaoDic.ContainsKey(path4SearchFileLib))
                {
                    excelpathToXinghaoDic.Add(path4SearchFileLib, "SearchFileLib");
                }
            }
            catch (Exception) {  }
        }

        /// <summary>
        /// For each ended update, keyed by path, looks up its name in excelpathToXinghaoDic and
        /// skips paths without one. Paths containing one of the listed special names only have
        /// their thread entry removed. Other names rebuild their tree or reload through
        /// RecommandCourseHelp. The finally block then removes the thread entry.
        /// </summary>
        private void ReLoadExcelData(Dictionary<string, Thread> stoppedThread)
        {
            foreach (KeyValuePair<string, Thread> kv in stoppedThread)
            {
                string th = kv.Key;
                string xinghao = "";
                if (excelpathToXinghaoDic.ContainsKey(th))
                    xinghao = excelpathToXinghaoDic[th];
                // An empty name leaves the path's thread entry in updateExcelFileThreadDic, so the
                // same path is seen again on the next tick.
                if (!xinghao.Equals(""))
                {
                    if (th.Contains("SearchFileLib") || th.Contains("视频播放") || th.Contains("Stat") || th.Contains("GARRANIXDownloadSum") || th.Contains("选修课程"))//不是常规机型
                    {
                        if (updateExcelFileThreadDic.ContainsKey(th))
                        {
                            updateExcelFileThreadDic.Remove(th);
                        }
                    }
                    else
                    {
                        try
                        {
                            // 资料BBK 更新后，已打开的型号树按上次重读的时间再读一遍，补上当时资料BBK还没有的课程
                            if (xinghao.Equals("资料BBK"))
                            {
                                foreach (string openXinghao in xinghaoMyTreeNode.Keys)
                                {
                                    // Skips an open tree that nowAddTreeNodeThread is building
                                    // right now, so two builds of one tree do not overlap; the
                                    // rebuild uses element [1] of that tree's time pair.
                                    if (allSheetNewLastUpdateTime.ContainsKey(openXinghao) && !(nowAddTreeNodeThread.isAlive() && nowAddTreeNodeThread.Xinghao.Equals(openXinghao)))
                                    {
                                        string openSheetName = getSheetByName(openXinghao);
                                        ThreadAddTreenode openTreenode = new ThreadAddTreenode(this, true, xinghaoMyTreeNode[openXinghao], false, openXinghao, new DateSetArg(openSheetName, commonDown.excelDirectory + openSheetName + ".EDBC", allSheetNewLastUpdateTime[openXinghao][1].ToString("yyyy-MM-dd HH:mm:ss")));
                                        openTreenode.StartThread();
                                    }
                                }
                            }
                            // This return leaves the whole method, not just this entry: the
                            // finally still removes this thread entry, while the remaining stopped
                            // entries keep theirs and are handled on a later tick.
                            if (!allSheetNewLastUpdateTime.ContainsKey(xinghao))
                                return;
                            //对应数据库的表名:
                            string dbSheetName = getSheetByName(xinghao);
                            //对应数据库的EDBC资源文件名：
                            string edbcFileName = commonDown.excelDirectory + dbSheetName + ".EDBC";
                            //---最后的更新时间
                            DateTime[] sheetLastUpdateTimes = allSheetNewLastUpdateTime[xinghao];
                            // Element 0 holds the latest reload time and element 1 the one before
                            // it; the pair shifts and element 0 becomes now. Formatting and
                            // parsing now drops the fractions of a second.
                            string cTime = System.DateTime.Now.ToString();
                            DateTime lastUpdateTime = sheetLastUpdateTimes[0];
                            sheetLastUpdateTimes[1] = lastUpdateTime;
                            sheetLastUpdateTimes[0] = System.DateTime.Parse(cTime);

                            // A name with an open tree is rebuilt on a ThreadAddTreenode thread
                            // from the previous reload time in "yyyy-MM-dd HH:mm:ss" form.
                            // Example: if element 0 held 10:00:00 before the shift, that is the
                            // time passed.
                            if (xinghaoMyTreeNode.ContainsKey(xinghao))//是机型文件
                            {
                                ///重新获取最新的一些数据：基本信息树，机型的树分类
                                ThreadAddTreenode AddTreenode = new ThreadAddTreenode(this, true, xinghaoMyTreeNode[xinghao], false, xinghao, new DateSetArg(dbSheetName, edbcFileName, sheetLastUpdateTimes[1].ToString("yyyy-MM-dd HH:mm:ss")));
                                AddTreenode.StartThread();
                            }
                            else
                            {
                                // Without an open tree, the first value returned for the listed
                                // sheet in Stat.EDBC is passed to
                                // RecommandCourseHelp.loadRecommandCourse.
                                string edbcFileName2 = commonDown.excelDirectory + "Stat.EDBC";
                                string[] sheetNameAndupdateTimeA1 = GetUpdateLastTimeFromMachineName(edbcFileName2, "推荐课程");
                                this.RecommandCourseHelp.loadRecommandCourse(sheetNameAndupdateTimeA1[0]);
                            }
                        }
                        catch (System.Exception) { }
                        finally
                        {
                            if (updateExcelFileThreadDic.ContainsKey(th))
                            {
                                updateExcelFileThreadDic.Remove(th);
                            }
                        }
                    }
                }
            }
             
        }
        #endregion

        #region 下载中的总下载速度百分比通知
        /// <summary>
        /// Carries the total rate text from TimeRefresh; it is empty when no download is listed and
        /// the rate formats as "0".
        /// </summary>
        public event EventHandler<DownloadTotalRateEventArgs> TotalRateChanged;

        /// <summary>
        /// Raises the <see cref="E:TotalRateChanged"/> event.
        /// </summary>
        /// <param name="totalRate">The total download rate text.</param>
        protected virtual void OnTotalRateChanged(string totalRate)
        {
            if (TotalRateChanged != null)
            {
                TotalRateChanged(this, new DownloadTotalRateEventArgs(totalRate));
            }
        }
        #endregion

        #region 数据更新提示
        public event EventHandler<DownloadDataUpdateTipEventArgs> DataUpdateTipChanged;
        /// <summary>
        /// Raises the <see cref="E:DataUpdateTipChanged"/> event.
        /// </summary>
        /// <param name="dataUpdateTip">The data update tip text.</param>
        protected virtual void OnDataUpdateTipChanged(string dataUpdateTip)
        {
            if (DataUpdateTipChanged != null)
            {
                DataUpdateTipChanged(this, new DownloadDataUpdateTipEventArgs(dataUpdateTip));
            }
        }
        #endregion

        #region 计时器处理
        /// <summary>
        /// Formats the total rate divided by 1024 with at most one decimal: 1536 gives "1.5", 30
        /// gives "0". When no download is listed and the text is "0", subscribers get an empty
        /// string, the count label is refreshed and WinFloat's speed is cleared. Otherwise the list
        /// is updated first and the same text goes to the event and WinFloat. Any exception is
        /// ignored.
        /// </summary>
        private void TimeRefresh()
        {
            #region 下载速度的处理
            try
            {
                String strTotleRate = string.Format("{0:0.#}", DownloadManager.Instance.TotalDownloadRate / 1024d);


                if (commonDown.DownloadingListCount() == 0 && strTotleRate.Equals("0"))
                {
                    OnTotalRateChanged("");
                    commonDown.LblWillDownloadCountRefresh(commonDown.DownloadingListCount());
                    if (WinFloat != null)
                    {
                        WinFloat.speed = null;
                        WinFloat.Draw();
                    }
                }
                else
                {
                    try
                    {
                        // An UpdateList failure is ignored so the rate is still published.
                        UpdateList();
                    }
                    catch (Exception) { }
                    OnTotalRateChanged(strTotleRate);
                    if (WinFloat != null)
                    {
                        WinFloat.speed = strTotleRate;
                        WinFloat.Draw();
                    }
                }
            }
            catch (Exception) { }
            #endregion
        }
        #endregion

        #region 多线程加入下载
        /// <summary>
        /// With a window handle, BeginInvoke queues the work on the UI thread and returns without
        /// waiting; without one it runs on the calling thread.
        /// </summary>
        public void Instance_AutoStartThreadNotWait(object o, EventArgs e)
        {
            // 读入的下载由 DownloaderAdded 交给界面线程加入列表，自动开始排在它们之后
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(AutoStartThreadNotWait));
            }
            else
            {
                AutoStartThreadNotWait();
            }
        }
        /// <summary>
        /// Does nothing while commonDown.isOnceScan is set. The finally block still auto-starts the
        /// entries of sub-list 0, refreshes states and the list, and signals autoStartMessage, even
        /// when the first auto-start throws. A null autoStartMessage is skipped.
        /// </summary>
        public void AutoStartThreadNotWait()
        {
            if (commonDown.isOnceScan)
                return;
            try
            {
                commonDown.CommonAutoStartDown();
            }
            catch (Exception) { }
            finally
            {
                try
                {
                    List<SmartDownModel> allSDH = commonDown.hasDowningMyTreeNode.SubNodeList[0].SmartDownList;
                    commonDown.CommonAutoStartDown(allSDH);
                }
                catch (Exception)  { }                
                UpdateDataDownLoadingState();

                UpdateListThread("autoStart");
                autoStartMessage?.Set();
            }

            // Isrefreshdownhelp is set before the event is raised, so handlers already see it.
            Isrefreshdownhelp = true;
            OnRefreshDownHelper();
        }

        public event EventHandler<EventArgs> RefreshDownHelper;

        /// <summary>
        /// Raised with an empty EventArgs at the end of AutoStartThreadNotWait.
        /// </summary>
        public virtual void OnRefreshDownHelper()
        {
            if (RefreshDownHelper != null)
            {
                RefreshDownHelper(this, new EventArgs());
            }
        }
        #endregion

        #region "我的下载"事件
        /// <summary>
        /// Unpacks the operation name and download and discards the model the move returns.
        /// </summary>
        public void Instance_RemoveFromHasDowningMyTreeNode(object sender, CommonDownEventArgs e)
        {
            Downloader download = e.Downloader;
            string operName = e.OperName;
            RemoveFromHasDowningMyTreeNode(operName, download);
        }

        /// <summary>
        /// 按操作名在"我的下载"的分类之间移动课件
        /// </summary>
        /// <param name="operName">操作名</param>
        /// <param name="download">对应的下载项</param>
        private SmartDownModel RemoveFromHasDowningMyTreeNode(string operName, Downloader download)
        {
            // Moves the entry whose URL matches the download between the sub-lists of
            // commonDown.hasDowningMyTreeNode. Per the code's region notes, list 0 holds waiting
            // and running items, list 1 finished ones and list 2 stopped ones. Each branch copies
            // download.MachineIds into the model it touches. Only the first match is handled: the
            // method returns right after RemoveAt, so the count taken before the loop never meets
            // a shifted list. Unknown operation names return null.
            try
            {
                // Matching is exact string equality against each Course.Url; any exception here or
                // below outside the inner catches ends in a null return.
                string url = download.ResourceLocation.URL.ToString();
                // Resume and Start move a stopped entry to list 1 when Progress is at least 100,
                // otherwise to list 0. Example: Progress 99.6 goes to list 0, and a resume of a
                // URL already in the downloaded-URL table records "99", since the int cast
                // truncates.
                if (operName.Equals("ResumeSelectionData") || operName.Equals("StartSelections"))
                {
                    //从已停止移回下载中或已完成
                    MyTreeNode myTN = commonDown.hasDowningMyTreeNode;
                    for (int count = myTN.SubNodeList[2].SmartDownList.Count, j = 0; j < count; j++)
                    {
                        if (myTN.SubNodeList[2].SmartDownList[j].Course.Url.Equals(url))
                        {
                            if (operName.Equals("ResumeSelectionData") && commonDown.HastTableHasDownLoadForUrlContainKey(url))
                            {
                                commonDown.AddHastTableHasDownLoadForUrl(url, ((int)download.Progress).ToString(), "1");
                            }

                            // A string literal is interned, so this lock shares one monitor with
                            // every lock on the same literal anywhere in the process; every branch
                            // below locks on it.
                            lock ((object)"hasDowningMyTreeNode")
                            {
                                try
                                {
                                    SmartDownModel smd = myTN.SubNodeList[2].SmartDownList[j];
                                    smd.Course.MachineIds = download.MachineIds;
                                    if (download.Progress >= 100)
                                    {
                                        commonDown.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(1, smd);
                                    }
                                    else
                                    {
                                        commonDown.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(0, smd);
                                    }
                                    try
                                    {
                                        myTN.SubNodeList[2].SmartDownList.RemoveAt(j);
                                        myTN.SubNodeList[2].SmartDownDic.Remove(url);
                                    }
                                    catch (Exception) { }
                                    return smd;
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                }
                else if (operName.Equals("RemoveWithFileSelections"))
                {
                    MyTreeNode myTN = commonDown.hasDowningMyTreeNode;
                    lock ((object)"hasDowningMyTreeNode")
                    {
                        // Removal with files moves the entry to list 2, searching list 0 when
                        // Progress is under 100 and list 1 otherwise.
                        if (download.Progress < 100)
                        {
                            #region 下载等候+正下载
                            int count = myTN.SubNodeList[0].SmartDownList.Count;
                            for (int i = 0; i < count; i++)
                            {
                                if (myTN.SubNodeList[0].SmartDownList[i].Course.Url.Equals(url))
                                {
                                    try
                                    {
                                        SmartDownModel smd = myTN.SubNodeList[0].SmartDownList[i];
                                        smd.Course.MachineIds = download.MachineIds;
                                        commonDown.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(2, smd);
                                        myTN.SubNodeList[0].SmartDownList.RemoveAt(i);
                                        myTN.SubNodeList[0].SmartDownDic.Remove(url);
                                        return smd;
                                    }
                                    catch (Exception) { }
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            #region 已下载完成
                            int count = myTN.SubNodeList[1].SmartDownList.Count;
                            for (int i = 0; i < count; i++)
                            {
                                if (myTN.SubNodeList[1].SmartDownList[i].Course.Url.Equals(url))
                                {
                                    try
                                    {
                                        SmartDownModel smd = myTN.SubNodeList[1].SmartDownList[i];
                                        smd.Course.MachineIds = download.MachineIds;
                                        commonDown.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(2, smd);
                                        myTN.SubNodeList[1].SmartDownList.RemoveAt(i);
                                        myTN.SubNodeList[1].SmartDownDic.Remove(url);
                                        return smd;
                                    }
                                    catch (Exception) { }
                                }
                            }
                            #endregion
                        }
                    }
                }
                else if (operName.Equals("ReDownloadData"))
                {
                    //重新下载已经完成的课件的时候
                    MyTreeNode myTN = commonDown.hasDowningMyTreeNode;
                    lock ((object)"hasDowningMyTreeNode")
                    {
                        // Re-download moves a finished entry from list 1 back to list 0.
                        int count = myTN.SubNodeList[1].SmartDownList.Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (myTN.SubNodeList[1].SmartDownList[i].Course.Url.Equals(url))
                            {
                                try
                                {
                                    SmartDownModel smd = myTN.SubNodeList[1].SmartDownList[i];
                                    smd.Course.MachineIds = download.MachineIds;
                                    commonDown.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(0, smd);
                                    myTN.SubNodeList[1].SmartDownList.RemoveAt(i);
                                    myTN.SubNodeList[1].SmartDownDic.Remove(url);
                                    return smd;
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                }
                else if (operName.Equals("FinishedData"))
                {
                    //从下载等候移动到已完成
                    MyTreeNode myTN = commonDown.hasDowningMyTreeNode;
                    lock ((object)"hasDowningMyTreeNode")
                    {
                        #region 下载等候+正下载
                        int count = myTN.SubNodeList[0].SmartDownList.Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (myTN.SubNodeList[0].SmartDownList[i].Course.Url.Equals(url))
                            {
                                try
                                {
                                    // A null list-1 node is created with an empty SmartDownList
                                    // before anything is added to it.
                                    if (myTN.SubNodeList[1] == null)
                                    {
                                        myTN.SubNodeList[1] = new MyTreeNode();
                                        myTN.SubNodeList[1].SmartDownList = new List<SmartDownModel>();
                                    }
                                    SmartDownModel smd = myTN.SubNodeList[0].SmartDownList[i];
                                    smd.Course.MachineIds = download.MachineIds;
                                    //---不添加页面分析文件
                                    if (!download.Rubbish.Equals("2") && !download.Rubbish.Equals("0"))
                                        commonDown.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(1, smd);
                                    if (download.Rubbish.Equals("0"))
                                        commonDown.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(2, smd);
                                    myTN.SubNodeList[0].SmartDownList.RemoveAt(i);
                                    myTN.SubNodeList[0].SmartDownDic.Remove(url);
                                    return smd;
                                }
                                catch (Exception) { }
                            }
                        }
                        #endregion
                        // When the URL is not in list 0, lists 2 and then 1 are searched only to
                        // refresh MachineIds and return the model; nothing moves.
                        count = myTN.SubNodeList[2].SmartDownList.Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (myTN.SubNodeList[2].SmartDownList[i].Course.Url.Equals(url))
                            {
                                SmartDownModel smd = myTN.SubNodeList[2].SmartDownList[i];
                                smd.Course.MachineIds = download.MachineIds;
                                return smd;
                            }
                        }
                        count = myTN.SubNodeList[1].SmartDownList.Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (myTN.SubNodeList[1].SmartDownList[i].Course.Url.Equals(url))
                            {
                                SmartDownModel smd = myTN.SubNodeList[1].SmartDownList[i];
                                smd.Course.MachineIds = download.MachineIds;
                                return smd;
                            }
                        }
                    }
                }
                else if (operName.Equals("UnfinishResumeToUnfinishDownloadData"))
                {
                    //恢复下载已经停止「未完成下载」
                    MyTreeNode myTN = commonDown.hasDowningMyTreeNode;
                    lock ((object)"hasDowningMyTreeNode")
                    {
                        // An entry already in list 0 needs no move; this branch returns null in
                        // every case.
                        int count = myTN.SubNodeList[0].SmartDownList.Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (myTN.SubNodeList[0].SmartDownList[i].Course.Url.Equals(url))
                            {
                                return null;
                            }
                        }
                        count = myTN.SubNodeList[1].SmartDownList.Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (myTN.SubNodeList[1].SmartDownList[i].Course.Url.Equals(url))
                            {
                                try
                                {
                                    SmartDownModel smd = myTN.SubNodeList[1].SmartDownList[i];
                                    smd.Course.MachineIds = download.MachineIds;
                                    commonDown.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(0, smd);
                                    myTN.SubNodeList[1].SmartDownList.RemoveAt(i);
                                    myTN.SubNodeList[1].SmartDownDic.Remove(url);
                                    return null;
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                }
                else if (operName.Equals("CheckFinishDownloadDataOK"))
                {
                    #region 文件验证成功，从「下载中」或「已停止下载」移动到「已完成下载」
                    MyTreeNode myTN = commonDown.hasDowningMyTreeNode;
                    lock ((object)"hasDowningMyTreeNode")
                    {
                        // A verified entry already in list 1 is left alone; otherwise the first
                        // match in list 0, then in list 2, moves to list 1. The branch always
                        // returns null.
                        int count = myTN.SubNodeList[1].SmartDownList.Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (myTN.SubNodeList[1].SmartDownList[i].Course.Url.Equals(url))
                            {
                                return null;
                            }
                        }
                        count = myTN.SubNodeList[0].SmartDownList.Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (myTN.SubNodeList[0].SmartDownList[i].Course.Url.Equals(url))
                            {
                                try
                                {
                                    SmartDownModel smd = myTN.SubNodeList[0].SmartDownList[i];
                                    smd.Course.MachineIds = download.MachineIds;
                                    commonDown.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(1, smd);
                                    myTN.SubNodeList[0].SmartDownList.RemoveAt(i);
                                    myTN.SubNodeList[0].SmartDownDic.Remove(url);
                                    return null;
                                }
                                catch (Exception) { }
                            }
                        }
                        count = myTN.SubNodeList[2].SmartDownList.Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (myTN.SubNodeList[2].SmartDownList[i].Course.Url.Equals(url))
                            {
                                try
                                {
                                    SmartDownModel smd = myTN.SubNodeList[2].SmartDownList[i];
                                    smd.Course.MachineIds = download.MachineIds;
                                    commonDown.Add_HasDowningMyTreeNode_SubNodeList_Index_SmartDownList(1, smd);
                                    myTN.SubNodeList[2].SmartDownList.RemoveAt(i);
                                    myTN.SubNodeList[2].SmartDownDic.Remove(url);
                                    return null;
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                    #endregion
                }
                return null;
            }
            catch (Exception)
            {
            }
            return null;
        }
        #endregion

        #region 上下文菜单（文件右键菜单）的操作
        /******************************/
        /*        上下文菜单          */
        /******************************/
        public void DownloadPriorityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // listCheck is a shared field filled from the current selection and cleared in
            // finally. With nothing selected, the message read from the ini keys is shown through
            // SynError and the method returns. The tree list is redrawn only when listName equals
            // the listed name, even if the priority action threw.
            listCheck = getSelectedSmartdownByOperator(ActionDownloaderOperator.DownloadPriority);
            operatorDataCount = listCheck.Count;
            if (operatorDataCount <= 0)
            {
                ReadSynIni ids = new ReadSynIni();
                SynError(ids.ReadIniKeys("DownloadModel", "NotChoseFileForDownloadPriority"));
                return;
            }
            try
            {
                if (operatorDataCount > 0)
                {
                    commonDown.CommonActionDownloadPriority(listCheck);
                }
            }
            catch (Exception) 
            {
            }
            finally
            {
                ///刷新列表

                if (listName.Equals("下载DownLoad;正下载"))
                {
                    this.TreeViewDataListRefresh();
                }
                if (listCheck.Count > 0)
                {
                    listCheck.Clear();
                }
            }

        }

        public void OpenDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {//打开文件夹
            // Opens folders only when exactly one item is selected; with two or more nothing is
            // opened and the selection list is just cleared.
            listCheck = getSelectedSmartdownByOperator(ActionDownloaderOperator.OpenDirectory);
            operatorDataCount = listCheck.Count;
            if (operatorDataCount == 0)
            {
                ReadSynIni ids = new ReadSynIni();
                SynError(ids.ReadIniKeys("DownloadModel", "NotChoseFileForOpenDirectory"));
                return;
            }

            if (operatorDataCount == 1)
            {
                commonDown.CommonActionOpenDirectory(listCheck);
            }
            if (listCheck.Count > 0)
            {
                listCheck.Clear();
            }
        }
        #endregion

        public void btnOption_Click(object sender, EventArgs e)
        {
            OptionShow();
        }

        /// <summary>
        /// The static ImageCellRenderer.StrShowType is saved before the modal options dialog and
        /// restored after it closes, so any change made to it while the dialog is open does not
        /// outlast the dialog. Each call creates a new form and subscribes the handler to that form
        /// only.
        /// </summary>
        public void OptionShow()
        {
            String iamgeCellRendererStrShowType = XPTable.Renderers.ImageCellRenderer.StrShowType;
            OptionsForm options = new OptionsForm();
            options.ResponseMainChanged += new EventHandler(options_ResponseMainChanged);
            options.ShowDialog();
            XPTable.Renderers.ImageCellRenderer.StrShowType = iamgeCellRendererStrShowType;
        }

        /// <summary>
        /// Applies options after a change is reported: the maximum download queue first, then
        /// SetDownFinishedSyn. An exception in the first skips the second, and both are ignored.
        /// </summary>
        void options_ResponseMainChanged(object sender, EventArgs e)
        {
            try
            {
                commonDown.SetMaxDownloadQuenen();
                SetDownFinishedSyn();
            }
            catch (Exception) { }
        }
    }
}
