/*
 * Rebuilds the course table for the chosen list and handles the table's download filter menu,
 * keyboard shortcuts, left tree events, teacher tab panel and download requests that arrive from a
 * browser. setTabTableCourse is the central path: it stops running worker threads and briefly
 * adopts the single-machine model if none is chosen. It then refills rows from
 * commonDown.selectedSmartDownList, writes a file-count summary and restores the model. The filter
 * menu items set filterText and call clickFilter, which switches the single checked entry in
 * downloadFilterDic and reloads the course list. setContextMenu must run before clickFilter or
 * resetFilter, because they index zCMDownload.ZList and the dictionaries it fills. Browser
 * requests are handled on a worker thread that reaches the controls only through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using FormsTimer = System.Windows.Forms.Timer;//替换框架重复的命名空间
using MyDownloader.Core;//DownloaderModel
using SmallWindow;//tabpanel
using GARRANIXDepressLibrary;//njdx
using BBKEDUSoftApp;//ScanDiskClass
using XPTable;//XPTable控件
using XPTable.Editors;
using XPTable.Events;
using XPTable.Exceptions;
using XPTable.Models;
using XPTable.Renderers;
using XPTable.Sorting;
using XPTable.Probing;
using XPTable.Fonts;
using XPTable.Win32;
using XPTable.Tabs;
using XPTable.Third_Party;
using CommControl;
using System.Data.SqlClient;
using System.Data.OleDb;
using GARSAVO.LM.Controls;
using common;


using GARSAVO.LM.Utilities;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using MyDownloader.Extension.Protocols;
using MyDownloader.App.SingleInstancing;
  
namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl: System.Windows.Forms.UserControl, ISingleInstanceEnforcer
    {
        #region 加载版本历史，查询列表切换的控制
        //通过点击版本右边箭头进行切换
        private void newTabPanel_BtnClick(object sender, BtnClickEventArgs e)
        {
            // Before switching lists, an open disk popup or disk menu is closed through its own
            // mouse-leave handler, so it doesn't stay over the rebuilt table.
            if (diskForShow != null && diskForShow.Visible)
                diskForShow_MouseLeave(null,null);
            if (zCMDisk != null && zCMDisk.Visible)
                zCMDisk_MouseLeave(null, null);

            // BtnText carries an index from "0" to "4", and each maps to a list key of the form
            // "最近更新;<range>"; for example "2" loads "最近更新;3天内更新". Any other text skips the rebuild
            // but still refreshes the disk display.
            if (e.BtnText.Equals("0"))
            {
                setTabTableCourse("最近更新;今天更新");
            }
            else if (e.BtnText.Equals("1"))
            {
                setTabTableCourse("最近更新;昨天更新");
            }
            else if (e.BtnText.Equals("2"))
            {
                setTabTableCourse("最近更新;3天内更新");
            }
            else if (e.BtnText.Equals("3"))
            {
                setTabTableCourse("最近更新;7天内更新");
            }
            else if (e.BtnText.Equals("4"))
            {
                setTabTableCourse("最近更新;30天内更新");
            }
            showDiskShow();
        }
        /// <summary>
        /// Returns true only in single-machine mode (singleMachine neither empty nor
        /// "AllMachines"), and only when the MACHINETYPE.EDBC file beside excelPath yields at least
        /// one entry that IsAllTableExist accepts.
        /// </summary>
        public bool isSigleTable()
        {
            
            if (!singleMachine.Equals("") && !singleMachine.Equals("AllMachines"))
            {
                // The folder is excelPath cut at its last directory separator, with
                // "/MACHINETYPE.EDBC" appended; for example "D:\data\list.xls" gives
                // "D:\data/MACHINETYPE.EDBC". A path with no separator makes LastIndexOf return
                // -1, and Substring then throws.
                string metaPath = commonDown.excelPath.Substring(0, commonDown.excelPath.LastIndexOf(Path.DirectorySeparatorChar)) + "/" + "MACHINETYPE" + ".EDBC";
                Dictionary<string, string> mList = readXMLClass.LoadMachineTypeXML(metaPath);
                if (mList != null && mList.Count > 0 && IsAllTableExist(mList))
                {
                    return true;
                }
            }
            return false;

        }
        //设置TABLE的课程显示方式 主方法
        public void setTabTableCourse(string text)
        {
            // Work runs only on the UI thread; a call from another thread goes through the else
            // branch, which re-enters this method through Invoke with the same text.
            if (!InvokeRequired)
            {
                // Any running worker threads are stopped first, so none of them touch the table
                // while it is cleared and refilled.
                if (!IsThreadsListEmpty)
                {
                    StopThreadsList();
                }
                bool resetJixingFlag = false;
                // In single-machine mode with no model chosen, nowXinghao is set to singleMachine
                // for this rebuild only. nowJixing is also set when xinghaoJixingDic has an entry
                // for it. resetJixingFlag then makes the finally block put both back to "请选择机型".
                if (!singleMachine.Equals("") && !singleMachine.Equals("AllMachines") && nowJixing.Equals("请选择机型") && nowXinghao.Equals("请选择机型"))//单机模式下尚未选择机型时，临时使用单机的机型
                {
                    if (xinghaoJixingDic.ContainsKey(singleMachine))
                    {
                        nowJixing = xinghaoJixingDic[singleMachine];
                    }
                    nowXinghao = singleMachine;
                    resetJixingFlag = true;
                }
            #region//加载会话列表
            // listName is stored before loading, so the 已下载 check below, the summary text and
            // other handlers all see the list now shown.
            listName = text;
            disableBtn();
            //防止表格出现重复项
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                // A missing TableModel is created so that Rows.Add here and Rows.Count in the
                // finally block have a model to work on.
                if (table.TableModel == null)
                    table.TableModel = new TableModel();

                //先恢复课程列表
                getSmartDownList(null,text);

                //课程列表的操作
                table.BeginUpdate();

                // localHasAny is true when the URL download table has any entry; it is passed to
                // addRowToTable with the update times.
                bool localHasAny = false;
                if (commonDown.hastTableHasDownLoadForUrl.Count > 0)
                {
                    localHasAny = true;
                }
                //清除TABLE
                clearTable();

                //获取服务器上最后的更新记录时间
                bool haveSyncLog = true; //有无具体的该值
                // Both dates default to now. They are replaced by SheetNewLastUpdateTime[0] and
                // [1] only when the array exists and its first entry differs from longlongTime.
                // Otherwise, or if indexing throws (for example on a one-item array), haveSyncLog
                // is false, which tells addRowToTable that no server update times are known.
                DateTime courseToday = System.DateTime.Now;
                DateTime courseYesterday = System.DateTime.Now;
                try
                {
                    if (SheetNewLastUpdateTime != null && SheetNewLastUpdateTime[0] != longlongTime)
                    {
                        courseToday = SheetNewLastUpdateTime[0];
                        courseYesterday = SheetNewLastUpdateTime[1];
                    }
                    else
                    {
                        haveSyncLog=false;
                    }
                }
                catch (Exception)
                {
                    haveSyncLog = false;
                }
                // nx is the chosen model with all spaces removed, and it is empty while the
                // placeholder is selected. It is used only by the 已下载 filter below.
                string nx = nowXinghao.Replace(" ", "");
                if (nx.Equals("请选择机型"))
                {
                    nx = "";
                }
                bool isOptionLocal = false;
                // Only lists whose name contains "下载DownLoad;已下载" filter rows by model; every
                // other list shows each unique course.
                if (listName.Contains("下载DownLoad;已下载"))
                {
                    isOptionLocal = true;
                }
                table.TableShowType = TableShowType.DefaultShowEditContent;
                int dic_count = commonDown.selectedSmartDownList.Count;
                // The string from MachineIdsPathSourceIds replaces the commas in MachineIds and is
                // appended once more, so every id, the last one included, is followed by it. For
                // example "A,B" becomes "A<sep>B<sep>", and nx plus the separator can then be
                // searched for in one Contains call.
                string createtimel = common.Util.MachineIdsPathSourceIds();
                for (int j = 0; j < dic_count; j++)
                {
                    SmartDownModel tempDown = commonDown.selectedSmartDownList[j];
                    if (!dic.ContainsKey(tempDown.Course.Url))
                    {
                        string machineIDs = tempDown.Course.MachineIds.Replace(",", createtimel) + createtimel;
                        if (isOptionLocal) //已下载列表按机型过滤
                        {//过滤机型
                            // A course is kept when its ids contain nx followed by the separator.
                            // When nx is "时尚版S1", ids containing "时尚版" followed by the separator
                            // also match, so that model also sees courses tagged with the shorter
                            // name.
                            if (!machineIDs.Contains(nx + createtimel) && !(nx.Equals("时尚版S1") && machineIDs.Contains("时尚版" + createtimel)))
                                continue;
                        }
                        // addRowToTable can return null; such a course is neither added nor
                        // recorded in dic, so a later entry with the same Url still gets a chance
                        // to add a row.
                        Row tempRow = addRowToTable(tempDown, haveSyncLog, localHasAny, courseYesterday, courseToday, "");
                        if (tempRow != null)
                        {
                            dic.Add(tempDown.Course.Url, null);
                            table.TableModel.Rows.Add(tempRow);
                        }
                    }
                }

                showDiskShow(); //更新网盘显示
                UpdateList();//在介绍栏显示表格记录数等
                #endregion
            }
            catch (Exception)
            {
            }
            finally
            {
                #region//表格下方的文件数目
                // The finally block runs whether or not loading threw, so the summary text, the
                // model restore and the table refresh always happen.
                string tempStr;
                // For example, with list "下载DownLoad;已下载", model X, filter 未下载 and 12 rows, the
                // text is "当前情况下，文件总数为：12 (X 未下载)". Other download lists, or any download list
                // with no model, show "(所有机型 ...)" instead. Non-download lists append only the
                // filter text in parentheses, if there is one.
                tempStr = "当前情况下，文件总数为：" + table.TableModel.Rows.Count;
                if (listName != null && listName.StartsWith("下载DownLoad;"))
                {
                    if (nowXinghao!=null &&!nowXinghao.Equals("请选择机型"))
                    {
                        if (listName.StartsWith("下载DownLoad;已下载"))
                        {
                            tempStr += (" (" + nowXinghao + (filterText.Equals("") ? "" : " " +filterText)+ ")");
                        }
                        else
                        {
                           
                            tempStr += (" (所有机型" + (filterText.Equals("") ? "" : " " + filterText) + ")");
                        }
                    }
                    else
                    {
                        tempStr += (" (所有机型" + (filterText.Equals("") ? "" : " " + filterText) + ")");
                    }
                }
                else
                {
                    tempStr += (filterText.Equals("") ? "" : " (" + filterText + ")");
                }
                table.SearchContent = tempStr;
                #endregion

            #region 结束表格拼接后，设置内存重置的相关的东西

                // Undoes the temporary single-machine model set at the start, so the tree and
                // other lists still see that no model was chosen.
                if (!singleMachine.Equals("") && !singleMachine.Equals("AllMachines"))
                {
                    if (resetJixingFlag)//恢复临时设置的机型
                    {
                        nowJixing = "请选择机型";
                        nowXinghao = "请选择机型";
                        resetJixingFlag = false;
                    }
                }
                #endregion

                // RefreshTable runs before EndUpdate; after that, the column widths are fitted and
                // the table is repainted.
                RefreshTable(); //刷新表格
                table.EndUpdate();
                setTableAutoWidth();
                table.Refresh();
            }
            }
            else
            {
                // Invoke blocks the calling thread until the UI-thread rebuild has finished.
                this.Invoke(new SetTableCourseDelegate(setTabTableCourse), new object[] { text });
            }
        }
        #endregion
        #region 课程表格菜单的方法
        public void btnStart_Click(object sender, EventArgs e)
        {
            // A null list is passed here, while the browser request path passes its own parsed
            // download list to StartSelections.
            StartSelections(null);
        }
        public void btnPause_Click(object sender, EventArgs e)
        {
            Pause();
        }
        public void btnRemove_Click(object sender, EventArgs e)
        {
            // Passes false to RemoveWithFileSelections; the Shift+Delete shortcuts call
            // RemoveWithFileSelectionsNoForm instead.
            RemoveWithFileSelections(false);
        }
        public void btnResume_Click(object sender, EventArgs e)
        {
            ResumeSelectionData();
        }
        public void playToolStripMenuItem_Click(object sender, EventArgs e)
        {
            playVideo();
        }
        #endregion
        #region///课程表格的单击单元格（左键）/双击单元格（右键）/按键的响应事件
        /// <summary>
        /// Any exception from the double-click work is swallowed, so it doesn't escape into the
        /// table's event dispatch.
        /// </summary>
        private void table_CellDoubleClick(object sender, XPTable.Events.CellMouseEventArgs e)
        {
            try
            {
                tableCellDoubleClickThread();
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region 表格上下左右键的响应事件
        private void table_CellKeyDown(object sender, CellKeyEventArgs e)
        {//网盘展示时不响应按键
            // While the shared renderer's StrShowType is "net", every key is ignored.
            if (XPTable.Renderers.ImageCellRenderer.StrShowType.Equals("net"))
            {
                return;
            }
            // Ctrl+D starts, Ctrl+S pauses and Ctrl+R resumes. Ctrl+A flips the header check box
            // and runs its click handler. Shift+Delete removes through the no-form path, and plain
            // Delete goes through btnRemove_Click.
            if (e.Control)
            {
                if(e.KeyCode==Keys.D)
                {
                    // Starting is refused while the trash list "下载DownLoad;垃圾箱" is shown.
                    if (listName.Equals("下载DownLoad;垃圾箱"))
                        return;
                    btnStart_Click(null, null);
                }
                else if (e.KeyCode == Keys.S)
                {
                    btnPause_Click(null, null);
                }
                else if (e.KeyCode == Keys.R)
                {
                    btnResume_Click(null, null);
                }
                else if (e.KeyCode == Keys.A)
                {
                    // Checked is flipped by hand because the click handler is called directly and
                    // not by a real click; the disk display is refreshed afterwards.
                    topCheckBox.Checked = !topCheckBox.Checked;
                    topCheckBox_Click(null, null);
                    showDiskShow();

                }
            }
            else if (e.Shift)
            {
                if (e.KeyCode == Keys.Delete)
                {
                    RemoveWithFileSelectionsNoForm();
                }
            }
            else
            {
                if (e.KeyCode == Keys.Delete)
                {
                    btnRemove_Click(null, null);
                }
            }
        }
        /// <summary>
        /// Gives the header check box the same shortcuts as the table, except Ctrl+A and the "net"
        /// display check.
        /// </summary>
        private void topCheckBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyCode == Keys.D)
                {
                    if (listName.Equals("下载DownLoad;垃圾箱"))
                        return;
                    btnStart_Click(null, null);
                }
                else if (e.KeyCode == Keys.S)
                {
                    btnPause_Click(null, null);
                }
                else if (e.KeyCode == Keys.R)
                {
                    btnResume_Click(null, null);
                }
            }
            else if (e.Shift)
            {
                if (e.KeyCode == Keys.Delete)
                {
                    RemoveWithFileSelectionsNoForm();
                }
            }
            else
            {
                if (e.KeyCode == Keys.Delete)
                {
                    btnRemove_Click(null, null);
                }
            }
        }
        #endregion
        #region 菜单标签页里面获取默认值的相关方法
        public string getXinghao()
        {
            return nowXinghao;
        }
        public string getJixing()
        {
            return nowJixing;
        }
        public string getGrade()
        {
            return softMainForm.SelectHelp.Grade;
        }
        public string getPublish()
        {
            return softMainForm.SelectHelp.Publish;
        }   
        #endregion
        #region 菜单标签页下载菜单的代码
        /// <summary>
        /// Mouse coordinates are forwarded to the menu control, which handles hit testing itself.
        /// </summary>
        private void zCMDownload_MouseDown(object sender, MouseEventArgs e)
        {
            zCMDownload.down(e.X, e.Y);
        }
        /// <summary>
        /// Leaving hides the menu and clears isEnterzCMDownload. The timer, tagged "zCMDownload",
        /// ticks after 200 ms and hides the menu again unless the pointer has come back. The
        /// table's selection colour is also reset to SkyBlue.
        /// </summary>
        private void zCMDownload_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                isEnterzCMDownload = false;
                zCMDownload.Visible = false;
                setMenuTimer.Tag = "zCMDownload";
                setMenuTimer.Start();
                table.SelectionBackColor = Color.SkyBlue;
            }
            catch (Exception)
            {
            }
        }
        private void zCMDownload_MouseMove(object sender, MouseEventArgs e)
        {
            // Marks the pointer as inside, so a pending SetMenuTimer tick does not hide the menu.
            isEnterzCMDownload = true;
            zCMDownload.move(e.X, e.Y);

        }
        /// <summary>
        /// Builds the nine-item download filter menu, seeds downloadFilterDic and creates both 200
        /// ms timers. From another thread it polls every 50 ms until the window handle exists,
        /// because BeginInvoke needs one. It then posts itself to the UI thread and returns without
        /// waiting.
        /// </summary>
        public void setContextMenu()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    while (!this.IsHandleCreated)
                    {
                        Thread.Sleep(50);
                    }
                    this.BeginInvoke(new SetContextMenuDelegate(setContextMenu));
                    return;
                }
                Color bgcolor = Color.FromArgb(0, 0, 0);
                // Both check box images are loaded once and cached by key; if GetBackgroundImage
                // fails, null is cached and used as the icon.
                if (!imageDictionary.ContainsKey("checkbox_png"))
                {
                    imageDictionary.Add("checkbox_png", GetBackgroundImage("checkbox.png"));
                }
                if (!imageDictionary.ContainsKey("uncheckbox_png"))
                {
                    imageDictionary.Add("uncheckbox_png", GetBackgroundImage("uncheckbox.png"));
                }
                Image icon = imageDictionary["checkbox_png"];
                Image icon2 = imageDictionary["uncheckbox_png"];
                // All eight status items start with the unchecked icon, and only "全部" gets the
                // checked one.
                ZMenuItem action1 = new ZMenuItem(icon2, this.Font, "未下载", null, bgcolor, 32, false, null);
                ZMenuItem action2 = new ZMenuItem(icon2, this.Font, "正下载", null, bgcolor, 32, false, null);
                ZMenuItem action3 = new ZMenuItem(icon2, this.Font, "已下载", null, bgcolor, 32, false, null);
                ZMenuItem action4 = new ZMenuItem(icon2, this.Font, "已删除", null, bgcolor, 32, false, null);
                ZMenuItem action5 = new ZMenuItem(icon2, this.Font, "暂停下载", null, bgcolor, 32, false, null);
                ZMenuItem action6 = new ZMenuItem(icon2, this.Font, "等待下载", null, bgcolor, 32, false, null);
                ZMenuItem action7 = new ZMenuItem(icon2, this.Font, "新增资料", null, bgcolor, 32, false, null);
                ZMenuItem action8 = new ZMenuItem(icon2, this.Font, "升级资料", null, bgcolor, 32, false, null);
                // Items are added with "全部" at index 0 and the statuses at 1 to 8, in the same
                // order as the stas arrays in clickFilter and resetFilter, which find items by
                // that position.
                ZMenuItem item = new ZMenuItem(icon, this.Font, "全部", null, bgcolor, 32, false, null);
                List<ZMenuItem> list = new List<ZMenuItem>();
                list.Add(item);
                list.Add(action1);
                list.Add(action2);
                list.Add(action3);
                list.Add(action4);
                list.Add(action5);
                list.Add(action6);
                list.Add(action7);
                list.Add(action8);
                zCMDownload.ZList = list;


                // action1 to action8 map to z1 to z8, and "全部" maps to z9; each handler passes the
                // item's list index to clickFilter.
                action1.MouseDown += new EventHandler(this.z1_MouseDown);
                action2.MouseDown += new EventHandler(this.z2_MouseDown);
                action3.MouseDown += new EventHandler(this.z3_MouseDown);
                action4.MouseDown += new EventHandler(this.z4_MouseDown);
                action5.MouseDown += new EventHandler(this.z5_MouseDown);
                action6.MouseDown += new EventHandler(this.z6_MouseDown);
                action7.MouseDown += new EventHandler(this.z7_MouseDown);
                action8.MouseDown += new EventHandler(this.z8_MouseDown);
                item.MouseDown += new EventHandler(z9_MouseDown);
                // Keys are added only when missing, so a repeated call keeps the current flag
                // values. On first setup, "全部" is the only entry set to true.
                if (!downloadFilterDic.ContainsKey("未下载"))
                {
                    downloadFilterDic.Add("未下载", false);
                }
                if (!downloadFilterDic.ContainsKey("正下载"))
                {
                    downloadFilterDic.Add("正下载", false);
                }
                if (!downloadFilterDic.ContainsKey("已下载"))
                {
                    downloadFilterDic.Add("已下载", false);
                }
                if (!downloadFilterDic.ContainsKey("已删除"))
                {
                    downloadFilterDic.Add("已删除", false);
                }
                if (!downloadFilterDic.ContainsKey("暂停下载"))
                {
                    downloadFilterDic.Add("暂停下载", false);
                }
                if (!downloadFilterDic.ContainsKey("等待下载"))
                {
                    downloadFilterDic.Add("等待下载", false);
                }
                if (!downloadFilterDic.ContainsKey("全部"))
                {
                    downloadFilterDic.Add("全部", true);
                }
                if (!downloadFilterDic.ContainsKey("新增资料"))
                {
                    downloadFilterDic.Add("新增资料", false);
                }
                if (!downloadFilterDic.ContainsKey("升级资料"))
                {
                    downloadFilterDic.Add("升级资料", false);
                }
                // The timers are created anew on each call with their Tick handlers attached;
                // setMenuTimer's Tag is set later by the mouse-leave handler.
                setMenuTimer = new FormsTimer();
                this.setMenuTimer.Tick += new EventHandler(this.SetMenuTimer_Tick);
                this.setMenuTimer.Interval = 200;
                stateTimer = new FormsTimer();
                this.stateTimer.Tick += new EventHandler(this.StateTimer_Tick);
                this.stateTimer.Interval = 200;
                // StateTimer_Tick makes the control stored in Tag visible.
                stateTimer.Tag = btnBackPanel;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Each status handler sets filterText for the summary line, then calls clickFilter with
        /// the item's index. autofilterFlag is true for statuses 1 to 6 and false for 新增资料, 升级资料
        /// and 全部.
        /// </summary>
        private void z1_MouseDown(object sender, EventArgs e)
        {
            filterText = "未下载";
            clickFilter(1, "未下载");
            autofilterFlag = true;
        }
        private void z2_MouseDown(object sender, EventArgs e)
        {
            filterText = "正下载";
            clickFilter(2, "正下载");
            autofilterFlag = true;
        }
        private void z3_MouseDown(object sender, EventArgs e)
        {
            filterText = "已下载";
            clickFilter(3, "已下载");
            autofilterFlag = true;
        }
        private void z4_MouseDown(object sender, EventArgs e)
        {
            filterText = "已删除";
            clickFilter(4, "已删除");
            autofilterFlag = true;
        }
        private void z5_MouseDown(object sender, EventArgs e)
        {
            filterText = "暂停下载";
            clickFilter(5, "暂停下载");
            autofilterFlag = true;
        }
        private void z6_MouseDown(object sender, EventArgs e)
        {
            filterText = "等待下载";
            clickFilter(6, "等待下载");
            autofilterFlag = true;
        }
        private void z8_MouseDown(object sender, EventArgs e)
        {
            filterText = "升级资料";
            clickFilter(8, "升级资料");
            autofilterFlag = false;
        }
        private void z7_MouseDown(object sender, EventArgs e)
        {
            filterText = "新增资料";
            clickFilter(7, "新增资料");
            autofilterFlag = false;
        }
        private void z9_MouseDown(object sender, EventArgs e)
        {
            // 全部 clears filterText, so the table summary shows no filter suffix.
            filterText = "";
            clickFilter(0, "全部");
            autofilterFlag = false;
        }
        /// <summary>
        /// Keeps exactly one checked entry in downloadFilterDic. index must be the item's position
        /// in ZList, and status must be a key set by setContextMenu. If status is already checked,
        /// nothing is reloaded. Otherwise the item is redrawn checked and the course list is
        /// reloaded with filterDic cleared; filterFlag is false only for 全部.
        /// </summary>
        public void clickFilter(int index, string status)
        {
            try
            {
                string[] stas = new string[] { "全部", "未下载", "正下载", "已下载", "已删除", "暂停下载", "等待下载" ,"新增资料","升级资料" };
                ZMenuItem tempZ;
                for (int i = 0; i < stas.Length; i++)
                {
                    tempZ = zCMDownload.ZList[i];
                    // The loop stops at the first other checked entry, because only one entry is
                    // ever left checked.
                    if (downloadFilterDic[stas[i]] && !stas[i].Equals(status))
                    {
                        downloadFilterDic[stas[i]] = false;
                        tempZ.Icon = imageDictionary["uncheckbox_png"];
                        break;
                    }
                }
                tempZ = zCMDownload.ZList[index];
                if (!downloadFilterDic[status])
                {
                    tempZ.Icon = imageDictionary["checkbox_png"];
                    downloadFilterDic[status] = true;
                    zCMDownload.Invalidate();
                    zCMDownload.Update();
                    // The y offset is 3 plus the item height times the index; for example, with a
                    // 32-pixel item, index 2 draws at 67.
                    this.zCMDownload.DrawBg(tempZ, index, 3 + tempZ.Height * index);
                    this.setCourseFlag = true;

                    filterDic.Clear();
                    if (status.Equals("全部"))
                    {
                        filterFlag = false;
                    }
                    else
                    {
                        filterFlag = true;
                    }
                    reloadCourseList();
                }
            }
            catch (Exception ex)
            {
                // The string is discarded, so any failure, such as a missing dictionary key, is
                // silently ignored.
                ex.ToString();
            }
        }
        /// <summary>
        /// Makes 全部 the only checked entry and clears filterText if it wasn't checked already. It
        /// also hides the menu and clears filterDic, but it doesn't reload the course list.
        /// </summary>
        private void resetFilter()//重置下载菜单的过滤选项为“全部”
        {
            string[] stas = new string[] { "全部", "未下载", "正下载", "已下载", "已删除", "暂停下载", "等待下载", "新增资料", "升级资料" };
            for (int i = 0; i < stas.Length; i++)
            {
                ZMenuItem tempZ = zCMDownload.ZList[i];
                if (i == 0)
                {
                    if (!downloadFilterDic[stas[i]])
                    {
                        downloadFilterDic[stas[i]] = true;
                        tempZ.Icon = imageDictionary["checkbox_png"];
                        filterText = "";
                    }
                }
                else if (downloadFilterDic[stas[i]])
                {
                    downloadFilterDic[stas[i]] = false;
                    tempZ.Icon = imageDictionary["uncheckbox_png"];
                    break;
                }
            }
            zCMDownload.Visible = false;
            filterDic.Clear();
        }
        #endregion
        #region///菜单标签页的相关基础事件计时器函数
        /// <summary>
        /// Fires once per Start: it hides the menu only when the tag is "zCMDownload" and the
        /// pointer hasn't re-entered, then stops itself.
        /// </summary>
        private void SetMenuTimer_Tick(object sender, EventArgs e)
        {
            if (setMenuTimer.Tag.Equals("zCMDownload") && !isEnterzCMDownload)
            {
                zCMDownload.Visible = false;
            }
            setMenuTimer.Stop();
        }
        /// <summary>
        /// Shows the control held in Tag (btnBackPanel, from setContextMenu) and stops. While Tag
        /// is null, the timer keeps ticking and does nothing.
        /// </summary>
        private void StateTimer_Tick(object sender, EventArgs e)
        {
            if (stateTimer.Tag != null)
            {
                Control tempControl = stateTimer.Tag as Control;
                tempControl.Visible = true;
                stateTimer.Stop();
            }
        }
        #endregion
        #region///直接隐藏网盘
        /// <summary>
        /// Closes the disk popup and the disk menu in the same way as the list switch does, for
        /// callers that only need them hidden.
        /// </summary>
        public void HiddenSynMenu()
        {
            if (diskForShow != null && diskForShow.Visible)
                diskForShow_MouseLeave(null, null);
            if (zCMDisk != null && zCMDisk.Visible)
                zCMDisk_MouseLeave(null, null);
        }  
        #endregion
        #region///获取背景图片资源
        /// <summary>
        /// path is appended straight to picturePath, so picturePath must end with a separator. Any
        /// load failure returns null. Image.FromFile keeps the file open until the image is
        /// disposed.
        /// </summary>
        public Image GetBackgroundImage(string path)
        {
            string imagePath = picturePath + path;
            Image img = null;
            try
            {
                img = Image.FromFile(imagePath);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return img;
        }
        #endregion
        #region///教学视频视图下的选项卡的切换判断
        /// <summary>
        /// Only the "老师" tab shows the teacher panel on top; any other tab hides it and sends it
        /// back. The first call creates it.
        /// </summary>
        private void teachCourseTabPanel_BtnClick(object sender, BtnClickEventArgs e)
        {
            if (e.BtnText.Equals("老师"))
            {
                getTeacherbPanel().BringToFront();
                getTeacherbPanel().Visible = true;
            }
            else
            {
                getTeacherbPanel().SendToBack();
                getTeacherbPanel().Visible = false;
            }
        }
        #endregion
        #region///获取教师选项卡视图
        /// <summary>
        /// Creates the teacher panel on first use: it is 805x180 at the container's origin and gets
        /// a new rich text box and text event handler. disk_pieChart is then brought back above it.
        /// Later calls return the same instance.
        /// </summary>
        public TeacherbPanel getTeacherbPanel()
        {
            if (teacherPanel == null)
            {
                teacherPanel = new TeacherbPanel();
                teacherPanel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
                teacherPanel.BackColor = System.Drawing.Color.White;
                teacherPanel.Name = "teacherPanel";
                panelCourseDetailContainer.Controls.Add(teacherPanel);
                teacherPanel.Size = new System.Drawing.Size(805, 180);
                teacherPanel.Location = new System.Drawing.Point(0, 0);
                inintRichTextBox1();
                teacherPanel.SetRichBoxText+=new SetRichBoxTextEventHandler(teacherPanel_SetRichBoxText);
                teacherPanel.BringToFront();
                disk_pieChart.BringToFront();
            } 
            return teacherPanel;
        }
        /// <summary>
        /// teacherPanel must already exist. Each call adds a new read-only box to the panel and
        /// points richTextBox1 at the newest one.
        /// </summary>
        public void inintRichTextBox1()
        {
            richTextBox1 = new System.Windows.Forms.RichTextBox();
            richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            richTextBox1.BackColor = System.Drawing.Color.White;
            richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            richTextBox1.ForeColor = System.Drawing.SystemColors.WindowText;
            richTextBox1.Name = "richTextBox1";
            richTextBox1.ReadOnly = true;
            richTextBox1.Text = "    ";
            teacherPanel.Controls.Add(richTextBox1);
            richTextBox1.Location = new System.Drawing.Point(202, 53);
            richTextBox1.Size = new System.Drawing.Size(408, 76);
        }
        private void teacherPanel_SetRichBoxText(object sender, SetRichBoxTextEventArgs e)
        {
            // The box is created if it is missing before the event's visibility and text are
            // applied.
            if (richTextBox1 == null)
            {
                inintRichTextBox1();
            }
            richTextBox1.Visible = e.Visible;
            richTextBox1.Text = e.Text;
        }
        #endregion

        #region//接收到浏览器发送的命令，客户端对指定文件进行批量下载到下载列表
        /// <summary>
        /// The request is handled on a new thread so the caller isn't blocked; args[0] must hold
        /// the browser's download URL.
        /// </summary>
        private void ReceivedMessageToDown(string[] args)
        {
            Thread receivedMessageToDownThread = new Thread(ReceivedMessageToDownThread);
            receivedMessageToDownThread.Start(args);
        }
        private void ReceivedMessageToDownThread(object o)
        {
            try
            {
                string[] argsR = (string[])o;
                // If configuration isn't ready, the thread waits 500 ms once and doesn't check
                // again.
                if (commonDown.excelDirectory.Equals(""))
                { 
                    //配置尚未初始化完成时稍等
                    Thread.Sleep(500);
                }
                //解析浏览器传来的下载协议
                ParseDownloadFileFromIEClass parsedFileFromIEClass = new ParseDownloadFileFromIEClass();
                // The URL is parsed into a machine request. OpenDownLoaderForms switches to that
                // machine's model and returns the name data used to build the download list.
                DownloadFileFromIEOneMachineClass downloadFileFromIEOneMachineClass = parsedFileFromIEClass.ParseIEURL(argsR[0]);
                //切换到指定的机型
                string jsondata = OpenDownLoaderForms(downloadFileFromIEOneMachineClass);

                // Waits on this handle, set elsewhere, before starting downloads. The field is
                // then nulled, so later requests don't wait.
                if (autoStartMessage != null)
                {
                    autoStartMessage.WaitOne();
                    autoStartMessage = null;
                }
                ParseArgmentToSmartClass parseArgmentToSmartClass = new ParseArgmentToSmartClass();
                // The download list comes from the name data, the parsed request and
                // excelDirectory, and it is queued through StartSelections.
                List<SmartDownModel> downloadList = parseArgmentToSmartClass.FromDataToSmartDownModel(jsondata, downloadFileFromIEOneMachineClass, commonDown.excelDirectory);
                StartSelections(downloadList);
                // If loadEventOver is set, this thread waits for it before bringing the window
                // forward.
                if (loadEventOver != null)
                {
                    loadEventOver.WaitOne();
                }
                //显示主窗口并切换到正下载列表
                this.Invoke(new DownloaderUserControl.CustomAction(() =>
                {
                    // Restores the window from the tray, maximizes it if minimized and sets
                    // TopMost so it comes to the front. It then switches to the 正下载 view and list.
                    if (softMainForm.isTray)
                    {
                        softMainForm.miShow_Click(null, null);
                    }
                    if (softMainForm.WindowState == FormWindowState.Minimized)
                    {
                        softMainForm.WindowState = FormWindowState.Maximized;
                    }
                    softMainForm.TopMost = true;
                    setTabView("正下载");
                    setTabPanelDown();
                }));
            }
            catch (Exception)
            {
            }
            finally
            {
                // TopMost is reset even after a failure, so the window doesn't stay above others.
                this.Invoke(new DownloaderUserControl.CustomAction(() =>
                {
                    softMainForm.TopMost = false;
                }));
            }
        }
        /// <summary>
        /// Switches the table to the 正下载 list on the UI thread, marshalling through Invoke when
        /// called from elsewhere. It hides the tab strip and stretches the table across Panel1 from
        /// x=1.
        /// </summary>
        private void setTabPanelDown()
        {
            if (!InvokeRequired)
            {
                try
                {
                    #region///产生最终的效果

                    if (diskForShow != null && diskForShow.Visible)
                        diskForShow_MouseLeave(null, null);
                    if (zCMDisk != null && zCMDisk.Visible)
                        zCMDisk_MouseLeave(null, null);
                        // With no model chosen and an empty, "jixing" or "wangge" tree selection,
                        // the first root node is selected and remembered as beforeSelectedNode;
                        // the tree needs at least one root node.
                        if (nowXinghao.Equals("请选择机型"))
                        {
                            if (treeViewDataList.SelectedNode == null || treeViewDataList.SelectedNode.Name.Equals("jixing") || treeViewDataList.SelectedNode.Name.Equals("wangge"))
                            {
                                treeViewDataList.SelectedNode = treeViewDataList.Nodes[0];
                                beforeSelectedNode = treeViewDataList.Nodes[0];
                            }
                        }
                        clearTable();
                        setTableHeader();
                        newTabPanel.Visible = false;
                        table.Left = 1;
                        table.Width = centerSplitContainer.Panel1.Width - 1;
                        topCheckBox.Left = 9;
                        centerSplitContainer.Invalidate();
                        centerSplitContainer.Update();

                        setTabTableCourse("下载DownLoad;正下载");
                        showDiskShow();
                        getTeacherbPanel().Visible = false;
                       
                    #endregion

                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
            else
            {
                this.Invoke(new setTabPanelDownDelegate(setTabPanelDown));
            }
        }
        /// <summary>
        /// Here the path is excelDirectory plus "MACHINETYPE.EDBC" with no separator added, so
        /// excelDirectory must end with one, unlike isExistXinghao, which derives its folder from
        /// excelPath.
        /// </summary>
        public string OpenDownLoaderForms(DownloadFileFromIEOneMachineClass downloadFileFromIEOneMachineClass)
        {
                string metaPath = commonDown.excelDirectory + "MACHINETYPE" + ".EDBC";
            ReadXMLClass tempReadXMLClass = new ReadXMLClass();
                string resultJson = tempReadXMLClass.GetMachineTypeNameFromMachineId(metaPath, downloadFileFromIEOneMachineClass.MachineId);
            selectXinghaoFromIE(resultJson);
              return resultJson;
        }
        /// <summary>
        /// Same metadata check as isSigleTable, but without the single-machine condition.
        /// </summary>
        private bool isExistXinghao()
        {
            string metaPath = commonDown.excelPath.Substring(0, commonDown.excelPath.LastIndexOf(Path.DirectorySeparatorChar)) + "/" + "MACHINETYPE" + ".EDBC";
            Dictionary<string, string> mList = readXMLClass.LoadMachineTypeXML(metaPath);
            if (mList != null && mList.Count > 0 && IsAllTableExist(mList))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// From another thread, it polls every 10 ms until the handle exists, then uses a blocking
        /// Invoke. A matching single-machine name loads that machine's data. Otherwise the model is
        /// selected only when the machine-type metadata exists and IsAllTableExist accepts it.
        /// </summary>
        public void selectXinghaoFromIE(string xinghao)
        {
            if (!InvokeRequired)
            {
                try
                {
                    // The comparison ignores case, so "S1" matches "s1". A null name throws here,
                    // and the catch swallows it.
                    if (!singleMachine.Equals("") && !singleMachine.Equals("AllMachines") && singleMachine.ToLower().Equals(xinghao.ToLower()))//浏览器传来的机型就是单机设定的机型
                    {
                        LoadJixingExcel();
                    }else if (isExistXinghao())
                    {
                        selectXinghao(xinghao);
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
            else
            {
                SelectXinghaoFromIEDelegate selectDelegate = new SelectXinghaoFromIEDelegate(selectXinghaoFromIE);
                while (!this.IsHandleCreated)
                {
                    Thread.Sleep(10);
                }
                this.Invoke(selectDelegate, new object[] { xinghao });
            }
        }
        #endregion
        #region//设置当前工作列表的课件选择项（手动向导画面用
        /// <summary>
        /// 设置当前工作列表的课件选择项
        /// </summary>
        /// <param name="jixing"></param>
        /// <param name="xinghao"></param>
        public void SetXingHaoSelected(string jixing, string xinghao)
        {
            // Clears the shared selection list and the table, stores the new machine and model
            // names and calls disableBtn; the list itself isn't reloaded here.
            commonDown.selectedSmartDownList.Clear();
            clearTable();
            if (!nowXinghao.Equals(xinghao))
            {
                nowXinghao = xinghao;
            }
            if (!nowJixing.Equals(jixing))
            {
                nowJixing = jixing;
            }
            disableBtn();
        }
        #endregion
        #region//访问友邻网站(超链接) 直接打开浏览器

        private void txtDataDescription_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // The link text is also written to the control's Text. It is opened only when it names
            // an existing file, so plain web links are not launched.
            this.Text = e.LinkText;
            if (!this.Text.Equals("")&& File.Exists(e.LinkText))//打开前判断文件是否存在
            {
                Process.Start("iexplore", e.LinkText);
            }
        }
        #endregion
        #region//表格列表左边目录树的操作
        /// <summary>
        /// 双击左边目录树结点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeViewDataList_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            treeViewDataListBeforeExpand(sender, e);
        }
        private void treeViewDataList_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            treeViewDataListBeforeSelect(sender, e);
        }
        private void treeViewDataList_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            treeViewDataListAfterLabelEdit(sender, e);
        }
        private void treeViewDataList_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            string name = e.Node.Name;
            char[] c = new char[] { ';' };
            string[] ss = e.Node.Name.Split(c);
            // Editing is allowed only for node names that start with selfSetStr plus ";" and split
            // into exactly three parts, such as "<selfSetStr>;a;b", or for names starting with the
            // 推荐课程 prefix. Any other edit is cancelled.
            if (!name.StartsWith(selfSetStr + ";") || ss.Length != 3)
            {
                if (!name.StartsWith(RecommandCourseHelp.推荐课程 + ";"))
                {
                    e.CancelEdit = true;
                }
            }
        }
        private void treeViewDataList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // While IsLeaveDiskForShow is false, tree selection changes don't reload the table.
            if (!IsLeaveDiskForShow)
            {
                return;
            }
            treeViewDataListAfterSelect(sender, e);
        }

        private void treeViewDataList_MouseEnter(object sender, EventArgs e)
        {
            // Puts the cursor back to default when the pointer enters the tree.
            if(this.Cursor!=Cursors.Default)
            {
                this.Cursor = Cursors.Default;
            }

        }
        #endregion
        #region//左边目录树获得焦点时的处理
        /// <summary>
        /// 目录树获得焦点时执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void treeViewDataList_GotFocus(object sender, EventArgs e)
        {
            try
            {
                // With no remembered node and a "wangge" or "jixing" list, the selection is
                // cleared.
                if (beforeSelectedNode == null)
                {
                    if (listName.Equals("wangge") || listName.Equals("jixing"))
                        treeViewDataList.SelectedNode = null;
                }
                // When the single-machine node is selected, allPic exists but is hidden, and the
                // table lacks focus, the selection handler is replayed with null arguments.
                // Otherwise the news panel replaces the course detail area.
                if (treeViewDataList.SelectedNode != null && allPic != null && treeViewDataList.SelectedNode.Name.Equals(singleMachine) && !allPic.Visible && !table.Focused)
                {
                    treeViewDataList_AfterSelect(null, null);
                }
                else
                {
                    webNewsPanel.Visible = true;
                    panelCourseDetailContainer.Visible = false;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Overload used without event data: it clears the selection in the same way but always
        /// shows the news panel.
        /// </summary>
        public void treeViewDataList_GotFocus()
        {
            if (beforeSelectedNode == null)
            {
                if (listName.Equals("wangge") || listName.Equals("jixing"))
                    treeViewDataList.SelectedNode = null;
            }
            webNewsPanel.Visible = true;
            panelCourseDetailContainer.Visible = false;
        }
        #endregion
        #region//单击顶部复选框
        private void topCheckBox_Click(object sender, EventArgs e)
        {
            topCheckBoxClick(sender, e);
        }

        /// <summary>
        /// 导出按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            softMainForm.z3_MouseDown(null, null);
        }
        #endregion
        #region//释放所有下载
        public void DisposeAllDownloading()
        {
        }
        #endregion

        private void webNewsBrowser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Backspace stops the embedded browser and sets isUseBackKeyBrowser, and any other key
            // clears it. Ctrl+M, with Control as the only modifier, opens the options through
            // btnOption_Click.
            if (e.KeyData.Equals(System.Windows.Forms.Keys.Back))
            {
                 isUseBackKeyBrowser = true;
                 webNewsBrowser.Stop();
            }
            else
            {
                isUseBackKeyBrowser = false;
            }
            if (e.Modifiers == System.Windows.Forms.Keys.Control && e.KeyCode == System.Windows.Forms.Keys.M)
            {
                btnOption_Click(null, null);
            }
        }

    }
}
