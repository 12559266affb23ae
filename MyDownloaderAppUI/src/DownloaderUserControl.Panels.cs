/*
 * Handles the course table and side panels of the downloader control. This covers a floating batch
 * button that appears beside the cursor, dragging checked rows out to the tree, tooltips for
 * clipped cell text, a disk-space pie chart, tab and button dispatch, and a queue of evaluation
 * uploads. Selection is counted from checked course rows, or from mouse-selected rows only when
 * none are checked; Count and getSelectedSmartdownFileSize both follow this rule, so the batch
 * button and the pie chart agree. The listName field is a semicolon-separated list path, and it
 * decides which image, action and tree expansion apply. Sync starts directly only when exactly one
 * recognised USB disk is present and no removal is pending; otherwise a disk picker menu is built.
 * diskPaint and freshSelfList check InvokeRequired and move their work onto the UI thread before
 * touching controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GARRANIXDepressLibrary;
using common;
using CommControl;
using MyDownloader.App.SingleInstancing;
using MyDownloader.Core;
using MyDownloader.Extension;
using MyDownloader.Extension.Protocols;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using MyDownloader.App.Properties;
using MyDownloader.DownService;
using System.Security.Cryptography;
using System.Net;
using System.Web;
using System.Web.Services;
using XPTable;
using XPTable.Models;
using BBKEDUSoftApp;

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : UserControl, ISingleInstanceEnforcer
    {
        /// <summary>
        /// Decides whether the floating batch button shows, and with which picture. More than one
        /// counted course outside the trash list gets the batch image; otherwise exactly one
        /// checked course gets the single image, and anything else hides the button. For example,
        /// two mouse-selected rows with none checked give Count(true)=2, so the batch image shows.
        /// One checked row gives Count(true)=1 and Count(false)=1, so the single image shows. One
        /// mouse-selected row with none checked gives Count(false)=0, so the button hides.
        /// </summary>
        private void LeftClickShowDown()
        {
            if (Count(true) > 1 || (topCheckBox.Checked && Count(true) > 1))
            {
                // The trash list never gets the batch image; it falls through to the single-row
                // check below.
                if (!listName.Equals("下载DownLoad;垃圾箱"))
                {
                    SelectImage("bat");
                    return;
                }
            }
            if (Count(false) == 1)
            {
                SelectImage("single");
            }
            else
            {
                BathchDownImage.Visible = false;
            }
        }
        
        /// <summary>
        /// Builds the image key from the prefix plus "syn" in the downloaded list, or plus "down"
        /// anywhere else. imageDictionary therefore needs keys such as "batsyn", "batdown",
        /// "singlesyn" and "singledown". The button is then placed 15 pixels right of the cursor
        /// and raised above the table.
        /// </summary>
        private void SelectImage(string pix)
        {
            if (listName.Equals("下载DownLoad;已下载"))
            {
                BathchDownImage.BackgroundImage = imageDictionary[pix + "syn"];
            }
            else 
            {
                BathchDownImage.BackgroundImage = imageDictionary[pix + "down"];
            }
            // Cursor.Position is in screen coordinates, so it is converted to Panel1's client
            // space before the offset is added.
            Point p = centerSplitContainer.Panel1.PointToClient(Cursor.Position);
            BathchDownImage.Location = new Point(p.X + 15, p.Y);
            BathchDownImage.Visible = true;
            BathchDownImage.BringToFront();
        }

        /// <summary>
        /// Changes the cursor of the whole user control rather than only the button, so it stays a
        /// hand until another handler resets it.
        /// </summary>
        private void BathchDown_Move(object sender, EventArgs e)
        {
           this.Cursor =  System.Windows.Forms.Cursors.Hand ;
        }

        /// <summary>
        /// In the downloaded list the button syncs the chosen courses to a USB disk; in every other
        /// list it starts downloading the selection. The sync branch matches the "同步" case of
        /// btnBackPanel_BtnClick step for step, so a change to one should be mirrored in the other.
        /// </summary>
        private void Bathch_Click(object sender, EventArgs e)
        {
            if (listName.Equals("下载DownLoad;已下载"))
            {
                // The Syn operator yields the courses the sync should copy. An empty result shows
                // the text read from the sync ini under DownloadModel/NotChoseFileForWillSyn and
                // returns.
                listCheck = getSelectedSmartdownByOperator(ActionDownloaderOperator.Syn);
                if (listCheck.Count == 0)
                {
                    ReadSynIni r = new ReadSynIni();
                    SynError(r.ReadIniKeys("DownloadModel", "NotChoseFileForWillSyn"));
                    return;
                }
                else 
                {
                    // The direct path needs exactly one recognised disk and an empty or null
                    // RemoveUSBDisk. With zero or several disks, or a removal pending, control
                    // falls through to the disk picker below.
                    if (((softMainForm.usbInfo.OurUSBDisk != null) && (softMainForm.usbInfo.OurUSBDisk.Count == 1)))
                    {
                        if ((softMainForm.usbInfo.RemoveUSBDisk == null) || (softMainForm.usbInfo.RemoveUSBDisk.Equals("")))
                        {
                            // Re-reads the selection right before it is handed to the sync thread.
                            listCheck = getSelectedSmartdownByOperator(ActionDownloaderOperator.Syn);
                            LblSynFileToSynFormRefresh("syning");
                            // The main form's shared SynWork is created lazily, and its error
                            // handler is attached only at creation, so it is added once.
                            if (softMainForm.synWork == null)
                            {
                                softMainForm.synWork = new SynWork();
                                softMainForm.synWork.SynError += new SynWork.SynErrorEventHandler(softMainForm.synWork_SynError);
                            }
                            // firstSyn makes this control subscribe to SynOver and SynShow a
                            // single time. Without the flag, each sync click would add another
                            // handler and every callback would run repeatedly.
                            if (firstSyn)
                            {
                                firstSyn = false;
                                softMainForm.synWork.SynOver += new SynWork.SynOverEventHandler(synWork_SynOver);
                                softMainForm.synWork.SynShow += new SynWork.SynShowEventHandler(synWork_SynShow);
                                DownSynProgress();
                            }
                            // Table selections are cleared only after listCheck has captured the
                            // chosen courses.
                            RemoveTableCheckSelectionItem();
                            RemoveTableSelectionItem();
                            // The loop takes only the first key, which here is the only one. The
                            // drive letter becomes a root path such as "E:\" and is paired with
                            // the disk's mapped name and the course list. synAddThread then runs
                            // on a new thread, so the UI thread is not held during the copy.
                            foreach (string key in softMainForm.usbInfo.OurUSBDisk.Keys)
                            {
                                SynThreadInfo synThreadInfo = new SynThreadInfo(key + ":\\", softMainForm.usbInfo.OurUSBDisk[key], listCheck);
                                Thread TD = new Thread(synAddThread);
                                TD.Start(synThreadInfo);
                                break;
                            }
                            // This path returns before the hide at the end of the method, so the
                            // batch button is hidden here explicitly.
                            ShowSynProgress = true;
                            BathchDownImage.Visible = false;
                            return;
                        }
                    }
                    // isDoubleClickSyn is cleared before the picker is built at (200,300) sized
                    // 230x8. It is then shown at x 304, with y computed from its item count
                    // because y1 is 0.
                    isDoubleClickSyn = false;
                    zCMDiskShow(200, 300, 230, 8, 304, 0);               
                }
            }
            else
            {
                 // Every list other than the downloaded one treats the button as a download of the
                 // current selection, with no argument.
                 StartSelections(null);
            }

            BathchDownImage.Visible = false;
        }


        /// <summary>
        /// Counts course rows, meaning rows whose first cell tag is a type named SmartDownModel.
        /// Checked rows are counted first; only when none are checked and statistics is true are
        /// the mouse-selected rows counted instead. With false it reports checked courses only, so
        /// 0 means nothing is ticked.
        /// </summary>
        private int Count(bool statistics)
        {
            int count = 0;
            foreach (XPTable.Models.Row r in table.TableModel.Rows)
            {
                // The type is matched by name, so rows with no tag, or with a tag of another type,
                // are not counted.
                if (r.Cells[0].Checked && r.Cells[0].Tag!= null && r.Cells[0].Tag.GetType().Name.Equals("SmartDownModel"))
                {
                    count++;
                }
            }
            if (count == 0)
            {
                if (statistics) 
                {
                    foreach (XPTable.Models.Row r in table.SelectedItems)
                    {
                        if (r.Cells[0].Tag != null && r.Cells[0].Tag.GetType().Name.Equals("SmartDownModel"))
                        {
                            count++;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Does two separate jobs, each in its own try block. It shows a tooltip with the full text
        /// of any cell wider than its column. While the left button is held on a checked row
        /// outside the checkbox column, it starts dragging the checked rows to the tree.
        /// </summary>
        private void table_MouseMove(object sender, MouseEventArgs e)
        {
            int columnIndex = table.ColumnIndexAt(e.X, e.Y);
            int rowIndex = table.RowIndexAt(e.X, e.Y);
            try
            {
                // Both index lookups return -1 outside the grid. Returning here exits the whole
                // method, so the drag section below is skipped as well.
                if (rowIndex == -1 || columnIndex == -1)
                {
                    return;
                }
                Cell cell = table.TableModel.Rows[rowIndex].Cells[columnIndex];
                if (cell == null)
                {
                    return;
                }

                // Text is measured in pixels with this control's font. A cell whose text measures
                // 180 px in a 150 px column gets a tooltip; a cell that fits removes every tooltip
                // on the table.
                if (getTextShowLength(table, cell.Text) > table.ColumnModel.Columns[columnIndex].Width)
                {
                    string toolTipText = tableCellToolTip.GetToolTip(table);
                    // SetToolTip runs only when the current tip differs from the cell text, so the
                    // same tip is not reset on every mouse move. An AutoPopDelay of 10,000,000 ms
                    // keeps the tip up for close to three hours.
                    if (toolTipText != null && !toolTipText.Equals(cell.Text))
                    {
                        tableCellToolTip.AutomaticDelay = 10;
                        tableCellToolTip.AutoPopDelay = 10000000;
                        tableCellToolTip.ShowAlways = true;
                        tableCellToolTip.SetToolTip(table, cell.Text);
                    }
                }
                else
                {
                    tableCellToolTip.RemoveAll();
                }

            }
            catch (System.Exception ex)
            {
            }
            try
            {
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    // Column 0 holds the checkbox, and a left-button move there never starts a
                    // drag.
                    if (columnIndex == 0)
                    {
                        return;
                    }
                    // A drag starts only from a checked row; rowIndex cannot be -1 here because
                    // that case returned earlier.
                    if (rowIndex >= 0 && table.TableModel.Rows[rowIndex].Cells[TableColumName.checkbox].Checked)
                    {
                        string xinghao = getXinghao();

                        // While getXinghao returns "请选择机型", no drag is offered.
                        if (xinghao.Equals("请选择机型"))
                        {
                            return;
                        }
                        // Drags are allowed from the search list. When a tree node is selected,
                        // they are also allowed from lists whose name begins with the current
                        // model, "最近更新", the downloaded list, or selfSetStr followed by ";".
                        if (listName.Equals(searchList)
                            || (treeViewDataList.SelectedNode != null
                            && (listName.StartsWith(xinghao) || listName.StartsWith("最近更新") || listName.StartsWith("下载DownLoad;已下载") || listName.StartsWith(selfSetStr + ";")
                            )))
                        {
                            // The payload is a List<string> built from each checked row's own Tag
                            // text, not the cell tag. Rows whose checkbox cell has no tag are left
                            // out.
                            List<string> nameList = new List<string>();
                            foreach (XPTable.Models.Row row in table.TableModel.Rows)
                            {
                                if (row.Cells[0].Checked && row.Cells[0].Tag != null)
                                {
                                    nameList.Add(row.Tag.ToString());
                                }
                            }
                            //展开到相应父节点
                            checkIsExpanded(treeViewDataList.SelectedNode);
                            // DoDragDrop blocks until the drop completes or is cancelled.
                            // Afterwards, if any enabled row is unchecked, the header checkbox is
                            // cleared so it no longer shows every row as ticked.
                            this.DoDragDrop(nameList, DragDropEffects.Move);
                            foreach (XPTable.Models.Row row in table.TableModel.Rows)
                            {
                                if (!row.Cells[0].Checked && row.Cells[0].Enabled)
                                {
                                    topCheckBox.Checked = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Measures with this control's Font on a Graphics created from c. That Graphics is
        /// disposed after each measurement, so a new one is made on every call.
        /// </summary>
        public float getTextShowLength(Control c, string text)
        {
            float width;
            using (Graphics g = c.CreateGraphics())
            {
                width = g.MeasureString(text, this.Font).Width;
            }
            return width;
        }

        /**
         * 查找机型，并展开树
         */ 
        public void checkIsExpanded(TreeNode node)
        {
            try
            {
                // Finds the model's node under the last root node, fills or adds it through
                // context menu handlers when needed, then expands it and collapses its siblings.
                // For a self-defined list whose name splits into three parts, the middle part
                // replaces the current model. For example, "selfSetStr;A;notes" makes A the model
                // to open.
                string xinghao = getXinghao();
                if (listName.StartsWith(selfSetStr + ";"))
                {
                    char[] ch = new char[] { ';' };
                    string[] listNames = listName.Split(ch, StringSplitOptions.RemoveEmptyEntries);
                    if (listNames.Length == 3)
                    {
                        if (!xinghao.Equals(listNames[1]))
                        {
                            xinghao = listNames[1];
                        }
                    }
                }

                TreeNode jixingNode = null;
                // The last root node serves as the container of model nodes, and each child's Name
                // ends with the model text.
                TreeNode resourceNode = treeViewDataList.Nodes[treeViewDataList.Nodes.Count - 1];

                foreach (TreeNode subNode in resourceNode.Nodes)
                {
                    if (subNode.Name.EndsWith(xinghao))
                    {
                        jixingNode = subNode;
                        break;
                    }
                }

                if (jixingNode != null)
                {
                    // A model node with no children has not been filled yet. The first item of its
                    // context menu is invoked through mi_Click to populate it, and label editing
                    // is then switched off.
                    if (jixingNode.Nodes.Count == 0)
                    {
                        MenuItem mi = (MenuItem)(jixingNode.ContextMenu.MenuItems[0]);
                        mi_Click(mi, null);
                        treeViewDataList.LabelEdit = false;
                    }
                }
                else
                {
                    // With no node for the model, the container's first context menu item holds
                    // sub-items whose Text is a model name. Invoking the matching one through
                    // menu_Click adds that model.
                    foreach (MenuItem mi in resourceNode.ContextMenu.MenuItems[0].MenuItems)
                    {
                        if (mi.Text.Equals(xinghao))
                        {
                            menu_Click(mi, null);
                            break;
                        }
                    }
                }
                //展开点击的节点
                if (resourceNode != null)
                {
                    // Only the child whose Name equals selfSetStr, ";" and the model triggers
                    // expansion of the found model node and its parent; every other child is
                    // collapsed.
                    foreach (TreeNode subNode in resourceNode.Nodes)
                    {
                        if (subNode.Name.Equals(selfSetStr + ";" + xinghao))
                        {
                            jixingNode.Parent.Expand();
                            jixingNode.Expand();
                        }
                        else
                        {
                            subNode.Collapse();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Keeps the standard system cursors while a drag is over the table.
        /// </summary>
        private void table_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = true;
        }

        private void table_DragEnter(object sender, DragEventArgs e)
        {
            // Any drag that enters the table is offered as a move, whatever data it carries.
            e.Effect = DragDropEffects.Move;
        }


        /// <summary>
        /// 获取所选文件中是课件的文件大小
        /// </summary>
        /// <returns></returns>
        public long[] getSelectedSmartdownFileSize()
        {
            // Returns a two-element array of total bytes and course count, using the same rule as
            // Count(true): checked rows first, and mouse-selected rows only when none are checked.
            // Each FileSize string is converted by ByteFormatter.getNumBySize before summing. For
            // example, two checked courses converting to 1,048,576 and 2,097,152 give {3145728,
            // 2}. An exception stops the scan and returns whatever was summed so far.
            long selectedFileSize = 0;
            long selectedCount = 0;
            try
            {
                for (int rowIndex = 0; rowIndex < table.TableModel.Rows.Count; rowIndex++)
                {
                    Row row = table.TableModel.Rows[rowIndex];
                    object checkTag = row.Cells[TableColumName.checkbox].Tag;
                    if (row.Cells[TableColumName.checkbox].Checked && checkTag != null && checkTag.GetType().Name.Equals("SmartDownModel"))
                    {
                        selectedFileSize += ByteFormatter.getNumBySize(((SmartDownModel)checkTag).Course.FileSize);
                        selectedCount++;
                    }
                }
                if (selectedCount == 0)
                {
                    // The selected rows are read by integer keys 0 to Count-1, so they are
                    // expected under consecutive index keys. Any exception lands in the catch with
                    // the totals so far.
                    Hashtable selectedByShift = table.SelectedItemsList;
                    //取出鼠标选择书架
                    int selectedByShiftNum = selectedByShift.Count;
                    for (int i = 0; i < selectedByShiftNum; i++)
                    {
                        object shiftTag = ((Row)selectedByShift[i]).Cells[TableColumName.checkbox].Tag;
                        if (shiftTag != null && shiftTag.GetType().Name.Equals("SmartDownModel"))
                        {
                            selectedFileSize += ByteFormatter.getNumBySize(((SmartDownModel)shiftTag).Course.FileSize);
                            selectedCount++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            long[] size = { selectedFileSize, selectedCount };
            return size;
        }

        /// <summary>
        /// 负责U盘显示读
        /// </summary>
        public void showDiskShow()
        {
            try
            {
                // Feeds the pie chart with the size and count of the selection and with free
                // space. A connected disk whose mapped name equals the current model is preferred;
                // otherwise the first key enumerated is used. With no disk, only the selection
                // figures are set and the chart is drawn with picFlag false.
                diskInfromation di = null;
                DriveInfo diskDriveInfo=null;
                if (softMainForm.usbInfo.OurUSBDisk != null)
                {
                    if (!(softMainForm.usbInfo.OurUSBDisk.Count.Equals(0)))
                    {
                        di = new diskInfromation();
                        bool xhFlag = false;
                        foreach (string s in softMainForm.usbInfo.OurUSBDisk.Keys)
                        {
                            if (softMainForm.usbInfo.OurUSBDisk[s].Equals(getXinghao()))
                            {
                                // SynWork.DiskFolder turns the key into a path for DriveInfo, and
                                // the mapped name is kept as diskRealName.
                                diskDriveInfo = new DriveInfo(SynWork.DiskFolder(s));
                                di.disk = diskDriveInfo;
                                di.diskRealName = softMainForm.usbInfo.OurUSBDisk[s];
                                xhFlag = true;
                                break;
                            }
                        }
                        if (!xhFlag)
                        {
                            foreach (string s in softMainForm.usbInfo.OurUSBDisk.Keys)
                            {
                                diskDriveInfo = new DriveInfo(SynWork.DiskFolder(s));
                                di.disk = diskDriveInfo;
                                di.diskRealName = softMainForm.usbInfo.OurUSBDisk[s];
                                break;
                            }
                        }
                    }
                }
                long selectedFileSize = 0;
                long selectedCount = 0;
                long[] selectNum = getSelectedSmartdownFileSize();
                selectedFileSize = selectNum[0];
                selectedCount = selectNum[1];

                if (di != null)
                {
                    try
                    {
                        if (disk_pieChart != null)
                        {
                            disk_pieChart.SelectedCount = selectedCount;
                            disk_pieChart.UsedDisk = selectedFileSize;
                            try
                            {
                                if (di.disk != null)
                                {
                                    // FreeDisk is the space left after copying the selection, and
                                    // AllDisk is the space free now. For example, 8,000,000,000
                                    // bytes free with 3,000,000,000 selected gives FreeDisk
                                    // 5,000,000,000 and AllDisk 8,000,000,000.
                                    disk_pieChart.FreeDisk = di.disk.AvailableFreeSpace - selectedFileSize;
                                    disk_pieChart.AllDisk = di.disk.AvailableFreeSpace;
                                    disk_pieChart.SetFreeDiskTip("磁盘可用空间：");
                                }
                                else
                                {
                                    // When no DriveInfo is set, free space is summed over every
                                    // ready drive of type Fixed, and the tip text changes to
                                    // match.
                                    long allFreeSpace = 0;
                                    long allSpace = 0;
                                    DriveInfo[] allDrives = DriveInfo.GetDrives();
                                    for (int i = 0; i < allDrives.Length; i++)
                                    {
                                        // IsReady is checked first because reading the space of a
                                        // drive that is not ready throws.
                                        if (allDrives[i].IsReady && allDrives[i].DriveType.ToString().ToLower().Equals("fixed"))
                                        {
                                            allFreeSpace += allDrives[i].AvailableFreeSpace;
                                            allSpace += allDrives[i].TotalSize;
                                        }
                                    }
                                    disk_pieChart.FreeDisk = allFreeSpace - selectedFileSize;
                                    disk_pieChart.AllDisk = allFreeSpace;
                                    disk_pieChart.SetFreeDiskTip("电脑剩余空间：");
                                }
                                // A selection larger than the free space would make FreeDisk
                                // negative, so it is clamped to 0. A failure while reading drives
                                // sets both figures to 0, but the chart is still drawn.
                                if (disk_pieChart.FreeDisk < 0)
                                {
                                    disk_pieChart.FreeDisk = 0; 
                                }
                            }
                            catch (Exception e) 
                            {
                                disk_pieChart.FreeDisk = 0;
                                disk_pieChart.AllDisk = 0;
                            }
                            diskPaint(true);
                        }
                    }
                    catch (Exception ex) { }
                }
                else
                {
                    if (disk_pieChart != null)
                    {
                        disk_pieChart.SelectedCount = selectedCount;
                        disk_pieChart.UsedDisk = selectedFileSize;
                        diskPaint(false);
                    }
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Redraws the pie chart on the UI thread. Called from another thread, it re-queues itself
        /// with BeginInvoke and returns at once, so the caller does not wait for the draw. picFlag
        /// tells InitialDataAndChart whether disk figures were set, and after drawing the main
        /// form's sync pie is refreshed too.
        /// </summary>
        public void diskPaint(bool picFlag)
        {
            try
            {
                if (!this.InvokeRequired)
                {
                    disk_pieChart.InitialDataAndChart(picFlag);
                    disk_pieChart.Visible = true;
                    if (softMainForm != null)
                    {
                        softMainForm.flushSynPie();
                    }
                }
                else
                {
                    DiskPaintDelegate dpDelegate = new DiskPaintDelegate(diskPaint);
                    this.BeginInvoke(dpDelegate, new object[] { picFlag });
                }
            }
            catch (Exception ex)
            {
            }
        }





        /// <summary>
        /// After a mouse-up on the header checkbox, mouse-selected rows are cleared so that checked
        /// rows alone drive Count and the size totals. The table then repaints and the disk chart
        /// updates. The course detail panel replaces the news and teacher panels, and the batch
        /// button is re-evaluated.
        /// </summary>
        private void topCheckBox_MouseUp(object sender, MouseEventArgs e)
        {
            RemoveTableSelectionItem();
            table.Refresh();
            showDiskShow();
            webNewsPanel.Visible = false;
            panelCourseDetailContainer.Visible = true;
            getTeacherbPanel().Visible = false;
            LeftClickShowDown();
        }

        /// <summary>
        /// Sends queued evaluations one at a time as GET requests. Each call takes the head of
        /// evaluateList, removes it whether or not the request succeeded, and recurses while
        /// entries remain. Every entry must hold the keys url, id, score and name. When both the
        /// MAC and the IP are empty strings, nothing is sent and the queue is left as it is.
        /// </summary>
        private void UploadWeb()
        {
            if (0 == evaluateList.Count)
            {
                return;
            }

            // This local named table hides the table field for the rest of the method.
            Dictionary<string, string> table = this.evaluateList[0];
            string mac = ((SoftMainForm)this.ParentForm).MacAddress;
            string ip = ((SoftMainForm)this.ParentForm).Ip;
            if ((string.Empty == mac) && (string.Empty == ip))
            {
                return;
            }
            string username = "";
            if (((SoftMainForm)this.ParentForm).UserName != null)
            {
                username = ((SoftMainForm)this.ParentForm).UserName;
            }

            string url_encrypt;
            string id;
            string score;
            string name;
            // The url value is DES-encrypted before it enters the query string. The name and user
            // name are URL-encoded as GB2312 so non-ASCII text survives. The t parameter is the
            // current time as a file time, so it changes with every request.
            url_encrypt = DESClass.EncryptString(table["url"], "YOUR_KEY", "YOUR_IV_");
            id = table["id"];
            score = table["score"];
            name = table["name"];


            Encoding encode = System.Text.Encoding.GetEncoding("gb2312");
            string uri = "http://club.example/svrreg/evaluation/evaluate.aspx?u=" + url_encrypt
                    + "&f=" + id
                    + "&s=" + score
                    + "&m=" + mac
                    + "&n=" + HttpUtility.UrlEncode(username, encode)
                    + "&i=" + ip
                    + "&fn=" + HttpUtility.UrlEncode(name, encode)
                    + "&t=" + DateTime.Now.ToFileTime().ToString();

            try
            {
                Uri url = new Uri(uri);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = "GET";
                // The shared ProxyManager settings are applied when a proxy is enabled, with
                // credentials added only when a proxy user name is set.
                if (ProxyManager.UseProxy)
                {
                    WebProxy myProxy = new WebProxy(ProxyManager.ProxyAddress, ProxyManager.ProxyPort);
                    myProxy.BypassProxyOnLocal = ProxyManager.ProxyByPassOnLocal;
                    req.Proxy = myProxy;
                    if (!string.IsNullOrEmpty(ProxyManager.ProxyUserName))
                    {
                        req.Proxy.Credentials = new NetworkCredential(ProxyManager.ProxyUserName, ProxyManager.ProxyPassword, ProxyManager.ProxyDomain);
                    }
                }
                // Redirects are not followed and the connection is not kept alive. The response is
                // requested only so the call is made, and its body is never read. Any failure is
                // swallowed, so an evaluation that fails to send is still dropped from the queue.
                req.AllowAutoRedirect = false;
                req.AllowWriteStreamBuffering = false;
                req.KeepAlive = false;

                req.GetResponse();
                req.Abort();
            }
            catch (System.Exception)
            {
            }

            // Removal happens after the attempt. Each queued entry adds one stack frame through
            // the recursion below.
            if (evaluateList.Count > 0)
            {
                evaluateList.RemoveAt(0);
            }

            if (evaluateList.Count > 0)
            {
                UploadWeb();
            }
        }

        /// <summary>
        /// Opens the first child of the root node named "视频播放". If that child is already selected,
        /// setCourseDetail is called on it directly. Otherwise beforeSelectedNode is filled when
        /// empty, and the child becomes the selected node.
        /// </summary>
        private void webNewsPanel_Click(object sender, EventArgs e)
        {
            TreeNode node = treeViewDataList.SelectedNode;
            foreach (TreeNode courseNote in treeViewDataList.Nodes)
            {
                if (courseNote.Name.Equals("视频播放"))
                {
                    if (courseNote.Nodes.Count > 0) 
                    {

                        if (node != null && node.Equals(courseNote.Nodes[0]))
                        {
                            setCourseDetail(node);
                        }
                        else
                        {
                            if (beforeSelectedNode == null)
                            {
                                beforeSelectedNode = courseNote.Nodes[0];
                            }
                            treeViewDataList.SelectedNode = (courseNote.Nodes[0]);
                        }
                    }
                    break;
                }
            }

        }

        private void webNewsPanel_MouseEnter(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void webNewsPanel_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Once a page loads, scrollbars are turned off, and the browser is shown only if its panel
        /// is visible. Script errors are hooked to Window_Error, which marks them handled so no
        /// script error dialog appears.
        /// </summary>
        private void webNewsBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (webNewsBrowser.ScrollBarsEnabled)
                {
                    webNewsBrowser.ScrollBarsEnabled = false;
                }
                if (webNewsPanel.Visible)
                {
                    webNewsBrowser.Visible = true;
                }
                ((System.Windows.Forms.WebBrowser)sender).Document.Window.Error += new
                System.Windows.Forms.HtmlElementErrorEventHandler(Window_Error);
            }
            catch (System.Exception)
            {
            }
        }

        private void Window_Error(Object sender, HtmlElementErrorEventArgs e)
        {
            e.Handled = true;
        }


        /// <summary>
        /// Chooses the news page by width. At 1060 px or wider, newWebURL becomes newWebURL_1060;
        /// narrower, it is that URL with every "1060" removed. oldNewWebURL keeps the previous or
        /// other variant before ChageWebNewPanel is called with false.
        /// </summary>
        private void webNewsBrowser_SizeChanged(object sender, EventArgs e)
        {
            if (webNewsBrowser.Width >= 1060)
            {
                oldNewWebURL = newWebURL;
                newWebURL = newWebURL_1060;
            }
            else
            {
                oldNewWebURL = newWebURL_1060;
                newWebURL = newWebURL_1060.Replace("1060", "");
            }
            ChageWebNewPanel(false);
        }




        /// <summary>
        /// An empty style falls back to downloadImgStyle; a null style throws on Equals.
        /// </summary>
        public void setXpImgStyle(string style)
        {
            if (style.Equals(""))
            {
                selectModeNet(downloadImgStyle);
            }
            else
            {
                selectModeNet(style);
            }
        }


        #region 退回机型相关
        /// <summary>
        /// Loaded from disk on first use and cached in backYesImg. picturePath is concatenated
        /// directly with the file name, so it must end in a directory separator. Image.FromFile
        /// keeps the file locked while the image exists.
        /// </summary>
        public Image BackYesImg
        {
            get {
                if (backYesImg == null)
                {
                    backYesImg = Image.FromFile(picturePath + "back_yes.png");
                }
                return backYesImg;
            }
        }

        public Image BackNoImg
        {
            get
            {
                if (backNoImg == null)
                {
                    backNoImg = Image.FromFile(picturePath + "back_no.png");
                }
                return backNoImg;
            }
        }

        /// <summary>
        /// Enabled shows the hand cursor and the back_yes image. Disabled shows the IBeam cursor
        /// and the back_no image, and the control stops taking clicks.
        /// </summary>
        public void setReturnJixingPic(bool enableFlag)
        {
            if (enableFlag)
            {
                returnJixingPic.Cursor = Cursors.Hand;
                returnJixingPic.BackgroundImage = BackYesImg;
                returnJixingPic.Enabled = true;
            }
            else
            {
                returnJixingPic.Cursor = Cursors.IBeam;
                returnJixingPic.BackgroundImage = BackNoImg;
                returnJixingPic.Enabled = false;
            }
        }
        #endregion

        /// <summary>
        /// 删除或修改自定义模块的条目后刷新自定义模块的相关数据
        /// </summary>
        /// <param name="xinghao"></param>
        public void freshSelfList(string xinghao)
        {
            // Runs on the UI thread, using a blocking Invoke when called from another thread, so
            // the caller waits for the refresh. The details are refreshed only when the selected
            // node's name starts with selfSetStr, the model and a trailing ";". For model "X1", a
            // node named selfSetStr + ";X1;notes" matches, but one for ";X10;" does not.
            if (this.InvokeRequired)
            {
                this.Invoke(new FreshSelfListDelegate(freshSelfList), xinghao);
            }
            else
            {
                TreeNode tn = this.treeViewDataList.SelectedNode;
                if (tn != null && tn.Name.StartsWith(selfSetStr + ";" + xinghao + ";"))
                {
                    this.setSelfDefiDetail(tn);
                }
            }
        }

        #region 磁盘和下载方式显示
        /// <summary>
        /// Rebuilds the disk picker each time it is called. The old instance is hidden, its mouse
        /// handlers are detached and the reference is dropped, then a new ZContentMenu is added to
        /// this control's Controls. showAllDiskInSyn fills it, and when that returns false the menu
        /// is never made visible.
        /// </summary>
        private void zCMDiskShow(int x, int y, int width, int height, int x1, int y1)
        {
            if (zCMDisk != null)
            {
                this.zCMDisk.Visible = false;
                this.zCMDisk.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.zCMDisk_MouseMove);
                this.zCMDisk.MouseLeave -= new System.EventHandler(this.zCMDisk_MouseLeave);
                this.zCMDisk.MouseEnter -= new System.EventHandler(this.zCMDisk_MouseEnter);
                zCMDisk = null;
            }
            zCMDisk = new ZContentMenu();
            zCMDisk.ZList = new List<ZMenuItem>();
            this.zCMDisk.Location = new System.Drawing.Point(x, y);
            this.zCMDisk.Name = "zCMDisk";
            this.zCMDisk.Size = new System.Drawing.Size(width, height);
            this.Controls.Add(this.zCMDisk);
            this.zCMDisk.Text = "zContentMenu";

            this.zCMDisk.MouseMove += new System.Windows.Forms.MouseEventHandler(this.zCMDisk_MouseMove);
            this.zCMDisk.MouseLeave += new System.EventHandler(this.zCMDisk_MouseLeave);
            this.zCMDisk.MouseEnter += new System.EventHandler(this.zCMDisk_MouseEnter);
            if (!showAllDiskInSyn())
            {
                return;
            }
            // With y1 equal to 0, y depends on the item count. For example, a control 600 px high
            // with 3 items gives 600 - 182 - 3*32 = 322.
            this.zCMDisk.Location = new System.Drawing.Point(x1, (y1 == 0) ? this.Height - 182 - zCMDisk.ZList.Count * 32 : y1);
            this.zCMDisk.Visible = true;
            this.zCMDisk.BringToFront();
        }
        #endregion

        #region 按钮
        /// <summary>
        /// Dispatches bottom-panel buttons by their caption text, so renaming a caption disconnects
        /// its action. The "同步" branch follows Bathch_Click, except that it never hides the batch
        /// button.
        /// </summary>
        private void btnBackPanel_BtnClick(object sender, BtnClickEventArgs e)
        {
            if (e.BtnText.Equals("下载"))
            {
                StartSelections(null);
            }
            else if (e.BtnText.Equals("同步"))
            {
                listCheck = getSelectedSmartdownByOperator(ActionDownloaderOperator.Syn);
                if (listCheck.Count == 0)
                {
                    ReadSynIni r = new ReadSynIni();
                    SynError(r.ReadIniKeys("DownloadModel", "NotChoseFileForWillSyn"));
                }
                else
                {
                    if (((softMainForm.usbInfo.OurUSBDisk != null) && (softMainForm.usbInfo.OurUSBDisk.Count == 1)))
                    {
                        if ((softMainForm.usbInfo.RemoveUSBDisk == null) || (softMainForm.usbInfo.RemoveUSBDisk.Equals("")))
                        {
                            listCheck = getSelectedSmartdownByOperator(ActionDownloaderOperator.Syn);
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
                            foreach (string key in softMainForm.usbInfo.OurUSBDisk.Keys)
                            {
                                SynThreadInfo synThreadInfo = new SynThreadInfo(key + ":\\", softMainForm.usbInfo.OurUSBDisk[key], listCheck);
                                Thread TD = new Thread(synAddThread);
                                TD.Start(synThreadInfo);
                                break;
                            }
                            ShowSynProgress = true;
                            return;
                        }
                    }
                    isDoubleClickSyn = false;
                    zCMDiskShow(200, 300, 230, 8, 304, 0);               
                }
            }
            else if (e.BtnText.Equals("暂停"))
            {
                Pause();
            }
            else if (e.BtnText.Equals("删除"))
            {
                RemoveWithFileSelections(false);
            }
            else if (e.BtnText.Equals("还原"))
            {
                btnResume_Click(null, null);
            }
            else if (e.BtnText.Equals("播放"))
            {
                playToolStripMenuItem_Click(null, null);
            }
            else if (e.BtnText.Equals("意见反馈"))
            {
                // Only one feedback window may be open. If an open form's Text is
                // "SuggestWebBrowser", no second one is created; otherwise the new window is shown
                // and then made topmost.
                for (int i = 0; i < Application.OpenForms.Count; i++)
                {
                    if (Application.OpenForms[i].Text.Equals("SuggestWebBrowser"))
                    {
                        return;
                    }
                }
                SuggestWebBrowser sw = new SuggestWebBrowser(softMainForm);
                sw.Show();
                sw.TopMost = true;
            }
            else if (e.BtnText.Equals("状态筛选"))
            {
                // The status filter menu is raised and shown, and the table's selection colour is
                // cleared while it is visible.
                zCMDownload.BringToFront();
                zCMDownload.Visible = true;

                if (zCMDownload.Visible)
                {
                    table.SelectionBackColor = Color.Empty;
                }
            }
        }
        #endregion

        #region 磁盘和下载方式显示移动
        /// <summary>
        /// isEnterDisk records that the pointer has entered the picker.
        /// </summary>
        private void zCMDisk_MouseEnter(object sender, EventArgs e)
        {
            isEnterDisk = true;
        }

        /// <summary>
        /// Closes the disk picker only when diskForShow is null and the pointer is outside both
        /// controls. While diskForShow exists, the picker stays open. Any exception also closes the
        /// picker, and zitem_MouseLeave(null, null) runs after every close.
        /// </summary>
        public void zCMDisk_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if ((diskForShow != null && diskForShow.ClientRectangle.Contains(this.PointToClient(Cursor.Position)))
                    || (zCMDisk.ClientRectangle.Contains(this.PointToClient(Cursor.Position))))
                {
                    return;
                }
                if (diskForShow != null)
                {
                    return;
                }
              
                this.zCMDisk.Visible = false;
                zitem_MouseLeave(null, null);
            }
            catch (Exception ex)
            {
                this.zCMDisk.Visible = false;
                zitem_MouseLeave(null, null);
            }
        }
        /// <summary>
        /// Passes the pointer coordinates to the menu's move method on each mouse move.
        /// </summary>
        private void zCMDisk_MouseMove(object sender, MouseEventArgs e)
        {
            zCMDisk.move(e.X, e.Y);
        }
        #endregion

        #region newTabClick
        /// <summary>
        /// Switches the centre view for a tab caption. Any open search view and disk popups are
        /// closed first, and every tab except "资料库" clears the table and sets its header again.
        /// "最近更新" shifts the table 30 px right to make room for newTabPanel, while the other tabs
        /// put it back at 1 px. The disk chart is refreshed at the end, and any exception is
        /// swallowed.
        /// </summary>
        private void tabPanel_BtnClick(object sender, BtnClickEventArgs e)
        {
            try
            {
                if (serch != null)
                {
                    serch.Visible = false;
                    table.Visible = true;
                    serch = null;
                    table.headTextBox = null;
                    table.baiduText = "";
                }

                if (diskForShow != null && diskForShow.Visible)
                {
                    diskForShow_MouseLeave(null, null);
                }

                if (zCMDisk != null && zCMDisk.Visible)
                {
                    zCMDisk_MouseLeave(null, null);
                }

                // With no model chosen and the tree on nothing, "jixing" or "wangge", the first
                // root node is selected, but only while beforeSelectedNode is still null and never
                // for the library tab.
                if (nowXinghao.Equals("请选择机型"))
                {
                    if (treeViewDataList.SelectedNode == null || treeViewDataList.SelectedNode.Name.Equals("jixing")
                       || treeViewDataList.SelectedNode.Name.Equals("wangge"))
                    {
                        if (beforeSelectedNode == null && !e.BtnText.Equals("资料库"))
                        {
                            treeViewDataList.SelectedNode = treeViewDataList.Nodes[0];
                            beforeSelectedNode = treeViewDataList.Nodes[0];
                        }
                    }
                }
                if (!e.BtnText.Equals("资料库"))
                {
                    clearTable();
                    setTableHeader();
                }

                if (e.BtnText.Equals("最近更新"))
                {
                    newTabPanel.Visible = true;

                    table.Left = 30;
                    table.Width = centerSplitContainer.Panel1.Width - 30;
                    topCheckBox.Left = 38;

                    // On the first visit only, the first of the five update groups that holds any
                    // course is chosen. For example, counts 0, 0, 4 select index 2. If all five
                    // are empty, btnIndex is left unchanged, and reClick applies the current
                    // button either way.
                    if (isFirstClckUpdate)
                    {
                        isFirstClckUpdate = false;
                        List<SmartDownModel> updateSmartDownList = new List<SmartDownModel>();
                        if (getupdateSmartDownCount(updateSmartDownList, 0) > 0)
                        {
                            newTabPanel.btnIndex = 0;
                            newTabPanel.picChange();
                        }
                        else if (getupdateSmartDownCount(updateSmartDownList, 1) > 0)
                        {
                            newTabPanel.btnIndex = 1;
                            newTabPanel.picChange();
                        }
                        else if (getupdateSmartDownCount(updateSmartDownList, 2) > 0)
                        {
                            newTabPanel.btnIndex = 2;
                            newTabPanel.picChange();
                        }
                        else if (getupdateSmartDownCount(updateSmartDownList, 3) > 0)
                        {
                            newTabPanel.btnIndex = 3;
                            newTabPanel.picChange();
                        }
                        else if (getupdateSmartDownCount(updateSmartDownList, 4) > 0)
                        {
                            newTabPanel.btnIndex = 4;
                            newTabPanel.picChange();
                        }
                    }
                    newTabPanel.reClick();

                    // Invalidate followed by Update repaints at once after the table's bounds
                    // change.
                    centerSplitContainer.Invalidate();
                    centerSplitContainer.Update();
                }
                else
                {
                    newTabPanel.Visible = false;
                    table.Left = 1;
                    table.Width = centerSplitContainer.Panel1.Width - 1;
                    topCheckBox.Left = 9;
                    centerSplitContainer.Invalidate();
                    centerSplitContainer.Update();
                    if (e.BtnText.Equals("资料库"))
                    {
                        #region 资料库
                        // The library tab shows every model picture when nothing is selected and
                        // no model is chosen. Otherwise it replays the tree's AfterSelect handler
                        // with null arguments to reload the current node.
                        if (treeViewDataList.SelectedNode == null && nowXinghao.Equals("请选择机型"))
                        {
                            showAllXinghaoPic();
                        }
                        else
                        {
                            treeViewDataList_AfterSelect(null, null);
                        }
                        #endregion
                    }
                    else if (e.BtnText.Equals("正下载"))
                    {
                        // Each download tab passes its "下载DownLoad;" list path, the same strings
                        // compared against listName elsewhere in this file.
                        setTabTableCourse("下载DownLoad;正下载");
                    }
                    else if (e.BtnText.Equals("已下载"))
                    {
                        setTabTableCourse("下载DownLoad;已下载");
                    }
                    else if (e.BtnText.Equals("垃圾箱"))
                    {
                        setTabTableCourse("下载DownLoad;垃圾箱");
                    }
                }
                showDiskShow();
                getTeacherbPanel().Visible = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns how many courses sit in SmartDownDic of the given update sub-node. The list
        /// argument is replaced by a fresh list inside the method, so the caller's list stays
        /// empty. An index past the end of SubNodeList throws, and the caller's catch absorbs it.
        /// </summary>
        private int getupdateSmartDownCount(List<SmartDownModel> updateSmartDownList, int nodeIndex)
        {
            updateSmartDownList = new List<SmartDownModel>();
            updateSmartDownList.AddRange(updateTipMyTreeNode.SubNodeList[nodeIndex].SmartDownDic.Values);
            return updateSmartDownList.Count;
        }
        #endregion

    }
}
