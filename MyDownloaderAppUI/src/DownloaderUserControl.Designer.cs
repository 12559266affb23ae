using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using XPTable.Models;
using XPTable.Editors;
using XPTable.Events;
using XPTable.Extenders;
using XPTable.Renderers;
using System.Collections.Generic;
using MyDownloader.App.SingleInstancing;
using System.IO;
using System.IO.Compression;
using common;
namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl:System.Windows.Forms.UserControl, ISingleInstanceEnforcer
    {
        #region 全局变量

        private void webNewsBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            
            if (this.isUseBackKeyBrowser)
            {
                this.webNewsBrowser.GoBack();
                this.isUseBackKeyBrowser = false;
            }
        }

        public void LazyLoadLogin()
        {
            this.loginUserControl1 = new CommControl.LoginUserControl();
            this.AddLogin();
        }
        /// <summary>
        /// 添加登录控件过程
        /// </summary>
        private void AddLogin()
        {
            if (this.InvokeRequired)
            {
                AddLoginCallBack c = new AddLoginCallBack(this.AddLogin);
                this.Invoke(c);
                return;
            }
            this.splitContainer2.Panel2.Controls.Add(this.loginUserControl1);
            this.loginUserControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.loginUserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.loginUserControl1.InfoComplete = null;
            this.loginUserControl1.Location = new System.Drawing.Point(0, 1);
            this.loginUserControl1.Margin = new System.Windows.Forms.Padding(0);
            this.loginUserControl1.MsgCount = null;
            this.loginUserControl1.Name = "loginUserControl1";
            this.loginUserControl1.OnlineFriendCount = null;
            this.loginUserControl1.Size = new System.Drawing.Size(199, 128);
            this.loginUserControl1.TabIndex = 0;
            this.loginUserControl1.UserMoney = null;
            this.loginUserControl1.UserName = null;
            this.loginUserControl1.UserPassword = null;
            this.loginUserControl1.UserWealth = null;
        }
        /// <summary>
        /// 载入后初始化列大小和行高
        /// </summary>
        private void table_NeedAutoColumnWidth()
        {
            if (this.table.ColumnModel != null && this.table.ColumnModel.Columns.Count > 0)
            {
                setTableAutoWidth();
            }
            if (table.TableShowType == TableShowType.ThreeRow || TableShowType.FourRow == table.TableShowType)
            {
                table.setCountHeight();
            }
        }
        #endregion
    
        #region 联网统计
        private void UpDownInfo(object sender, DownService.UpDownInfoEventArgs e)
        {
            try
            {
                SmartDownModel smartdown = e.Smartdown;
                int downid = int.Parse(smartdown.Course.Id.Replace(".0", "").Trim());
                string username = softMainForm.UserName;
                if (username == null)
                {
                    username = "";
                }
                string ip = new ComputerInfoMgr().GetIpAddress();
                int prodid = 0;
                string xmlPath = commonDown.excelDirectory + "MACHINETYPE.EDBC";
                string machine = getXinghao();
                string idFromXML = new MyDownloader.App.UI.ReadXMLClass().GetMachineIdFromMachineName(xmlPath, machine);
                if (!idFromXML.Equals(""))
                {
                    prodid = int.Parse(idFromXML);
                }
                new Thread(() =>
                {
                    ExcelFileUpdateLibrary.CreateDownlog dlog = new ExcelFileUpdateLibrary.CreateDownlog();
                    dlog.Addbbk_downlog(downid, username, ip, prodid, 0, 1);
                }).Start();
                
            


            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region 上传文件
        /// <summary>
        /// 上传文件
        /// </summary>
        public void UploadFile(string machine, string disk)
        {
            #region 上传文件
            string diskIn = disk + "BBKT900SysInfo_Decypt.udn";

            if (File.Exists(diskIn))
            {
                new Thread(() =>
                {
                    ExcelFileUpdateLibrary.UploadFilesClass uploadFilesClass = new ExcelFileUpdateLibrary.UploadFilesClass();
                    uploadFilesClass.UploadFile(diskIn, machine);
                }).Start();
            }
            
            #endregion
        }
        #endregion
        
        #region 批量同步文件
        private void SynToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                List<SmartDownModel> cids = getSelectedSmartdownByOperator(DownService.ActionDownloaderOperator.OpenFile);
                if (cids.Count == 0)
                {
                    ReadSynIni readIni = new ReadSynIni();
                    SynError(readIni.ReadIniKeys("DownloadModel", "NotChoseFileForWillSyn"));
                    return;
                }
                if (softMainForm.usbInfo.OurUSBDisk != null && softMainForm.usbInfo.OurUSBDisk.Count == 1
                    && (softMainForm.usbInfo.RemoveUSBDisk == null || softMainForm.usbInfo.RemoveUSBDisk.Equals("")))
                {
                    //在非双击的情况下进行的ctr+c

                    listCheck = getSelectedSmartdownByOperator(DownService.ActionDownloaderOperator.OpenFile);

                    //同步时的显示
                    LblSynFileToSynFormRefresh("syning");
                    if (softMainForm.synWork == null)
                    {
                        softMainForm.synWork = new common.SynWork();
                        softMainForm.synWork.SynError += new common.SynWork.SynErrorEventHandler(softMainForm.synWork_SynError);
                    }
                    if (firstSyn)
                    {
                        firstSyn = false;
                        softMainForm.synWork.SynOver += new common.SynWork.SynOverEventHandler(synWork_SynOver);
                        softMainForm.synWork.SynShow += new common.SynWork.SynShowEventHandler(synWork_SynShow);
                        DownSynProgress();
                    }
                    RemoveTableCheckSelectionItem();
                    RemoveTableSelectionItem();
                    foreach (string disk in softMainForm.usbInfo.OurUSBDisk.Keys)
                    {

                        SynThreadInfo sti = new SynThreadInfo(disk + ":\\", softMainForm.usbInfo.OurUSBDisk[disk], listCheck);
                        Thread thread = new Thread(new ParameterizedThreadStart(synAddThread));
                        thread.Start(sti);
                        break;
                    }
                    ShowSynProgress = true;
                }
                else
                {
                    isDoubleClickSyn = false;
                    zCMDiskShow(200, 300, 230, 8, 304,0);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 多线程：同步文件到盘下
        /// </summary>
        /// <param name="o"></param>
        private void synAddThread(object o)
        {
            try
            {
                SynThreadInfo sti = (SynThreadInfo)o;
                softMainForm.syningShow = true;
                //选中的批量文件同步
                if (sti.id == "")
                {

                    for (int i = 0; i < sti.files.Count; i++)
                    {
                        if (this.lblSynFileToSynForm.Text == "")
                        {
                            LblSynFileToSynFormRefresh("syning");
                            ShowSynProgress = true;
                        }
                        //这里是文件夹同步需要的文件名
                        softMainForm.synWork.AddSynList(sti.type, sti.files[i].Course.Id, sti.disk, sti.files[i].Course.FileName, false);
                        //软件关闭期间完成了一些文件
                        //判断dic中有没有这个文件的同步记录
                        softMainForm.changeSynPcTabal(sti.files[i].Course.Id, sti.disk);
                    }
                }
                else//单击侧简进入单文件同步
                {

                    softMainForm.synWork.AddSynList(sti.type, sti.id, sti.disk, sti.name, false);

                    //修改BBKT900SysInfo_Decrypt_true.xml中需要修改的节点
                    softMainForm.changeSynPcTabal(sti.id, sti.disk);
                }
                softMainForm.syningShow = false;
            }
            catch (Exception)
            {
                softMainForm.syningShow = false;
            }
        }
        #endregion
        #region 同步进度的事件的自定义处理：SynOverEventArges
        /// <summary>
        /// 当全部同步完成时，弹出下载器软件界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void synWork_SynOver(object sender, common.SynWork.SynWorkOverEventArges e)
        {
            if (e.Disk.Equals(""))
            {
                lock (this.synProgressLock)
                {
                    try
                    {
                        this.ShowSynProgress = false;
                        Thread.Sleep(300);
                        DownSynProgressVisible();
                        LblSynFileToSynFormRefresh("");
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// 显示同步进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void synWork_SynShow(object sender, common.SynWork.SynWorkShowEventArges e)
        {
            if (!this.DownSynProgress1.Visible)
            {
                this.DownSynProgress1.isStop = true;

            }
            if (BBKEDUSoftApp.ClickOperatorCommandGlobal.judgeClickMenu == BBKEDUSoftApp.ClickOperatorCommand.Download)
            {
                lock (this.synProgressLock)
                {
                    //显示进度界面
                    if (this.ShowSynProgress)
                    {
                        downSynProgressVisible(cutString(e.Source, 28, false), cutString(e.Disk + e.Destination, 28, false), e.FileDegree.ToString(), e.FileDegree, e.TotalDegree.ToString(), e.TotalDegree);
                    }
                }
            }
        }
        private string cutString(string data, int needLongth, bool yingHao)
        {
            string returnData = data.Length > needLongth ? data.Substring(0, needLongth - 3) + "..." : data;
            if (yingHao)
            {
                return "“ " + returnData + " ”";
            }
            else
            {
                return returnData;
            }
        }
        
        /// <summary>
        /// 进入同步进度的弹出窗体
        /// </summary>
        private void downSynProgressVisible(string second, string label2, string progress, int progressN, string progress1, int progress1N)
        {
            if (!this.InvokeRequired)
            {
                try
                {
                    //在同步进度窗体中显示文件名，目标盘等
                    if (second != null)
                    {
                        this.DownSynProgress1.labelSecond.Text = second;
                    }
                    if (label2 != null)
                    {
                        this.DownSynProgress1.label2.Text = label2;
                    }
                    if (progress != null && progress1 != "-1")
                    {
                        this.DownSynProgress1.labelForProgress.Text = progress + "%";
                    }
                    if (progressN != -1)
                    {
                        this.DownSynProgress1.xpProgressBar.Position = progressN;
                    }
                    if (progress1 != null && progress1 != "-1")
                    {
                        this.DownSynProgress1.label1.Text = progress1 + "%";
                    }
                    if (progress1N != -1)
                    {
                        this.DownSynProgress1.xpProgressBar1.Position = progress1N;
                    }
                    if (this.softMainForm.synWork != null && this.softMainForm.synWork.synToAllDisk.Count != 0 && this.softMainForm.synWork.synToAllDisk.ContainsKey(label2.Substring(0, 3)))
                    {

                        this.DownSynProgress1.Visible = true;
                    }
                    if (progress1N >= 100)
                    {
                        this.DownSynProgress1.Visible = false;
                    }

                }
                catch (Exception)
                {
                }
            }
            else
            {
                DownSynProgressVisibleDelegate d = new DownSynProgressVisibleDelegate(downSynProgressVisible);
                while (!this.IsHandleCreated)
                {
                }
                this.DownSynProgress1.BeginInvoke(d, new object[] { second, label2, progress, progressN, progress1, progress1N });
            }
        }
        /// <summary>
        /// 多线程的操作：退出进度条窗体
        /// </summary>
        private void DownSynProgressVisible()
        {
            if (!this.InvokeRequired)
            {
                try
                {
                    this.DownSynProgress1.Visible = false;
                }
                catch (Exception)
                {
                }
            }
            else
            {
                DownSynProgressUnVisibleDelegate d = new DownSynProgressUnVisibleDelegate(DownSynProgressVisible);
                while (!this.IsHandleCreated)
                {
                }
                this.BeginInvoke(d);
            }
        }
        #endregion
        #region 下载完成删除文件处理
        /// <summary>
        /// 将同步完成的文件写入配置文件中
        /// </summary>
        /// <param name="o"></param>
        private void DelSynFinishConfigXMLThread(object o)
        {
            try
            {
                Dictionary<string, string> synFileInfos = (Dictionary<string, string>)o;
                synFileInfo sfile = new synFileInfo();
                foreach (string fileid in synFileInfos.Keys)
                {
                    sfile.delFinishSynFileInfo(synFileInfos[fileid].ToString(), 2, fileid);
                }
                sfile.SetFinishSynFileInfoThread(oldDiskPath);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 删除已删除的同步文件信息：更新BBKT900SysInfo_Decrypt.xml文件里的文件信息
        /// </summary>
        private void DeleteSysCurrentPcFileInfoEvent(object sender, DownService.DownloaderUserControlEventArgs e)
        {
            DeleteSysCurrentPcFileInfo(e.DeleteFileIdList);
        }


        /// <summary>
        /// 删除已删除的同步文件信息：更新BBKT900SysInfo_Decrypt.xml文件里的文件信息
        /// </summary>
        /// <param name="deleteFileIdList"></param>
        public void DeleteSysCurrentPcFileInfo(List<string> deleteFileIdList)
        {
            if (!this.InvokeRequired)
            {
                softMainForm.deleteSysCurrentPcFileInfo(deleteFileIdList);
            }
            else
            {
                DeleteSysCurrentPcFileInfoDelegate d = new DeleteSysCurrentPcFileInfoDelegate(DeleteSysCurrentPcFileInfo);
                while (!this.IsHandleCreated)
                {
                }
                this.BeginInvoke(d, new object[] { deleteFileIdList });
            }


        }
        #endregion
        #region DownloaderUserControl2类中事件触发处理
        private void AskForAutoSysForm(string name,string fileMachineIds)
        {
            if (!this.InvokeRequired)
            {
                try
                {
                    if (NeedAutoSys == 0)
                    {
                        using (CommControl.MyMessageBox msgForm = new CommControl.MyMessageBox())
                        {
                            string tempName = "“" + name.Substring(name.LastIndexOf("\\") + 1);
                            if (tempName.Length > 26)
                            {
                                tempName = tempName.Substring(0, 26) + "…";
                            }
                            tempName += "” 已下载并解压完成，是否自动同步到您的机器？";
                            string[] machineids;//fileMachineIds可能是干扰信息字符串或包含了采集平台需要的集合@#@#@#@#@#@管理和@#目录集合用的是@#@#
                            if (fileMachineIds.Contains("@#@#"))
                            {
                                machineids = fileMachineIds.Split(common.Util.MachineIdsPathSourceIdsSplit(), StringSplitOptions.RemoveEmptyEntries);
                            }
                            else
                            {
                                machineids = fileMachineIds.Split(',');
                            }
                            SynDisk = new CommControl.MyButton();
                            SynDisk.BackgroundImage = GetBackgroundImage("MyMessage_combobox.png");
                            SynDisk.Selectable = false;
                            SynDisk.FlatAppearance.BorderSize = 0;
                            SynDisk.FlatStyle = FlatStyle.Flat;
                            SynDisk.Location = new Point(160, 150);
                            SynDisk.Size = new System.Drawing.Size(200, 25);
                            SynDisk.TextAlign = ContentAlignment.MiddleLeft;
                            ContextMenuStrip disks = new ContextMenuStrip();
                            disks.AutoSize = false;
                            disks.ShowImageMargin = false;
                            disks.RenderMode = ToolStripRenderMode.Professional;
                            disks.BackColor = Color.White;
                            if (isAllMachine())
                            {
                                #region 软装盘
                                foreach (string disk in softMainForm.usbInfo.OurUSBDisk.Keys)
                                {
                                    if(fileMachineIds.Contains(softMainForm.usbInfo.OurUSBDisk[disk]))
                                    {
                                        string btnStrDisk = softMainForm.usbInfo.OurUSBDisk[disk] + "  " + disk + ":盘";
                                        System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem();
                                        item.Text = btnStrDisk;
                                        item.Height = 35;
                                        item.Click += new EventHandler(diskItem_Click);
                                        disks.Items.Add(item);
                                    }
                                    
                                }
                                #endregion
                                #region 外接盘
                                for (int i = 0; i < softMainForm.usbInfo.RemoveUSBDisk.Length; i++)
                                {
                                    string btnStrDisk = "外接卡  " + softMainForm.usbInfo.RemoveUSBDisk[i] +":盘";

                                    System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem();
                                    item.Text = btnStrDisk;
                                    item.Height = 35;
                                    for (var j = 0; j < machineids.Length; j++)
                                    {
                                        System.Windows.Forms.ToolStripMenuItem subitem = new System.Windows.Forms.ToolStripMenuItem();
                                        subitem.Text = machineids[j];
                                        subitem.BackColor = Color.White;
                                        item.DropDownItems.Add(subitem);
                                        subitem.Click += new EventHandler(canUsefile_Click);
                                    }
                                   
                                    disks.Items.Add(item);
                                }
                                #endregion
                                if (disks.Items == null || disks.Items.Count == 0)
                                {
                                    canAutoSys = 2;
                                    return;
                                }
                                if (!disks.Items[0].ToString().Contains("外接卡"))
                                {
                                    SynDisk.Text = disks.Items[0].ToString();
                                    AutoSysMachineName = disks.Items[0].Text.Substring(0, disks.Items[0].Text.IndexOf(" "));
                                    AutoSysPath = disks.Items[0].Text.Substring(disks.Items[0].Text.LastIndexOf(" ") + 1, disks.Items[0].Text.Length - disks.Items[0].Text.LastIndexOf(" ") - 2) + "\\";
                                }
                                else
                                {
                                    //获取第一个外接盘的第一个可用机型
                                    AutoSysMachineName = machineids[0];
                                    AutoSysPath = disks.Items[0].ToString().Substring(disks.Items[0].ToString().LastIndexOf(" ") + 1, disks.Items[0].ToString().Length - disks.Items[0].ToString().LastIndexOf(" ") - 2) + "\\";
                                   
                                    SynDisk.Text = AutoSysMachineName + "  " + disks.Items[0].Text;
                                }

                            }
                            else
                            {
                                //获取可用机型
                                string xinghao = System.Windows.Forms.Application.StartupPath+"/Config/EDBLKData/SINGLEMACHINETYPE.EDBC";
                                string machineId = "";
                                #region 比较当前可用机型
                                if (System.IO.File.Exists(xinghao))
                                {
                                    string filemaid = ReadSingleMachineType(xinghao);
                                    if (filemaid != null && !filemaid.Equals(""))
                                    {
                                        machineId = filemaid;
                                    }
                                }
                                #endregion
                                #region  软装盘
                                foreach (string disk in softMainForm.usbInfo.OurUSBDisk.Keys)
                                {
                                    if (machineId == softMainForm.usbInfo.OurUSBDisk[disk])
                                    {
                                        string btnStrDisk = softMainForm.usbInfo.OurUSBDisk[disk] + "  " + disk + ":盘";
                                        System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem();
                                        item.Text = btnStrDisk;
                                        item.Height = 35;
                                        
                                        item.Click += new EventHandler(diskItem_Click);
                                        disks.Items.Add(item);
                                    }
                                    
                                }
                                #endregion
                                #region 外接盘
                                for (int i = 0; i < softMainForm.usbInfo.RemoveUSBDisk.Length; i++)
                                {
                                    string btnStrDisk = "外接卡  " + softMainForm.usbInfo.RemoveUSBDisk[i] + ":盘";
                                    System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem();
                                    item.Text = btnStrDisk;
                                    
                                    item.Height = 35;

                                    System.Windows.Forms.ToolStripMenuItem subitem = new System.Windows.Forms.ToolStripMenuItem();
                                    subitem.Text = machineId;
                                    subitem.BackColor = Color.White;
                                    item.DropDownItems.Add(subitem);
                                    subitem.Click += new EventHandler(canUsefile_Click);
                                    disks.Items.Add(item);
                                }
                                #endregion
                                if (disks.Items == null || disks.Items.Count == 0)
                                {
                                    canAutoSys = 2;
                                    return;
                                }
                                if (!disks.Items[0].ToString().Contains("外接卡"))
                                {
                                    SynDisk.Text = disks.Items[0].ToString();
                                    AutoSysMachineName = disks.Items[0].Text.Substring(0, disks.Items[0].Text.IndexOf(" "));
                                    AutoSysPath = disks.Items[0].Text.Substring(disks.Items[0].Text.LastIndexOf(" ") + 1, disks.Items[0].Text.Length - disks.Items[0].Text.LastIndexOf(" ") - 2) + "\\";
                                }
                                else
                                {
                                    //获取第一个外接盘的第一个可用机型
                                    AutoSysMachineName = machineId;
                                    AutoSysPath = disks.Items[0].ToString().Substring(disks.Items[0].ToString().LastIndexOf(" ") + 1, disks.Items[0].ToString().Length - disks.Items[0].ToString().LastIndexOf(" ") - 2) + "\\";

                                    SynDisk.Text = AutoSysMachineName + "  " + disks.Items[0].Text;
                                }
                            }

                            disks.Size = new Size(200, 25 * disks.Items.Count);
                            ContextMenuStrip = disks;
                            SynDisk.MouseDown += new MouseEventHandler(SynDisk_Click);
                            Label hint = new Label();
                            hint.BackColor = Color.White;
                            hint.Text = "请选择目标盘：";
                            hint.Location = new Point(70, 155);
                            msgForm.Controls.Add(SynDisk);
                            msgForm.Controls.Add(hint);
                            msgForm.show(tempName, true, true, null, "不再提示");

                            if (msgForm.Message.Returnflag)
                            {
                                if (msgForm.Message.NoAskFlag)
                                {

                                    NeedAutoSys = 1;   //1 表示自动完成同步下载和解压
                                    downFinishedSyn = true;
                                }
                                canAutoSys = 1;
                            }
                            else
                            {
                                if (msgForm.Message.NoAskFlag)
                                {
                                    NeedAutoSys = 2;       //2  表示不自动同步
                                    downFinishedSyn = false;
                                    common.DownQueueSynSettingIni readIni = new common.DownQueueSynSettingIni();
                                    readIni.WriteQueueIni("DownloadFinishedSyn", "SynOrNo", "false");//所有的都修改
                                }
                                canAutoSys = 2;
                            }
                        }
                    }
                    else
                    {


                        if (NeedAutoSys == 1)               //1 表示自动完成同步下载和解压
                        {
                            canAutoSys = 1;
                            downFinishedSyn = true;
                        }
                        else if (NeedAutoSys == 2)
                        {
                            canAutoSys = 2;       //2  表示不自动同步
                            downFinishedSyn = false;
                            common.DownQueueSynSettingIni readIni = new common.DownQueueSynSettingIni();
                            readIni.WriteQueueIni("DownloadFinishedSyn", "SynOrNo", "false");//所有的都修改
                        }
                        else
                        {
                            canAutoSys = 1;
                        }

                    }

                }
                catch (Exception)
                {
                    canAutoSys = 2;
                }
            }
            else
            {
                AskForAutoSysFormDelegate d = new AskForAutoSysFormDelegate(AskForAutoSysForm);
                while (!this.IsHandleCreated)
                {
                }
                this.BeginInvoke(d, name,fileMachineIds);
            }


        }
        /// <summary>
        /// 自动同步的机型选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void canUsefile_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.ToolStripMenuItem itemm = (System.Windows.Forms.ToolStripMenuItem)sender;
            string text = itemm.Text;
            AutoSysMachineName = text;

            string diskText = itemm.OwnerItem.Text;
            AutoSysPath = diskText.ToString().Substring(diskText.LastIndexOf(" ") + 1, diskText.Length - diskText.LastIndexOf(" ") - 2) + "\\";
            SynDisk.Text = text + "  " + diskText;
        }
         /// <summary>
        /// 自动同步的目录选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void diskItem_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.ToolStripMenuItem item = (System.Windows.Forms.ToolStripMenuItem)sender;
            SynDisk.Text = item.Text;
            string diskText = item.Text;
            AutoSysPath = diskText.ToString().Substring(diskText.LastIndexOf(" ") + 1, diskText.Length - diskText.LastIndexOf(" ") - 2) + "\\";
            AutoSysMachineName = diskText.Substring(0, diskText.IndexOf(" "));
        }
        private void SynDisk_Click(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                System.Drawing.Point p = new System.Drawing.Point(0, 25);
                Button button = (Button)sender;
                ContextMenuStrip.Show(button, p);
            }
        }
        #endregion
        /// <summary>
        /// 设置同步提示标签的文字
        /// </summary>
        /// <param name="fileName"></param>
        public void LblSynFileToSynFormRefresh(string fileName)
        {
            lock (lblSynFileToSynForm)
            {
                if (lblSynFileToSynForm != null)
                {
                    if (!lblSynFileToSynForm.InvokeRequired)
                    {
                        try
                        {
                            lblSynFileToSynForm.Text = fileName;

                        }
                        catch (Exception)
                        {

                        }
                    }
                    else
                    {
                        try
                        {
                            LblSynFileToSynFormDelegate d = new LblSynFileToSynFormDelegate(LblSynFileToSynFormRefresh);
                            while (!this.IsHandleCreated)
                            {
                                Thread.Sleep(50);
                            }
                            this.BeginInvoke(d, fileName);
                        }
                        catch (Exception)
                        {
                        }

                    }
                }
            }
        }
        public string DiskRootDirectory
        {
            get { return diskRootDirectory; }
            set { diskRootDirectory = value; }
        }
        #region 识别卡盘修改同步逻辑
        /// <summary>
        /// 同步完成时间线程
        /// </summary>
        /// <param name="o"></param>
        private void SetFinishSynFileInfoThread(object o)
        {
            try
            {
                string fileinfos = o.ToString();
                string[] comparefileinfos = fileinfos.Split(common.Util.DownloadFinishSynSplit(), StringSplitOptions.RemoveEmptyEntries);
                synFileInfo sfile = new synFileInfo();

                string fileId = comparefileinfos[1];
                if (IsAutoSys)//自动同步
                {
                    sfile.setFinishSynFileInfo(comparefileinfos[0], AutoSysPath, fileId, true);
                    IsAutoSys = false;
                }
                else
                {
                    sfile.setFinishSynFileInfo(comparefileinfos[0], DiskRootDirectory, fileId, true);
                }





            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 传过来diskName，为了修改卡盘图标用.同时，恢复zcm的图标
        /// </summary>
        /// <param name="diskName"></param>
        private void SendDiskNameInfo(string diskName)
        {
            diskNameForSyn = diskName;
            diskNameForSyn_BackToSyn = diskName;
            if (diskForShow != null)
            {
                try
                {
                    //释放一些资源文件
                    IsLeaveDiskForShow = false;
                    diskForShow.Visible = false;
                    diskForShow.Refresh();
                    zCMDisk.Visible = false;
                    zCMDisk.Refresh();
                    this.Refresh();
                    diskForShow.MouseEnter -= new EventHandler(diskForShow_MouseEnter);
                    diskForShow.MouseLeave -= new EventHandler(diskForShow_MouseLeave);
                    diskForShow.disposeChild();
                    diskForShow = null;
                    IsLeaveDiskForShow = true;
                }
                catch
                {
                    IsLeaveDiskForShow = true;
                }
            }
            if (this.zCMDisk != null)
            {
                this.zCMDisk.Visible = false;
            }
            this.clickItemForSyn(diskName);
        }
        #endregion
    }
}
