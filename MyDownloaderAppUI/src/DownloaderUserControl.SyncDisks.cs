/*
 * Syncs the download items the user has selected to a connected device disk or to its external
 * card, and shows sync progress. clickItemForSyn turns a clicked drive letter into a device name
 * using the softMainForm.usbInfo dictionaries. It subscribes to the shared SynWork events once,
 * then starts synAddThread on a new thread. For a drive it does not recognise, it first asks the
 * user to pick a model. showAllDiskInSyn must run before that click: it fills listCheck,
 * listDiskSyn and the entries of zCMDisk.ZList. The hover handlers build and tear down the
 * diskForShow popup from listDiskSyn. RemoveFromFileManger removes downloads by local path,
 * deletes files no download owns, saves the persisted list and refreshes the tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Text;
using System.Reflection;
using System.Windows.Forms;
using MyDownloader.Core;
using CommControl;
using System.Drawing;
using System.Data.SqlClient;
using System.Web;
using System.Xml;
using System.Windows.Forms.VisualStyles;
using System.Threading;
using System.IO;
using MyDownloader.DownService;
using BBKEDUSoftApp;
using common;
using GARRANIXDepressLibrary;
using System.Xml.XPath;


  namespace MyDownloader.App.UI
{
    public partial  class DownloaderUserControl : UserControl,SingleInstancing.ISingleInstanceEnforcer
    {
       
        #region 同步程序 SynControl代码程序

        /// <summary>
        /// Only the first character of disk, upper-cased, is used as the drive letter. A letter
        /// counts as known when it is a key of OurUSBDisk or a card letter stored as a value in
        /// UsbDiskLink; any other letter goes to the model-choice branch.
        /// </summary>
        private void clickItemForSyn(string disk) //单击目录，执行同步
        {
            string diskName = "";
            bool diskNewHasShow=false;
            // UsbDiskLink maps a device letter to its linked card letter. If the clicked letter is
            // a card, the owning device's name is taken instead. For example, with UsbDiskLink
            // {G:H}, clicking "h:\" gives diskName = OurUSBDisk["G"]; if several links match, the
            // last one wins.
            foreach (string newDisk in softMainForm.usbInfo.UsbDiskLink.Keys)
            {
                if (softMainForm.usbInfo.UsbDiskLink[newDisk].Equals(disk.Substring(0, 1).ToUpper()))
                {
                    diskName = softMainForm.usbInfo.OurUSBDisk[newDisk];
                    diskNewHasShow = true;
                }
            }
            if (softMainForm.usbInfo.OurUSBDisk.ContainsKey(disk.Substring(0, 1).ToUpper())||diskNewHasShow)
            {
                // A direct match in OurUSBDisk overrides a name found through a card link.
                if (softMainForm.usbInfo.OurUSBDisk.ContainsKey(disk.Substring(0, 1).ToUpper()))
                {
                    diskName = softMainForm.usbInfo.OurUSBDisk[disk.Substring(0, 1).ToUpper()];
                }
                // A known letter whose stored name is empty is reported through SynError with a
                // message read from the ini file, and nothing is synced.
                if (diskName == "")
                {
                    ReadSynIni readSynIni = new ReadSynIni();
                    SynError(readSynIni.ReadIniKeys("DownloadModel", "canNotFindTheDisk"));
                    return;
                }
                // listCheck is filled by showAllDiskInSyn; an empty list stops here with an
                // ini-read error message.
                if (listCheck.Count == 0)
                {
                    ReadSynIni readSynIni = new ReadSynIni();
                    SynError(readSynIni.ReadIniKeys("DownloadModel", "NotChoseFileForWillSyn"));
                    return;
                }
                LblSynFileToSynFormRefresh("syning");
                // One SynWork is kept on softMainForm and created lazily. Its SynError handler is
                // attached only when it is created, so repeated clicks do not stack that handler.
                if (softMainForm.synWork == null)
                {
                    softMainForm.synWork = new SynWork();
                    softMainForm.synWork.SynError += new SynWork.SynErrorEventHandler(softMainForm.synWork_SynError);
                }
                // firstSyn guards the SynOver/SynShow subscriptions and the progress-panel
                // creation. While it stays false, later syncs add no duplicate handlers and build
                // no second panel.
                if (firstSyn)
                {
                    firstSyn = false;
                    softMainForm.synWork.SynOver += new SynWork.SynOverEventHandler(synWork_SynOver);
                    softMainForm.synWork.SynShow += new SynWork.SynShowEventHandler(synWork_SynShow);
                    DownSynProgress();
                }
                // A double-click sync sends the single item named by doubleClickSynId and
                // doubleClickSynName rather than listCheck. The table selections are not cleared
                // on this path.
                if (isDoubleClickSyn && doubleClickSynId!="" && doubleClickSynName!=null)
                {
                    SynThreadInfo synThreaddoubleInfo = new SynThreadInfo(disk, diskName, doubleClickSynId, doubleClickSynName);
                    // The sync runs on a separate thread so this UI handler returns immediately;
                    // synAddThread receives the SynThreadInfo as its object argument.
                    Thread thread = new Thread(new ParameterizedThreadStart(synAddThread));
                    thread.Start(synThreaddoubleInfo);
                    ShowSynProgress = true;
                }
                else
                {
                    // The checked and selected rows are cleared before the thread is given
                    // listCheck.
                    RemoveTableCheckSelectionItem();
                    RemoveTableSelectionItem();
                    SynThreadInfo synThreadInfo = new SynThreadInfo(disk, diskName, listCheck);
                    Thread thread = new Thread(new ParameterizedThreadStart(synAddThread));
                    thread.Start(synThreadInfo);
                    ShowSynProgress = true;
                }
            }
            else
            {
                // Unknown drive: when canChioceType is true the user is asked for a model;
                // otherwise the synType stored by an earlier choice is reused without asking.
                if (canChioceType)
                {
                    MyMessageBox myMessageBox = new MyMessageBox();
                    try
                    {
                        // SynDisk is a new button placed inside the message box. It shows the
                        // current model, or the prompt text while synType is still empty.
                        SynDisk = new MyButton();
                        SynDisk.BackgroundImage = GetBackgroundImage("MyMessage_combobox.png");
                        SynDisk.Selectable = false;
                        SynDisk.FlatAppearance.BorderSize =0 ;
                        SynDisk.FlatStyle = FlatStyle.Flat;
                        SynDisk.Location = new Point(160, 150);
                        SynDisk.Size = new Size(200, 25);
                        SynDisk.BackColor = Color.Azure;
                        SynDisk.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                        if (synType.Equals(""))
                        {
                            SynDisk.Text = "请点击这里并选择机型！";
                        }
                        else {
                            SynDisk.Text = synType;
                        }
                        // Each item's Click goes to DownloaderUserControl_Click, which stores the
                        // item text in synType and copies it to the SynDisk label.
                        ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
                       
                        contextMenuStrip.AutoSize = false;
                        contextMenuStrip.ShowImageMargin = false;
                        contextMenuStrip.RenderMode = ToolStripRenderMode.Professional;
                        contextMenuStrip.BackColor = Color.White; 
                        // When isAllMachine is true, the menu gets the fixed list of model names.
                        // Otherwise it gets at most one entry, read from SINGLEMACHINETYPE.EDBC,
                        // and it is empty if that file is missing or yields null or "".
                        if (isAllMachine()) //目录中是否存在MACHINETYPE.EDBC
                        {
                            contextMenuStrip.Items.Add("E50");
                            contextMenuStrip.Items.Add("E9000");
                            contextMenuStrip.Items.Add("T2000");
                            contextMenuStrip.Items.Add("BOOK3");
                            contextMenuStrip.Items.Add("BOOK2");
                            contextMenuStrip.Items.Add("视频学习机H3");
                            contextMenuStrip.Items.Add("视频学习机H2");
                            contextMenuStrip.Items.Add("视频学习机H1");
                            contextMenuStrip.Items.Add("时尚版S1");
                            contextMenuStrip.Items.Add("9688");
                            contextMenuStrip.Items.Add("9588");
                            contextMenuStrip.Items.Add("9388");
                            contextMenuStrip.Items.Add("T900");
                            contextMenuStrip.Items.Add("T800");
                            contextMenuStrip.Items.Add("T600");
                            contextMenuStrip.Items.Add("T500+");
                            contextMenuStrip.Items.Add("T500A");
                            contextMenuStrip.Items.Add("T500");
                            contextMenuStrip.Items.Add("T400");
                            contextMenuStrip.Items.Add("T300");
                            contextMenuStrip.Items.Add("T200");
                        }
                        else //读取SINGLEMACHINETYPE.EDBC里面的值进行设置
                        {
                            string singleMachineTypeFileName = Application.StartupPath + @"\Config\EDBLKData\SINGLEMACHINETYPE.EDBC";
                            if (File.Exists(singleMachineTypeFileName))
                            {
                                string singleMachineTypeValue = ReadSingleMachineType(singleMachineTypeFileName);
                                if (singleMachineTypeValue != null && !singleMachineTypeValue.Equals(""))
                                {
                                    contextMenuStrip.Items.Add(singleMachineTypeValue);
                                }
                            }

                        }

                        // The height allows 25 px per item; for example, the 21-item list gives
                        // 200×525, and an empty menu gets height 0.
                        contextMenuStrip.Size = new Size(200, 25 * contextMenuStrip.Items.Count);
                        for (int i = 0; i < contextMenuStrip.Items.Count; i++)
                        {
                            contextMenuStrip.Items[i].Click += new EventHandler(DownloaderUserControl_Click);
                        }
                        // The menu is assigned to this control's own ContextMenuStrip property,
                        // replacing whatever was set there before.
                        ContextMenuStrip = contextMenuStrip;
                        // The handler is wired to MouseDown rather than Click.
                        SynDisk.MouseDown += new MouseEventHandler(SynDisk_Click);
                        myMessageBox.Controls.Add(SynDisk);
                        myMessageBox.show("请选择您的机型！", false, true, null, "不再提示");
                        // Returnflag and NoAskFlag are read after show. Confirming with no model
                        // chosen aborts. Confirming with a model and the "不再提示" box ticked clears
                        // canChioceType, so later unknown drives skip this dialog and reuse
                        // synType.
                        if (myMessageBox.Message.Returnflag)
                        {
                            if (synType.Equals(""))
                            {
                                return;
                            }
                            else
                            {
                                if (myMessageBox.Message.NoAskFlag)
                                {
                                    canChioceType = false;
                                }
                            }
                        }
                        else
                        {
                            // A cancelled dialog aborts the sync entirely.
                            return;
                        }
                    }
                    finally
                    {
                        // The finally block disposes the message box on every path, including the
                        // early returns above.
                        if (myMessageBox != null)
                        {
                            ((IDisposable)myMessageBox).Dispose();
                        }
                    }
                }



                // Same lazy SynWork creation and one-time subscription as in the known-drive
                // branch, needed because this branch may be the first sync.
                LblSynFileToSynFormRefresh("syning");
                if (softMainForm.synWork == null)
                {
                    softMainForm.synWork = new SynWork();
                    softMainForm.synWork.SynError += new SynWork.SynErrorEventHandler(softMainForm.synWork_SynError);

                }
                if (firstSyn)
                {
                    firstSyn = false;
                    softMainForm.synWork.SynOver += new SynWork.SynOverEventHandler(synWork_SynOver);
                    softMainForm.synWork.SynShow += new SynWork.SynShowEventHandler(synWork_SynShow);
                    DownSynProgress();
                }
                RemoveTableCheckSelectionItem();
                RemoveTableSelectionItem();
                // The chosen model text synType is passed in the slot where the known-drive branch
                // passes the device name.
                SynThreadInfo synThreadInfo = new SynThreadInfo(disk, synType, listCheck);
                Thread thread = new Thread(new ParameterizedThreadStart(synAddThread));
                thread.Start(synThreadInfo);
                ShowSynProgress = true;
            }
        }
        /// <summary>
        /// 读取单台机器路径和机型
        /// 返回机型名称
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string ReadSingleMachineType(string fileName) 
        {

            // Every failure returns null rather than "", and the caller checks for both.
            string machineType = "";
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, Load does not fetch external resources such as DTDs referenced
                // by the file.
                xmlDoc.XmlResolver = null;
                // Locking on a string literal uses the interned string object. Any other lock on
                // the same literal in the process therefore shares this lock.
                lock ("lockfile")
                {
                    xmlDoc.Load(fileName);
                }
                // The expected shape is root MachineTypes → first child → fourth grandchild, whose
                // text is the model. For example,
                // <MachineTypes><m><a/><b/><c/><d>X</d></m></MachineTypes> returns "X". A missing
                // root causes a NullReferenceException, which the outer catch turns into null.
                XmlNodeList nodeList = xmlDoc.SelectSingleNode("MachineTypes").ChildNodes;
                
                try
                {
                    // A missing first child or fewer than four grandchildren throws, and the
                    // result becomes null.
                    machineType = nodeList[0].ChildNodes[3].InnerText.ToString();
                }
                catch (System.Exception)
                {
                    return null;
                }
                
            }
            catch (System.Exception) 
            {
                return null;
            }
            return machineType;
        }

        /// <summary>
        /// 判断同步目录下是否存在MACHINETYPE.EDBC文件
        /// </summary>
        /// <returns></returns>
        private bool isAllMachine() 
        {
            try
            {
                
                // The path is the directory part of commonDown.excelPath plus "/MACHINETYPE.EDBC".
                // For example, "C:\data\list.xls" becomes "C:\data/MACHINETYPE.EDBC". A path with
                // no separator makes LastIndexOf return -1, Substring throws, and the catch
                // returns false.
                string resFileName = commonDown.excelPath.Substring(0, commonDown.excelPath.LastIndexOf(Path.DirectorySeparatorChar)) + "/" + @"MACHINETYPE.EDBC";
                Dictionary<string, string> resMachineTypes = readXMLClass.LoadMachineTypeXML(resFileName);
                if (resMachineTypes != null && resMachineTypes.Count > 0)//目录中存在MACHINETYPE.EDBC
                {
                    // A non-empty model map defers to IsAllTableExist; a null or empty map means
                    // the file gave nothing, so the result is false.
                    return IsAllTableExist(resMachineTypes);

                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any exception while building the path or reading the file is treated as "not all
                // machines".
                return false;
            }
        }

        #region 机器类型列表点击
        /// <summary>
        /// 机器类型列表选择项的点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloaderUserControl_Click(object sender,EventArgs e)
        {
            // The cast assumes only menu items subscribe to this handler; any other sender throws
            // InvalidCastException.
            ToolStripMenuItem tl = (ToolStripMenuItem)sender;
            // synType persists on the control; clickItemForSyn checks it after the dialog and
            // passes it to the sync thread.
            synType = tl.Text.ToString();
            SynDisk.Text = synType;
        }
        #endregion

        /// <summary>
        /// Returns false, with no menu built, when AllUSBDisk is null or ""; also returns false on
        /// any exception, and true otherwise. It must run before clickItemForSyn, because that
        /// method relies on listCheck captured here.
        /// </summary>
        private bool showAllDiskInSyn()
        {
            try
            {
                if (softMainForm.usbInfo.AllUSBDisk == null || softMainForm.usbInfo.AllUSBDisk.Equals(""))
                {

                    ReadSynIni readSynIni = new ReadSynIni();
                    SynError(readSynIni.ReadIniKeys("DownloadModel", "NotDiskConntion"));
                    return false;
                }
                m_SendDiskName = new SendDiskName(SendDiskNameInfo);
                // The selection is captured when the disk menu is built, not when a disk is
                // clicked, so later selection changes are not seen by the sync.
                listCheck = getSelectedSmartdownByOperator(ActionDownloaderOperator.AddToMoveTo);
                // Only the unlinked external-card group below is added to contextMenu, and its
                // ItemClicked handler does nothing.
                contextMenu = new ContextMenuStrip();
                contextMenu.ItemClicked += new ToolStripItemClickedEventHandler(contextMenu_ItemClicked);
                Color itemBackColor = Color.FromArgb(0, 0, 0);
                ZMenuItem zm = null;
                // The triangle image is cached in imageDictionary so repeated menu builds load it
                // only once.
                if (!imageDictionary.ContainsKey("triangle_png"))
                {
                    imageDictionary.Add("triangle_png", GetBackgroundImage("triangle.png"));
                }
                Image triangle = imageDictionary["triangle_png"];//小菜单覆盖图，只为显示用的。
              
                // ourMachine maps each linked device (its name plus the DriveInfo of its own
                // letter) to the DriveInfo of its card; diskLetters keeps the device letter for
                // labels.
                Dictionary<diskInfromation, DriveInfo> ourMachine = new Dictionary<diskInfromation, DriveInfo>();
                Dictionary<diskInfromation, string> diskLetters = new Dictionary<diskInfromation, string>();
                // realnewDisks starts as every OurUSBDisk letter and removeDisks as every
                // RemoveUSBDisk entry. The link loop then removes linked letters from both, so
                // each drive lands in one group. For example, with OurUSBDisk {G,K}, RemoveUSBDisk
                // letters H and J, and UsbDiskLink {G:H}, the result is linked G+H, local [K] and
                // cards [J].
                List<string> realnewDisks = new List<string>();
                List<string> removeDisks = new List<string>();
                for (int i = 0; i < softMainForm.usbInfo.RemoveUSBDisk.Length; i++)
                {
                    removeDisks.Add(softMainForm.usbInfo.RemoveUSBDisk[i].ToString());
                }
                foreach (string newDisk in softMainForm.usbInfo.OurUSBDisk.Keys)
                {
                    realnewDisks.Add(newDisk);
                }
                if (softMainForm.usbInfo.UsbDiskLink != null && softMainForm.usbInfo.UsbDiskLink.Count != 0)
                {
                    foreach (string newDisk in softMainForm.usbInfo.UsbDiskLink.Keys)
                    {
                        DriveInfo di = new DriveInfo(SynWork.DiskFolder(softMainForm.usbInfo.UsbDiskLink[newDisk]));
                        diskInfromation DI = new diskInfromation();
                        // This indexer assumes every linked device letter is also a key of
                        // OurUSBDisk.
                        DI.diskRealName = softMainForm.usbInfo.OurUSBDisk[newDisk];
                        DriveInfo diDisk = new DriveInfo(SynWork.DiskFolder(newDisk));
                        DI.disk = diDisk;
                        ourMachine.Add(DI, di);
                        diskLetters.Add(DI, newDisk);
                        if (softMainForm.usbInfo.OurUSBDisk.ContainsKey(newDisk))
                        {
                            realnewDisks.Remove(newDisk);
                        }
                        if (removeDisks.Contains(softMainForm.usbInfo.UsbDiskLink[newDisk]))
                        {
                            removeDisks.Remove(softMainForm.usbInfo.UsbDiskLink[newDisk]);
                        }
                    }
                }


                // listDiskSyn is rebuilt on every call. Its keys are menu texts and its values are
                // the panels zitem_MouseEnter shows for that text.
                listDiskSyn = new Dictionary<string, List<diskShowForSyn>>();
                foreach (diskInfromation dr in ourMachine.Keys)  //能在软件列表中找到的正版机
                {


                    DriveInfo newDi = ourMachine[dr];
                    List<diskShowForSyn> diskShowList = new List<diskShowForSyn>();
                    ToolStripMenuItem tsmItem = new ToolStripMenuItem(  dr.diskRealName + "(" + diskLetters[dr] + ":" + ")");
                    // Linked devices are labelled "Name(G:)", with a colon, and this exact text is
                    // the key for lookups by menu text.
                    string tsmText = dr.diskRealName + "(" + diskLetters[dr] + ":" + ")";
                    string tsmText2 = "外接卡(" + softMainForm.usbInfo.UsbDiskLink[diskLetters[dr]] + ":" + ")";
                    // The constructor argument distinguishes the device's own storage (1, with the
                    // _03 icon) from the external card (2, with the _02 icon).
                    diskShowForSyn ds = new diskShowForSyn(1);
                    ds.showDiskName = m_SendDiskName;
                    ds.userControl = this;
                    string tsmShowText = "同步至" + tsmText;
                    string info = "可用空间：" + ByteFormatter.convertFileSize(dr.disk.AvailableFreeSpace) + ";总空间：" + ByteFormatter.convertFileSize(dr.disk.TotalSize);
                    // This is the used-space percentage, truncated: (total − free) / total × 100.
                    // For example, 8 GB total with 2 GB free gives 75.
                    int imageIndex = (int)(((float)(dr.disk.TotalSize - dr.disk.AvailableFreeSpace)) / dr.disk.TotalSize * 100d);
                    ds.setAllOther(tsmShowText, info, "righttouch_menu_images_03.png", imageIndex);
                    // Tag holds the drive's root path, for example "G:\".
                    ds.Tag = diskLetters[dr] + ":\\";
                    diskShowList.Add(ds);
                    ds = new diskShowForSyn(2);
                    ds.showDiskName = m_SendDiskName;
                    ds.userControl = this;
                    tsmShowText = "同步至" + tsmText2;
                    info = "可用空间：" + ByteFormatter.convertFileSize(newDi.AvailableFreeSpace) + ";总空间：" + ByteFormatter.convertFileSize(newDi.TotalSize);
                    imageIndex = (int)(((float)(newDi.TotalSize - newDi.AvailableFreeSpace)) / newDi.TotalSize * 100d);
                    ds.setAllOther(tsmShowText, info, "righttouch_menu_images_02.png", imageIndex);
                    ds.Tag = softMainForm.usbInfo.UsbDiskLink[diskLetters[dr]] + ":\\";
                    // In the linked group only the card panel gets this handler; in the other two
                    // groups every panel gets it.
                    ds.pictureBoxForSelect.VisibleChanged += new EventHandler(pictureBoxForSelect_VisibleChanged);
                    diskShowList.Add(ds);

                    tsmItem.Tag = dr.diskRealName;
                    // A duplicate text keeps the first panel list, but a menu item is still added
                    // for it.
                    if (!listDiskSyn.ContainsKey(tsmText))
                    {
                        listDiskSyn.Add(tsmText, diskShowList);
                    }
                    // The menu item text equals the listDiskSyn key, which is how zitem_MouseEnter
                    // finds the panels to show.
                    zm = new ZMenuItem(null, Font, dr.diskRealName + "(" + diskLetters[dr] + ":" + ")", null, itemBackColor, 32, false, triangle);
                    zm.Tag = tsmText;
                    zm.MouseEnter += new EventHandler(zitem_MouseEnter);
                    zm.MouseLeave += new EventHandler(zitem_MouseLeave);
                    zCMDisk.ZList.Add(zm);
                    
                }
                //*******************************************************************************显示在软件上的本地盘************************************************************************************************************************
                for (int i = 0; i < realnewDisks.Count; i++)   //显示在软件上的本地盘(即在我们的库里但不被软件关联)
                {
                    ToolStripMenuItem tsmItem = null;
                    string tsmText = null;
                    List<diskShowForSyn> diskShowList = new List<diskShowForSyn>();
                    // Local devices are labelled "Name(K)" without a colon, unlike the linked
                    // group.
                    tsmText = softMainForm.usbInfo.OurUSBDisk[realnewDisks[i]] + "(" + realnewDisks[i] + ")";
                    tsmItem = new ToolStripMenuItem(tsmText);
                    diskShowForSyn ds = null;
                    ds = new diskShowForSyn(1);
                    ds.showDiskName = m_SendDiskName;
                    ds.userControl = this;
                    string tsmShowText = "同步至" + tsmText;
                    DriveInfo ddr = new DriveInfo(SynWork.DiskFolder(realnewDisks[i]));
                    string info = "可用空间：" + ByteFormatter.convertFileSize(ddr.AvailableFreeSpace) + ";总空间：" + ByteFormatter.convertFileSize(ddr.TotalSize);
                    int imageIndex = (int)(((float)(ddr.TotalSize - ddr.AvailableFreeSpace)) / ddr.TotalSize * 100d);
                    ds.setAllOther(tsmShowText, info, "righttouch_menu_images_03.png", imageIndex);
                    // This panel targets the device letter itself, with a single type-1 panel and
                    // no card entry.
                    ds.Tag = realnewDisks[i] + ":\\";
                    ds.pictureBoxForSelect.VisibleChanged += new EventHandler(pictureBoxForSelect_VisibleChanged);
                    diskShowList.Add(ds);
                    tsmItem.Tag = softMainForm.usbInfo.OurUSBDisk[realnewDisks[i]];

                    if (!listDiskSyn.ContainsKey(tsmText))
                    {
                        listDiskSyn.Add(tsmText, diskShowList);
                    }
                    zm = new ZMenuItem(null, Font, tsmText, null, itemBackColor, 32, false, triangle);
                    zm.Tag = tsmText;
                    zm.MouseEnter += new EventHandler(zitem_MouseEnter);
                    zm.MouseLeave += new EventHandler(zitem_MouseLeave);
                    zCMDisk.ZList.Add(zm);
                }
                //*******************************************************************************显示在软件上的本地盘************************************************************************************************************************

                //*******************************************************************************不在软件上的本地盘(即在有外接卡安装)************************************************************************************************************************
                for (int i = 0; i < removeDisks.Count; i++)
                {
                    ToolStripMenuItem tsmItem = null;
                    string tsmText = null;
                    DriveInfo dri = new DriveInfo(SynWork.DiskFolder(removeDisks[i]));

                    // Cards not linked to any known device get one type-2 panel labelled "外接卡(J)".
                    tsmText = "外接卡(" + removeDisks[i] + ")";
                    tsmItem = new ToolStripMenuItem(tsmText);
                    List<diskShowForSyn> diskShowList = new List<diskShowForSyn>();
                    diskShowForSyn ds = null;
                    ds = new diskShowForSyn(2);
                    ds.showDiskName = m_SendDiskName;
                    ds.userControl = this;
                    string tsmShowText = "同步至" + tsmText;
                    string info = "可用空间：" + ByteFormatter.convertFileSize(dri.AvailableFreeSpace) + ";总空间：" + ByteFormatter.convertFileSize(dri.TotalSize);
                    int imageIndex = (int)(((float)(dri.TotalSize - dri.AvailableFreeSpace)) / dri.TotalSize * 100d);
                    ds.setAllOther(tsmShowText, info, "righttouch_menu_images_02.png", imageIndex);
                    ds.Tag = removeDisks[i] + ":\\";
                    ds.pictureBoxForSelect.VisibleChanged += new EventHandler(pictureBoxForSelect_VisibleChanged);
                    diskShowList.Add(ds);
                    if (!listDiskSyn.ContainsKey(tsmText))
                    {
                        listDiskSyn.Add(tsmText, diskShowList);
                    }
                    contextMenu.Items.Add(tsmItem);
                    zm = new ZMenuItem(null, Font, tsmText, null, itemBackColor, 32, false, triangle);
                    zm.Tag = tsmText;
                    zm.MouseEnter += new EventHandler(zitem_MouseEnter);
                    zm.MouseLeave += new EventHandler(zitem_MouseLeave);
                    zCMDisk.ZList.Add(zm);
                }
                return true;
            }
            catch (Exception){ }
            return false;
        }
        void pictureBoxForSelect_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                // Hiding other markers raises this event again with Visible false; returning here
                // stops that from recursing.
                if (!((Control)sender).Visible)
                {
                    return;
                }
                // Only one selection marker stays visible across all panels: the one that just
                // appeared stays and the others are hidden, but only inside panels that are
                // themselves visible.
                foreach (List<diskShowForSyn> listdis in listDiskSyn.Values)
                {
                    foreach (diskShowForSyn dis in listdis)
                    {
                        if (dis.Visible && !(sender.Equals(dis.pictureBoxForSelect)))
                        {
                            dis.pictureBoxForSelect.Visible = false;
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        private void zitem_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                // The popup is torn down completely rather than hidden, so the next hover builds a
                // fresh one for the item under the mouse.
                if (diskForShow != null)
                {
                    diskForShow.Visible = false;
                    // Removing with a new delegate instance works because delegates compare equal
                    // by target and method.
                    diskForShow.MouseEnter -= new EventHandler(diskForShow_MouseEnter);
                    diskForShow.MouseLeave -= new EventHandler(diskForShow_MouseLeave);
                    diskForShow.disposeChild();
                    this.Controls.Remove(diskForShow);
                    // Setting the field to null is what lets zitem_MouseEnter create a new popup.
                    diskForShow = null;
                }
            }
            catch (Exception){ }
        }

        private void zitem_MouseEnter(object sender, EventArgs e)
        {
            ZMenuItem zm = sender as ZMenuItem;
            try
            {
                
                // Nothing happens while a popup already exists, so moving between items needs
                // zitem_MouseLeave to run first.
                if (diskForShow == null)
                {
                    diskForShow = new diskShowForSynAllMore();
                    diskForShow.downUserControl = this;
                    diskForShow.Height = 112;
                    foreach (string dis in listDiskSyn.Keys)
                    {
                     
                        // The item text is matched exactly against the listDiskSyn keys built in
                        // showAllDiskInSyn.
                        if (zm.Text.ToString().Equals(dis))
                        {
                            diskForShow.diskShows = listDiskSyn[dis];
                            diskForShow.setDisk();
                        }
                    }
                    
                    // The popup sits 5 px into the right edge of zCMDisk. Its top is Height −
                    // MarginBottom − 174 − popup height; for example, 600 − 0 − 174 − 112 gives y
                    // = 314.
                    diskForShow.Location = new Point(zCMDisk.Location.X + zCMDisk.Width - 5, this.Height - zm.MarginBottom - 174 - diskForShow.Height);
                    diskForShow.Click += new EventHandler(diskForShow_Click);
                    diskForShow.MouseEnter += new EventHandler(diskForShow_MouseEnter);
                    diskForShow.MouseLeave += new EventHandler(diskForShow_MouseLeave);
                    this.Controls.Add(diskForShow);
                    diskForShow.BringToFront();
                    diskForShow.Refresh();
                    diskForShow.Visible = true;
                }
            }
            catch (Exception){}
        }

        void DiskMenuTimer_Tick(object sender, EventArgs e)
        {
            // Tag selects which check applies. "parent" hides zCMDisk unless the mouse has entered
            // the popup (isEnterSon); "son" also tears down the popup unless isEnterDisk is set.
            if (diskMenuTimer.Tag.Equals("parent") && !isEnterSon)
            {
                zCMDisk.Visible = false;
                this.Refresh();
            }
            if (diskMenuTimer.Tag.Equals("son") && !isEnterDisk)
            {
                zCMDisk.Visible = false;
                this.Refresh();
                zitem_MouseLeave(null, null);
            }
            // The timer stops after every tick, so each Start gives a single delayed check.
            diskMenuTimer.Stop();
             
        }

        public void diskForShow_MouseLeave(object sender, EventArgs e)
        {
          
            try
            {
              
                // Both rectangles are ClientRectangle values with origin 0,0. The cursor is
                // converted to this control's client coordinates, and if the point falls inside
                // either rectangle the popup is kept.
                Rectangle clientRect = diskForShow.ClientRectangle;
                //鼠标离开溢出条目的进行判断
                if (clientRect.Contains(this.PointToClient(Cursor.Position))||zCMDisk.ClientRectangle.Contains(this.PointToClient(Cursor.Position)))                      
                {
                    return;
                }
                else
                {
                    zitem_MouseLeave(null, null);
                }
                
            }
            catch (Exception)
            {
                // If the check throws, the menu and popup are both closed.
                zCMDisk.Visible = false;
                zitem_MouseLeave(null, null);
            }
        }

        public void diskForShow_MouseEnter(object sender, EventArgs e)
        {
            // isEnterSon is read by DiskMenuTimer_Tick to keep the parent menu open; nothing here
            // resets it.
            isEnterSon = true;
        }

        /// <summary>
        /// 在machineInfoList中查找一个在OurUSBDIsk中有的机器
        /// </summary>
        /// <returns></returns>
        diskInfromation checkOurMachine(string diskName, List<diskInfromation> removeOurMachine)
        {

            for (int i = 0; i < removeOurMachine.Count; i++)
            {
                // Backslashes are removed from both names so "G:\" and "G:" compare equal. The
                // comparison is exact and case-sensitive, and the first match is returned, or
                // null.
                string changeDiskName = diskName.Replace("\\", "");
                string changeDiskNameRemove = removeOurMachine[i].disk.Name.Replace("\\", "");
                if (changeDiskName.Equals(changeDiskNameRemove))
                {
                    return removeOurMachine[i];
                }
            }
            return null;
        }
        /// <summary>
        /// 在machineInfoList中查找一个存在的机器
        /// </summary>
        /// <returns></returns>
        DriveInfo checkRemove(string diskName, List<DriveInfo> removeDisk)
        {
           
            for (int i = 0; i < removeDisk.Count; i++)
            {
                // Same backslash-insensitive, case-sensitive match as checkOurMachine, but over
                // DriveInfo.Name; it returns the first match or null.
                string changeDiskName = diskName.Replace("\\", "");
                string changeDiskNameRemove = removeDisk[i].Name.Replace("\\", "");
                if (changeDiskName.Equals(changeDiskNameRemove))
                {
                    return removeDisk[i];
                }
            }
            return null;
        }

        void contextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        private void diskForShow_Click(object sender, EventArgs e)
        {

        }
        #endregion
        #region 同步进度相关程序

        public void DownSynProgress()
        {
            try
            {
                // The panel is created on the UI thread; calls from other threads are marshalled
                // through Invoke into this same method.
                if (!this.InvokeRequired)
                {
                    // No panel is created when no SynWork exists yet.
                    if (softMainForm.synWork != null)
                    {
                        DownSynProgress1 = new downSynProgress();
                        DownSynProgress1.InitialFace();
                        DownSynProgress1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
                        DownSynProgress1.BackColor = System.Drawing.Color.WhiteSmoke;
                        DownSynProgress1.Name = "downSynProgress1";

                        centerSplitContainer.Panel1.Controls.Add(DownSynProgress1);
                        // The panel is placed 58 + 33 px above the bottom of Panel1 (for example,
                        // a height of 500 gives y = 409) and anchored so it follows resizing. It
                        // starts hidden.
                        DownSynProgress1.Location = new System.Drawing.Point(1, centerSplitContainer.Panel1.Height - 58 - 33);
                        DownSynProgress1.Size = new System.Drawing.Size(centerSplitContainer.Panel1.Width, 58);
                        DownSynProgress1.Visible = false;
                        DownSynProgress1.BringToFront();
                        DownSynProgress1.BtnClick += new downSynProgress.BtnClickEventHandler(DownSynProgress1_BtnClick);
                    }
                }
                else
                {
                    DownSynProgressDelegate downSynProgressDelegate = new DownSynProgressDelegate(DownSynProgress);
                    // Invoke needs the control's window handle, so the loop waits until the handle
                    // exists before marshalling.
                    while (!this.IsHandleCreated) { }
                    this.Invoke(downSynProgressDelegate);
                }
            }
            catch (Exception) { }
        }

        void DownSynProgress1_BtnClick(object sender, downSynProgress.BtnClickEventArgs e)
        {
            // The action is chosen by the button's caption text: "暂停" pauses, "继续" resumes and
            // "终止" ends. A caption with any other text does nothing.
            if (e.BtnText.Equals("暂停"))
            {
                softMainForm.synWork.stopSyn("");
            }
            else if (e.BtnText.Equals("继续"))
            {
                softMainForm.synWork.goonSyn("");
            }
            else if (e.BtnText.Equals("终止"))
            {
                // aferSynend is set before endSyn is called, so it is already true while the sync
                // is ending.
                softMainForm.aferSynend = true;
                softMainForm.synWork.endSyn("");
            }
        }

        #endregion
        /// <summary>
        /// 移除文件管理中的物理文件
        /// <param name="filePathList">要删除的物理物理路径</param>
        /// </summary>
        /// 
        public void RemoveFromFileManger(List<String> filePathList)
        {
            // urlList collects the URLs of removed downloads for cleanup after the loop.
            // filePathRemove collects paths that no download claimed, and those are deleted from
            // disk directly.
            List<string> urlList = new List<string>();
            List<string> filePathRemove = new List<string>();
            PersistedListSaveClass pls = new PersistedListSaveClass();
            ReadOnlyCollection<Downloader> dsl = DownloadManager.Instance.Downloads;
            // The count is read once and lowered in the finally after each matched path, whether
            // or not the removal succeeded.
            int totalDownloadcount = dsl.Count;
            for (int i = 0; i < filePathList.Count; i++)
            {
                bool flag = false;
                for (int j = 0; j < totalDownloadcount; j++)
                {
                    try
                    {
                        Downloader d = dsl[j];
                        // Matching compares the full LocalFile string exactly; only the first
                        // matching download is handled for each path, because of the break below.
                        if (d.LocalFile.ToString().Equals(filePathList[i]))
                        {
                            try
                            {
                                // The handler is attached only around this one removal and
                                // detached in the finally, so Instance_DownloadRemoved reacts just
                                // to removals made here.
                                DownloadManager.Instance.DownloadRemoved += new EventHandler<DownloaderEventArgs>(Instance_DownloadRemoved);
                                DownloadManager.Instance.RemoveDownloadFromRubbish(d, true);
                                pls.RemoveDownloadItem(d.LocalFile.ToString());
                                commonDown.RemoveMapDownItemToDownload(d);
                                urlList.Add(d.ResourceLocation.URL.ToString());
                                // flag is set only if all four steps succeed. If any step throws,
                                // the path is treated as unclaimed and its file is deleted
                                // directly below.
                                flag = true;
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                try
                                {
                                    DownloadManager.Instance.DownloadRemoved -= new EventHandler<DownloaderEventArgs>(Instance_DownloadRemoved);
                                    totalDownloadcount--;
                                }
                                catch (Exception)
                                {

                                }
                            }
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!flag)
                {
                    filePathRemove.Add(filePathList[i]);
                }
            }
            for (int i = 0; i < urlList.Count; i++)
            {

                commonDown.RemoveHastTableHasDownLoadForUrl(urlList[i].ToString());
                SubSmartDownListFromRemoveFileManger(commonDown.hasDowningMyTreeNode, urlList[i].ToString());
            }
            try
            {
                // One try covers every delete, so the first failing delete skips all the remaining
                // ones.
                for (int i = 0; i < filePathRemove.Count; i++)
                {
                    File.Delete(filePathRemove[i]);
                }
            }
            catch (Exception)
            {

            }
            // The persisted list is saved once, after every removal, and the tree is refreshed
            // last.
            pls.persistedListSave();
           
            urlList = null;
            TreeViewDataListRefresh();
        }
        /// <summary>
        /// 从文件管理删除后，去除掉软件中，关连的地方
        /// </summary>
        /// <param name="mynode"></param>
        /// <param name="fileUrl"></param>
        public void SubSmartDownListFromRemoveFileManger(MyTreeNode mynode, string fileUrl)
        {
            List<MyTreeNode> clm = mynode.SubNodeList;
            // The loop starts at index 1, so the first sub-node is not searched. Only the first
            // item whose Course.Url matches is removed from both SmartDownList and SmartDownDic,
            // and then the method returns.
            for (int i = 1; i < clm.Count; i++)
            {
                MyTreeNode folder = clm[i];
                for (int j = 0; j < folder.SmartDownList.Count; j++)
                {
                    if (folder.SmartDownList[j].Course.Url.Equals(fileUrl))
                    {
                        folder.SmartDownList.Remove(folder.SmartDownList[j]);
                        folder.SmartDownDic.Remove(fileUrl);
                        return;
                    }
                }
            }
            clm = null;
        }

        void AddSynFileInfoThread(object o)
        {
            try
            {
                // This is a thread entry point: the argument must be a DepressionNode. A wrong
                // type or any failure in AddSysCurrentPcFileInfo is swallowed, and the thread
                // simply ends.
                DepressionNode syndi = (DepressionNode)o;
                AddSysCurrentPcFileInfo(syndi);
            }
            catch (Exception) { }
        }
    }
}
