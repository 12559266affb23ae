/*
 * Tracks the attached learning devices and the unpacked course data not yet synced to them, and
 * shows both in the status bar. UsbInfo is rebuilt whenever anything under the device folder
 * changes. A lock-guarded dictionary of pending items gains entries from needUpdateDpress2 and
 * loses them on sync, auto-sync, deletion or needUpdateDpress. Every change ends in flushSynPie.
 * Because watcher and unpacking callbacks arrive on other threads, that call is marshalled to the
 * UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CommControl;
using common;
using GARRANIXDepressLibrary;

namespace BBKEDUSoftApp
{
    /// <summary>
    /// 主窗体：学习机和同步
    /// </summary>
    public partial class SoftMainForm
    {
        /// <summary>
        /// 接入的学习机和存储卡
        /// </summary>
        public UsbInfo usbInfo = new UsbInfo();

        /// <summary>
        /// 同步（下载页面第一次同步时建立）
        /// </summary>
        public SynWork synWork;

        /// <summary>
        /// 正在把资料加入同步
        /// </summary>
        public bool syningShow;

        /// <summary>
        /// 用户终止了同步
        /// </summary>
        public bool aferSynend;

        /// <summary>
        /// 解压完还没有同步到学习机的资料：编号 → 名称
        /// </summary>
        private readonly Dictionary<string, string> needUpdateDpressDic = new Dictionary<string, string>();
        private FileSystemWatcher usbWatcher;
        private Label lblSynInfo;

        /// <summary>
        /// 列出学习机，学习机目录下有变化时重新列出
        /// </summary>
        private void InitUsbInfo()
        {
            string folder = SynWork.DevicesFolder();
            // The folder is created first because FileSystemWatcher's constructor throws for a
            // directory that does not exist.
            Directory.CreateDirectory(folder);
            this.usbInfo.Refresh();
            // Called directly because the constructor runs on the UI thread.
            this.flushSynPie();
            this.usbWatcher = new FileSystemWatcher(folder);
            // Subdirectories are watched because each device's model.txt sits one level down, and
            // editing it changes what Refresh reports.
            this.usbWatcher.IncludeSubdirectories = true;
            this.usbWatcher.Created += new FileSystemEventHandler(this.usbWatcher_Changed);
            this.usbWatcher.Deleted += new FileSystemEventHandler(this.usbWatcher_Changed);
            this.usbWatcher.Changed += new FileSystemEventHandler(this.usbWatcher_Changed);
            this.usbWatcher.Renamed += new RenamedEventHandler(this.usbWatcher_Changed);
            this.usbWatcher.EnableRaisingEvents = true;
        }

        private void usbWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                this.usbInfo.Refresh();
            }
            catch (IOException)
            {
                return;
            }
            this.FlushSynPieLater();
        }

        /// <summary>
        /// 同步出错
        /// </summary>
        public void synWork_SynError(object sender, SynWork.SynWorkErrorEventArges e)
        {
            if (this.InvokeRequired)
            {
                // Queued with BeginInvoke, so the worker that raised the error is not blocked
                // while the modal box is open.
                this.BeginInvoke(new SynWork.SynErrorEventHandler(this.synWork_SynError), sender, e);
                return;
            }
            using (MyMessageBox box = new MyMessageBox())
            {
                box.show(e.Error, false, this);
            }
        }

        /// <summary>
        /// 资料加入了到 disk 的同步
        /// </summary>
        public void changeSynPcTabal(string id, string disk)
        {
            // Only the id matters: the item is no longer pending, whichever disk it went to.
            this.RemoveNeedUpdate(id);
        }

        /// <summary>
        /// 解压完的资料自动同步
        /// </summary>
        public void addSysCurrentPcFileInfo(DepressionNode addNode)
        {
            this.RemoveNeedUpdate(addNode.CurrentHeader.SourceId);
        }

        /// <summary>
        /// 资料从电脑上删除
        /// </summary>
        public void deleteSysCurrentPcFileInfo(List<string> deleteFileIdList)
        {
            foreach (string id in deleteFileIdList)
            {
                this.RemoveNeedUpdate(id);
            }
        }

        /// <summary>
        /// 解压完的资料接着就同步（或不能同步），不必再提醒
        /// </summary>
        public void needUpdateDpress(DepressionNode node)
        {
            this.RemoveNeedUpdate(node.CurrentHeader.SourceId);
        }

        /// <summary>
        /// 解压完的资料没有同步，记下以提醒同步到学习机
        /// </summary>
        public void needUpdateDpress2(DepressionNode node)
        {
            lock (this.needUpdateDpressDic)
            {
                // Indexer assignment instead of Add, so unpacking the same source id again
                // replaces the name rather than throwing.
                this.needUpdateDpressDic[node.CurrentHeader.SourceId] = node.CurrentHeader.DestName;
            }
            this.FlushSynPieLater();
        }

        private void RemoveNeedUpdate(string id)
        {
            // Removing an absent id changes nothing, so callers need not check first; the status
            // bar is still redrawn.
            lock (this.needUpdateDpressDic)
            {
                this.needUpdateDpressDic.Remove(id);
            }
            this.FlushSynPieLater();
        }

        private void FlushSynPieLater()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.flushSynPie));
            }
            else
            {
                this.flushSynPie();
            }
        }

        /// <summary>
        /// 状态栏：接入的学习机和还没有同步到学习机的资料数
        /// </summary>
        public void flushSynPie()
        {
            StringBuilder text = new StringBuilder("学习机：");
            foreach (KeyValuePair<string, string> disk in this.usbInfo.OurUSBDisk)
            {
                text.Append(disk.Value + "（" + disk.Key + ":）  ");
            }
            // With one device on G whose model is X and two pending items, the bar reads 学习机：X（G:）
            // 待同步资料：2.
            if (this.usbInfo.OurUSBDisk.Count == 0)
            {
                text.Append("未接入  ");
            }
            lock (this.needUpdateDpressDic)
            {
                text.Append("待同步资料：" + this.needUpdateDpressDic.Count);
            }
            this.lblSynInfo.Text = text.ToString();
        }
    }
}
